/*
 * Base for Gaussian calculation properties. The constructor fills method, wave function, solvent
 * and basis-set parameters with choice lists from the driver, and AddKeywords turns their values
 * into route keywords, which AddPropKeywords places in a "#" keyword group. Reading results is
 * left to subclasses through the abstract Reader, which the TReaderArgs overload reaches only
 * after a successful cast.
 */
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	internal abstract class GaussianProperty : TProperty
	{
		public abstract bool Reader(ReaderArgs args, CEXML results);

		public GaussianProperty(Driver _driver)
			: base(_driver)
		{
			string[] methods = null;
			string[] basissets = null;
			string[] solvmodels = null;
			string[] solvs = null;
			// TypeString is dispatched to a subclass override here, before that subclass's
			// constructor body runs.
			_driver.GetMethods(TypeString(), out methods, out basissets, out solvmodels, out solvs);

			parameters.Add(new Parameter("Method", "HF", "Calculating method.").SetChoices(methods));
			parameters.Add(new Parameter("Wave Function", "R", "Calculating with which wave function?").SetChoices(new string[] { "R", "U", "RO" }));

			parameters.Add(new Parameter("Solvent Model", Link1.kNone, ParameterType.kString, "Calculating with which solvent model?").SetChoices(solvmodels));
			parameters.Add(new Parameter("Solvent", Link1.kNone, ParameterType.kString, "Calculating with which solvent?").SetChoices(solvs));

			parameters.Add(new Parameter("Basis Set", "6-31G", ParameterType.kString, "Choose which basis set?").SetChoices(basissets));
		}

		protected virtual string TypeString()
		{
			return "SP";
		}

		public override bool Reader(TReaderArgs args, CEXML results)
		{
			ReaderArgs rargs = args as ReaderArgs;
			// Arguments of any other type make reading fail with false.
			if (rargs == null) return false;
			return Reader(rargs, results);
		}

		public virtual void AddKeywords(KeywordGroup kg)
		{
			IParameter method = parameters.Which("Method");
			IParameter wavef = parameters.Which("Wave Function");
			IParameter solvmodel = parameters.Which("Solvent Model");
			IParameter solvent = parameters.Which("Solvent");
			IParameter basisset = parameters.Which("Basis Set");


			string m = method.Value == null ? "" : method.Value.ToString();
			// For example, DFT with U and 6-31G yields "UB3LYP/6-31G", and a basis of Link1.kNone
			// leaves "UB3LYP/".
			if (string.Compare(m, "DFT", true) == 0)
			{
				m = "B3LYP";
			}
			if ((wavef.Value == null ? "" : wavef.Value.ToString()) != "R")
			{
				m = wavef.Value + m;
			}

			string g = m + "/" + (basisset.Value.ToString() == Link1.kNone ? "" : basisset.Value);

			kg.Create("", g);
			if (solvmodel.Value.ToString() != Link1.kNone)
			{
				string sm = solvmodel.Value.ToString();
				// With a solvent model but no solvent chosen, WATER is used, giving
				// SCRF=(model,SOLVENT=WATER).
				string s = "WATER";
				if (solvent.Value.ToString() != Link1.kNone)
				{
					s = solvent.Value.ToString();
				}

				string sv = "SCRF=(" + sm + ",SOLVENT=" + s + ")";
				kg.Create(sv);
			}
			kg.Create("Test");
		}

		public override bool AddPropKeywords(KeywordGroups kgs)
		{
			AddKeywords(kgs.Create("#", "\n", " "));
			return true;
		}

		public virtual bool IsMMCompatible()
		{
			return false;
		}
	}
}

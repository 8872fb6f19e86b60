using System.Collections.Generic;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GamessDriver
{
	/// <summary>
	/// The base of the GAMESS properties: the theory a single-property job runs with (wave
	/// function and basis set) and the reader each property supplies.
	/// </summary>
	internal abstract class GamessProperty : TProperty
	{
		public abstract bool Reader(ReaderArgs args, CEXML results);

		public GamessProperty(Driver _driver)
			: base(_driver)
		{
			string[] methods, symmetries, basissets, semiempirical, guesses, polars, optAlg, solventmodels, solvents, ci, cc;
			SortedDictionary<string, string> dfltPolars;
			Gamess.ReadGamessConfig(typeof(Gamess), out methods, out symmetries, out basissets, out semiempirical, out guesses, out polars, out dfltPolars, out optAlg, out solventmodels, out solvents, out ci, out cc);

			parameters.Add(new Parameter("Wave Function", "R", "Calculating with which wave function?").SetChoices(new string[] { "R", "U", "RO" }));
			parameters.Add(new Parameter("Basis Set", "3-21G", ParameterType.String, "Choose which basis set?").SetChoices(basissets));
		}

		/// <summary>
		/// Arguments that are not ReaderArgs make this return false without reading anything.
		/// </summary>
		public override bool Reader(TReaderArgs args, CEXML results)
		{
			ReaderArgs rargs = args as ReaderArgs;
			if (rargs == null) return false;
			return Reader(rargs, results);
		}

		/// <summary> Whether the property can be computed with a semi-empirical method. </summary>
		public virtual bool CanDoSemiEmpirical()
		{
			return true;
		}

		/// <summary>
		/// A deck from the job dialog already holds its theory; a single-property job gets an
		/// energy run with the property's wave function and basis set.
		/// </summary>
		public override bool AddPropKeywords(KeywordGroups kgs)
		{
			if (kgs.Contains(Driver.kCONTRL1))
				return false;
			KeywordGroup contrl = kgs.Create(Driver.kCONTRL1, Driver.kENDCrLf);
			contrl.Create("SCFTYP", parameters.Which("Wave Function").Value + "HF");
			contrl.Create("RUNTYP", "ENERGY");
			contrl.Create("UNITS", "ANGS");
			contrl.Create("COORD", "UNIQUE");
			contrl.Create("ICHARG", "[FormalCharge]");
			contrl.Create("MULT", "1");
			Gamess.ParseBasisSet(parameters.Which("Basis Set").Value.ToString(), kgs.Create(Driver.kBASIS1, Driver.kENDCrLf));
			return true;
		}

		protected string MakeCDXDoc(TDriver driver, string tag)
		{
			return MakeCDXDoc(driver, tag, null);
		}
	}
}

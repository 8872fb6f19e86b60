/*
 * Reports the SCF energy from RuntimeMonitor.ReadEnery with two decimals and the Kcal/Mol unit. An
 * energy of exactly 0.0 counts as not found: nothing is added and Reader returns false. The
 * property is marked as compatible with MM runs.
 */
using System.Windows.Forms;
using LanveTec.EvneRex.COEA;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Summary description for SCF_Energy.
	/// </summary>
	internal class SCFEnergy : GaussianProperty, IProperty
	{
		public SCFEnergy(Driver driver) : base(driver)
		{}
		
		#region IProperty Members

		public override string Name { get { return "SCF Energy"; } }

		public override PropertyClass Class { get { return PropertyClass.Energy; } }

		public override string Unit { get { return "Kcal/Mol"; } }
		public string HelpString { get { return "Return SCF energy."; } }

		IParameters IProperty.Parameters { get { return base.Parameters; } }

		#endregion

		#region Properties Members
		
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			double energy = RuntimeMonitor.ReadEnery(args.OutStream);
			if( energy != 0.0 )
			{
				// "0.##" rounds to at most two decimals, so -12345.678 is stored as "-12345.68".
				results.AddMolProperty(TagName, energy.ToString("0.##"), Unit);
			}
			return (energy != 0.0);
		}

		public override bool IsMMCompatible()
		{
			return true;
		}
		
		#endregion

	}
}

/*
 * Defines the electrostatic potential charges property for the MOPAC driver: it adds the ESP
 * keyword after the base keywords and, when reading output, passes the stream, the ELECTROSTATIC
 * POTENTIAL CHARGES heading, TagName and the results object to Charges.SearchCharges and returns
 * its answer.
 */
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.MopacDriver
{
	internal class ElectrostaticPotential : MopacProperty, IProperty
	{
		public ElectrostaticPotential(Driver driver) : base(driver) { }
		#region IProperty Members
		public override string Name
		{
			get { return "Electrostatic Potential"; }
		}
		public override LanveTec.EvneRex.COEA.PropertyClass Class
		{
			get
			{
				return COEA.PropertyClass.Charges;
			}
		}

		public string HelpString
		{
			get
			{
				return "Atomic electrostatic potential charge of a molecule.";
			}
		}

		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("ESP");
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			return Charges.SearchCharges(args.OutStream, "ELECTROSTATIC POTENTIAL CHARGES", this.TagName, results);
		}

		#endregion
		#region IProperty Members

		/// <summary>
		/// Explicit IProperty member that hands back the base class Parameters.
		/// </summary>
		COEA.IParameters COEA.IProperty.Parameters
		{
			get { return base.Parameters; }
		}

		#endregion
	}
}

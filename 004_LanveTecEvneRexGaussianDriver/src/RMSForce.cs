/*
 * Reports the RMS Cartesian force from the output log under the Kcal/Mol unit and asks for the
 * Force keyword. When the output stream sits on a file, the file-based line reader does the
 * search; otherwise a plain line search runs on the stream. The property is marked as compatible
 * with MM runs.
 */
using System.IO;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Summary description for RmsForce.
	/// </summary>
	internal class RMSForce : GaussianProperty, IProperty
	{
		public RMSForce(Driver driver) : base(driver)
		{}

		#region IProperty Members

		public override string Name { get { return "RMS Force"; } }

		public override PropertyClass Class { get { return PropertyClass.Energy; } }

		public override string Unit { get { return "Kcal/Mol"; } }
		public string HelpString { get { return "Return RMS force."; } }

		IParameters IProperty.Parameters { get { return base.Parameters; } }

		#endregion

		#region Properties Members

		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("Force");
		}
	
		public override bool Reader(ReaderArgs args, CEXML results)
		{
			string l = "";
			bool bSearch = false;
			if( (args.OutStream.BaseStream as FileStream) != null )
			{
				var lineReader = new RLineReader( (FileStream)args.OutStream.BaseStream );
				bSearch = lineReader.SearchLine( "Cartesian Forces", ref l, true );
			}
			else
			{
				bSearch = TextParser.SearchLine( args.OutStream, "Cartesian Forces", ref l, true );
			}
			
			if( bSearch )
			{
				// The last word of the found header line is the value, and UnitChange scales it by
				// 627.50898. That factor is the one paired here with the Kcal/Mol unit.
				string rms = TextParser.GetLastWord( l, ' ' );
				results.AddMolProperty( TagName, TextParser.UnitChange(rms, 627.50898 ), Unit );
				return true;
			}
			return false;
		}

		/// <summary>
		/// Lets this property be offered for MM runs too.
		/// </summary>
		public override bool IsMMCompatible()
		{
			return true;
		}
		
		#endregion
	}
}

/*
 * Pulls the molecular dipole from the output log and later turns the stored text back into a
 * number. Reader finds the dipole header, skips two lines and rewrites an eight-field row as "(x,
 * y, z) total". ComputeValue reads that stored text and parses whatever follows its last space,
 * which is the total.
 */
using System;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Summary description for Dipole.
	/// </summary>
	internal class Dipole : GaussianProperty, IProperty
	{
		public Dipole(Driver driver) : base(driver)
		{}
		
		#region IProperty Members

		public override string Name { get { return "Dipole"; } }

		public override PropertyClass Class { get { return PropertyClass.Energy; } }

		public override string Unit { get { return "Debye"; } }
		public string HelpString { get { return "Return dipole."; } }

		IParameters IProperty.Parameters { get { return base.Parameters; } }

		#endregion

		#region Properties Members
		
		/// <summary>
		/// Returns 0.0 when no text is stored or the text has no space, and null when the
		/// conversion throws. For example, "(0.1, 0.2, 0.3) 0.37" gives the substring "0.37" and so
		/// 0.37.
		/// </summary>
		public override object ComputeValue( IAppAgent appAgent )
		{
			double dipoleValue = 0.0;
			try
			{
				string content = GetInnerText( appAgent );
				if( content == null )
					return 0.0;
				
				int pos = content.LastIndexOf(' ');
				if( pos >= 0 )
				{
					content = content.Substring( pos + 1 );
					dipoleValue = Convert.ToDouble( content );
				}
			}
			catch
			{
				return null;
			}
			
			return dipoleValue;
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			var fStream = args.OutStream.BaseStream as System.IO.FileStream;
			if( fStream == null )
				return false;
			
			var lineReader = new RLineReader( fStream );
			string key = "Dipole moment";
			if( lineReader.SearchLine(key, true) )
			{
				var reader = lineReader.GetLineReader();
				reader.ReadLine();
				reader.ReadLine();
				string dipoleStr = reader.ReadLine();
				string[] splitStr = TextParser.Split( dipoleStr, ' ');
				// Fields 1, 3, 5 and 7 are the values that follow the labels at 0, 2, 4 and 6. A
				// row of any other length adds nothing, but the method still returns true because
				// the header was found.
				if( splitStr!= null && splitStr.Length == 8)
				{
					dipoleStr = "(" + splitStr[1] + ", " + splitStr[3] + ", " + splitStr[5] + ") " + splitStr[7];
					results.AddMolProperty( TagName, dipoleStr, Unit );
				}
				return true;
			}
			return false;
		}
		
		#endregion

	}
}

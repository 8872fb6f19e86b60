/*
 * Reads spin densities from the combined Mulliken charge-and-spin table in the output log and
 * takes the last field of each row as that atom's value. Reader needs the output stream to sit on
 * a file.
 */
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Summary description for SpinDensity.
	/// </summary>
	internal class SpinDensity : GaussianProperty, IProperty
	{
		public SpinDensity(Driver driver) : base(driver)
		{}

		#region IProperty Members

		public override string Name { get { return "Spin Density"; } }
		public override PropertyClass Class { get { return PropertyClass.Charges; } }
		public string HelpString { get { return "Return spin density."; } }
		IParameters IProperty.Parameters { get { return base.Parameters; } }

		#endregion

		#region Properties Members

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			var fStream = args.OutStream.BaseStream as System.IO.FileStream;
			if( fStream == null )
				return false;
			
			var lineReader = new RLineReader( fStream );
			string key = "Mulliken charges and spin densities:";
			if( lineReader.SearchLine(key, true) )
			{
				var reader = lineReader.GetLineReader();
				// Three lines after the header are skipped to reach the first atom row.
				reader.ReadLine();
				reader.ReadLine();
				reader.ReadLine();
				var block = results.AddBlock(TagName, Name);
				for(;;)
				{
					string line = reader.ReadLine();
					int index = TextParser.ToInt( TextParser.GetNthWord(line, 0, ' '));
					// Rows end at the first leading word that converts to 0. There is no
					// field-count check, so any row with a non-zero index adds its last field.
					if( index == 0 )
						break;
					line = TextParser.GetLastWord(line, ' ');
					block.AddProperty(index, line);
				}
				return true;
			}
			return false;
		}
		
		#endregion

	}
}

/*
 * Reads Mulliken atomic charges from the output log into a block of per-atom values. Reader needs
 * the output stream to sit on a file. It tries the plain charge header first and then the combined
 * charge-and-spin header. The header that matches sets how many fields a data row must have and
 * which field holds the charge. Rows are then added until one no longer fits that shape.
 */
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Summary description for Charges.
	/// </summary>
	internal class Charges : GaussianProperty, IProperty
	{
		public Charges(Driver driver) : base(driver)
		{}

		#region IProperty Members

		public override string Name { get { return "Mulliken Charges"; } }
		protected override string TagName { get { return "Charges"; } }
		public override PropertyClass Class { get { return PropertyClass.Charges; } }
		public string HelpString { get { return "Return charges."; } }
		IParameters IProperty.Parameters { get { return base.Parameters; } }

		#endregion

		#region Properties Members

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			var fStream = args.OutStream.BaseStream as System.IO.FileStream;
			if( fStream == null )
				return false;
			
			var lineReader = new RLineReader( fStream );
			int splitLength = 0;
			int indexValue = 0;
			bool bSearched = false;
			// Plain rows have three fields (index, element, charge). Rows under the
			// charge-and-spin header have a fourth field, so the charge stays at field 2 in both
			// cases.
			if( lineReader.SearchLine("Mulliken charges:", true) )
			{
				bSearched = true;
				splitLength = 3;
				indexValue = 2;
			}
			else if( lineReader.SearchLine("Mulliken charges and spin densities:", true) )
			{
				bSearched = true;
				splitLength = 4;
				indexValue = 2;
			}
			else
				bSearched = false;
			
			if( bSearched == true )
			{
				var reader = lineReader.GetLineReader();
				// Two lines after the header are skipped before the block is created, and one more
				// after it, so the loop starts on the first data row.
				reader.ReadLine();
				reader.ReadLine();
				var block = results.AddBlock(TagName, Name );
				reader.ReadLine();
				for(;;)
				{
					string[] splitStr = TextParser.Split( reader.ReadLine(), ' ' );
					// Any row whose field count differs from the one chosen above ends the table.
					if( splitStr==null || splitStr.Length != splitLength )
						break;
					int index = TextParser.ToInt(splitStr[0]);
					// A leading field that converts to index 0 also ends the table.
					if( index == 0 )
						break;
					block.AddProperty(index, splitStr[indexValue] );
				}
				return true;
			}
			return false;
		}
		
		#endregion
		
	}
}

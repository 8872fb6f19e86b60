/*
 * Reads the condensed-to-atoms table into per-atom values, keeping only the diagonal entry of each
 * row. The table is printed in chunks of six columns. In the current chunk, the row for the n-th
 * atom has its own entry at word 2+n. After six atoms the reader jumps to the next chunk and
 * continues with the following atom.
 */
using System;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Summary description for ElectronDensity.
	/// </summary>
	internal class ElectronDensity : GaussianProperty, IProperty
	{
		public ElectronDensity(Driver driver) : base(driver)
		{}

		#region IProperty Members

		public override string Name { get { return "Electron Density"; } }
		protected override string TagName { get { return "Charges"; } }
		public override PropertyClass Class { get { return PropertyClass.Charges; } }
		public string HelpString { get { return "Return electron density."; } }
		IParameters IProperty.Parameters { get { return base.Parameters; } }

		#endregion

		#region Properties Members

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			var fStream = args.OutStream.BaseStream as System.IO.FileStream;
			if( fStream == null )
				return false;
			
			var lineReader = new RLineReader( fStream );
			string key = "Condensed to atoms (all electrons)";
			if( lineReader.SearchLine(key, true) )
			{
				var reader = lineReader.GetLineReader();
				reader.ReadLine();
				reader.ReadLine();
				reader.ReadLine();
				var block = results.AddBlock(TagName, Name);
				// Position of the current atom within its six-column chunk, from 0 to 5.
				int currentWord = 0;
				for(;;)
				{
					string line = reader.ReadLine();
					int index = TextParser.ToInt( TextParser.GetNthWord(line, 0, ' '));
					if( index == 0 )
					{
						break;
					}
					
					line = TextParser.GetNthWord(line, 2 + currentWord, ' ');
					if( line ==null )
					{
						break;
					}

					block.AddProperty(index, line);
					if( (++currentWord) < 6 )
						continue;
					
					
					// Skips to the next chunk's column-header line, recognised by its first six
					// characters being blank.
					do
					{
						line = reader.ReadLine();
					}while( line.Substring(0, 6 ).Trim().Length != 0 );
					currentWord = 0;
					
					int next;
					// Skips rows up to and including the last atom added. For example, after atom
					// 6 this consumes rows 1 to 6, so the outer loop reads row 7 and takes word 2,
					// the first column of the new chunk.
					for(;;)
					{
						line = reader.ReadLine();
						next = TextParser.ToInt( TextParser.GetNthWord(line, 0, ' '));
						if( next == 0 )
						{
							// The table ended while skipping rows, so false is returned even
							// though some values were already added.
							return false;
						}
						if( next >= index )
							break;
						
					}
				}
			}
			return true;
		}
		
		#endregion

	}
}

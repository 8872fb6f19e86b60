/*
 * Reads isotropic hyperfine splittings from the FChkStream and asks for the EPR property keyword.
 * The last field of the header gives the value count. Values are collected across the following
 * lines until that count is reached, then written to a block with 1-based indices. A non-numeric
 * token before the count is reached ends reading with false, and so does any exception.
 */
using System;
using LanveTec.EvneRex.COEA;
using System.Collections;
using LanveTec.EvneRex.DriverShared;
namespace LanveTec.EvneRex.GaussianDriver
{
	internal class HyperfineCouplingConstants : GaussianProperty, IProperty
	{
        public HyperfineCouplingConstants(Driver driver) : base(driver)
		{}

		#region IProperty Members

		public override string Name { get { return "Hyperfine Coupling Constants"; } }
		public override PropertyClass Class { get { return PropertyClass.Charges; } }
		public string HelpString { get { return "Return hyperfine coupling constants."; } }
		IParameters IProperty.Parameters { get { return base.Parameters; } }

		#endregion

		#region Properties Members

		public string KeyString()
		{
			return "Isotropic Hyperfine splittings";
		}
		
		public override void AddKeywords(KeywordGroup kg)
		{
			base.AddKeywords(kg);
			kg.Create("Prop=EPR");
		}

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			if ( KeyString() == null )
			{
				return false;
			}
			
			try
			{
				char[] seps = {' '};
				string line = "";

				if ( TextParser.SearchLine( args.FChkStream, KeyString(), ref line, true ) )
				{					
					var lineSplit = line.Split(seps, StringSplitOptions.RemoveEmptyEntries);
					// A header ending in "5", for example, expects five values, which may be
					// spread over several lines.
					int numAtoms = int.Parse(lineSplit[lineSplit.Length - 1]);
					
					bool bRead = true;
					ArrayList arr = new ArrayList();
					while(bRead == true)
					{
						// At end of stream the line is null, so Split throws and the catch returns
						// false.
						line = args.FChkStream.ReadLine();
						var str = line.Split(seps, StringSplitOptions.RemoveEmptyEntries);
						foreach(string s in str){
							double val;
							// Stopping here leaves the while loop and falls through to the final
							// false, so nothing is added.
							if(double.TryParse(s, out val) == false){
								bRead = false;
								break;
							}
							arr.Add(val);
							if(arr.Count == numAtoms){
								var block = results.AddBlock(TagName, Name);
								// Values are numbered from 1 in the order they were read.
								for(int i=1; i<=arr.Count; i++){
									block.AddProperty(i, arr[i-1].ToString());
								}
								return true;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			
			return false;
		}
		
		#endregion

	}
}

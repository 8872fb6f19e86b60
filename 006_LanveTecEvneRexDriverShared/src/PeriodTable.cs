using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// Read the periodic table.
	/// </summary>
	public class PeriodTable
	{
		public class Element
		{
			private string symbol;
			private int atomicNumber;
			private string name;

			public string Symbol
			{
				get
				{
					return symbol;
				}
			}

			public string Name
			{
				get
				{
					return name;
				}
			}

			public int AtomicNumber
			{
				get
				{
					return atomicNumber;
				}
			}

			public Element(string _symbol, int _atomicNumber, string _name)
			{
				symbol = _symbol;
				atomicNumber = _atomicNumber;
				name = _name;
			}
		}

		protected List<Element> elements = new List<Element>();
		protected Dictionary<string,int> symbolIndex = new Dictionary<string,int>();
		protected bool loaded = false;

		protected void Load()
		{
			if(loaded)
				return;
			elements.Clear();
			symbolIndex.Clear();
			// Set before reading, so a failed or partial load is never retried, and the table
			// keeps whatever rows were read before the error.
			loaded = true;
			try
			{
                string PT = typeof(PeriodTable).Assembly.GetName().Name +".PT";
				Stream ptFile = typeof(PeriodTable).Assembly.GetManifestResourceStream(PT);
				if(ptFile != null)
				{
					string s1 = "\",";
					StreamReader reader = new StreamReader(ptFile);
					int index = 0;
					while(true)
					{
						string line = reader.ReadLine();
						if(line==null) break;
                        // Strips quotes and commas from both ends and turns tabs into spaces. An
                        // empty line ends the table, and lines starting with a space are skipped.
                        line = line.Trim(s1.ToCharArray()).Replace('\t', ' ');
						if(line.Length==0) break;
						if(line[0]!=' ')
						{
							string symbol = TextParser.GetNthWord(line, 0, ' ');
							int atomicNumber = TextParser.ToInt(TextParser.GetNthWord(line, 1, ' '));
							// Word 0 is the symbol, word 1 the atomic number, and word 4
							// the name.
							string name = TextParser.GetNthWord(line, 4, ' ');
							// Rows must be numbered 1, 2, 3 and so on. The first gap stops
							// loading, which keeps elements[n-1] holding number n.
							if(atomicNumber != (++index)) break;
							
							elements.Add(new Element(symbol, atomicNumber, name));
							// A duplicate symbol throws here, and the catch below ends loading.
							symbolIndex.Add(symbol, atomicNumber);
						}
					}
				}
			}
			catch(Exception e)
			{
				string ignore = e.Message;
			}
		}

		protected Element GetElementBySymbol(string symbol)
		{
			Load();
			// The string key uses the default case-sensitive comparer, so "c" does not find "C".
			if(!symbolIndex.ContainsKey(symbol))
			{
				return null;
			}
			return GetElement(symbolIndex[symbol]);
		}

		protected Element GetElementByAtomicNumber(int atomicNumber)
		{
			Load();
			// Valid numbers run from 1 to Count. Anything else gives null.
			if(atomicNumber < 1 || atomicNumber > elements.Count)
			{
				return null;				
			}
			else
			{
				return elements[atomicNumber-1];
			}
		}
		
		protected static PeriodTable gPeriodTable = new PeriodTable();

		//get the element which is one of H C N O and so on. The string cannot be the combination of several element,
		//i.e. GetElement("CN") is wrong.
		public static Element GetElement(string symbol)
		{
			return gPeriodTable.GetElementBySymbol(symbol);
		}

		//the atomic number starts at 1 and runs up to the number of elements in the table
		public static Element GetElement(int atomicNumber)
		{
			return gPeriodTable.GetElementByAtomicNumber(atomicNumber);
		}
	}
}

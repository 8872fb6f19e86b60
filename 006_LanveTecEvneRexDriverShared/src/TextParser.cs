/*
 * Static helpers for reading line-oriented text files. Numbers are converted leniently, so bad
 * input yields 0. Lines containing a substring are found in a StreamReader either from its current
 * position or after rewinding, and whitespace-separated words and numeric rows are pulled out of
 * those lines. ReadEqualValue chains SearchLine and GetNthWord to take the first word after '=' on
 * a matching line, and ReadMatrix repeats ParseDoubles over a block of rows ending at an empty
 * line. SearchLast works on the underlying stream, scanning backward in 1024-byte chunks and
 * leaving the reader at the last occurrence of a key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace LanveTec.EvneRex.DriverShared
{
	public class TextParser
	{
		#region Public and Private Methods

		public static string UnitChange(string v, double k)
		{
			return (ToDouble(v)*k).ToString("0.0000");
		}
		/// <summary>
		/// Null or unparsable input returns 0 instead of throwing, so a real 0 cannot be told apart
		/// from a failure; Convert uses the current culture.
		/// </summary>
		public static int ToInt(string s)
		{
			int ret = 0;
			try
			{
				if(s !=null) ret = Convert.ToInt32(s);
			}
			catch
			{
				ret = 0;
			}
			return ret;
		}
		public static double ToDouble(string s)
		{
			double ret = 0;
			try
			{
				if(s !=null) ret = Convert.ToDouble(s);
			}
			catch
			{
				ret = 0;
			}
			return ret;
		}
		public static bool SearchLine(System.IO.StreamReader sr, string key)
		{
			return SearchLine(sr, key, false);
		}

		public static bool SearchLine(System.IO.StreamReader sr, string key, bool fromHead)
		{
			string results = "";
			return SearchLine(sr, key, ref results, fromHead);
		}

		public static bool SearchLine(System.IO.StreamReader sr, string key, ref string results)
		{
			return SearchLine(sr, key, ref results, false);
		}

		/// <summary>
		/// Rewinding needs a seekable base stream, and DiscardBufferedData drops characters already
		/// buffered so reading truly restarts at the head. On a match the reader is left just after
		/// that line; otherwise it is at the end.
		/// </summary>
		public static bool SearchLine(System.IO.StreamReader sr, string key, ref string results, bool fromHead)
		{
			if(sr == null) return false;
			if(fromHead)
			{
				sr.BaseStream.Position = 0;
				sr.DiscardBufferedData() ;
			}
			bool found = false;
			while(sr.Peek() != -1)
			{
				if(SearchNextLine(sr, key, ref results))
				{
					found = true;
					break;
				}
			}
			return found;//without issuing a dialog
		}

		/// <summary>
		/// The match is a case-sensitive substring test on one line, and the line is consumed
		/// whether or not it matches.
		/// </summary>
		public static bool SearchNextLine(System.IO.StreamReader sr, string key, ref string results)//gets next line
		{
			string s = sr.ReadLine();
			if(s == null)
				return false;
			if(s.IndexOf(key) >= 0)
			{
				// Matches are appended, newline-separated, so a non-empty results passed in keeps
				// its earlier text.
				if(results !=null &&results.Length>0)results += "\n";
				results += s.Trim();
				return true;
			}
			return false;
		}

		public static string[] Split(string s)
		{
			return Split(s, ' ');
		}

		/// <summary>
		/// Runs of separators act as one break and leading or trailing separators are skipped, so "
		/// a  b " gives ["a","b"]; null, not an empty array, comes back for null, empty or
		/// separator-only input.
		/// </summary>
		public static string[] Split(string s, char separator)
		{
			if(s == null || s.Length == 0) return null;
			List<string> words = new List<string>();
			int pos = -1;
			for(int i = 0; i < s.Length; i++)
			{
				if(s[i] == separator)
				{
					if(pos != -1)
					{
						words.Add(s.Substring(pos, i-pos));
						pos = -1;
					}
				}
				else
				{
					if(pos == -1) pos = i;
				}
			}
			if(pos!=-1 && pos <= s.Length)//the last
				words.Add(s.Substring(pos));
			if(words.Count == 0) return null;
			return words.ToArray();
		}
		/// <summary>
		/// Returns where the next line starts, or -1 when this was the last line or the buffer ends
		/// right after its newline; a '\r' before '\n' is left out. Example: buf "ab\r\ncd" from 0
		/// finds '\n' at 3, length 3-0-1=2 gives "ab", returns 4; from 4 no '\n' is found, line is
		/// "cd", returns -1.
		/// </summary>
		public static int ReadALine(ref string buf, int startPos, ref string line)
		{
			int end = -1;
			for(int i = startPos; i < buf.Length; i++)
			{
				if(buf[i]=='\n')
				{
					end = i;
					break;
				}
			}
			if(end == -1)
				line = buf.Substring(startPos);
			else
			{
				int lineLength = end - startPos - (end > startPos && buf[end-1] == '\r'? 1:0);	
				line = buf.Substring(startPos, lineLength);
				end++;
				if(end >= buf.Length)end = -1;
			}
			return end;
		}
		public static string GetLastWord(string s, char separator)
		{
			int pos =  s.LastIndexOf(separator);
			if(pos >= 0)
				return s.Substring(pos+1);
			return s;
		}
		/// <summary>
		/// Words are split as in Split, so "a  b c" with index0 1 gives "b"; null when there are
		/// fewer than index0+1 words.
		/// </summary>
		public static string GetNthWord(string s, int index0, char separator = ' ')//0 based
		{
			int cnt = 0;
			int pos = -1;
			for(int i = 0; i < s.Length; i++)
			{
				if(s[i]==separator)
				{
					if(pos != -1)
					{
						if(index0 == cnt)
							return s.Substring(pos, i-pos);
						cnt++;
						pos = -1;
					}
				}
				else
				{
					if(pos == -1) pos = i;
				}
			}
			if(pos!=-1 && pos <= s.Length && (index0 == cnt))//the last
				return s.Substring(pos);
			return null;
		}
		public static string ReadEqualValue(StreamReader sr, string keyword)
		{
			return ReadEqualValue(sr, keyword, true);
		}
		/// <summary>
		/// Only the first matching line is used, and an '=' at position 0 is ignored. A line
		/// "Energy = -1.2 au" yields "-1.2"; no match or no '=' gives null.
		/// </summary>
		public static string ReadEqualValue(StreamReader sr, string keyword, bool fromHead)
		{
			string v = null;
			string rs = "";
			if(SearchLine(sr, keyword, ref rs, fromHead))
			{
				int pos = rs.IndexOf('=');
				if(pos > 0)
				{
					rs = rs.Substring(pos+1);
					v = GetNthWord(rs, 0,' ');
				}
			}
			return v;
		}
		/// <summary>
		/// Words that fail to parse are skipped and only parsed ones are counted, so values has one
		/// slot per word and trailing slots stay 0 when some were skipped.
		/// </summary>
		public static int ParseDoubles(string s, out double[] values)
		{
			int cnt = 0;
			values = null;
			string[] words = TextParser.Split(s, ' ');
			if(words == null || words.GetLength(0) == 0)return 0;
			int n = words.GetLength(0);
			values = new double[n];
			for(int i = 0; i < n; i++)
			{
				try
				{
					double val = Convert.ToDouble(words[i]);
					values[cnt++] = val;
				}
				catch//not double
				{
				}
			}
			return cnt;
		}
		/// <summary>
		/// Reads from the current position until an empty line or end of stream; each line is cut
		/// at lineStart and must hold exactly nCol numbers, else null. The result is flattened row
		/// by row, nCol times the row count long.
		/// </summary>
		public static double[] ReadMatrix(StreamReader sr, int lineStart, int nCol)
		{
			List<double> all = new List<double>();
			int nLine = 0;
			string line = sr.ReadLine();
			while(line != null && line.Length > 0)
			{
				nLine++;
				double[] vals;
				int n = TextParser.ParseDoubles(line.Substring(lineStart), out vals);
				if(nCol!=n)
				{
					return null;
				}
				
				all.AddRange(new ArraySegment<double>(vals, 0, n));
				line = sr.ReadLine();
			}
			
			if(all.Count != (nCol*nLine)) return null;
			return all.ToArray();
		}
		
		public static string ToShortPathName(string path)
		{
			return WinAPIs.ToShortPathName(path);
		}
		public static string ToLongPathName(string path)
		{
			return WinAPIs.ToLongPathName(path);
		}
		/// <summary>
		/// StringReader ends lines at "\n", "\r\n" or "\r"; null comes back when s has indx lines
		/// or fewer.
		/// </summary>
		public static string GetNthLine(string s, int indx)//0 based
		{
			if(s == null) return null;
			StringReader sr = new StringReader(s);
			for(int i = 0; i < indx; i++)
			{
				if(sr.ReadLine() ==null) return null;
			}
			return sr.ReadLine();
		}
		/// <summary>
		/// Each word is compared only up to its '=', so "a=1 b" contains "a"; the key is trimmed
		/// and case must match.
		/// </summary>
		public static bool ContainWord(string keywords, string key)
		{
			key = key.Trim();
			string[] words = TextParser.Split(keywords, ' ');
			if(words == null) return false;
			foreach(string s in words)
			{
				string s1 = s;
				int pos = s1.IndexOf('=');
				if(pos >=0)s1 = s1.Substring(0, pos);
				if(s1 == key) return true;

			}
			return false;
		}
		
		public static bool SearchLast(StreamReader sr, string key)
		{
			System.IO.Stream s = sr.BaseStream;
			if(s == null) return false;
			bool found = false;
			byte[] bf = new byte[1024];
			// Bytes are decoded as ASCII, so char offsets in pre equal byte offsets only for
			// single-byte text.
			System.Text.ASCIIEncoding encoder=new System.Text.ASCIIEncoding();
			string pre = null;
			long len = s.Length;
			while(len > 0)
			{
				int size = 1024;
				if(len - size < 0) size = Convert.ToInt32(len);
				len -= size;
				s.Position = len;
				int n = s.Read(bf, 0, size);
				pre = new string(encoder.GetChars(bf, 0, n)) + pre;
				int pos = pre.LastIndexOf(key);
				if(pos >= 0)
				{
					// pre always begins at offset len, so adding pos gives the key's byte offset
					// in the stream.
					len += pos;
					found = true;
					break;
				}
				// Keeps the first key.Length chars so a key straddling two chunks is still found
				// once the earlier chunk is prepended.
				pre = pre.Substring(0, Math.Min(key.Length, pre.Length));//prepare for next read
			}
			if(found)
			{
				// Discarding the buffer after moving the position makes the next ReadLine start
				// exactly at the key.
				s.Position = len ;
				sr.DiscardBufferedData() ;
			}
			return found;
		}
		public static int Find(byte[] s, int start, int end, byte c)
		{
			byte[] key = new byte[] {c};
			return Find(s, start, end, key);
		}
		public static int RFind(byte[] s, int start, int end, byte c)
		{
			byte[] key = new byte[] {c};
			return RFind(s, start, end, key);
		}
		/// <summary>
		/// end is the inclusive last index searched and the key must fit inside [start, end];
		/// returns the first match or -1.
		/// </summary>
		public static int Find(byte[] s, int start, int end, byte[] key)
		{
			for(int i = start; i <= end - (key.Length-1); i++)
			{
				if(s[i] == key[0])
				{
					bool same = true;
					for(int j = 1; j < key.Length; j++)
					{
						if(s[i+j] != key[j])
						{
							same = false;
							break;
						}
					}
					if(same) return i;
				}
			}
			return -1;
		}
		public static int RFind(byte[] s, int start, int end, byte[] key)
		{
			// Searches downward: start is the highest index the key may end at and end the lowest
			// index it may begin at.
			for(int i = start - (key.Length-1); i >= end; i--)
			{
				if(s[i] == key[0])
				{
					bool same = true;
					for(int j = 1; j < key.Length; j++)
					{
						if(s[i+j] != key[j])
						{
							same = false;
							break;
						}
					}
					if(same) return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Separators right after the key are skipped, so "size 12 mm" with key "size" gives "12";
		/// null when the key is missing or nothing follows it.
		/// </summary>
		public static string GetWordAfter(string s, string key, char separator)
		{
			string v = null;
			int pos = s.IndexOf(key) ;
			if(pos >= 0)
			{
				s = s.Substring(pos+ key.Length).TrimStart(new char[] {separator});
				if(s.Length > 0)
				{
					pos= s.IndexOf(separator);
					if(pos > 0)
					{
						v = s.Substring(0, pos);
					}
					else
					{
						v = s;
					}
				}
			}
			return v;
		}
		/// <summary>
		/// A parenthesized tail is split off and re-attached after the insertion. "6-31G(d)" with
		/// "+" sees '1' then 'G', so it gives "6-31+G(d)". When the last char is a digit, 'V' or
		/// 'v', or is not preceded by a digit, diffuse is appended instead.
		/// </summary>
		public static string InsertDiffuse(string basisset, string diffuse)
		{
			string newset = null;
			int parInd = basisset.IndexOf('(');
			if(parInd > 0)
			{
				newset = basisset.Substring(parInd);
				basisset = basisset.Substring(0,parInd);
			}
			
			if(basisset.Length <= 1)
				return basisset + diffuse + newset;
			if(Char.IsDigit(basisset[basisset.Length-2]) 
				&& !Char.IsDigit(basisset[basisset.Length-1])
				&& basisset[basisset.Length-1] != 'V' && basisset[basisset.Length-1] != 'v')
			{
				newset = basisset.Insert(basisset.Length-1, diffuse) + newset;
			}
			else
				newset = basisset + diffuse + newset;
			return newset;
		}
	

		#endregion //Public and Private Methods
	
		#region conversion constants
		public const double kEV_KCalMol = 23.06;
		public const double kHartree_KCalMol = 627.508955;
		public const double kBohrRadius = 0.52917715;
		public const string kHartrees = "Hartrees";
		public const string kKCal = "Kcal";
		public const string kKCalMol = "Kcal/Mol";
		#endregion //conversion constants
	}
}

/*
 * HalfFileStream opens files for reading while other processes may still read or write them, and
 * measures Position and Length from a movable StartPos. It also has static helpers that return a
 * fallback value instead of throwing. TReaderArgs gives subclasses an array of streams that Clean
 * closes and then drops, and it wraps any stream in an ASCII text reader or an ASCII binary
 * reader.
 */
using System;
using System.IO;
using System.Text;

namespace LanveTec.EvneRex.DriverShared
{
	public class HalfFileStream : FileStream
	{		
		public HalfFileStream(string file) : base(file,FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
		{
			
		}

		/// <summary>
		/// Returns null instead of throwing when the file cannot be opened, so callers must test
		/// the result before use.
		/// </summary>
		public static HalfFileStream OpenSharedFile(string file)
		{
			HalfFileStream hfs = null;
			try
			{
				hfs = new HalfFileStream(file);
			}
			catch(System.Exception e)
			{
				string str=e.Message;
				hfs = null;
			}

			return hfs;
		}

		/// <summary>
		/// Any error, such as a missing file, gives 0, so a result of 0 does not tell an empty file
		/// from an unreadable one.
		/// </summary>
		public static long GetFileLength(string file)
		{
			long len=0;
			
			try
			{
				len = new FileInfo(file).Length;
			}
			catch 
			{
                len = 0;
			}

			return len;
		}

		long startPos = 0;
		public long StartPos
		{
			get
			{
				return startPos;
			}
			set
			{
				startPos = value;
			}
		}
		
		/// <summary>
		/// Example: with StartPos 100, a base position of 150 reads as 50, and setting Position to
		/// 0 seeks to byte 100.
		/// </summary>
		public override long Position
		{
			get
			{
				return base.Position-startPos;
			}
			set
			{
				base.Position = value + startPos;
			}
		}

		public override long Length
		{
			get
			{
				return base.Length-startPos;
			}
		}

		/// <summary>
		/// Creates the directory when it is absent, then checks write access by creating and
		/// deleting a file with a unique name; any failure gives false.
		/// </summary>
		public static bool IsDirectoryWritable(string dirName)
		{
			if(!Directory.Exists(dirName))
			{
				try
				{
					Directory.CreateDirectory(dirName);
				}
				catch
				{
					return false;
				}
			}

			string tmpfile = null;
			try
			{
				tmpfile = Path.Combine(dirName,Guid.NewGuid().ToString()+".tmp");				
				var sw=new StreamWriter(tmpfile);
				sw.Close();

				File.Delete(tmpfile);                
			}
			catch
			{
				return false;
			}

			return true;
		}
	}

	public abstract class TReaderArgs
	{
		protected Stream[] streams = null;

		~TReaderArgs()
		{
			this.Clean();
		}

		/// <summary>
		/// Null entries are skipped and the array is set to null, so a second call does nothing.
		/// </summary>
		virtual public void Clean()
		{
			if(streams != null)
			{
				foreach(Stream s in streams)
				{
					if(s != null)
					{
						s.Close();
					}
				}
			}
			streams = null;
		}

		/// <summary>
		/// Both reader helpers return null for a null stream.
		/// </summary>
		static public StreamReader GetTextStream(Stream s)
		{
			if(s != null)
			{
				return new StreamReader(s,Encoding.ASCII);
			}
			return null;
		}

		static public BinaryReader GetBinaryStream(Stream s)
		{
			if(s != null)
			{
				return new BinaryReader(s,Encoding.ASCII);
			}
			return null;
		}
	}	
}

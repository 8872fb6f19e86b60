/*
 * Gives lazy reader access to up to four result files of one run: the output file is always
 * opened, and the grd, gpt and mgf files only when they exist. Each property wraps its stream slot
 * on first use and caches the reader until Clean clears it.
 */
using System.IO;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.MopacDriver
{
	public class ReaderArgs : TReaderArgs
	{
		StreamReader outStream;
		StreamReader grdStream;
		BinaryReader gptStream;
		StreamReader mgfStream;

		public ReaderArgs(string outFile, string gptFile, string grdFile, string mgfFile)
		{
			// Slot order is 0 out, 1 grd, 2 gpt, 3 mgf, which differs from the parameter order,
			// and the getters rely on it; a file that does not exist leaves its slot null.
			streams = new Stream[4];
			streams[0] = HalfFileStream.OpenSharedFile(outFile);
			if (File.Exists(grdFile))
				streams[1] = HalfFileStream.OpenSharedFile(grdFile);
			if (File.Exists(gptFile))
				streams[2] = HalfFileStream.OpenSharedFile(gptFile);
			if (File.Exists(mgfFile))
				streams[3] = HalfFileStream.OpenSharedFile(mgfFile);
		}

		public override void Clean()
		{
			outStream = null;
			grdStream = null;
			gptStream = null;
			mgfStream = null;

			base.Clean ();
		}

		public StreamReader OutStream
		{
			get 
			{
				if (outStream == null)
					outStream = GetTextStream(streams[0]);
				return outStream;
			}
		}

		public StreamReader GrdStream
		{
			get 
			{
				if (grdStream == null)
					grdStream = GetTextStream(streams[1]);
				return grdStream;
			}
		}

		public BinaryReader GptStream
		{
			get
			{
				if (gptStream == null)
					gptStream = GetBinaryStream(streams[2]);
				return gptStream;
			}
		}

		public StreamReader MgfStream
		{
			get 
			{
				if (mgfStream == null)
					mgfStream = GetTextStream(streams[3]);
				return mgfStream;
			}
		}
	}
}

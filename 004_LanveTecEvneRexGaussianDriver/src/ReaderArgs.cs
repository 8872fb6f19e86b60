using System.IO;
using LanveTec.EvneRex.DriverShared;

namespace LanveTec.EvneRex.GaussianDriver
{
	public class ReaderArgs: TReaderArgs
	{
		private StreamReader outStream;
		private StreamReader fchkStream;

		/// <summary>
		/// streams[0] holds the text output and streams[1] holds the checkpoint file; both are
		/// opened as shared files.
		/// </summary>
		public ReaderArgs(string outFile, string fchkFile) //Gaussian needs a second stream type
		{
			streams = new Stream[2];
			streams[0] = HalfFileStream.OpenSharedFile(outFile);
			streams[1] = HalfFileStream.OpenSharedFile(fchkFile);
		}

		public override void Clean()
		{
			// The cached readers are cleared before the base class cleans up, so a later get
			// builds new readers.
			outStream = null;
			fchkStream = null;
			base.Clean();
		}

		//not a simple pass trhough, the Gaussian driver needs a StreamReader not a stream.
		public StreamReader OutStream
		{
			// The reader is made once and reused, so each property's reads go on from where the
			// previous read stopped.
			get { if (outStream == null)
				{
					outStream = GetTextStream(streams[0]);
				}
				return outStream;}
		}

		public StreamReader FChkStream
		{
			get { if (fchkStream == null)
				{
					fchkStream = GetTextStream(streams[1]);
				}
				return fchkStream;}
		}
	}
}

/*
 * Gives a reader over a job's output file through one shared-mode stream, building the text reader
 * on first use and dropping it on Clean so that a later access builds a new one.
 */
using System;
using System.IO;
using LanveTec.EvneRex.DriverShared;
namespace LanveTec.EvneRex.GamessDriver
{
    public class ReaderArgs : TReaderArgs
    {
        StreamReader outStream;
        public ReaderArgs(String outFile)
        {
            this.streams = new System.IO.Stream[1];
            streams[0] = DriverShared.HalfFileStream.OpenSharedFile(outFile);
        }
        public override void Clean()
        {
            outStream = null;
            base.Clean();
        }

        public StreamReader OutStream
        {
            get
            {
                if (outStream == null)
                {
                    outStream = GetTextStream(streams[0]);
                }
                return outStream;
            }
        }
    }
}

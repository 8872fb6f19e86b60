/*
 * Reads an ASCII text file one line at a time through a 4096-byte buffer. LineReader reads forward
 * from the start and RLineReader reads backward from the end; both share BaseLineReader's key
 * search. Each refills the buffer in chunks of at most 2048 bytes and tracks its own file offset
 * in fsPosition. It sets fileStream.Position before every Read, so the stream's own position is
 * never relied on. Setting Position throws away buffered bytes, and GetRLineReader and
 * GetLineReader open the other-direction reader at the current offset on the same FileStream.
 */
using System;
using System.Text;

namespace LanveTec.EvneRex.DriverShared
{
        /// <summary>
        /// Abstract class for line reader
        /// </summary>
        public abstract class BaseLineReader
        {
                /// <summary>
                /// The buffer with maximum size of kBufferLen
                /// </summary>
                protected byte[] buffer = new byte[kBufferLen];
                /// <summary>
                /// kBufferLen: preset buffer size, Buffer is 4096 bytes
                /// </summary>
                protected const int kBufferLen = 4096;
                /// <summary>
                /// Position to read in the buffer, -1 means no more content in the buffer. 0 is normal position to read but it's beginning
                /// we don't know how the buffer ends
                /// </summary>
                protected int bufferEnd = -1;
                /// <summary>
                /// File offset where the next chunk is taken. For LineReader it is the byte after
                /// the buffered data; for RLineReader it is the last byte not yet fetched, falling
                /// to -1 once offset 0 is read.
                /// </summary>
                protected long fsPosition = -1;
                protected System.IO.FileStream fileStream;

                /// <summary>
                /// constructor
                /// </summary>
                public BaseLineReader(System.IO.FileStream fs)
                {
                        fileStream = fs;
                }

                /// <summary>
                /// Return the next line,  read from file or buffer, could return null if have no more data
                /// </summary>
                public abstract string ReadLine();
                /// <summary>
                /// Seek the line containing the key from the current position.
                /// </summary>
                public bool SearchLine(string key)
                {
                        string line = null;
                        // Lines are consumed up to and including the matching one. After a false
                        // result the reader has reached the end of its data.
                        return SearchLine(key, ref line);
                }

                /// <summary>
                /// Seek the line containing the key from the beginning of current position and return it.
                /// </summary>
                public bool SearchLine(string key, ref string line)
                {
                        string l;
                        do
                        {
                                l = ReadLine();
                                if (l == null)
                                        return false;
                        }
                        while (l.IndexOf(key) < 0);
                        line = l;
                        return true;
                }
                /// <summary>
                /// Read each line from the beginning of current position, stop searching if we hit a blank line beore
                /// we find the key
                /// </summary>
                public bool SearchLine(string key, ref string line, int stopOnBlankLine)
                {
                    string l;
                    do
                    {
                        l = ReadLine();
                        if (l == null)
                            return false;
                        // A positive stopOnBlankLine ends the search with false at the first empty
                        // line, which has already been consumed.
                        if (stopOnBlankLine > 0)
                            if (String.IsNullOrEmpty(l))
                                return false;
                    }
                    while (l.IndexOf(key) < 0);
                    line = l;
                    return true;
                }

                /// <summary>
                /// Return current position in the file
                /// </summary>
                public abstract long Position
                {
                        get;
                        set;
                }
                /// <summary>
                /// Length of the file
                /// </summary>
                public long Length
                {
                        get 
                        {
                                // -1 when there is no stream.
                                if (fileStream != null)
                                        return fileStream.Length;

                                return -1;
                        }
                }

                public System.IO.FileStream BaseStream
                {
                        get
                        {
                                return fileStream;
                        }
                }

                public abstract bool SearchLine(string key, bool frombeginning);
                public abstract bool SearchLine(string key, ref string line, bool frombeginning);
        }

        /// <summary>
        /// forward line reader
        /// </summary>
        public class LineReader : BaseLineReader
        {
                /// <summary>
                /// Constructor with file object
                /// </summary>
                public LineReader(System.IO.FileStream fs)
                        : base(fs)
                {
                        // bufferEnd 0 makes the first ReadLine fill the buffer from offset 0.
                        bufferEnd = 0;		//fill the buffer first;
                        fsPosition = 0;
                }

                public override long Position
                {
                        get
                        {
                                // Buffered bytes are the last bufferEnd bytes fetched, so this is
                                // the offset of the first unread byte. After reading "ab\r\n" from
                                // the 6-byte file "ab\r\ncd", fsPosition is 6 and bufferEnd is 2,
                                // giving 4.
                                if (fileStream != null)
                                        return fsPosition - bufferEnd;

                                return -1;
                        }
                        set
                        {
                                // Buffered data is dropped; the next ReadLine refills from the new
                                // offset.
                                fsPosition = value;
                                bufferEnd = 0;		//fill the buffer first;
                        }
                }

                public override bool SearchLine(string key, bool frombeginning)
                {
                        if (frombeginning)
                                Position = 0;
                        return SearchLine(key);
                }

                public override bool SearchLine(string key, ref string line, bool frombeginning)
                {
                        if (frombeginning)
                                Position = 0;
                        return SearchLine(key, ref line);
                }

                public RLineReader GetRLineReader()
                {
                        return new RLineReader(fileStream) { Position = Position };
                }

                private int ReadBuffer()
                {
                        // A refill happens only when the buffer is at most half full, so appending
                        // 2048 bytes never passes 4096.
                        if (bufferEnd > kBufferLen / 2)
                                return 0;
                        // Nothing is read at or past the end of the file.
                        if (fsPosition < 0 || fsPosition >= fileStream.Length)
                                return 0;

                        byte[] buf = new byte[kBufferLen / 2];
                        fileStream.Position = fsPosition;
                        int read = fileStream.Read(buf, 0, buf.Length);
                        fsPosition += read;
                        Array.Copy(buf, 0, buffer, bufferEnd, read);
                        bufferEnd += read;

                        return read;
                }

                public override string ReadLine()
                {
                        // With an empty buffer and no data left in the file, null signals the end.
                        if (bufferEnd <= 0)
                                if (ReadBuffer() == 0)
                                        return null;

                        // If no LF (0x0A) is among the buffered bytes, one more chunk is appended
                        // and the search continues only in the new bytes.
                        int new_line = TextParser.Find(buffer, 0, bufferEnd - 1, 0x0A);
                        if (new_line == -1)
                        {
                                int oldER = bufferEnd;
                                ReadBuffer();
                                new_line = TextParser.Find(buffer, oldER, bufferEnd - 1, 0x0A);
                        }

                        string s = null;
                        if (new_line >= 0)
                        {
                                // The line excludes the LF; the bytes after it are shifted to the
                                // front of the buffer.
                                s = System.Text.Encoding.ASCII.GetString(buffer, 0, new_line);
                                //remove the line and the 0x0A
                                int newbuffer_len = bufferEnd - (new_line + 1);
                                Array.Copy(buffer, new_line + 1, buffer, 0, newbuffer_len);
                                bufferEnd = newbuffer_len;
                        }
                        else if (bufferEnd > 0)
                        {	//last line
                                // Without an LF, the rest of the buffer is the file's final line.
                                s = System.Text.Encoding.ASCII.GetString(buffer, 0, bufferEnd);
                                bufferEnd = 0;
                        }
                        // A CRLF ending leaves a trailing CR, which is removed here. For
                        // "ab\r\ncd" the calls return "ab", then "cd", then null.
                        if (s != null && s.EndsWith("\r"))	//remove CR
                                return s.Substring(0, s.Length - 1);

                        return s;
                }
        }

        /// <summary>
        /// Reversed line allows reading the text lin reverse order.
        /// </summary>
        public class RLineReader : BaseLineReader
        {
                /// <summary>
                /// Constructor with file object
                /// </summary>
                public RLineReader(System.IO.FileStream fs)
                        : base(fs)
                {
                        // Reading starts from the file's last byte.
                        fsPosition = Length - 1;
                        bufferEnd = 0;		//fill the buffer first;
                }

                public override long Position
                {
                        get
                        {
                                if (fileStream == null)
                                        return -1;

                                // Buffered bytes occupy fsPosition+1 through fsPosition+bufferEnd,
                                // so this is the offset of the last unread byte. When everything
                                // has been read (fsPosition -1, bufferEnd 0), Length - 1 is
                                // returned instead.
                                if (fsPosition + bufferEnd >= 0)
                                        return fsPosition + bufferEnd;
                                else
                                        return Length - 1;
                        }
                        set
                        {
                                fsPosition = value;
                                bufferEnd = 0;		//fill the buffer first;
                        }
                }

                public override bool SearchLine(string key, bool frombeginning)
                {
                        // For this reader, "from beginning" means from the end of the file, where
                        // reverse reading begins.
                        if (frombeginning)
                                Position = Length - 1;
                        return SearchLine(key);
                }

                public override bool SearchLine(string key, ref string line, bool frombeginning)
                {
                        if (frombeginning)
                                Position = Length - 1;
                        return SearchLine(key, ref line);
                }

                public LineReader GetLineReader()
                {
                        return new LineReader(fileStream) { Position = Position };
                }

                private int ReadBuffer()
                {
                        if (bufferEnd > kBufferLen / 2)
                                return 0;	//probably an error, should have processed
                        if (fsPosition < 0 || fsPosition >= fileStream.Length)
                                return 0;

                        //read another buffer
                        int readLen = kBufferLen / 2;
                        // A chunk ends at fsPosition, and near the start only fsPosition+1 bytes
                        // remain. With fsPosition 99, the 100 bytes at offsets 0–99 are read and
                        // fsPosition becomes -1.
                        if (fsPosition < readLen)	//Last is the remainder
                                readLen = (int)fsPosition + 1;
                        byte[] buf = new byte[readLen];
                        fileStream.Position = fsPosition - (readLen - 1);
                        int read = fileStream.Read(buf, 0, readLen);
                        // Buffered bytes shift right by the amount read and the new chunk goes in
                        // front of them, so the buffer keeps file order.
                        fsPosition -= read;
                        //move buffer back
                        Array.Copy(buffer, 0, buffer, read, bufferEnd);
                        //insert new stuff to front
                        Array.Copy(buf, 0, buffer, 0, read);
                        bufferEnd += read;

                        return read;
                }

                public override string ReadLine()
                {
                        if (bufferEnd <= 0)
                                if (ReadBuffer() == 0)
                                        return null;
                        // The last LF in the buffer marks the start of the last unread line.
                        // Setting bufferEnd to its index drops both the line and the LF.
                        int new_line = TextParser.RFind(buffer, bufferEnd - 1, 0, 0x0A);
                        if (new_line == -1)
                        {
                                // With no LF among the buffered bytes, an earlier chunk is
                                // prepended and searched.
                                int Read = ReadBuffer();
                                new_line = TextParser.RFind(buffer, Read - 1, 0, 0x0A);
                        }

                        string s = null;
                        if (new_line >= 0)
                        {
                                s = System.Text.Encoding.ASCII.GetString(buffer, new_line + 1, bufferEnd - (new_line + 1));
                                bufferEnd = new_line;
                        }
                        else if (bufferEnd > 0)
                        {	//last line
                                // With no LF left, the remaining bytes are the file's first line.
                                // For "ab\ncd" the calls return "cd", then "ab", then null; a CR
                                // before an LF stays at the end of the returned line.
                                s = System.Text.Encoding.ASCII.GetString(buffer, 0, bufferEnd);
                                bufferEnd = 0;
                        }

                        return s;
                }
        }
}

/*
 * Wraps one text file path with a fixed encoding, which defaults to UTF-16 (Encoding.Unicode).
 * Each read opens and closes its own reader. AppendLine instead keeps one writer open across calls
 * until CloseWriter flushes and releases it, so a run of appends must end with CloseWriter.
 * WriteAll replaces the whole file and creates its folder first.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace App
{
    public class TextFile
    {
        private readonly Encoding myEncoding;
        private readonly string myPath;
        private StreamWriter myWriter;

        public TextFile(string path)
        {
            this.myPath = path;
            this.myEncoding = System.Text.Encoding.Unicode;
        }

        public TextFile(string path, Encoding encoding)
        {
            this.myPath = path;
            this.myEncoding = encoding;
        }

        public bool FileExists() => System.IO.File.Exists(this.myPath);

        public string ReadAll()
        {
            System.IO.StreamReader reader = null;
            try
            {
                reader = new System.IO.StreamReader(this.myPath, this.myEncoding);
                return reader.ReadToEnd();
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Calls handler once per line in file order, with line terminators stripped.
        /// </summary>
        public void ReadLines(Audio.StringHandler handler)
        {
            System.IO.StreamReader reader = null;
            try
            {
                reader = new System.IO.StreamReader(this.myPath, this.myEncoding);
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line != null)
                        handler(line);
                }
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Ignores the encoding given at construction and reads with the one passed in, for a
        /// one-off decode.
        /// </summary>
        public string ReadAllWithEncoding(Encoding encoding)
        {
            System.IO.StreamReader reader = null;
            try
            {
                reader = new System.IO.StreamReader(this.myPath, encoding);
                return reader.ReadToEnd();
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        public void AppendLine(string line)
        {
            // The writer is opened lazily in append mode on the first call and then reused, so
            // existing content is kept and later calls add to the same stream.
            if (this.myWriter == null)
                this.myWriter = new System.IO.StreamWriter(this.myPath, true, this.myEncoding);
            this.myWriter.WriteLine(line);
        }

        public void CloseWriter()
        {
            if (this.myWriter == null)
                return;
            this.myWriter.Flush();
            this.myWriter.Close();
            // Clearing the field lets a later AppendLine open a fresh writer instead of using the
            // closed one.
            this.myWriter = null;
        }

        public void WriteAll(string text)
        {
            string directoryName = FileExplorerLauncher.getDirectoryName(this.myPath);
            // A null directory name stops the write with a ParseException before anything on disk
            // is touched.
            if (directoryName == null)
                throw new ParseException("directoryName == null");
            System.IO.StreamWriter writer = null;
            try
            {
                // Any missing folders on the path are created first; the false passed below
                // truncates an existing file.
                Directory.CreateDirectory(directoryName);
                writer = new System.IO.StreamWriter(this.myPath, false, this.myEncoding);
                writer.Write(text);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }
    }
}

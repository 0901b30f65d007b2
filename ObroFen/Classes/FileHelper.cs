/*
 * Reads and writes one file whose full path is the directory string joined directly to the file
 * name, and records failures in LastError instead of throwing from the read and stream methods.
 * Correspondence text is stored wrapped in double quotes with CRLF line breaks, and
 * SaveCorrTextFile and GetCorrTextFileContents convert between that stored form and LF-only text.
 * The stream methods move whole files into and out of memory, and ReadFileToStream also records a
 * MIME type guessed from the file name. LastError is never reset after construction, so a
 * non-empty value may come from an earlier call on the same instance.
 */
using System.IO;
using System.Web;

namespace ObroFen.Classes
{
    public class FileHelper
    {
        /// <summary>
        /// Joined to the name with no separator added, so it must end in a backslash: "Mail\\" +
        /// "12P001.txt" gives "Mail\\12P001.txt", while "Mail" would give "Mail12P001.txt".
        /// </summary>
        private readonly string _filePath;
        private readonly string _fileName;

        public FileHelper(string filePath, string fileName)
        {
            _filePath = filePath;
            _fileName = fileName;
            // Both start empty so callers can treat LastError.Length == 0 as success, which is how
            // CopyEmailAttachments checks a read.
            LastError = "";
            LastFileMimeType = "";
        }

        public bool FileExists()
        {
            return File.Exists(_filePath + _fileName);
        }

        /// <summary>
        /// Reads a correspondence text file for use by callers. Wrapping double quotes are stripped and CRLF
        /// pairs become single LF, which reverses what SaveCorrTextFile writes. On a missing file
        /// it returns an empty string and sets LastError.
        /// </summary>
        public string GetCorrTextFileContents()
        {
            string result = "";

            if (FileExists())
            {
                result = File.ReadAllText(_filePath + _fileName);
                // Only the wrapping quotes are removed, so quotes inside the text are kept.
                if (result.StartsWith("\""))
                {
                    result = result.Substring(1);
                }

                if (result.EndsWith("\""))
                {
                    result = result.Substring(0, result.Length - 1);
                }
                char ch1 = '\r';
                char ch2 = '\n';
                string strEnv = ch1.ToString() + ch2.ToString();
                // "a\r\nb" becomes "a\nb"; a lone \r is left as it is.
                result = result.Replace(strEnv, "\n");
            }
            else
            {
                LastError = "File not found: " + _filePath + _fileName;
            }

            return result;
        }

        /// <summary>
        /// Adds a leading or trailing quote only where one is missing and expands every LF to CRLF,
        /// so "hi\nthere" is written as "\"hi\r\nthere\"". Empty input is written as two quote
        /// characters, which GetCorrTextFileContents reads back as an empty string: stripping the
        /// first quote leaves "\"", and stripping the last leaves "".
        /// </summary>
        public void SaveCorrTextFile(string fileContents)
        {
            if (fileContents.Length > 0)
            {
                if (fileContents[0].ToString() != "\"")
                {
                    fileContents = "\"" + fileContents;
                }

                if (fileContents[fileContents.Length - 1].ToString() != "\"")
                {
                    fileContents += "\"";
                }

                char ch1 = '\r';
                char ch2 = '\n';
                string strEnv = ch1.ToString() + ch2.ToString();
                fileContents = fileContents.Replace("\n", strEnv);
            }
            else
            {
                fileContents = "\"\"";
            }

            // Replaces any existing file. Exceptions are not caught here, unlike in the stream
            // methods, so they reach the caller.
            File.WriteAllText(_filePath + _fileName, fileContents);
        }

        /// <summary>
        /// Always returns a stream, which is empty when the file is missing or can't be read, so
        /// callers must check LastError to tell an empty file from a failure. The MIME type is set
        /// before the read is attempted, so it is updated even when the read fails.
        /// </summary>
        public MemoryStream ReadFileToStream()
        {
            MemoryStream stream = new MemoryStream();

            if (FileExists())
            {
                LastFileMimeType = MimeMapping.GetMimeMapping(_fileName);

                try
                {
                    stream = new MemoryStream(File.ReadAllBytes(_filePath + _fileName));
                }
                catch (System.Exception ex)
                {
                    LastError = "Error opening file: " + _filePath + _fileName + "; Error Message: " + ex.Message;
                }
            }
            else
            {
                LastError = "File not found: " + _filePath + _fileName;
            }

            return stream;
        }

        /// <summary>
        /// The existing file is deleted first because FileMode.OpenOrCreate does not truncate, and
        /// bytes from a longer old file would otherwise remain after the copy. The input must be
        /// seekable because Position is reset to 0. Any exception from this point, including one
        /// from a non-seekable stream, is recorded in LastError rather than thrown.
        /// </summary>
        public void WriteStreamToFile(Stream inputStream)
        {
            if (FileExists())
            {
                File.Delete(_filePath + _fileName);
            }

            try
            {
                FileStream fileStream = new FileStream(_filePath + _fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                inputStream.Position = 0;
                inputStream.CopyTo(fileStream);
                fileStream.Flush();
                fileStream.Close();
            }
            catch (System.Exception ex)
            {
                LastError = "Error saving file: " + ex.Message;
            }
        }

        public string LastError { get; set; }
        public string LastFileMimeType { get; set; }

    }
}

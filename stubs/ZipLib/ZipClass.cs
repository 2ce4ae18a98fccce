// Stand-in for the framework's SelsaRo.U8.Framework.ZipLib (ZipClass), which is not available here.
// The members the file manager calls, handing the work on to the SharpZipLib package (zip, with the
// optional password as zip encryption).
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace SelsaRo.U8.Framework.ZipLib
{
    public class ZipClass
    {
        /// <summary>One entry to compress: its name in the archive and the stream its bytes come from.</summary>
        public struct StreamContent
        {
            public string FileName;
            public Stream InPutStream;
        }

        /// <summary>What an archive holds: the names of its file entries.</summary>
        public struct ZipHeadContent
        {
            public string[] FileNames;
        }

        /// <summary>The archive's password; null or empty for none.</summary>
        public string Password { get; set; }

        /// <summary>Writes the streams into a new zip file, one entry each; the streams stay open.</summary>
        public void Compression(StreamContent[] streams, string zipFile)
        {
            using (var zip = new ZipOutputStream(File.Create(zipFile)))
            {
                if (!string.IsNullOrEmpty(Password))
                    zip.Password = Password;
                foreach (StreamContent content in streams)
                {
                    zip.PutNextEntry(new ZipEntry(ZipEntry.CleanName(content.FileName)));
                    content.InPutStream.CopyTo(zip);
                    zip.CloseEntry();
                }
            }
        }

        /// <summary>Extracts every entry of the zip file into the folder, replacing files of the same name.</summary>
        public void DeCompression(string zipFile, string targetDir)
        {
            new FastZip { Password = string.IsNullOrEmpty(Password) ? null : Password }
                .ExtractZip(zipFile, targetDir, FastZip.Overwrite.Always, null, null, null, true);
        }

        /// <summary>The names of the file entries of the zip file.</summary>
        public ZipHeadContent ViewZipEntry(string zipFile)
        {
            var names = new List<string>();
            using (var zip = new ZipFile(zipFile))
            {
                foreach (ZipEntry entry in zip)
                    if (entry.IsFile)
                        names.Add(entry.Name);
            }
            return new ZipHeadContent { FileNames = names.ToArray() };
        }
    }
}

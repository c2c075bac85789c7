using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Ionic.Zip;

namespace VALVOLIX.Common.Helpers
{
    /// <summary>
    /// Распаковка zip-архивов наборов правил.
    /// </summary>
    public static class ZipHelper
    {
        public static void Unpack(string zipFilePath, string folderPath)
        {
            using (var zip = ZipFile.Read(zipFilePath))
            {
                // Files already in the folder are overwritten without notice.
                zip.ExtractAll(folderPath, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        public static void Unpack(byte[] zipData, string folderPath)
        {
            using (var zip = ZipFile.Read(new MemoryStream(zipData)))
            {
                zip.ExtractAll(folderPath, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        /// <summary>
        /// The files whose entry name (lower-cased when lowerCaseNames) matches fileNameRegex, by entry name.
        /// </summary>
        public static Dictionary<string, byte[]> UnpackFiles(byte[] zipData, bool lowerCaseNames, Regex fileNameRegex)
        {
            var result = new Dictionary<string, byte[]>();
            using (var zip = ZipFile.Read(new MemoryStream(zipData)))
            {
                foreach (var entry in zip.Entries)
                {
                    var name = lowerCaseNames ? entry.FileName.ToLowerInvariant() : entry.FileName;
                    // When lowerCaseNames is set, the regex sees the lower-cased name, so an
                    // upper-case pattern cannot match.
                    if (entry.IsDirectory || !fileNameRegex.IsMatch(name)) continue;
                    using (var stream = new MemoryStream())
                    {
                        entry.Extract(stream);
                        // Entries whose names become equal after lower-casing overwrite each
                        // other; the later entry wins.
                        result[name] = stream.ToArray();
                    }
                }
            }
            return result;
        }
    }
}

using System;
using System.IO;

namespace Helpers.Utils.IO
{
    public static class FileSystemTools
    {
        /// <summary>
        /// A new random path under the temp folder; nothing is created.
        /// </summary>
        public static string GenerateRandomPathInTempFolder()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Creates a new random folder under the temp folder and returns its path.
        /// </summary>
        public static string CreateRandomTempSubfolder()
        {
            return Directory.CreateDirectory(GenerateRandomPathInTempFolder()).FullName;
        }
    }
}

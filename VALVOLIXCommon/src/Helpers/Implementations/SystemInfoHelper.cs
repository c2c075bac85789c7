using System;

namespace VALVOLIX.Common.Helpers.Implementations
{
    public static class SystemInfoHelper
    {
        /// <summary>
        /// Название и версия операционной системы.
        /// </summary>
        public static string GetOperationSystemName()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}

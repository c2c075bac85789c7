/*
 * Rewrites an install or uninstall log line into name, publisher and version fields. It returns
 * empty for a blank log or when the UTF-8 size exceeds lastSize.
 */
using System.Text;

namespace VALVOLIX.Common.Convertors
{
    public class InstallAppConverter
    {
        public static string Create(string log, int lastSize)
        {
            if (string.IsNullOrWhiteSpace(log))
            {
                return string.Empty;
            }

            // "uninstall app:" is replaced first, because otherwise its "install app:" part would
            // match and leave "un" behind.
            log = log.Replace("uninstall app:", " LantevanVALVOLIXSoftName=").Replace("install app:", " LantevanVALVOLIXSoftName=");
            log = log.Replace("vendor:", "LantevanVALVOLIXSoftPublisher=").Replace("ver:", "LantevanVALVOLIXSoftVersion= ").Replace("'", string.Empty);

            return Encoding.UTF8.GetByteCount(log) <= lastSize ? log : string.Empty;
        }
    }
}

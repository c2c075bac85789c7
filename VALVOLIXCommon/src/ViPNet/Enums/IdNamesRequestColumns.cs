/*
 * Numbers four request column ids from 1 to 4.
 */
namespace VALVOLIX.Common.ViPNet.Enums
{
    public enum IdNamesRequestColumns
    {
        SGIDNAMES_ID = 1,
        SGIDNAMES_GREEN = 2,
        SGIDNAMES_FORWARDIP = 3,
        SGIDNAMES_WANTED = 4
    }
}

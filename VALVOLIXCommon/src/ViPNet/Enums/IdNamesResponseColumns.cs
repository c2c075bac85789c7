/*
 * Numbers the response column ids, with 1 to 5 consecutive and the rest running from 12 to 24.
 */
namespace VALVOLIX.Common.ViPNet.Enums
{
    public enum IdNamesResponseColumns
    {
        GIDNAMES_ID = 1,
        GIDNAMES_NAME = 2,
        GIDNAMES_IPLIST = 3,
        GIDNAMES_ISSERVER = 4,
        GIDNAMES_TASKLIST = 5,
        /// <summary>
        /// Numbering jumps from 5 to 12, so values 6 to 11 match no member of this enum.
        /// </summary>
        GIDNAMES_PERMLIST = 12,
        GIDNAMES_GROUPLIST = 13,
        GIDNAMES_DESCRIPTION = 14,
        GIDNAMES_SOUNDNOTIFY = 15,
        GIDNAMES_SOUNDSTATES = 16,
        GIDNAMES_VISUALNOTIFY = 17,
        GIDNAMES_VISUALSTATES = 18,
        GIDNAMES_PVER = 19,
        GIDNAMES_DEMVER = 20,
        GIDNAMES_DRVVER = 21,
        GIDNAMES_OSVER = 22,
        GIDNAMES_USERACT = 23,
        GIDNAMES_MODE = 24
    }
}

/*
 * Declares bit-flag options for alerts and context matching, plus field-type values.
 */
namespace VALVOLIX.Analyzer.DataContracts
{
    using System;

    [Flags]
    public enum AlertOptions
    {
        DO_FTS = 0x0001,
        DO_MAILALERT = 0x0002,
        DO_LOGALERT = 0x0004,
        NO_AR = 0x0008,
        NO_ALERT = 0x0010,
        DO_OVERWRITE = 0x0020,
        DO_PACKETINFO = 0x0040,
        /// <summary>
        /// The bit 0x0080 is left unused between DO_PACKETINFO and DO_EXTRAINFO.
        /// </summary>
        DO_EXTRAINFO = 0x0100,
        SAME_EXTRAINFO = 0x0200
    }

    [Flags]
    public enum ContextOptions
    {
        SAME_USER = 0x0001,
        SAME_SRCIP = 0x0002,
        SAME_ID = 0x0004,
        SAME_LOCATION = 0x0008,
        DIFFERENT_URL = 0x0010,
        SAME_SRCPORT = 0x0020,
        SAME_DSTPORT = 0x0040,
        SAME_DODIFF = 0x0100,

        /// <summary>
        /// Each NOT_SAME value is 0x0FFF with one bit cleared, so ANDing with it removes that bit;
        /// for example, 0x0FFE lacks SAME_USER. NOT_SAME_AGENT clears 0x0008, which is
        /// SAME_LOCATION's bit.
        /// </summary>
        NOT_SAME_USER = 0x0FFE,

        NOT_SAME_SRCIP = 0x0FFD,

        NOT_SAME_ID = 0x0FFB,
        NOT_SAME_AGENT = 0x0FF7,
    }

    [Flags]
    public enum FtsValues
    {
        /// <summary>
        /// These values are decimal rather than single bits: 1000 | 100 gives 1004, not 1100.
        /// </summary>
        FTS_NO = 0,
        FTS_NAME = 1000, 
        FTS_SRCUSER = 2000,   // SRC-USER option 
        FTS_DSTUSER = 4000,    // DST-USER option
        FTS_SRCIP = 100, 
        FTS_DSTIP = 200,
        FTS_LOCATION = 400,
        FTS_ID = 10,      
        FTS_DATA = 20,
        FTS_SYSTEMNAME = 40,
        FTS_DONE = 10000 
    }
}

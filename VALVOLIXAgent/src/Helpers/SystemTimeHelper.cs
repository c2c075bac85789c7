namespace VALVOLIX.Agent.Helpers
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    using NLog;

    /// <summary>
    /// Помощник для работы с системным временем.
    /// </summary>
    public static class SystemTimeHelper
    {
        #region Static Fields

        /// <summary>
        /// Логгер.
        /// </summary>
        private static readonly Logger log = LogManager.GetLogger(typeof(SystemTimeHelper).ToString());
        #endregion

        #region Class Methods

        /// <summary>
        /// Выставить системное время.
        /// </summary>
        /// <param name="date">Время.</param>
        public static void SetSystemTime(DateTime date)
        {
            // The kernel32 SetSystemTime call takes UTC, so the local offset is removed first.
            date -= TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            // If the difference from DateTime.UtcNow is under 30 seconds, the clock is left as it is.
            if (Math.Abs((DateTime.UtcNow - date).TotalSeconds) < 30)
            {
                return;
            }

            try
            {
                var oldTime = DateTime.Now;
                // The field order of SystemTime must match the Win32 SYSTEMTIME layout, because
                // the struct is passed by ref. wMilliseconds stays 0, so the new time lands on a
                // whole second.
                var serverTime = new SystemTime
                {
                    wYear = (ushort)date.Year,
                    wMonth = (ushort)date.Month,
                    wDayOfWeek = (ushort)date.DayOfWeek,
                    wDay = (ushort)date.Day,
                    wHour = (ushort)date.Hour,
                    wMinute = (ushort)date.Minute,
                    wSecond = (ushort)date.Second
                };

                // A zero return means the clock was not set; the error goes to the catch below.
                if (SetSystemTime(ref serverTime) == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                log.Info(
                    "Agent time synchronized with server. Old agent time: {0} {1}. Server time: {2} {3}",
                    oldTime.ToShortDateString(),
                    oldTime.ToLongTimeString(),
                    date.ToShortDateString(),
                    date.ToLongTimeString());
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Устанавливает текущую дату и время.
        /// </summary>
        /// <param name="lpSystemTime">Новые дата и время.</param>
        /// <returns>
        /// If the function succeeds, the return value is nonzero.
        /// If the function fails, the return value is zero.
        /// </returns>
        [DllImport("kernel32.dll", EntryPoint = "SetSystemTime", SetLastError = true)]
        private static extern uint SetSystemTime(ref SystemTime lpSystemTime);

        #endregion

        #region Nested Types

        /// <summary>
        /// Системное время.
        /// </summary>
        private struct SystemTime
        {
            #region Fields

            /// <summary>
            /// Год.
            /// </summary>
            public ushort wYear;

            /// <summary>
            /// Месяц.
            /// </summary>
            public ushort wMonth;

            /// <summary>
            /// День недели.
            /// </summary>
            public ushort wDayOfWeek;

            /// <summary>
            /// День.
            /// </summary>
            public ushort wDay;

            /// <summary>
            /// Час.
            /// </summary>
            public ushort wHour;

            /// <summary>
            /// Минута.
            /// </summary>
            public ushort wMinute;

            /// <summary>
            /// Секунда.
            /// </summary>
            public ushort wSecond;

            /// <summary>
            /// Миллисекунды.
            /// </summary>
            public ushort wMilliseconds;

            #endregion
        }

        #endregion
    }
}

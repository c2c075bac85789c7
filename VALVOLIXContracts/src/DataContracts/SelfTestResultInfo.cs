/*
 * One self-test run: its id, date, log text and result string.
 */
using System;

namespace VALVOLIX.Contracts.DataContracts
{
    public class SelfTestResultInfo
    {
        public DateTime Date { get; set; }
        public int Id { get; set; }
        public string Log { get; set; }
        public string Result { get; set; }
    }
}

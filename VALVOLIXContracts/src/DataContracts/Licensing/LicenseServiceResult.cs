/*
 * Outcome of a license service call: an optional code, the license data and a message text.
 */
namespace VALVOLIX.Contracts.DataContracts.Licensing
{
    public class LicenseServiceResult
    {
        public int? Code { get; set; }

        public LicenseInformation LicenseInformation { get; set; }

        public string Message { get; set; }
    }
}

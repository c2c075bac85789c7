/*
 * Groups the strings that identify a registration: computer code, product, registration code,
 * serial number and version.
 */
namespace VALVOLIX.Contracts.DataContracts.Licensing
{
    public sealed class RegistrationData
    {
        public string ComputerCode { get; set; }

        public string Product { get; set; }

        public string RegistrationCode { get; set; }

        public string SerialNumber { get; set; }

        public string Version { get; set; }
    }
}

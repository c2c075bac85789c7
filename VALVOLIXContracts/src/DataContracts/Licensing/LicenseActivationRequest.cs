/*
 * Activation input: raw license bytes in Data, plus a Path string.
 */
namespace VALVOLIX.Contracts.DataContracts.Licensing
{
    public class LicenseActivationRequest
    {
        public byte[] Data { get; set; }

        public string Path { get; set; }
    }
}

using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// Request to create a file of Size bytes. Size is an int, so the largest size is int.MaxValue,
    /// just under 2 GiB.
    /// </summary>
    [DataContract]
    public class CreateFileRequest
    {
        /// <summary>
        /// Полное имя создаваемого файла
        /// </summary>
        [DataMember(Name = "fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// Перезаписать существующий файл
        /// </summary>
        [DataMember(Name = "forceOverwrite")]
        public bool ForceOverwrite { get; set; }

        /// <summary>
        /// Необходимый размер создаваемого файла в байтах
        /// </summary>
        [DataMember(Name = "sizeInBytes")]
        public int Size { get; set; }
    }
}

using System.Runtime.Serialization;

namespace VALVOLIX.Contracts.DataContracts.IdsMc
{
    /// <summary>
    /// One write at Offset into a file.
    /// </summary>
    [DataContract]
    public class WriteToFileRequest
    {
        /// <summary>
        /// Данные для записи в файл
        /// </summary>
        [DataMember(Name = "data")]
        public byte[] Data { get; set; }

        /// <summary>
        /// Полное имя записываемого файла
        /// </summary>
        [DataMember(Name = "fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// Смещение от начала файла в байтах
        /// </summary>
        [DataMember(Name = "offset")]
        public int Offset { get; set; }

        /// <summary>
        /// Необходимый размер записываемого файла в байтах
        /// </summary>
        [DataMember(Name = "sizeInBytes")]
        public int Size { get; set; }
    }
}

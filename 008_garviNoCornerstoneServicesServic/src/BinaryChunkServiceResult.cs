/*
 * Carries one chunk of a binary download: its bytes, its chunk number, and whether it is the final
 * chunk.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class BinaryChunkServiceResult : ServiceResult
    {
        [DataMember(IsRequired = true)]
        public bool IsLastChunk { get; set; }

        [DataMember(IsRequired = true)]
        public int ChunkNumber { get; set; }

        [DataMember(IsRequired = true)]
        public byte[] ChunkData { get; set; }
    }
}

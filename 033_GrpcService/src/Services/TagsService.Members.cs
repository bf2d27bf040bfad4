namespace GrpcService.Services
{
    /// <summary>
    /// Members the TagsService pieces use and none declares: the chunk buffers of the tag
    /// name transfers and the reader of the tag picker feeder transfer.
    /// </summary>
    public partial class TagsService
    {
        private static byte[] allTagsNameBuffer;

        private static byte[] tagsNameTypeBuffer;

        /// <summary>
        /// The next chunk of the feeder items InitializeRetrieveFeederItems serialized, after a
        /// two-byte big-endian length; null when nothing is left (as the other transfers frame theirs).
        /// </summary>
        private byte[] ReadFrameBuffer()
        {
            if (responseBufferOne == null)
                return null;
            if (responseBytesOne == null)
                responseBytesOne = new byte[16384];
            int count = responseBufferOne.Read(responseBytesOne, 2, responseBytesOne.Length - 2);
            if (count <= 0)
                return null;
            responseBytesOne[0] = (byte)((count & 0xFF00) >> 8);
            responseBytesOne[1] = (byte)(count & 0xFF);
            return responseBytesOne;
        }
    }
}

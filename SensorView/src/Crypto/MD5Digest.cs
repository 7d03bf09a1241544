using System.IO;
using System.Security.Cryptography;

namespace SensorView.Crypto
{
    /// <summary>
    /// An incremental MD5 digest: bytes are fed one at a time and DoFinal writes the 16-byte
    /// digest. The hashing itself is done by System.Security.Cryptography.MD5.
    /// </summary>
    public class MD5Digest
    {
        private const int DigestLength = 16;
        private MemoryStream _data = new MemoryStream();

        public void Reset()
        {
            _data = new MemoryStream();
        }

        public void Update(byte input)
        {
            _data.WriteByte(input);
        }

        public int GetDigestSize()
        {
            return DigestLength;
        }

        /// <summary>
        /// Writes the digest at output[offset] and resets the digest for new input.
        /// </summary>
        public int DoFinal(byte[] output, int offset)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(_data.ToArray());
                hash.CopyTo(output, offset);
            }

            Reset();
            return DigestLength;
        }
    }
}

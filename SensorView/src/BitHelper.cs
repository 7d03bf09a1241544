/*
 * Static byte and bit utilities: hex text to and from bytes, a complemented XOR checksum written
 * after a byte range, a CRC-16 over streams or chunked segments, an MD5 hex digest, and
 * conversions between bitmasks, BitArrays and bytes. The methods share no state. Every public CRC
 * overload funnels into one private routine that carries the running CRC by reference, so the same
 * bytes give the same value whether passed as one array, as several segments or as a stream read
 * in 128-byte chunks. Hex output is uppercase except for the MD5 digest, which is lowered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SensorView.Crypto;

namespace SensorView
{
    public static class BitHelper
    {
        /// <summary>
        /// Default polynomial for every CalcCrc16 overload; the routine processes bits most
        /// significant first, starts from zero and applies no final XOR.
        /// </summary>
        public const ushort Crc16AnsiPolynomial = 0x8005;

        public static bool IsHex(string data)
        {
            // Accepts the empty string and strings of any length, odd included; \A and \z anchor
            // the whole string, so a trailing newline is rejected, and null gives false rather
            // than throwing.
            return data != null && Regex.IsMatch(data, @"\A[0-9A-Fa-f]*\z");
        }
        
        /// <summary>
        /// Expects an even-length hex string and allocates Length / 2 bytes; with an odd length the
        /// second character read in the loop runs past the end of the string.
        /// </summary>
        public static byte[] HexToBytes(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            HexToBytes(hex, bytes, 0);
            return bytes;
        }

        /// <summary>
        /// Writes hex.Length / 2 bytes into bytes starting at offset; the caller sizes the array,
        /// and only the array's own bounds are enforced.
        /// </summary>
        public static void HexToBytes(string hex, byte[] bytes, int offset)
        {
            // Digit lookup indexed by the uppercased character's code minus 48; input must pass
            // IsHex, since other characters can fall outside the table and throw.
            int[] val = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0, 0, 0, 0, 0, 0, 0, 10, 11, 12, 13, 14, 15 };

            hex = hex.ToUpper();
            var ix = 0;
            for (var i = 0; i < hex.Length; )
            {
                var v1 = val[hex[i++] - 48];
                var v2 = val[hex[i++] - 48];
                // High nibble first, so "A5" gives (10 << 4) | 5 = 0xA5.
                bytes[offset + ix++] = (byte)((v1 << 4) | v2);
            }
        }

        public static string BytesToHex(byte[] bytes)
        {
            return BytesToHex(bytes, 0, bytes.Length, string.Empty);
        }

        public static string BytesToHex(byte[] bytes, int ixStart)
        {
            // Converts from ixStart to the end of the array.
            return BytesToHex(bytes, ixStart, bytes.Length - ixStart);
        }

        public static string BytesToHex(byte[] bytes, int ixStart, int byteLen)
        {
            return BytesToHex(bytes, ixStart, byteLen, string.Empty);
        }

        public static string BytesToHex(byte[] bytes, string separator)
        {
            return BytesToHex(bytes, 0, bytes.Length, separator);
        }

        public static string BytesToHex(byte[] bytes, int ixStart, int byteLen, string separator)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < byteLen; i++)
            {
                // Format item 1 puts the separator before every byte after the first, so {0x0A,
                // 0xFF} with "-" gives "0A-FF", and a zero byteLen gives an empty string.
                sb.AppendFormat(i == 0 ? @"{0:X2}" : @"{1}{0:X2}", bytes[ixStart + i], separator);
            }

            return sb.ToString();
        }

        /// <summary>
        /// XORs the bytes at even offsets of the range into hi and those at odd offsets into lo,
        /// then complements both; for {1, 2, 3} hi is ~(1 ^ 3) = 0xFD and lo is ~2 = 0xFD, and a
        /// zero length gives 0xFF for both.
        /// </summary>
        public static void Checksum(IList<byte> bytes, int index, int length, out byte hi, out byte lo)
        {
            hi = 0;
            lo = 0;

            for (var a = index; a < index + length; a += 2)
            {
                hi = (byte)(hi ^ bytes[a]);
                // With an odd length the last byte has no partner, so it goes only into hi.
                if (a + 1 < (index + length))
                {
                    lo = (byte)(lo ^ bytes[a + 1]);
                }
            }

            hi = (byte)~hi;
            lo = (byte)~lo;
        }

        /// <summary>
        /// Stores the two checksum bytes, hi first, directly after the range, so bytes needs at
        /// least index + length + 2 elements.
        /// </summary>
        public static void Checksum(IList<byte> bytes, int index, int length)
        {
            byte hi;
            byte lo;
            Checksum(bytes, index, length, out hi, out lo);

            bytes[index + length] = hi;
            bytes[index + length + 1] = lo;
        }

        /// <summary>
        /// Reads from the stream's current position to its end, consuming it; each chunk updates
        /// the one running CRC.
        /// </summary>
        public static ushort CalcCrc16(Stream stream, ushort polynomial = Crc16AnsiPolynomial)
        {
            ushort crc = 0;
            var buf = new byte[128];
            int bytesRead;
            while ((bytesRead = stream.Read(buf, 0, buf.Length)) > 0)
            {
                CalcCrc16(ref crc, new ArraySegment<byte>(buf, 0, bytesRead), polynomial);
            }

            return crc;
        }

        public static ushort CalcCrc16(byte[] bytes, ushort polynomial = Crc16AnsiPolynomial)
        {
            return CalcCrc16(new ArraySegment<byte>(bytes), polynomial);
        }

        public static ushort CalcCrc16(ArraySegment<byte> segment, ushort polynomial = Crc16AnsiPolynomial)
        {
            return CalcCrc16(new[] { segment }, polynomial);
        }

        public static ushort CalcCrc16(IEnumerable<ArraySegment<byte>> segments, ushort polynomial = Crc16AnsiPolynomial)
        {
            ushort crc = 0;
            foreach (var segment in segments)
            {
                CalcCrc16(ref crc, segment, polynomial);
            }

            return crc;
        }

        /// <summary>
        /// Shifts each byte into the top of a 16-bit word and walks its bits from most significant
        /// down; when the top bit of data XOR crc is set, the shifted crc is XORed with the
        /// polynomial, and the ushort casts drop bits shifted past bit 15.
        /// </summary>
        private static void CalcCrc16(ref ushort crc, ArraySegment<byte> segment, ushort polynomial = Crc16AnsiPolynomial)
        {
            for (int i = 0; i < segment.Count; i++)
            {
                var b = (ushort)(segment.Array[segment.Offset + i] << 8);
                for (int j = 0; j < 8; j++)
                {
                    if ((b ^ crc) >> 15 > 0)
                    {
                        crc = (ushort)((crc << 1) ^ polynomial);
                    }
                    else
                    {
                        crc = (ushort)(crc << 1);
                    }

                    b <<= 1;
                }
            }
        }

        /// <summary>
        /// Feeds the digest one byte at a time into an output buffer sized by GetDigestSize and
        /// returns its hex in lowercase.
        /// </summary>
        public static string Md5HexDigest(byte[] data)
        {
            var dig = new MD5Digest();
            dig.Reset();
            foreach (var b in data)
            {
                dig.Update(b);
            }
            
            var rv = new byte[dig.GetDigestSize()];
            dig.DoFinal(rv, 0);
            return BytesToHex(rv).ToLower();
        }

        public static int[] BitmaskToPositions(int bitmask, int length)
        {
            // Returns the 1-based positions of set bits among the lowest length bits, lowest
            // first; bitmask 5 with length 4 gives [1, 3].
            var res = new List<int>();
            for (var ix = 0; ix < length; ix++)
            {
                if ((bitmask & (1 << ix)) != 0)
                {
                    res.Add(ix + 1);
                }
            }

            return res.ToArray();
        }

        /// <summary>
        /// Lexicographically compares two  sequences of bits
        /// </summary>
        /// <param name="a">First sequence</param>
        /// <param name="b">Second sequence</param>
        /// <returns>-1, 0, or 1 if a is less than, equal to, or greater than b</returns>
        public static int CompareBitArrays(BitArray a, BitArray b)
        {
            // A shorter array orders first whatever its bits; only equal lengths are compared bit
            // by bit from index 0, with false before true.
            var result = a.Length.CompareTo(b.Length);
            if (result != 0)
            {
                return result;
            }

            for (var i = 0; i < a.Length; i++)
            {
                result =  a[i].CompareTo(b[i]);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        /// <summary>
        /// Convert a BitArray into an array of bytes.
        /// </summary>
        /// <param name="bits">The array to convert to a byte array</param>
        /// <returns>an array of byte representing array in same order, padded with zeros as necessary on the most significant end</returns>
        public static byte[] BitArrayToByteArray(BitArray bits)
        {
            // Rounds the bit count up to whole bytes, so 12 bits give 2 bytes and an empty array
            // still gives one zero byte; CopyTo puts bit 0 in the low bit of byte 0, and the
            // reversal moves that byte to the end.
            var ret = new byte[(bits.Length - 1) / 8 + 1];
            bits.CopyTo(ret, 0);
            return ret.Reverse().ToArray();
        }
    }
}

using System;
using System.ComponentModel;
using System.Text;

namespace SensorView
{
    /// <summary>
    /// Protects strings as UTF-8 bytes under a chosen DPAPI key type and turns protected bytes back
    /// into strings.
    /// </summary>
    public class DPAPIProvider
    {
        /// <summary>
        /// The secret is protected as UTF-8, which reads ASCII-only secrets as ASCII did.
        /// </summary>
        public static byte[] ProtectData(string input, DPAPI.KeyType keyType)
        {
            return DPAPI.Encrypt(keyType, Encoding.UTF8.GetBytes(input), null, string.Empty);
        }

        public static string UnprotectData(byte[] input)
        {
            try
            {
                string description;
                // The description produced by decryption is discarded.
                return Encoding.UTF8.GetString(DPAPI.Decrypt(input, null, out description));
            }
            catch (Exception e)
            {
                var ex = e.GetBaseException() as Win32Exception;
                // Only this one error code, found on the base exception, turns a failure into an
                // empty string; every other exception is rethrown by throw; with its stack intact.
                if (ex != null && ex.ErrorCode == -2147467259)
                {
                    return "";
                }

                throw;
            }
        }
    }
}

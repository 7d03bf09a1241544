using System.ComponentModel;
using System.Security.Cryptography;

namespace SensorView
{
    /// <summary>
    /// Protects data with the user's or the machine's key through ProtectedData.
    /// </summary>
    public static class DPAPI
    {
        /// <summary>
        /// The Windows error that CryptUnprotectData reports for data it cannot read.
        /// </summary>
        private const int ErrorInvalidData = 13;

        public enum KeyType
        {
            UserKey = 1,
            MachineKey
        }

        /// <summary>
        /// The description is not stored in the protected blob.
        /// </summary>
        public static byte[] Encrypt(KeyType keyType, byte[] plainText, byte[] entropy, string description)
        {
            return ProtectedData.Protect(plainText, entropy, ToScope(keyType));
        }

        /// <summary>
        /// Tries the user's key, then the machine's, as the blob does not say which made it. Data
        /// neither can read throws a Win32Exception, as the Windows call does.
        /// </summary>
        public static byte[] Decrypt(byte[] cipherText, byte[] entropy, out string description)
        {
            description = string.Empty;
            foreach (var keyType in new[] { KeyType.UserKey, KeyType.MachineKey })
            {
                try
                {
                    return ProtectedData.Unprotect(cipherText, entropy, ToScope(keyType));
                }
                catch (CryptographicException)
                {
                }
            }

            throw new Win32Exception(ErrorInvalidData);
        }

        private static DataProtectionScope ToScope(KeyType keyType)
        {
            return keyType == KeyType.MachineKey ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
        }
    }
}

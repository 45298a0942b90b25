/*
 * Encrypts and decrypts byte arrays with DES using the fixed Key and IV below. Each call creates
 * and disposes its own DES instance, and Decrypt reverses Encrypt when both use these same values.
 */
using System.Security.Cryptography;

namespace ElbeLor.GameEngine.Libs.DataStore
{
    /// <summary>
    /// DES encryption of the save file with the game's fixed key.
    /// </summary>
    public class DesEncryption
    {
        private static readonly byte[] Key = { 0x35, 0x77, 0x68, 0x0B, 0x25, 0x34, 0x50, 0x22 };
        private static readonly byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

        public byte[] Encrypt(byte[] data)
        {
            using (DES des = DES.Create())
            {
                // TransformFinalBlock pads the output to whole 8-byte blocks, so 10 input bytes
                // give 16. Decrypting data that is not a multiple of 8 or has bad padding throws a
                // CryptographicException.
                return des.CreateEncryptor(Key, IV).TransformFinalBlock(data, 0, data.Length);
            }
        }

        public byte[] Decrypt(byte[] data)
        {
            using (DES des = DES.Create())
            {
                return des.CreateDecryptor(Key, IV).TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}

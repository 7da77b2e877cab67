/*
 * Decrypts base64 text with AES, deriving the key and IV by PBKDF2 from the fixed passphrase and
 * salt; any failure returns null instead of an exception.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MacAddressValidator.Logic
{
    public class BLEncrypt
    {
        private const string Passphrase = "milerasanchay-auth";
        private static readonly byte[] Salt = { 0x4d, 0x41, 0x43, 0x56, 0x61, 0x6c, 0x69, 0x64 };

        public string Decrypt(string cipherText)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipherText);
                using (Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(Passphrase, Salt, 1000))
                using (Aes aes = Aes.Create())
                {
                    aes.Key = pdb.GetBytes(32);
                    // The second GetBytes call continues the same derived stream, so the IV is
                    // bytes 32 to 47; swapping these two lines changes both values.
                    aes.IV = pdb.GetBytes(16);
                    return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

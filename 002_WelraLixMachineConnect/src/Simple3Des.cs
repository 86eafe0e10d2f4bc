using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WelraLix.MachineConnect
{
    internal sealed class Simple3Des
    {
        TripleDESCryptoServiceProvider _tripleDes = new TripleDESCryptoServiceProvider();

        /// <summary>
        /// SHA-1 yields 20 bytes, and Array.Resize either truncates or zero-pads to length. A
        /// 24-byte key gets 4 trailing zero bytes; an 8-byte IV takes the first 8 bytes.
        /// </summary>
        private byte[] TruncateHash(string key, int length)
        {
            var sha1Crypto = new SHA1CryptoServiceProvider();
            var hash = sha1Crypto.ComputeHash(Encoding.Unicode.GetBytes(key));

            Array.Resize(ref hash, length);

            return hash;
        }

        public Simple3Des(string key)
        {
            // KeySize and BlockSize are in bits, hence the division by 8.
            _tripleDes.Key = TruncateHash(key, _tripleDes.KeySize / 8);
            // The IV does not depend on key, so only the key separates instances.
            _tripleDes.IV = TruncateHash("", _tripleDes.BlockSize / 8);
        }
        
        internal string EncryptData(string plaintext)
        {
            // Convert the plaintext string to a byte array. 
            var plaintextBytes = Encoding.Unicode.GetBytes(plaintext);
            var ms = new MemoryStream();
            using (var encryptor = _tripleDes.CreateEncryptor())
            using (var encStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            {
                // Write the encrypted byte array to the crypto stream and flush it.
                encStream.Write(plaintextBytes, 0, plaintextBytes.Length);
                // This writes the final padded block. Reading ms before this call would lose the
                // tail of the data.
                encStream.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        internal string DecryptData(string encryptedtext)
        {
            // Convert the encrypted text string to a byte array. 
            var encryptedBytes = Convert.FromBase64String(encryptedtext);
            var ms = new MemoryStream();
            using (var decryptor = _tripleDes.CreateDecryptor())
            using (var decStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
            {
                // Write the decrypted byte array to the crypto stream and flush it.
                decStream.Write(encryptedBytes, 0, encryptedBytes.Length);
                // Padding is removed here, so the decoded text is taken only after this call.
                decStream.FlushFinalBlock();
                return Encoding.Unicode.GetString(ms.ToArray());
            }
        }
    }

}

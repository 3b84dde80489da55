/*
 * Encrypts text with Rijndael in CBC mode with 128-bit blocks and PKCS7 padding, then wraps the
 * base64 IV and ciphertext in a JSON object that is itself base64-encoded. Encrypt relies on the
 * key set by the constructor.
 */
using LitJson;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SOLNOLIO
{
    public class TDCryptData
    {
        public string iv;
        public string data;
    }

    public class TDEncryptor
    {
        const int keySize = 32;
        private UTF8Encoding encoder;
        private RijndaelManaged rijndael;

        public TDEncryptor(string key)
        {
            try
            {
                encoder = new UTF8Encoding();
                // Only the first 32 UTF-8 bytes of the key are kept, and the result must be 16, 24
                // or 32 bytes, or the Key setter throws; that error is logged and rethrown.
                rijndael = new RijndaelManaged
                {
                    Key = encoder.GetBytes(key).Take(keySize).ToArray()
                };
                rijndael.BlockSize = 128;
                rijndael.Padding = PaddingMode.PKCS7;
                rijndael.Mode = CipherMode.CBC;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        public string Encrypt(string jsonData)
        {
            // The new IV is drawn before CreateEncryptor so the transform uses it, and equal
            // inputs then give different outputs.
            rijndael.GenerateIV();

            TDCryptData cryptData = new TDCryptData();
            cryptData.iv = Convert.ToBase64String(rijndael.IV);

            ICryptoTransform transform = rijndael.CreateEncryptor();
            var plainBytes = encoder.GetBytes(jsonData);
            var encryptedBytes = transform.TransformFinalBlock(plainBytes, 0, plainBytes.Length);

            cryptData.data = Convert.ToBase64String(encryptedBytes);

            string dataString = JsonMapper.ToJson(cryptData);
            return Convert.ToBase64String(encoder.GetBytes(dataString));
        }
    }
}

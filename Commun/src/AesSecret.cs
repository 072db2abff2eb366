/*
 * Encrypts and decrypts text with AES in ECB mode with PKCS7 padding, using the UTF-8 bytes of the
 * key string as the key. Ciphertext travels as Base64 and plaintext as UTF-8, and null or empty
 * input yields null in both directions.
 */
using System;
using System.Text;
using System.Security.Cryptography;
namespace Commun
{
    /// <summary>
    /// AES加密/解密（可以直接调用AesEncrypt和AesDecrypt方法进行加解密）
    /// </summary>
    public static class AesSecret
    {
        /// <summary>
        /// AES加密（需要KEY为16位字符串）
        /// </summary>
        /// <param name="str">待加密字符串</param>
        /// <returns></returns>
        public static string AesEncrypt(string str,string key)
        {
            if (string.IsNullOrEmpty(str)) return null;
            Byte[] toEncryptArray = Encoding.UTF8.GetBytes(str);

            // The UTF-8 key must come to 16, 24 or 32 bytes: a 16-character ASCII key gives
            // AES-128, while non-ASCII characters add bytes and can make the key size invalid. ECB
            // takes no IV.
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateEncryptor();
            // PKCS7 always pads to the next 16-byte block, so 5 input bytes become 16 and 16 bytes
            // become 32.
            Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="str">待解密字符串</param>
        /// <returns></returns>
        public static string AesDecrypt(string str,string key)
        {
            if (string.IsNullOrEmpty(str)) return null;
            Byte[] toDecryptArray = Convert.FromBase64String(str);

            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateDecryptor();
            Byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
            return Encoding.UTF8.GetString(resultArray);
        }
      
    }
}

/*
 * Holds the one decryption helper used by clsConfig.DecryptString for encrypted setting values.
 * Every failure, such as bad Base64, an input too short for the IV or a key that does not match,
 * is caught and logged rather than thrown.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZENMETOR.Util
{
    public static class EncryptDecrypt
    {
        // AES-256-CBC: 키 = SHA-256(key), 값 = Base64(IV 16 바이트 + 암호문), 평문은 UTF-8.
        // 복호화할 수 없으면 오류 로그를 남기고 "" 를 돌려준다.
        public static string DecryptString(string value, string key)
        {
            try
            {
                byte[] data = Convert.FromBase64String(value);
                using (SHA256 sha = SHA256.Create())
                using (Aes aes = Aes.Create())
                {
                    // Hashing the key string always gives 32 bytes, so any key length yields a
                    // 256-bit AES key.
                    aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                    byte[] iv = new byte[16];
                    // A value that decodes to fewer than 16 bytes makes Array.Copy throw, which
                    // ends in the catch.
                    Array.Copy(data, iv, 16);
                    aes.IV = iv;
                    using (ICryptoTransform dec = aes.CreateDecryptor())
                        return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
            catch (Exception ex)
            {
                clsUtil.writeerrlog("DecryptString : " + ex.Message);
                return "";
            }
        }
    }
}

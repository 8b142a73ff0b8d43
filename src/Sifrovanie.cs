/*
 * Encrypts strings with AES under one fixed static key and decrypts them again. ZasifrujAES UTF-8
 * encodes the text, draws a fresh IV and returns the ciphertext and IV together in a
 * ZasifrovanyText. OdsifrujAES needs that same IV, builds a decryptor from it and the shared key,
 * and decodes the result as UTF-8. Both rely on the default Aes mode and padding, so they must
 * stay matched.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MarkerDatabase
{
    internal static class Sifrovanie
    {
        /// <summary>
        /// Its 32-byte length selects a 256-bit AES key, shared by both methods.
        /// </summary>
        static private byte[] kluc = new byte[32] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        public static ZasifrovanyText ZasifrujAES(String hodnota)
        {
            ZasifrovanyText rp = new ZasifrovanyText();

            byte[] hod = UTF8Encoding.UTF8.GetBytes(hodnota);

            Aes myAes = null;
            ICryptoTransform encryptor= null;


            myAes = Aes.Create();
            // A new IV on every call makes equal inputs give different ciphertexts; it is returned
            // so decryption can use it.
            myAes.GenerateIV();
            myAes.Key = kluc;
            
            encryptor = myAes.CreateEncryptor();

            rp.sifra = encryptor.TransformFinalBlock(hod, 0, hod.Length);
            rp.vektor = myAes.IV;

            return rp;
        }
        public static String OdsifrujAES(ZasifrovanyText ct)
        {
            // A missing ciphertext or IV gives an empty string instead of an exception.
            if(ct.sifra==null || ct.vektor == null) return "";

            Aes myAes = null;
            ICryptoTransform decryptor = null;
            MemoryStream decrypted = new MemoryStream();
            myAes = Aes.Create();

            decryptor = myAes.CreateDecryptor(kluc, ct.vektor);

            // Disposing the stream flushes the final block and strips padding, so reading
            // decrypted before the block ends would lose the last bytes.
            using (CryptoStream decStream = new CryptoStream(decrypted, decryptor, CryptoStreamMode.Write))
            {
                decStream.Write(ct.sifra, 0, ct.sifra.Length);
            }
            byte[] hod = decrypted.ToArray();

            return UTF8Encoding.UTF8.GetString(hod);

            
        }
    }
}

/*
 * Holds one encryption result: the cipher bytes and the vector needed to decrypt them.
 */
using System;
using System.Security.Cryptography;

namespace MarkerDatabase
{
    public struct ZasifrovanyText
    {
       public Byte[] sifra;
        public Byte[] vektor;
    }
}

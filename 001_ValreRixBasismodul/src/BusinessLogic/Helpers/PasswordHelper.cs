/*
 * Turns a password into text in two ways. ComputePasswordHash returns the Base64 form of a SHA-256
 * digest of the UTF-8 bytes; it is one-way and always gives the same output for the same input.
 * EncryptPassword returns the Base64 form of an RSA encryption with the embedded key.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace RenriNex.ValreRix.Basismodul
{
    public class PasswordHelper
    {
        private const string PUB_KEY = "<RSAKeyValue><Modulus>q9eDXTN+4mE4dCSuPJ6NOUM8WEp/nkl98EdYal3S6k05+qNu3KVfqc+3M6F1+tnlMu0Sc1FZQlm6UP4k98lLulr/NMBIGXJBM9xuJVofTz+1WIxkIHeQINH39sQMLcLQV6Yu/3kN1oEkJtsGIPZcCbSuJTbgGix8DMAesuOu+Bc=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public static string ComputePasswordHash( string password )
        {
            UTF8Encoding utf8Encoding = new UTF8Encoding();

            SHA256Managed hash = new SHA256Managed();
            return Convert.ToBase64String( hash.ComputeHash( utf8Encoding.GetBytes( password ) ) );
        }

        public static string EncryptPassword( string password )
        {
            var utf8Encoding = new UTF8Encoding();

            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString( PUB_KEY );

            // Passing false selects PKCS#1 v1.5 padding, which is randomized, so the same password
            // encrypts differently on each call. The UTF-8 bytes must fit in one key-sized block
            // minus 11 bytes of padding, or Encrypt throws.
            return Convert.ToBase64String( rsa.Encrypt( utf8Encoding.GetBytes( password ), false ) );
        }
    }
}

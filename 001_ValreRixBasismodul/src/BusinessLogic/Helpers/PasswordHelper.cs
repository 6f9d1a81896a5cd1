/*
 * Hashes passwords with salted PBKDF2-SHA256, checks a password against either that format or an
 * older unsalted SHA-256 Base64 hash, and RSA-encrypts a password with an embedded public key. The
 * public hash method draws a fresh random salt and passes it to the private overload, which
 * verification reuses with the stored salt and iteration count.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace RenriNex.ValreRix.Basismodul
{
    public class PasswordHelper
    {
        /// <summary>
        /// RSA public key in .NET XML form, loaded by EncryptPassword; it allows encryption only.
        /// </summary>
        private const string PUB_KEY = "<RSAKeyValue><Modulus>q9eDXTN+4mE4dCSuPJ6NOUM8WEp/nkl98EdYal3S6k05+qNu3KVfqc+3M6F1+tnlMu0Sc1FZQlm6UP4k98lLulr/NMBIGXJBM9xuJVofTz+1WIxkIHeQINH39sQMLcLQV6Yu/3kN1oEkJtsGIPZcCbSuJTbgGix8DMAesuOu+Bc=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        private const int SaltSize = 16;
        private const int HashSize = 32;
        /// <summary>
        /// The count is written into each hash string, so changing it affects only new hashes, and
        /// old hashes still verify with their own count.
        /// </summary>
        private const int Iterations = 100000;

        /// <summary>Gesalzener PBKDF2-Hash (SHA-256) als "Iterationen:Salz:Hash"</summary>
        public static string ComputePasswordHash( string password )
        {
            var salt = new byte[SaltSize];
            using ( var rng = new RNGCryptoServiceProvider() )
                rng.GetBytes( salt );
            return ComputePasswordHash( password, salt, Iterations );
        }

        private static string ComputePasswordHash( string password, byte[] salt, int iterations )
        {
            using ( var pbkdf2 = new Rfc2898DeriveBytes( password, salt, iterations, HashAlgorithmName.SHA256 ) )
                return iterations + ":" + Convert.ToBase64String( salt ) + ":" + Convert.ToBase64String( pbkdf2.GetBytes( HashSize ) );
        }

        /// <summary>Prüft das Passwort gegen einen Hash von ComputePasswordHash oder den ungesalzenen SHA-256-Hash früherer Versionen</summary>
        public static bool IsValidPassword( string password, string passwordHash )
        {
            var teile = passwordHash?.Split( ':' );
            // Null or anything not splitting into exactly three parts is treated as the legacy
            // unsalted format.
            if ( teile == null || teile.Length != 3 )
            {
                UTF8Encoding utf8Encoding = new UTF8Encoding();

                SHA256Managed hash = new SHA256Managed();
                return Convert.ToBase64String( hash.ComputeHash( utf8Encoding.GetBytes( password ) ) ) == passwordHash;
            }
            // Rebuilds the whole string from the stored count and salt, so it matches only when
            // all three parts agree.
            return ComputePasswordHash( password, Convert.FromBase64String( teile[1] ), int.Parse( teile[0] ) ) == passwordHash;
        }

        public static string EncryptPassword( string password )
        {
            var utf8Encoding = new UTF8Encoding();

            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString( PUB_KEY );

            // false selects PKCS#1 v1.5 padding.
            return Convert.ToBase64String( rsa.Encrypt( utf8Encoding.GetBytes( password ), false ) );
        }
    }
}

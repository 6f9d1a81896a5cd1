/*
 * Signs and verifies licenses with RSA over SHA-1 hashes of semicolon-joined field strings. Sign
 * takes a private key in RSA XML form and writes two signatures. Signatur covers Guid,
 * Lizenznehmer, Schuljahr and IsDemo. Signatur2 covers the same fields plus IsMandantenfaehig.
 * Verification uses only the embedded public key and picks one of the two signatures depending on
 * IsMandantenfaehig, so a license must be signed again after any signed field changes.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.ComponentModel;

namespace RenriNex.Licensing
{
    public static class LizenzHelper
    {

        private const string PubKey =
"<RSAKeyValue>" +
    "<Modulus>wqUFb7z5rhwJp54neSYfdu0MDLyjqWldtLkgpcQMONsSvAhYpgQ5jEYNuV8sKKrLN26C6UowkNroEb7dRDuWOeO7oyyMT7CQ4VxwZ04t4U2VD9p6yO5i1tX/6QXgKsUDY5aH6er2VfC7x+ABkN7IB1zpcrIN8ZWp9jIDqiwweYc=</Modulus>" +
    "<Exponent>AQAB</Exponent>" +
"</RSAKeyValue>";

        public const int AuslieferungsSchuljahr = 2013;

        /// <summary>
        /// Hashes the UTF-8 bytes of the text with SHA-1 and checks the base64 signature against
        /// that hash. Malformed base64 throws FormatException rather than returning false.
        /// </summary>
        private static bool IsSignatureValid(string signatureString, string signature, string pubKey)
        {
            RSACryptoServiceProvider RSAalg = new RSACryptoServiceProvider();
            UTF8Encoding ByteConverter = new UTF8Encoding();
            SHA1Managed SHhash = new SHA1Managed();

            RSAalg.FromXmlString(pubKey);
            byte[] hashByte = SHhash.ComputeHash(ByteConverter.GetBytes(signatureString));

            return RSAalg.VerifyHash(hashByte, CryptoConfig.MapNameToOID("SHA1"), Convert.FromBase64String(signature));
        }

        /// <summary>
        /// privKey must contain the private RSA parameters; signing with a public-only key throws
        /// CryptographicException.
        /// </summary>
        private static string ComputeSignature(string signatureString, string privKey)
        {
            RSACryptoServiceProvider RSAalg = new RSACryptoServiceProvider();
            UTF8Encoding ByteConverter = new UTF8Encoding();
            SHA1Managed SHhash = new SHA1Managed();

            RSAalg.FromXmlString(privKey);
            byte[] hashByte = SHhash.ComputeHash(ByteConverter.GetBytes(signatureString));

            return Convert.ToBase64String(RSAalg.SignHash(hashByte, CryptoConfig.MapNameToOID("SHA1")));
        }

        public static void Sign(this ILizenz lizenz, string privKey)
        {
            if (!lizenz.Guid.HasValue)
            {
                throw new ArgumentNullException("DB-Guid darf nicht leer sein!");
            }
            // Schuljahr may be missing only when IsDemo is true. A null IsDemo passes this test
            // and is then rejected by the next check.
            if (lizenz.IsDemo == false)
            {
                if (!lizenz.Schuljahr.HasValue)
                {
                    throw new ArgumentNullException("Schuljahr fehlt!");
                }
            }

            if (!lizenz.IsDemo.HasValue)
            {
                throw new ArgumentNullException("Demo muss gesetzt oder nicht gesetzt sein!");
            }

            if (lizenz.Lizenznehmer == null)
            {
                throw new ArgumentNullException("Lizenznehmer fehlt!");
            }

            if (!lizenz.IsMandantenfaehig.HasValue)
            {
                throw new ArgumentException("Mandantenfähigkeit muss gesetzt oder nicht gesetzt sein!");
            }

            // Both signatures are always produced. Flipping IsMandantenfaehig from true to false
            // later still leaves a verifying Signatur. Flipping it from false to true fails,
            // because Signatur2 was computed over "False".
            lizenz.Signatur = LizenzHelper.ComputeSignature(LizenzHelper.GetSignaturString(lizenz), privKey);
            lizenz.Signatur2 = LizenzHelper.ComputeSignature(LizenzHelper.GetSignaturString2(lizenz), privKey);
        }

        public static bool IsSignaturValid(this ILizenz lizenz)
        {
            // Signatur is required even for multi-tenant licenses, whose check otherwise relies
            // only on Signatur2.
            if (lizenz.Signatur == null)
            {
                return false;
            }

            if (lizenz.IsMandantenfaehig == true)
            {
                if (lizenz.Signatur2 == null)
                {
                    return false;
                }

                return LizenzHelper.IsSignatureValid(LizenzHelper.GetSignaturString2(lizenz), lizenz.Signatur2, LizenzHelper.PubKey);
            }
            else
            {
                return LizenzHelper.IsSignatureValid(LizenzHelper.GetSignaturString(lizenz), lizenz.Signatur, LizenzHelper.PubKey);
            }
        }

        /// <summary>
        /// For example, Lizenznehmer "Schule A", Schuljahr 2014 and IsDemo false give
        /// "&lt;lowercase hyphenated guid&gt;;Schule A;2014;False", and null values become empty
        /// fields. Changing this format invalidates every existing signature.
        /// </summary>
        private static string GetSignaturString(ILizenz lizenz)
        {
            return string.Format("{0};{1};{2};{3}", lizenz.Guid, lizenz.Lizenznehmer, lizenz.Schuljahr, lizenz.IsDemo);
        }

        private static string GetSignaturString2(ILizenz lizenz)
        {
            return string.Format("{0};{1};{2};{3};{4}", lizenz.Guid, lizenz.Lizenznehmer, lizenz.Schuljahr, lizenz.IsDemo, lizenz.IsMandantenfaehig);
        }

        /// <summary>
        /// Copies all eight interface properties, including both signatures, so the destination
        /// verifies exactly as the source does. LatestVersion is not on ILizenz and is not copied.
        /// </summary>
        public static void CopyTo(this ILizenz lizenz, ILizenz lizenzDest)
        {
            lizenzDest.Guid = lizenz.Guid;
            lizenzDest.IsDemo = lizenz.IsDemo;
            lizenzDest.Lizenznehmer = lizenz.Lizenznehmer;
            lizenzDest.Schuljahr = lizenz.Schuljahr;
            lizenzDest.Signatur = lizenz.Signatur;
            lizenzDest.Signatur2 = lizenz.Signatur2;
            lizenzDest.IsMandantenfaehig = lizenz.IsMandantenfaehig;
            lizenzDest.IsSaarbruecken = lizenz.IsSaarbruecken;
        }
    }
}

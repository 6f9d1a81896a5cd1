using System;
using System.Linq;

namespace RenriNex.Licensing
{
    /// <summary>
    /// Key format: GUID text, "-", then the checksum of the GUID text including that trailing "-".
    /// </summary>
    public class LicenseKey
    {
        private const string STR_Delimter = "-";

        public static string CreateNewLicenseKey()
        {
            Guid g = Guid.NewGuid();
            // The delimiter is part of the checksum input because IsValid checks the substring up
            // to and including the last "-".
            return g.ToString() + STR_Delimter + CalcExtendedLuhn(g.ToString()+STR_Delimter);
        }

        /// <summary>
        /// Berechnet einen Extended-Luhn-Alogorithmus für das gegebene Schlüssel.
        /// </summary>
        /// <param name="key">Der zu testende Schlüssel.</param>
        /// <returns>Den berechneten Wert.</returns>
        public static long CalcExtendedLuhn(string key)
        {
            int summary = 0;

            // Example: "a1-" becomes "97" + "1" + "45" = "97145".
            string keyCharOnly = ConvertKeyToDigitsOnly(key);

            // Doppel bilden
            for (int i = keyCharOnly.Length - 1; i > 0; i -= 2)
            {
                // besondere Behandlung der Doppel
                summary += ((int)Char.GetNumericValue(keyCharOnly, i)) * 2;
            }

            // Zifferersumme bilden
            return ((summary % 10 == 10) ? 0 : summary % 10) + Quersumme(keyCharOnly);
        }

        /// <summary>
        /// Sums the character codes, not the digit values. For "97145": 57+55+49+52+53 = 266.
        /// </summary>
        private static long Quersumme(string key)
        {
            long val = 0; 

            foreach (char c in key)
            {
                    val += (int)c;    
            }

            return val;
        }

        /// <summary>
        /// Ersetzt alle Zeichen des Schlüssels, die keine Ziffern sind, durch ihren Zeichencode.
        /// </summary>
        /// <param name="key">Der Schlüssel, der umgewandelt werden soll.</param>
        /// <returns>Den umgewandelten Schlüssel.</returns>
        private static string ConvertKeyToDigitsOnly(string key)
        {
            string result = string.Empty;

            foreach (char c in key)
            {
                if (Char.IsDigit(c))
                {
                    result += Char.GetNumericValue(c).ToString();
                }
                else
                {
                    result += ((int)c).ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// False for null, whitespace or a key without "-". Otherwise the text after the last "-"
        /// must equal the checksum's decimal string exactly.
        /// </summary>
        public static bool IsValid(string key)
        {
            if (string.IsNullOrWhiteSpace(key) || !key.Contains(STR_Delimter))
            {
                return false;
            }

            return (CalcExtendedLuhn(key.Substring(0,key.LastIndexOf(STR_Delimter)+1)).ToString() == key.Substring(key.LastIndexOf(STR_Delimter)+1).ToString());
        }
    }
}

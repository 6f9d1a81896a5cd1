/*
 * Null-tolerant string helpers, plus transliteration of German umlauts and ß, truncation and
 * cutting at a separator.
 */
using System;

namespace System
{
    public static class StringHelper
    {
		public static string ToLowerSafe(this string s)
        {
            if (s != null)
            {
                // Lowercases with the current culture; null passes through as null.
                return s.ToLower();
            }
            return null;
        }

        public static bool StartsWithSafe(this string s1, string s2, bool ignoreCase)
        {
            // Null or whitespace on either side becomes empty, so a blank prefix matches any
            // string. A null culture means the current culture.
            if (string.IsNullOrWhiteSpace(s1)) s1 = string.Empty;
            if (string.IsNullOrWhiteSpace(s2)) s2 = string.Empty;

			return s1.StartsWith(s2, ignoreCase, null);
        }

        public static int GetLengthSafe(this string s)
        {
            if(s != null)
            {
                return s.Length;
            }
            return 0;
        }


        public static string ReplaceUmlaute(this string s)
        {
            // Example: "Größe" becomes "Groesse". s must not be null.
            return s.Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue")
                .Replace("Ä", "Ae").Replace("Ö", "Oe").Replace("Ü", "Ue")
                .Replace("ß", "ss");
        }

        public static string Truncate(this string s, int maxLength)
        {

            // Returns the first maxLength characters when the string is longer, so "abcdef" with 4
            // gives "abcd".
            if (s.Length > maxLength)
            {
                return s.Substring(0, maxLength);
            }
            return s;
        }

        public static string LeftUntil(this string s, string sep)
        {
            // Returns the text before the first sep. An empty sep is found at index 0 and yields
            // an empty string.
            if(s.IndexOf(sep) >= 0)
            {
                return s.Substring(0, s.IndexOf(sep));
            }
            return s;
        }
    }

    
}

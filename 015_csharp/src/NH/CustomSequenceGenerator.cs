/*
 * Sequence generator that derives each table's sequence name from the table name instead of taking
 * it from the mapping.
 */
using System.Collections.Generic;
using NHibernate.Dialect;
using NHibernate.Id;
using NHibernate.Type;

namespace RenriNex.Entities
{
    internal class CustomSequenceGenerator:SequenceGenerator
    {
        public override void Configure(IType type, IDictionary<string, string> parms, Dialect dialect)
        {
            // Overwrites any sequence parameter; quotes are stripped, so table "Kunde" yields
            // gen_Kundeid.
            parms["sequence"] = GenerateName("gen_",parms["target_table"].Replace("\"",""),"id");
            base.Configure(type, parms, dialect);
        }

        private string GenerateName(string prefix, string middle,string suffix)
        {
            // Umlauts and ß are spelled out first, so Größe counts as Groesse when truncating.
            middle = middle.Replace("ä", "ae");
            middle = middle.Replace("ö", "oe");
            middle = middle.Replace("ü", "ue");
            middle = middle.Replace("Ä", "Ae");
            middle = middle.Replace("Ö", "Oe");
            middle = middle.Replace("Ü", "Ue");
            middle = middle.Replace("ß", "ss");
            // The middle is cut to 31 minus the prefix and suffix lengths, so with gen_ and id at
            // most 25 characters remain and the name stays within 31.
            return
                $"{prefix}{((31 - (suffix.Length + prefix.Length)) < middle.Length ? middle.Substring(0, 31 - (suffix.Length + prefix.Length)) : middle)}{suffix}";


        }
    }
}

/*
 * Entity for another school, stored in the Fremdschule table, with its name and address members
 * ordered first.
 */
using RenriNex.Entities;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    [TableName("Fremdschule")]
    [MemberOrder("Name1", "Adresse_Strasse", "Adresse_PLZ", "Adresse_Ort")]
    public class Fremdschule : Institution
    {
        protected Fremdschule()
        {
        
        }
    }
}

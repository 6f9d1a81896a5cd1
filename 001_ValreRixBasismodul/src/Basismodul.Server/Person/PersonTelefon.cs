/*
 * Pairs a person with an item member; both are set in the constructor and are read-only from
 * outside.
 */
using RenriNex.Entities;
using RenriNex.Interop.Gender;
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class PersonTelefon
    {
        public PersonTelefon(Person person, IItemMember telefonMember)
        {
            Person = person;
            TelefonMember = telefonMember;
        }

        public Person Person { get; private set; }

        public IItemMember TelefonMember { get; private set; }
    }
}

/*
 * Column description whose only member is a Name property marked Remote.
 */
using RenriNex.Remoting.Server;

namespace RenriNex.ValreRix.Basismodul
{
    public class LLSColumn
    {
        [Remote]
        public string Name { get; set; }
    }
}

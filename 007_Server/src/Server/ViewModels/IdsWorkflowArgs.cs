/*
 * Carries integer ids as one semicolon-joined string, e.g. 4 and 7 become "4;7", and GetIds parses
 * them back.
 */
using System.Collections.Generic;
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public class IdsWorkflowArgs : RenriNex.ValreRix.Platform.IWorkflowArgs
    {
        public IdsWorkflowArgs()
        {
            Ids = string.Empty;
        }

        public IdsWorkflowArgs(IEnumerable<int> ids)
        {
            Ids = string.Join(";", ids);
        }

        public string Ids { get; set; }

        public IEnumerable<int> GetIds()
        {
            // Empty entries are dropped, so an empty Ids yields no ids; a non-numeric entry makes
            // int.Parse throw FormatException.
            return Ids.Split(";".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).Select(id => int.Parse(id)).ToArray();
        }
    }
}

/*
 * Keeps a fixed list of four form definitions, built once in the static constructor, and looks one
 * up by Name.
 */
using System.Linq;

namespace RenriNex.ValreRix.Basismodul
{
    public class FormularDefinition
    {
        private static System.Collections.Generic.IEnumerable<IFormularDefinition> definitions;

        static FormularDefinition()
        {
            definitions = new IFormularDefinition[]{
                new SchülerBewegungFormularDefinition(),
                new LLSAnmeldeformularDefinition(),
                new LehrerBewegungFormularDefinition(),
                new SchuleFormularDefinition()
            };
        }

        public static IFormularDefinition GetDefinition(string definition)
        {
            var result = definitions.FirstOrDefault(d => d.Name == definition);
            // A name that matches no definition falls back to the first entry,
            // SchülerBewegungFormularDefinition, so the lookup never returns null.
            if (result == null)
            {
                result = definitions.First();
            }
            return result;
        }
    }
}

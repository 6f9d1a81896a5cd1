/*
 * Names a list layout and marks it as a system one, read from files, or a database one.
 */
namespace RenriNex.ValreRix.Basismodul
{
    public class ListenlayoutId
    {
        public ListenlayoutId(bool isSystem, string name)
        {
            this.IsSystem = isSystem;
            this.Name = name;
        }

        public string Name { get; set; }
        public bool IsSystem { get; set; }
    }
}

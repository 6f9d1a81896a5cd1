/*
 * Names three formular kinds, New, Import and Open, numbered 0 to 2.
 */
namespace RenriNex.ValreRix.Basismodul
{
    public enum FormularKind
    {
        New,
        Import,
        Open
    }
}

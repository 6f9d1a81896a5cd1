/*
 * Declares AskOverwrite, a single query that answers with a bool.
 */
namespace RenriNex.ValreRix.Basismodul
{
    public interface IConflictSolverDialog
    {
        bool AskOverwrite();
    }
}

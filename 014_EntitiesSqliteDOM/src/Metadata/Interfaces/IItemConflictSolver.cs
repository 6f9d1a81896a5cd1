/*
 * Resolves conflicts within the given item context.
 */
namespace RenriNex.Entities
{
    public interface IItemConflictSolver
    {
        void Solve( ItemContext context );
    }
}

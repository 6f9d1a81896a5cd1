/*
 * Rewrites a LINQ expression tree and returns the converted expression.
 */
using System.Linq.Expressions;

namespace RenriNex.Entities
{
    public interface IExpressionConverter
    {
        Expression Convert( Expression expression );
    }
}

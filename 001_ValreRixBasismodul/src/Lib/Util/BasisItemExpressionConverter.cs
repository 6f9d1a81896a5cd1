/*
 * Walks a LINQ expression tree and aborts with NotImplementedException when it meets a call to one
 * of eight join or set-operation method names. Any other tree passes through the standard
 * ExpressionVisitor traversal, which returns the original nodes when nothing is rewritten.
 */
using RenriNex.Entities;
using System.Linq.Expressions;

namespace RenriNex.ValreRix.Basismodul
{
    /// <summary>
    /// prüft linq Abfragen und lehnt Operatoren ab, die nicht unterstützt werden.
    /// </summary>
    public class BasisItemExpressionConverter : ExpressionVisitor, IExpressionConverter
    {

        /// <summary>
        /// konvertiert den ausdruck.
        /// </summary>
        /// <param name="expression">der ausdruck</param>
        /// <returns>der neue ausdruck</returns>
        public Expression Convert( System.Linq.Expressions.Expression expression )
        {
            // Visit walks the whole tree, so a rejected call nested anywhere, for example inside a
            // Where argument, still throws.
            return Visit( expression );
        }

        protected override System.Linq.Expressions.Expression VisitMethodCall( MethodCallExpression node )
        {
            // Matching is by Method.Name only, so a method of that name on any declaring type,
            // such as string.Concat inside a predicate, is rejected as well.
            if( node.Method.Name == "Concat" )
                throw new System.NotImplementedException();
            if( node.Method.Name == "Except" )
                throw new System.NotImplementedException();
            if( node.Method.Name == "GroupJoin" )
                throw new System.NotImplementedException();
            if( node.Method.Name == "Intersect" )
                throw new System.NotImplementedException();
            if( node.Method.Name == "Join" )
                throw new System.NotImplementedException();
            if( node.Method.Name == "SequenceEqual" )
                throw new System.NotImplementedException();
            if( node.Method.Name == "Union" )
                throw new System.NotImplementedException();
            if( node.Method.Name == "Zip" )
                throw new System.NotImplementedException();
            // The base call visits the call's object and arguments, which is how nested calls
            // reach this check.
            return base.VisitMethodCall( node );
        }
    }
}

/*
 * Reads the member named in a lambda body such as () => Name, for use by the property-change and
 * storage helpers. A body that is not a member access, either directly or under a Convert, ends in
 * an exception.
 */
using System.Linq.Expressions;

namespace System
{
    public static class ExpressionHelper
    {
        public static string GetPropertyName(this LambdaExpression expression)
        {
            if (expression.NodeType != ExpressionType.Lambda)
            {
                throw new ArgumentException();
            }

            MemberExpression member = expression.Body as MemberExpression;

            if (member == null)
            {
                UnaryExpression unary = expression.Body as UnaryExpression;

                // A value-type member in a lambda that returns object is wrapped in a Convert, for
                // example () => Count boxed to object, so the member is taken from the operand.
                if (unary.NodeType == ExpressionType.Convert)
                {
                    member = unary.Operand as MemberExpression;
                }
            }

            if (member == null)
            {
                throw new ArgumentException();
            }

            // Returns the name only; the member may be a property or a field.
            return member.Member.Name;
        }

        public static Type GetPropertyDeclaringType(this LambdaExpression expression)
        {
            if (expression.NodeType != ExpressionType.Lambda)
            {
                throw new ArgumentException();
            }

            // Unlike GetPropertyName, this does not unwrap a Convert, so a boxed value-type member
            // throws here.
            if (expression.Body.NodeType != ExpressionType.MemberAccess)
            {
                throw new ArgumentException();
            }

            if (!(expression.Body is MemberExpression member))
            {
                throw new ArgumentException();
            }

            return member.Member.DeclaringType;
        }
    }
}

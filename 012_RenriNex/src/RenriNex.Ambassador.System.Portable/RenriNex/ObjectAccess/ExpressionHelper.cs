/*
 * Turns a lambda such as x => x.A.B into the path string "A.B" by walking its body from the
 * outermost member down to the parameter, prepending each property name. Convert nodes are passed
 * through. Calls to the two marker methods add the "[]" or ".*" tokens understood by the path
 * watchers.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace RenriNex.ObjectAccess
{
    static class PathExpressionHelper
    {
        public static string GetPath(this LambdaExpression expression)
        {
            if (expression.NodeType != ExpressionType.Lambda)
                throw new ArgumentException();

            return PathExpressionHelper.GetPathInternal(expression.Body);
        }

        private static string GetPathInternal(Expression expression)
        {
            // The parameter and constants end the walk with null, so the innermost name is used
            // without a leading dot.
            if (expression is ParameterExpression)
                return null;
            if (expression is ConstantExpression)
                return null;
            if (expression is UnaryExpression)
                return PathExpressionHelper.GetPathInternal(expression as UnaryExpression);
            if (expression is MemberExpression)
                return PathExpressionHelper.GetPathInternal(expression as MemberExpression);
            if (expression is MethodCallExpression)
                return PathExpressionHelper.GetPathInternal(expression as MethodCallExpression);

            throw new ArgumentException();
        }

        private static string GetPathInternal(UnaryExpression unaryExpression)
        {
            if (unaryExpression.NodeType == ExpressionType.Convert)
                return PathExpressionHelper.GetPathInternal(unaryExpression.Operand);

            throw new ArgumentException();
        }

        private static string GetPathInternal(MemberExpression memberExpression)
        {
            // A field yields null and drops everything beneath it, so for a captured variable only
            // the members after it form the path.
            if (memberExpression.Member.MemberType != MemberTypes.Field)
            {
                var x = PathExpressionHelper.GetPathInternal(memberExpression.Expression);
                if (x != null)
                    return String.Format("{0}.{1}", x, memberExpression.Member.Name);
                return memberExpression.Member.Name;
            }

            return null;
        }

        private static string GetPathInternal(MethodCallExpression expression)
        {
            // For x => x.Items.WatchAllItems().Name the call gives "Items[]", and the member above
            // it turns that into "Items[].Name". Any other method name throws.
            var p = expression.Method.Name == "WatchAllItems" ? "[]" : (expression.Method.Name == "WatchAllProperties" ? ".*" : null);
            if (p == null)
                throw new ArgumentException();

            var x = PathExpressionHelper.GetPathInternal(expression.Arguments[0]);
            if (x != null)
                return String.Format("{0}{1}", x, p);

            return p;
        }

        /// <summary>
        /// These markers are only recognized by name inside expression trees; calling either one
        /// directly throws.
        /// </summary>
        public static T WatchAllItems<T>(this System.Collections.Generic.IEnumerable<T> enumerable)
        {
            throw new NotImplementedException();
        }

        public static object WatchAllProperties(this object obj)
        {
            throw new NotImplementedException();
        }
    }
}

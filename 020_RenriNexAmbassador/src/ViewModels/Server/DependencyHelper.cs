/*
 * Turns the body of a lambda into a dotted dependency path by walking the expression tree from the
 * outermost node down to its root. Parameters and constants end the walk with null, Convert casts
 * are unwrapped, property accesses append their names, and the WatchAllItems and
 * WatchAllProperties markers append "[]" and ".*". Any other node throws ArgumentException. For x
 * => x.Items.WatchAllItems().Name the walk yields "Items", then "Items[]", then "Items[].Name".
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using RenriNex.Remoting.Server;

namespace RenriNex.ViewModels
{
	internal static class DependencyExpressionHelper
	{
		public static string GetDependencyPath(this LambdaExpression expression)
		{
			if (expression.NodeType != ExpressionType.Lambda)
				throw new ArgumentException();

			return GetDependencyPathInternal(expression.Body);
		}

		static string GetDependencyPathInternal(Expression expression)
		{
			if (expression is ParameterExpression)
				return null;
			if (expression is ConstantExpression)
				return null;
			if (expression is UnaryExpression)
				return GetDependencyPathInternal(expression as UnaryExpression);
			if (expression is MemberExpression)
				return GetDependencyPathInternal(expression as MemberExpression);
			if (expression is MethodCallExpression)
				return GetDependencyPathInternal(expression as MethodCallExpression);
			throw new ArgumentException();
		}

		static string GetDependencyPathInternal(UnaryExpression unaryExpression)
		{
			if (unaryExpression.NodeType == ExpressionType.Convert)
			{
				return GetDependencyPathInternal(unaryExpression.Operand);
			}
			throw new ArgumentException();
		}

		static string GetDependencyPathInternal(MemberExpression memberExpression)
		{
			// A field access returns null, so the path restarts after it: for () => f.Title with f
			// a field, only "Title" remains. A static property has a null Expression, which
			// matches no case in the dispatcher and throws ArgumentException.
			if (memberExpression.Member.MemberType != System.Reflection.MemberTypes.Field)
			{
				var path = GetDependencyPathInternal(memberExpression.Expression);
				if (path != null)
				{
					return string.Format("{0}.{1}", path, memberExpression.Member.Name);
				}
				else
				{
					return memberExpression.Member.Name;
				}
			}
			return null;
		}

		static string GetDependencyPathInternal(MethodCallExpression expression)
		{
			var representation = expression.Method.Name == "WatchAllItems" ? "[]" :
				expression.Method.Name == "WatchAllProperties" ? ".*" : null;
			if (representation == null)
				throw new ArgumentException();

			var path = GetDependencyPathInternal(expression.Arguments[0]);
			if (path != null)
				return string.Format("{0}{1}", path, representation);
			return representation;
		}
	}

	/// <summary>
	/// These markers are only meant to be named inside expression trees read by GetDependencyPath;
	/// calling them directly throws NotSupportedException.
	/// </summary>
	public static class DependencyHelper
	{
		public static T WatchAllItems<T>(this IEnumerable<T> enumerable)
		{
			throw new NotSupportedException();
		}

		public static object WatchAllProperties(this object obj)
		{
			throw new NotSupportedException();
		}
	}
}

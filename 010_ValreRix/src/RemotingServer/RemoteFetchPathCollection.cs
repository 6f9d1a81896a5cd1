/*
 * Builds fetch path strings and remote property lists for objects. RemoteFetchPathCollection
 * gathers paths given as strings or parsed from lambdas, where marker calls from
 * RemoteFetchPathHelper become path syntax: [] for all items, ? for on demand, .name for a named
 * property. RemoteHelper reads paths from IRemoteFetchHint implementers or from properties marked
 * Remote with Fetch. It also selects an object's PropertyDescriptors by names from IRemoteHint and
 * from Remote attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace RenriNex.Remoting.Server
{
    public class RemoteFetchPathCollection
    {
        private readonly List<string> paths = new List<string>();

        public void Add(string path)
        {
            this.paths.Add(path);
        }

        public void AddRange(params string[] paths)
        {
            this.paths.AddRange(paths);
        }

        /// <summary>
        /// Each lambda becomes one path; () =&gt; this.Orders.FetchAllItems&lt;Order&gt;().Lines
        /// gives Orders[].Lines, since this is a constant and adds no prefix.
        /// </summary>
        public void Add(params Expression<Func<object>>[] expressions)
        {
            this.paths.AddRange(expressions.Select(e => GetPath(e)).ToList());
        }

        public void AddRange(IEnumerable<string> paths)
        {
            this.paths.AddRange(paths);
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        internal IEnumerable<string> GetPaths()
        {
            return paths;
        }

        static string GetPath(LambdaExpression expression)
        {
            if (expression.NodeType != ExpressionType.Lambda)
            {
                throw new ArgumentException();
            }
            return GetPathInternal(expression.Body);
        }

        /// <summary>
        /// Walks from the outermost node inward and returns null for the root, so the root adds
        /// nothing to the path; node kinds other than those handled throw ArgumentException.
        /// </summary>
        static string GetPathInternal(Expression expression)
        {
            if (expression is ParameterExpression)
            {
                return null;
            }
            // Captured values and this appear as constants, so () => this.Name yields Name; a
            // captured local x in () => x.Name gives x.Name, because a captured local is read as a
            // field of a constant closure object.
            if (expression is ConstantExpression)
            {
                return null;
            }
            if (expression is UnaryExpression)
            {
                return GetPathInternal(expression as UnaryExpression);
            }
            if (expression is MemberExpression)
            {
                return GetPathInternal(expression as MemberExpression);
            }
            if (expression is MethodCallExpression)
            {
                return GetPathInternal(expression as MethodCallExpression);
            }
            throw new ArgumentException();
        }

        static string GetPathInternal(UnaryExpression unaryExpression)
        {
            // Only Convert is unwrapped; it appears when a value-type result is boxed to object,
            // as in () => this.Count.
            if (unaryExpression.NodeType == ExpressionType.Convert)
            {
                return GetPathInternal(unaryExpression.Operand);
            }
            throw new ArgumentException();
        }

        static string GetPathInternal(MemberExpression memberExpression)
        {
            var baseExpr = GetPathInternal(memberExpression.Expression);
            if (baseExpr != null)
            {
                return String.Format("{0}.{1}", baseExpr, memberExpression.Member.Name);                
            }
            else
            {
                return memberExpression.Member.Name;
            }
        }

        static string GetPathInternal(MethodCallExpression expression)
        {
            // Marker calls are matched by method name only: FetchAllItems adds [], FetchOnDemand
            // adds ?, FetchAs adds nothing and only changes the static type, and FetchProperty
            // adds a dot and its second argument, which must be a constant such as "Title".
            string myExpr = 
                (expression.Method.Name == "FetchAllItems") ? "[]" :
                (expression.Method.Name == "FetchOnDemand") ? "?" :
                (expression.Method.Name == "FetchAs") ? "" :
                (expression.Method.Name == "FetchProperty") ? String.Format(".{0}", ((ConstantExpression)expression.Arguments[1]).Value)
                : null;
            if (myExpr == null)
            {
                throw new ArgumentException();
            }
            // Arguments[0] is the receiver of the extension call, so the prefix is built from it;
            // this.Orders.FetchOnDemand() gives Orders?.
            var baseExpr = GetPathInternal(expression.Arguments[0]);
            if (baseExpr != null)
            {
                return String.Format("{0}{1}", baseExpr, myExpr);
            }
            else
            {
                return myExpr;
            }
        }
    }

    /// <summary>
    /// Calling any of these throws NotImplementedException; they are meant to appear inside
    /// fetch-path lambdas, which GetPathInternal reads by method name without running them.
    /// </summary>
    public static class RemoteFetchPathHelper
    {
        public static T FetchAllItems<T>(this IEnumerable<T> enumerable)
        {
            throw new NotImplementedException();
        }

        public static T FetchAllItems<T>(this System.Collections.IEnumerable enumerable)
        {
            throw new NotImplementedException();
        }

        public static T FetchOnDemand<T>(this T obj)
        {
            throw new NotImplementedException();
        }

        public static T FetchProperty<T>(this object obj, string propertyName)
        {
            throw new NotImplementedException();
        }

        public static T FetchAs<T>(this object obj)
        {
            throw new NotImplementedException();
        }
    }

    public static class RemoteHelper
    {
        /// <summary>
        /// Objects without IRemoteFetchHint yield an empty sequence.
        /// </summary>
        public static IEnumerable<string> GetRemoteFetchPathsByInterface(this object obj)
        {
            var remoteObject = obj as IRemoteFetchHint;
            if (remoteObject != null)
            {
                var paths = new RemoteFetchPathCollection();
                remoteObject.EnumRemoteFetchPaths(paths);
                return paths.GetPaths();
            }
            return new string[0];
        }

        /// <summary>
        /// Lists each property marked Remote with Fetch set; a property whose type implements
        /// IEnumerable gets the suffix [], so a List&lt;Order&gt; property Orders gives Orders[].
        /// </summary>
        public static IEnumerable<string> GetRemoteFetchPathsByAttribute(this object obj)
        {
            var paths = new List<string>();
            var alreadyDefined = new HashSet<string>();
            foreach (var prop in obj.GetType().GetProperties())
            {
                // GetProperties can return a name twice when a derived class hides a property with
                // new; only the first one found is used.
                if (!alreadyDefined.Contains(prop.Name))
                {
                    alreadyDefined.Add(prop.Name);
                    bool isFetch = prop.FindAttribute<RemoteAttribute>().Safe(att => att.Fetch);
                    if (isFetch)
                    {
                        paths.Add(typeof(System.Collections.IEnumerable).IsAssignableFrom(prop.PropertyType) ? $"{prop.Name}[]" : prop.Name);
                    }
                }
            }
            return paths;
        }

        public static Dictionary<string, System.ComponentModel.PropertyDescriptor> GetRemotePropertiesDictionary(this object obj)
        {
            return obj.GetRemoteProperties().ToDictionary(prop => prop.Name);
        }

        /// <summary>
        /// Merges names from IRemoteHint with names from Remote attributes, then keeps the
        /// TypeDescriptor properties with those names; names without a matching descriptor are
        /// dropped.
        /// </summary>
        public static IEnumerable<System.ComponentModel.PropertyDescriptor> GetRemoteProperties(this object obj) 
        {
            var propNames = new HashSet<string>();
            propNames.UnionWith(GetRemotePropertiesByInterface(obj));
            propNames.UnionWith(GetRemotePropertiesByAttribute(obj.GetType()));

            var propColl = System.ComponentModel.TypeDescriptor.GetProperties(obj);
            return propColl.Cast<System.ComponentModel.PropertyDescriptor>()
                           .Where(prop => propNames.Contains(prop.Name))
                           .ToList();
        }

        static IEnumerable<string> GetRemotePropertiesByInterface(this object obj)
        {
            var remoteObject = obj as IRemoteHint;
            if (remoteObject != null)
            {
                var propertyCollection = new RemotePropertyCollection();
                remoteObject.EnumRemoteProperties(propertyCollection);
                return propertyCollection.GetPropertyNames();
            }
            return new string[0];
        }

        /// <summary>
        /// Per-type cache; attribute names are fixed for a type, unlike IRemoteHint names, which
        /// come from each instance.
        /// </summary>
        static readonly Dictionary<Type, IEnumerable<string>> cacheRemotePropertiesByAttribute = new Dictionary<Type, IEnumerable<string>>();

        static IEnumerable<string> GetRemotePropertiesByAttribute(Type type)
        {
            // The lock covers lookup and insert, so two threads cannot both add the same type,
            // which would make Dictionary.Add throw.
            lock (cacheRemotePropertiesByAttribute)
            {
                if (!cacheRemotePropertiesByAttribute.ContainsKey(type))
                {
                    var propertyNames = new HashSet<string>();
                    foreach (var prop in type.GetProperties())
                    {
                        bool hasRemoteAttribute = prop.FindAttribute<RemoteAttribute>() != null;
                        if (hasRemoteAttribute && !propertyNames.Contains(prop.Name))
                        {
                            propertyNames.Add(prop.Name);
                        }
                    }
                    cacheRemotePropertiesByAttribute.Add(type, propertyNames);
                }
                return cacheRemotePropertiesByAttribute[type];
            }
        }
    }
}

/*
 * Watches a path of properties, collections and wildcards and calls one handler whenever anything
 * along it changes. The path is split into its first token and the rest. The first token picks a
 * watcher for the current object, and that watcher builds a new instance for the rest on each
 * child value, so the chain rebuilds itself when an intermediate value is replaced. Disposing an
 * instance disposes its watcher, which in turn disposes the nested instances below it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenriNex.ObjectAccess
{
    public class PathChangedEventHandlerInstance : IDisposable
    {
	    private readonly object obj;
        private readonly IDisposable instance;
        
        /// <summary>
        /// Tokens are words, "[]" and "*". Dots are not captured, so "Items[].Name" splits into
        /// "Items", "[]" and "Name".
        /// </summary>
        static readonly Regex regex = new Regex(@"\w+|\[\]|\*");


        internal PathChangedEventHandlerInstance(object obj, string path, EventHandler eventHandler)
        {
		    this.obj = obj;
            // For "Items[].Name" the first token is "Items", and the rest starts at the second
            // token's index, giving "[].Name". A one-token path has a null rest.
            var propertyName = First(path);
            var rest = Rest(path);

            // A leading "[]" watches the object as a collection and "*" watches all of its
            // properties. Any other token is treated as a property name.
            if (propertyName == "[]")
            {
                this.instance = new CollectionWatcher(obj, rest, eventHandler);
            }
            else if (propertyName == "*")
            {
                this.instance = new AllPropertiesWatcher(obj, rest, eventHandler);
            }
            else
            {
                this.instance = new PropertyWatcher(obj, propertyName, rest, eventHandler);
            }
        }

        public void Dispose()
        {
            instance.Dispose();
        }

        private static string First(string path)
        {
            return regex.Matches(path)[0].Value;
        }

        private static string Rest(string path)
        {
            if (regex.Matches(path).Count > 1)
            {
                return path.Substring(regex.Matches(path)[1].Index);
            }

            return null;
        }
    }

    /// <summary>
    /// Fires the handler on any collection change and watches the rest of the path on every current
    /// element.
    /// </summary>
    class CollectionWatcher : IDisposable
    {
	    private readonly object obj;
        private readonly string rest;
        private readonly List<PathChangedEventHandlerInstance> restDeps;
        private readonly EventHandler eventHandler;
        private readonly INotifyCollectionChanged notifyCollectionChanged;

        public CollectionWatcher(object obj, string rest, EventHandler eventHandler)
        {
		    this.obj = obj;
            this.rest = rest;
            restDeps = new List<PathChangedEventHandlerInstance>();
            this.eventHandler = eventHandler;
            UpdateRest();

            this.notifyCollectionChanged = obj as INotifyCollectionChanged;

            if (this.notifyCollectionChanged != null)
            {
                this.notifyCollectionChanged.CollectionChanged += notifyCollectionChanged_CollectionChanged;
            }
        }

        public void Dispose()
        {
            if (this.notifyCollectionChanged != null)
            {
                this.notifyCollectionChanged.CollectionChanged -= notifyCollectionChanged_CollectionChanged;
            }
            foreach (PathChangedEventHandlerInstance item in this.restDeps)
            {
                item.Dispose();
            }
            this.restDeps.Clear();
        }

        /// <summary>
        /// Old element watchers are dropped before the handler runs, and fresh ones are built
        /// afterwards for the new contents. Removed elements therefore stop reporting and added
        /// ones start.
        /// </summary>
        void notifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (PathChangedEventHandlerInstance item in this.restDeps)
            {
                item.Dispose();
            }
            this.restDeps.Clear();

            eventHandler.Invoke(obj, EventArgs.Empty);

            UpdateRest();
        }

        private void UpdateRest()
        {
            // With a null rest only the collection itself is watched. An object that is not
            // enumerable gets no element watchers.
            if (rest != null)
            {
                var x = obj as System.Collections.IEnumerable;
                if (x != null)
                {
                    foreach (var item in x)
                    {
                        this.restDeps.Add(new PathChangedEventHandlerInstance(item, rest, eventHandler));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fires the handler on every PropertyChanged of the object, whatever property name it carries.
    /// </summary>
    class AllPropertiesWatcher : IDisposable
    {
	    private readonly object obj;
        private readonly string rest;
        private readonly EventHandler eventHandler;
        private readonly INotifyPropertyChanged notifyPropertyChanged;

        public AllPropertiesWatcher(object obj, string rest, EventHandler eventHandler)
        {
		    this.obj = obj;
            this.rest = rest;
            this.eventHandler = eventHandler;
            UpdateRest();

            this.notifyPropertyChanged = obj as INotifyPropertyChanged;

            if (this.notifyPropertyChanged != null)
            {
                this.notifyPropertyChanged.PropertyChanged += notifyPropertyChanged_PropertyChanged;
            }
        }

        public void Dispose()
        {
            if (this.notifyPropertyChanged != null)
            {
                this.notifyPropertyChanged.PropertyChanged -= notifyPropertyChanged_PropertyChanged;
            }
        }

        void notifyPropertyChanged_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            eventHandler.Invoke(obj, EventArgs.Empty);

            UpdateRest();
        }

        private void UpdateRest()
        {
        }
    }

    /// <summary>
    /// Watches one named property and, if a rest remains, the rest of the path on that property's
    /// current value.
    /// </summary>
    class PropertyWatcher : IDisposable
    {
	    private readonly object obj;
	    private readonly string propertyName;
	    private readonly string rest;
        private readonly IDisposable instance;
        private readonly EventHandler eventHandler;
        private PathChangedEventHandlerInstance restDep;

        public PropertyWatcher(object obj, string propertyName, string rest, EventHandler eventHandler)
        {
		    this.obj = obj;
		    this.propertyName = propertyName;
            this.rest = rest;
            this.eventHandler = eventHandler;
            UpdateRest();

            this.instance = obj.AddPropertyChangedEventHandler(propertyName, (sender, e) =>
            {
                // The watcher on the old value is disposed first, so the replaced object no longer
                // raises events into this chain.
                if (restDep != null)
                {
                    restDep.Dispose();
                    restDep = null;
                }

                eventHandler.Invoke(obj, EventArgs.Empty);

                this.UpdateRest();
            });
        }

        private void UpdateRest()
        {
            if (this.rest != null)
            {
                var value = this.obj.GetPropertyValue(this.propertyName);

                // A null property value leaves restDep null, so nothing below it is watched until
                // the property changes again.
                if (value != null)
                {
                    this.restDep = new PathChangedEventHandlerInstance(value, this.rest, this.eventHandler);
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the property first, then tears down the nested watcher.
        /// </summary>
        public void Dispose()
        {
            this.instance.Dispose();
            if (restDep != null)
            {
                restDep.Dispose();
                restDep = null;
            }
        }
    }
}

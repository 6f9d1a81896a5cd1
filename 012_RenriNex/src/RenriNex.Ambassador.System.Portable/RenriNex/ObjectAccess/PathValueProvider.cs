/*
 * Provider bound to a dotted path on an object. Reads and writes go through the path helpers each
 * time, and a path watcher raises ValueChanged when any property along the path changes. Dispose
 * removes that watcher.
 */
using System;
using System.Linq;

namespace RenriNex.ObjectAccess
{
	/**
 * Realisiert einen IValueProvider zu einem Pfad in einem Objekt
 */
    public class PathValueProvider : IValueProvider, IDisposable
    {
	    private readonly object obj;
        private readonly string path;
        private readonly IDisposable valueChangedInstance;

        public static bool IsPath(string s)
        {
            // Rejects paths containing "[]" or "*", which go to the dependency provider instead;
            // "A.B" and "A[2]" pass.
            return new[] { "[]", "*" }.All(token => !s.Contains(token));
        }

        public PathValueProvider(object obj, string path)
        {
		    this.obj = obj;
            this.path = path;

            this.valueChangedInstance = PathHelper.AddPathChangedEventHandler(obj, path, (s, e) =>
            {
                this.ValueChanged.InvokeSafe(this);
            });
        }

        public event EventHandler ValueChanged;

        public object Value
        {
            get { return this.obj.GetPathValue(this.path); }
            // A write is dropped when a value on the way to the last segment is null.
            set { this.obj.SetPathValue(this.path, value); }
        }

        public int MaxLength
        {
            get { return -1; }
            set { }
        }

        public void Dispose()
        {
            this.valueChangedInstance.Dispose();
        }
    }
}

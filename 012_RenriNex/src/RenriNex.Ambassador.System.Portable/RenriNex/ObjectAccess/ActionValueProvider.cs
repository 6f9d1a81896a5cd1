/*
 * Exposes an INotifyPropertyChanged object as a provider whose value is the object itself. The
 * given action runs once on construction and again on every read. It never raises ValueChanged,
 * ignores writes, and reports -1 as its maximum length.
 */
using System;
using System.ComponentModel;

namespace RenriNex.ObjectAccess
{
    public class ActionValueProvider : IValueProvider, IDisposable
    {
        private readonly INotifyPropertyChanged obj;
        private readonly Action action;

        public ActionValueProvider(INotifyPropertyChanged obj, Action action)
        {
            this.obj = obj;
            this.action = action;

            action();

            obj.PropertyChanged += new PropertyChangedEventHandler(obj_PropertyChanged);
        }

        private void obj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public event EventHandler ValueChanged { add { } remove { } }

        public object Value
        {
            get
            {
                // The action runs on every read, so two reads run it twice.
                action();

                return this.obj;
            }
            set
            {
            }
        }

        public int MaxLength
        {
            get { return -1; }
            set { }
        }

        public void Dispose()
        {
            this.obj.PropertyChanged -= new PropertyChangedEventHandler(obj_PropertyChanged);
        }
    }
}

/*
 * Subscribes a handler to changes of one named property and removes it on Dispose. An event on the
 * type named after the property plus "Changed" is preferred. Otherwise PropertyChanged is filtered
 * by name, and if neither exists nothing is subscribed.
 */
using System;
using System.ComponentModel;

namespace RenriNex.ObjectAccess
{
    public class PropertyChangedEventHandlerInstance : IDisposable
    {
        private readonly object obj;
        private readonly string propertyName;
        private readonly Delegate del;

        internal PropertyChangedEventHandlerInstance(object obj, string propertyName, EventHandler eventHandler)
        {
            this.obj = obj;
            this.propertyName = propertyName;

            // For property "Name" this looks up an event called "NameChanged".
            var ed = TypeDescriptor.GetEvents(obj.GetType()).Find(String.Format("{0}Changed", propertyName), false);
            var npc = obj as INotifyPropertyChanged;

            if (ed != null)
            {
                ed.AddEventHandler(obj, eventHandler);

                this.del = eventHandler;
            }
            else if (npc != null)
            {
                PropertyChangedEventHandler del2 = (sender, e) =>
                {
                    if (e.PropertyName == propertyName)
                    {
                        eventHandler.Invoke(obj, EventArgs.Empty);
                    }
                };

                // The wrapper is kept so Dispose can remove the same delegate instance.
                this.del = del2;

                npc.PropertyChanged += del2;
            }
        }

        public void Dispose()
        {
            // Repeats the constructor's lookup so the same branch is chosen for removal.
            var ed = TypeDescriptor.GetEvents(this.obj.GetType()).Find(String.Format("{0}Changed", this.propertyName), false);
            var npc = this.obj as INotifyPropertyChanged;

            if (ed != null)
            {
                ed.RemoveEventHandler(this.obj, del);
            }
            else if (npc != null)
            {
                npc.PropertyChanged -= (PropertyChangedEventHandler)del;
            }
        }
    }
}

/*
 * Base class for objects arranged in an ownership tree. An owner given at construction registers
 * the new object as its child. Disposing an object disposes its children first, then detaches it
 * from its owner. Each disposal is reported to DisposedObjectCollectionMediator under
 * DisposableType.Name, and the finalizer of a disposed object reports its removal, so listeners
 * can count objects that are disposed but not yet collected.
 */
using System;
using System.Collections.Generic;

namespace System
{
    public class DisposableObject : IDisposable, INotifyDisposed
    {
        private DisposableObject owner;
        private bool isDisposed;
        private readonly List<DisposableObject> children = new List<DisposableObject>();

        public DisposableObject()
        {
        }

        public DisposableObject(DisposableObject owner)
        {
            InitOwner(owner);
        }

        protected void InitOwner(DisposableObject owner)
        {
            // Once a non-null owner is set, any further call throws.
            if (this.owner != null)
            {
                throw new InvalidOperationException();
            }

            this.owner = owner;
            owner?.AddChild(this);
        }

        ~DisposableObject()
        {
            // Reports removal only for objects that went through Dispose, matching the Add made
            // there.
            if (isDisposed)
            {
                DisposedObjectCollectionMediator.Remove(DisposableType.Name);
            }
        }

        public virtual void Dispose()
        {
            if (!isDisposed)
            {
                // Set first, so a nested call from a handler or a child does nothing.
                isDisposed = true;

                OnDisposing();

                // Iterates over a copy because each child's Dispose removes the child from this
                // list.
                foreach (DisposableObject child in children.ToArray())
                {
                    child.Dispose();
                }

                owner?.RemoveChild(this);
                Disposed.InvokeSafe(this);
                DisposedObjectCollectionMediator.Add(DisposableType.Name);

                OnDisposed();
                owner = null;
            }
        }

        public event EventHandler Disposed;

        public virtual bool IsDisposed => isDisposed;

        /// <summary>
        /// Name under which disposals are counted; subclasses may report another type.
        /// </summary>
        public virtual Type DisposableType => GetType();

        protected virtual void OnDisposing()
        {
        }

        protected virtual void OnDisposed()
        {
        }

        private void AddChild(DisposableObject child)
        {
            children.Add(child);
        }

        private void RemoveChild(DisposableObject child)
        {
            children.Remove(child);
        }
    }
}

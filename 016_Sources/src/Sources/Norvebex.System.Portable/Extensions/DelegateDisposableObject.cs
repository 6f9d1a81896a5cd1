/*
 * Child disposable registered with an owner. It reports the runtime type of another object as its
 * DisposableType, so disposal counts are kept under that type's name.
 */
using System;

namespace System
{
    public class DelegateDisposableObject : DisposableObject
    {
        private readonly Type disposableType;

        public DelegateDisposableObject(DisposableObject owner, object obj) : base(owner)
        {
            disposableType = obj.GetType();
        }

        public override Type DisposableType => disposableType; 
    }
}

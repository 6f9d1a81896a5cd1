/*
 * Remote marks remote properties; Fetch also adds them as fetch paths.
 */
using System;

namespace RenriNex.Remoting.Server
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RemoteAttribute : Attribute
    {
        public bool Fetch { get; set; }
    }
    public class RemoteExcludeAttribute : Attribute { }
}

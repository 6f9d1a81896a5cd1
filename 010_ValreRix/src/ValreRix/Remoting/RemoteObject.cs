/*
 * Pairs a Guid with an object; Reference and Object both return that same object.
 */
using System;

namespace RenriNex.Remoting {
  public class RemoteObject : IRemoteObject {
    public RemoteObject(Guid guid, object obj) {
      this.guid = guid;
      this.obj = obj;
    }

    private readonly Guid guid;
    private readonly object obj;

    public Guid Guid {
      get { return guid; }
    }

    public object Reference {
      get { return obj; }
    }

    public object Object {
      get { return obj; }
    }
  }
}

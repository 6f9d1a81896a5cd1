/*
 * Serializable message describing a remote method invocation: the method name, a target Guid, the
 * arguments, and a constant Kind tag.
 */
using System;

namespace RenriNex.Remoting {
  [JsonSerializable]
  public class MethodCall {
    private string method;
    private Guid guid;
    private object[] args;

    /// <summary>
    /// The parameterless constructor lets the deserializer create the object before setting its
    /// properties.
    /// </summary>
    public MethodCall() {
    }

    public MethodCall(string method, Guid guid, params object[] args) {
      this.method = method;
      this.guid = guid;
      this.args = args;
    }

    public string Kind {
      get { return "MethodCall"; }
    }

    public string Method {
      get { return method; }
      set { method = value; }
    }

    public Guid Guid {
      get { return guid; }
      set { guid = value; }
    }

    public object[] Args {
      get { return args; }
      set { args = value; }
    }

    /// <summary>
    /// Because it is internal, Json.NET does not serialize it by default.
    /// </summary>
    internal Type DeclaringType { get; set; }
  }
}

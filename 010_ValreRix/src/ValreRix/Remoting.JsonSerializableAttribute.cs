/*
 * Marks classes that the remote JSON serializer registers by short name.
 */
using System;

namespace RenriNex.Remoting {
  [AttributeUsage(AttributeTargets.Class)]
  public class JsonSerializableAttribute : Attribute {
  }
}

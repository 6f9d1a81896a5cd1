/*
 * Method marker attribute carrying a single boolean IfUserReachable setting.
 */
using System;

namespace RenriNex.Remoting {
  [AttributeUsage(AttributeTargets.Method)]
  public class RemoteMethodAttribute : Attribute {
    public bool IfUserReachable { get; set; }
  }
}

/*
 * Holds a single random Guid generated once when the class initializes.
 */
using System;

namespace RenriNex.Remoting.Server {
  public static class AppToken {
    public static readonly Guid Guid = Guid.NewGuid();
  }
}

/*
 * Declares an empty public class with no members or behavior.
 */
namespace RenriNex.Remoting.Server {
  public class Anchor {
  }
}

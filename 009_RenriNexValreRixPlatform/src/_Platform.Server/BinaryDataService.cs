/*
 * Keeps byte arrays in memory under newly generated GUIDs. PopData returns the array and removes
 * it, so each id can be read only once, and an unknown or already-popped id throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace RenriNex.ValreRix.Platform
{
  public class BinaryDataService
  {
    private readonly Dictionary<Guid, byte[]> dict = new Dictionary<Guid, byte[]>();

    public Guid RegisterData(byte[] data)
    {
      var id = Guid.NewGuid();
      dict.Add(id, data);
      return id;
    }

    public byte[] PopData(Guid guid)
    {
      try
      {
        var retval = dict[guid];
        dict.Remove(guid);
        return retval;
      }
      catch (KeyNotFoundException)
      {
        throw new KeyNotFoundException();
      }
    }
  }
}

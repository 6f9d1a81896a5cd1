/*
 * Turns a BinaryData value into a serializable definition whose Url points at the download
 * service, and returns null for any other type.
 */
using RenriNex.ValreRix.Platform;
using System;

namespace RenriNex.Remoting.Server
{
  [JsonSerializable]
  public class BinaryDataDefinition : IValueDefinition
  {
    public string Url { get; set; }

    public object GetValue()
    {
      throw new NotImplementedException();
    }

    public static BinaryDataDefinition CreateDefinition(object value, Type type)
    {
      // With a declared type of object the runtime type decides, otherwise the declared type does;
      // a BinaryData passed as object still matches.
      if (
        (type == typeof(object) && typeof(BinaryData).IsAssignableFrom(value.GetType()))
        || (type != typeof(object) && typeof(BinaryData).IsAssignableFrom(type)))
      {
        var guid = DownloadService.Instance.Register((BinaryData)value);
        return new BinaryDataDefinition { Url = string.Format("/download?query={0}", guid) };
      }
      return null;
    }
  }
}

/*
 * Gives one-shot read access to a file on disk, here the temp file filled by an upload. Reading
 * its bytes or text deletes the file afterwards, so the content can be read only once.
 */
using RenriNex.ValreRix.Platform;
using System;
using System.IO;
using System.Text;

namespace RenriNex.Remoting.Server
{
  class OpenFileContent : IOpenFileContent
  {
    private readonly string path;

    public string Path
    {
      get { return path; }
    }

    internal OpenFileContent(string path)
    {
      this.path = path;
    }

    public byte[] ReadAllBytes()
    {
      try
      {
        using (var fileStream = new FileStream(path, FileMode.Open))
        {
          var binaryData = new byte[fileStream.Length];
          if (fileStream.Read(binaryData, 0, (int)fileStream.Length) != fileStream.Length)
          {
            new OverflowException("Die Datei war zu groß");
          }
          return binaryData;
        }
      }
      finally
      {
        // Runs even when reading throws, so the file is removed either way; DeleteFile swallows
        // any error, such as the file being gone already.
        DeleteFile();
      }
    }

    public string ReadAllText()
    { return ReadAllText(System.Text.Encoding.UTF8); }

    /// <summary>
    /// Goes through ReadAllBytes, so it also deletes the file.
    /// </summary>
    public string ReadAllText(System.Text.Encoding encoding)
    {
      return encoding.GetString(ReadAllBytes());
    }

    public void DeleteFile()
    {
      try { File.Delete(path); } catch (Exception) { }
    }
  }
}

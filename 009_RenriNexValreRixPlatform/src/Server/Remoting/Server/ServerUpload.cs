/*
 * Receives a browser upload. The client first announces the length and file name, then sends the
 * content as Base64 chunks, and each chunk is decoded and passed to the upload object.
 */
using RenriNex.ValreRix.Platform;
using System;

namespace RenriNex.Remoting.Server
{
  [ServerInterface(typeof(IUpload))]
  public class ServerUpload : ServerReference
  {
    private readonly IUpload upload;

    public ServerUpload(ServerRepository repository, IUpload upload, FetchingHint hint)
        : base(repository, upload)
    {
      this.upload = upload;
    }

    public override ReferenceDefinition GetDefinition()
    {
      return new UploadDefinition { Guid = Guid };
    }

    [RemoteMethod]
    public void BeginUpload(long length, string fileName)
    {
      upload.BeginUpload(length, fileName);
    }

    [RemoteMethod]
    public void UploadChunk(string chunk)
    {
      // Invalid Base64 makes the decode throw a FormatException.
      upload.UploadChunk(Convert.FromBase64String(chunk));
    }
  }
}

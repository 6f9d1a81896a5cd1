/*
 * Sends content to the browser as a download instead of writing a local file. Every write overload
 * ends in WriteAllBytes, which registers the bytes with the download service under the dialog's
 * owner, content type and file name. It then asks the client, through the dialog controller's
 * proxy, to start the download by its guid.
 */
using RenriNex.ValreRix.Platform;
using System.IO;
using System.Linq;
using System.Text;

namespace RenriNex.Remoting.Server
{
  class SaveFileContent : ISaveFileContent
  {
    private readonly SaveFileDialogModel dialog;
    private readonly ServerDialogController dialogController;

    internal SaveFileContent(SaveFileDialogModel dialog, ServerDialogController dialogController)
    {
      this.dialog = dialog;
      this.dialogController = dialogController;
    }

    public void WriteAllBytes(byte[] bytes)
    {
      var guid = DownloadService.Instance.Register(new BinaryData(dialog.Owner, bytes, dialog.ContentType, dialog.FileName));
      dynamic proxy = dialogController.Proxy;
      proxy.RequestStartDownload(guid);
    }

    public void WriteAllText(string text)
    {
      WriteAllText(text, System.Text.Encoding.UTF8);
    }

    public void WriteAllText(string text, System.Text.Encoding encoding)
    {
      WriteAllBytes(encoding.GetBytes(text));
    }

    public void WriteAllLines(string [] lines)
    {
      WriteAllLines(lines, System.Text.Encoding.UTF8);
    }

    public void WriteAllLines(string [] lines, System.Text.Encoding encoding)
    {
      // Lines are joined with CRLF and get no trailing break, so ["a", "b"] becomes "a\r\nb".
      WriteAllText(string.Join("\r\n", lines), encoding);
    }

    public void CopyFromFile(string path)
    {
      WriteAllBytes(File.ReadAllBytes(path));
    }
  }
}

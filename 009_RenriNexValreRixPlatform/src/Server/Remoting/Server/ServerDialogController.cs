/*
 * Passes a dialog controller's requests to the remote client and makes them look synchronous to
 * the caller. Each request pushes a frame slot and calls the client through the proxy. It then
 * runs a nested message-queue frame that blocks until the client answers, and afterwards pops the
 * slot. Message boxes end through PerformClose, and other dialogs end when their DialogResult gets
 * a value. Open-file and save-file dialogs are replaced by upload and download dialogs.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace RenriNex.Remoting.Server
{
  [ServerInterface(typeof(IDialogController))]
  public class ServerDialogController : ServerReference
  {
    private readonly IDialogController dialogController;
    private MessageBoxResult result;

    public ServerDialogController(ServerRepository repository, IDialogController dialogController, FetchingHint hint)
      : base(repository, dialogController)
    {
      this.dialogController = dialogController;

      dialogController.ShowMessageBoxRequested += (object sender, ViewModels.ShowMessageBoxEventArgs e) =>
      {
        // Presets the answer for each button set, which is kept if the frame ends without
        // PerformClose: YesNo gives No, and OKCancel or YesNoCancel gives Cancel.
        if(e.Button == MessageBoxButton.OK)
        {
          result = MessageBoxResult.OK;
        }
        if (e.Button == MessageBoxButton.OKCancel)
        {
          result = MessageBoxResult.Cancel;
        }
        if (e.Button == MessageBoxButton.YesNo)
        {
          result = MessageBoxResult.No;
        }
        if (e.Button == MessageBoxButton.YesNoCancel)
        {
          result = MessageBoxResult.Cancel;
        }

        this.Repository.PushFrameSlot(this);

        dynamic proxy = this.Proxy;
        proxy.RequestShowMessageBox(e.MessageBoxText, e.Caption, e.Button, e.Icon, 
          e.DefaultResult, e.Options);

        // Blocks in a nested loop until PerformClose pops this frame, so e.Result is read only
        // after the client's answer.
        repository.MessageQueue.PushFrame();

        this.Repository.PopFrameSlot();

        e.Result = result;
      };

      dialogController.ShowDialogRequested += (object sender, ValreRix.Platform.ShowDialogEventArgs e) =>
      {
        if (e.Dialog is ValreRix.Platform.OpenFileDialogModel)
        {
          var openDialog = (ValreRix.Platform.OpenFileDialogModel) e.Dialog;
          // The upload is written into a new temp file. On success, OpenFileContent takes over
          // that path and deletes the file once it is read.
          var tempPath = Path.GetTempFileName();
          using (var fileStream = new FileStream(tempPath, FileMode.OpenOrCreate))
          {
            var uploadDialog = new ValreRix.Platform.UploadDialogModel(openDialog.Owner, fileStream);
            e.DialogResult = ShowDialog(uploadDialog);

            if (e.DialogResult == true)
            {
              openDialog.FileName = uploadDialog.FileName;
              openDialog.Content = new OpenFileContent(tempPath);
            }
          }
        }
        else if (e.Dialog is ValreRix.Platform.SaveFileDialogModel)
        {
          var saveDialog = (ValreRix.Platform.SaveFileDialogModel)e.Dialog;
          var downloadDialog = new ValreRix.Platform.DownloadDialogModel(saveDialog.Owner);
          // The save name is filled in beforehand and read back, so the user can change it in the
          // download dialog.
          downloadDialog.TextBoxFileName.Value = saveDialog.FileName;

          e.DialogResult = ShowDialog(downloadDialog);

          if (e.DialogResult == true)
          {
            saveDialog.FileName = downloadDialog.TextBoxFileName.Value;
            saveDialog.Content = new SaveFileContent(saveDialog, this);
          }
        }
        else
        {
          e.DialogResult = ShowDialog(e.Dialog);
        }
      };

      dialogController.DownloadStartRequested += (object sender, ValueEventArgs<Guid> e) =>
      {
        dynamic proxy = this.Proxy;
        proxy.RequestStartDownload(e.Value);
      };
    }

    public override ReferenceDefinition GetDefinition()
    {
      return new DialogControllerDefinition { Guid = Guid };
    }

    [RemoteMethod(IfUserReachable = true)]
    public void PerformClose(long result)
    {
      // The client's number is cast to the MessageBoxResult value, so 6 becomes Yes. Popping the
      // frame resumes the blocked message box handler.
      this.result = (MessageBoxResult)((int)result);
      Repository.MessageQueue.PopFrame();
    }

    private bool? ShowDialog(ValreRix.Platform.IDialogModel dialog)
    {
      PropertyChangedEventHandler handler = null;
      // Ends the nested frame once DialogResult gets any value, and removes itself so that a later
      // change cannot pop another frame.
      handler = (object sender2, PropertyChangedEventArgs e2) =>
      {
        if(e2.PropertyName == ObjectAccess.PropertyHelper.GetPropertyName<ValreRix.Platform.IDialogModel>(dialog, d => d.DialogResult))
        {
          if(dialog.DialogResult.HasValue)
          {
            dialog.PropertyChanged -= handler;
            Repository.MessageQueue.PopFrame();
          }
        }
      };
      dialog.PropertyChanged += handler;

      var remoteDialog = this.Repository.GetServerReference(dialog, null);
      this.Repository.PushFrameSlot(remoteDialog);

      dynamic proxy = this.Proxy;
      proxy.RequestShowDialog(remoteDialog.GetDefinition());

      // The frame slot is popped even if the nested frame throws. The result is whatever
      // DialogResult holds when the frame ends.
      try
      {
        Repository.MessageQueue.PushFrame();
        return dialog.DialogResult;
      }
      finally
      {
        this.Repository.PopFrameSlot();
      }
    }
  }
}

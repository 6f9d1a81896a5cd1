/*
 * Carries a message box request from the view model to the code that handles it. The six display
 * settings are fixed at construction and cannot be changed. Result is the only writable member,
 * and the handler fills it with the user's answer.
 */
using System;
using System.Windows;

namespace RenriNex.ViewModels
{
  public class ShowMessageBoxEventArgs : EventArgs
  {
    private readonly string messageBoxText;
    private readonly string caption;
    private readonly MessageBoxButton button;
    private readonly MessageBoxImage icon;
    private readonly MessageBoxResult defaultResult;
    private readonly MessageBoxOptions options;

    public ShowMessageBoxEventArgs(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
    {
      this.messageBoxText = messageBoxText;
      this.caption = caption;
      this.button = button;
      this.icon = icon;
      this.defaultResult = defaultResult;
      this.options = options;
    }

    public string MessageBoxText
    {
      get
      {
        return messageBoxText;
      }

    }
    public string Caption
    {
      get
      {
        return caption;
      }
    }

    public MessageBoxButton Button
    {
      get
      {
        return button;
      }
    }

    public MessageBoxImage Icon
    {
      get
      {
        return icon;
      }
    }

    public MessageBoxResult DefaultResult
    {
      get
      {
        return defaultResult;
      }
    }

    public MessageBoxOptions Options
    {
      get
      {
        return options;
      }
    }
    /// <summary>
    /// Stays at default(MessageBoxResult), which is None, until a handler sets it;
    /// ServerDialogController sets it after the client has answered.
    /// </summary>
    public MessageBoxResult Result { get; set; }
  }
}

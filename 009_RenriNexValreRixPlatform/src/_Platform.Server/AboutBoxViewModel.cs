using RenriNex.ViewModels;
using System;
using System.Reflection;

namespace RenriNex.ValreRix.Platform
{
  /// <summary>
  /// The ProductVersion shown by the about dialog comes from the entry assembly.
  /// </summary>
  public class AboutBoxViewModel : DialogModel
  {
    public AboutBoxViewModel(ViewModel owner)
      : base(owner)
    { }

    /// <summary>
    /// Reports the version of the assembly that started the process, not of this library.
    /// </summary>
    public string ProductVersion => Assembly.GetEntryAssembly().GetName().Version.ToString();
  }
}

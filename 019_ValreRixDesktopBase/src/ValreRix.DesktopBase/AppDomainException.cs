/*
 * Exception type that either wraps another exception, keeping its message and the original as
 * inner exception, or carries a plain text message.
 */
using System;

namespace ValreRix.Desktop
{
  public class AppDomainException : Exception
  {
    public AppDomainException(Exception ex)
      : base(ex.Message, ex)
    {

    }

    public AppDomainException(String message)
      : base(message)
    {
    }
  }
}

/*
 * Exception wrapping a WebException, keeping its message and the original as inner exception.
 */
using System;
using System.Net;

namespace ValreRix.Desktop
{
  public class ProtocolErrorGoneException : Exception
  {
    public ProtocolErrorGoneException(WebException ex) : base(ex.Message, ex)
    {

    }
  }
}

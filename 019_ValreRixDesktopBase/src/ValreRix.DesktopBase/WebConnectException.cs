/*
 * Exception wrapping a WebException, keeping its message and the original as inner exception.
 */
using System;
using System.Net;

namespace ValreRix.Desktop
{
  public class ConnectFailureException : Exception
  {
    public ConnectFailureException(WebException ex) : base(ex.Message, ex)
    {

    }
  }
}

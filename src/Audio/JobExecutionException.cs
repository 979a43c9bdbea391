/*
 * An exception carrying a message and an inner exception; the processors log the message and then
 * handle the inner exception.
 */
using System;

namespace Audio
{
  public class JobExecutionException : Exception
  {
    public JobExecutionException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}

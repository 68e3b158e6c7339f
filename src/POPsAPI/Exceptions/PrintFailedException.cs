/*
 * Exception that wraps an underlying cause together with a message.
 */
using System;

namespace POPsAPI.Exceptions
{
    public class PrintFailedException : Exception
    {
        public PrintFailedException(string message, Exception inner) : base(message, inner) { }
    }
}

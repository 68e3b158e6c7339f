/*
 * Exception type that carries only a caller-supplied message and no inner exception.
 */
using System;

namespace POPsAPI.Exceptions
{
    public class NotInitallizedException : Exception
    {
        public NotInitallizedException(string message): base(message) { }
    }
}

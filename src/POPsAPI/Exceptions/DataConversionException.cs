/*
 * Exception type that carries only a caller-supplied message and no inner exception.
 */
using System;

namespace POPsAPI.Exceptions
{
    public class DataProcessException : Exception
    {
        public DataProcessException(string message):base(message) { }
    }
}

/*
 * Exception type that carries only a caller-supplied message and no inner exception.
 */
using System;

namespace POPsAPI.Exceptions
{
    public class ItemDoesNotExistsException : Exception
    {
        public ItemDoesNotExistsException(string message): base(message) { }
    }
}

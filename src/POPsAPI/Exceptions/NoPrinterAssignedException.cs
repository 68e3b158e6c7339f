/*
 * Exception with a fixed default message, or a custom message through the second constructor.
 */
using System;

namespace POPsAPI.Exceptions
{
    public class NoPrinterAssignedException : Exception
    {
        public NoPrinterAssignedException() : base("No printer assigned") { }

        public NoPrinterAssignedException(string message) : base(message) { }
    }
}

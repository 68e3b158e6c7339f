/*
 * Exception that records which of two initialization stages failed, along with a message and the
 * underlying cause.
 */
using System;

namespace POPsAPI.Exceptions
{
    public class InitializerException : Exception
    {
        public enum Type
        {
            DbInitializer,
            POSInitiallizer
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public Type ErrorType { get; private set; }

        public InitializerException(Type errorType, string message, Exception innerEx): base(message, innerEx)
        {
            ErrorType = errorType;
        }
    }
}

/*
 * Declares the program's own exception type, with constructors that take a message, optionally
 * with an inner exception.
 */
namespace Mars.Common.Exceptions
{
    using System;

    public class MarsException : Exception
    {
        public MarsException(string message) : base(message)
        {
        }

        public MarsException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}

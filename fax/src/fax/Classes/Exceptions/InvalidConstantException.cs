/*
 * Exception with a fixed message for a constant that is null or empty; it takes no arguments.
 */
#region

using System;

#endregion

namespace fax.Classes.Exceptions
{
    public class InvalidConstantException : Exception
    {
        public InvalidConstantException() : base("The constant cannot be null or empty")
        {
        }
    }
}

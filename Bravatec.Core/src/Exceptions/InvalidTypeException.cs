using System;

namespace Bravatec.Core.Exceptions
{
    /// <summary>
    /// A value of an unexpected type.
    /// </summary>
    public class InvalidTypeException : Exception
    {
    }
}

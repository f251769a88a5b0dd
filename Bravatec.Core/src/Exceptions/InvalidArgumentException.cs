/*
 * An ArgumentException that also carries an ExceptionCode and the offending integer value, passing
 * the message and parameter name on to the base class.
 */
using System;
using Bravatec.Core.Enums;

namespace Bravatec.Core.Exceptions
{
    /// <summary>
    /// An argument with an invalid value.
    /// </summary>
    public class InvalidArgumentException : ArgumentException
    {
        public InvalidArgumentException(ExceptionCode code, string paramName, int value, string message) : base(message, paramName)
        {
            Code = code;
            Value = value;
        }

        public ExceptionCode Code { get; }

        public int Value { get; }
    }
}

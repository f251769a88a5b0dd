using System;
using System.Net;
using Bravatec.Core.Enums;

namespace Bravatec.Core.Exceptions.Api;

/// <summary>
/// Base of the API exceptions: carries an ExceptionCode and the HTTP status it maps to.
/// </summary>
public abstract class BaseException : Exception
{
	protected BaseException(ExceptionCode code) : this(code, null) {}
	protected BaseException(ExceptionCode code, string message) : base(message)
	{
		Code = code;
	}

	public ExceptionCode Code { get; }

	public abstract HttpStatusCode StatusCode { get; }
}

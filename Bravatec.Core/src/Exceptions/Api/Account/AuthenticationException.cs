/*
 * Authentication failure that hands its code and optional message to BaseException and reports
 * HTTP 403 Forbidden.
 */
using System.Net;
using Bravatec.Core.Enums;

namespace Bravatec.Core.Exceptions.Api.Account;

public class AuthenticationException : BaseException
{
	public AuthenticationException(ExceptionCode code) : base(code) { }
	public AuthenticationException(ExceptionCode code, string message) : base(code, message) { }

	/// <summary>
	/// Read-only override; the ExceptionCode never changes the status returned.
	/// </summary>
	public override HttpStatusCode StatusCode => HttpStatusCode.Forbidden;
}

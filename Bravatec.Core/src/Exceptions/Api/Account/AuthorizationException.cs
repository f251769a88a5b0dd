/*
 * Authorization failure that hands its code and optional message to BaseException and reports HTTP
 * 401 Unauthorized.
 */
using System.Net;
using Bravatec.Core.Enums;

namespace Bravatec.Core.Exceptions.Api.Account;

public class AuthorizationException : BaseException
{
	public AuthorizationException(ExceptionCode code) : base(code) {}
	public AuthorizationException(ExceptionCode code, string message) : base(code, message) {}

	/// <summary>
	/// Fixed at 401 for every instance, whichever code is passed.
	/// </summary>
	public override HttpStatusCode StatusCode => HttpStatusCode.Unauthorized;
}

/*
 * Account failure that reports HTTP 403 Forbidden and hands its ExceptionCode and optional message
 * to BaseException.
 */
using System.Net;
using Bravatec.Core.Enums;

namespace Bravatec.Core.Exceptions.Api.Account;

public class ApplicationException : BaseException
{
	public ApplicationException(ExceptionCode code) : base(code) {}
	public ApplicationException(ExceptionCode code, string message) : base(code, message) {}

	/// <summary>
	/// Fixed per type: every instance returns 403, whatever code it carries.
	/// </summary>
	public override HttpStatusCode StatusCode => HttpStatusCode.Forbidden;
}

/*
 * Password creation failure that hands its code and optional message to BaseException and reports
 * HTTP 400 Bad Request.
 */
using System.Net;
using Bravatec.Core.Enums;

namespace Bravatec.Core.Exceptions.Api.RestauranTrak;

public class PasswordCreationException : BaseException
{
	public PasswordCreationException(ExceptionCode code) : base(code) {}
	public PasswordCreationException(ExceptionCode code, string message) : base(code, message) {}

	/// <summary>
	/// Fixed at 400 for every instance, whichever code is passed.
	/// </summary>
	public override HttpStatusCode StatusCode => HttpStatusCode.BadRequest;
}

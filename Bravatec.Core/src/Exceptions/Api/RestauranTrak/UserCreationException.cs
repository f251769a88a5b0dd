/*
 * User creation failure that hands its code and optional message to BaseException and reports HTTP
 * 400 Bad Request.
 */
using System.Net;
using Bravatec.Core.Enums;

namespace Bravatec.Core.Exceptions.Api.RestauranTrak;

public class UserCreationException : BaseException
{
	public UserCreationException(ExceptionCode code) : base(code) {}
	public UserCreationException(ExceptionCode code, string message) : base(code, message) {}

	/// <summary>
	/// Fixed at 400 for every instance, whichever code is passed.
	/// </summary>
	public override HttpStatusCode StatusCode => HttpStatusCode.BadRequest;
}

/*
 * Exception contract that exposes an HTTP status code, an untyped related object and an
 * ExceptionCode.
 */
using System.Net;

using Bravatec.Core.Enums;

namespace Bravatec.Core.Interfaces.Api {
	public interface IException {
		HttpStatusCode StatusCode { get; }
		
		object Related { get; }

		ExceptionCode Code { get; }
	}
}

/*
 * Notification request contract that carries a subject string and a body string.
 */
namespace Bravatec.Core.Interfaces.Api.Notifications {
	public interface IRequestObject {
		string Subject { get; set; }
		string Body { get; set; }
	}
}

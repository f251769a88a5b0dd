namespace Bravatec.Core.Interfaces.Api.Notifications {
	/// <summary>
	/// What started a notification, such as MailInitiator.
	/// </summary>
	public interface IInitiator {
	}
}

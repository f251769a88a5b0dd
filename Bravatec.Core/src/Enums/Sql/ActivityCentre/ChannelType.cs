/*
 * Activity centre channels numbered 1 to 11; webhooks come both with and without diagnostics.
 */
namespace Bravatec.Core.Enums.Sql.ActivityCentre {
	public enum ChannelType {
		Feed = 1,
		PopUp = 2,
		Accounts = 3,
		SMS = 4,
		Email = 5,
		Mobile = 6,
		Message = 7,
		Yapster = 8,
		Fourth = 9,
		Webhookwithoutdiagnostics = 10,
		Webhookwithdiagnostics = 11
	}
}

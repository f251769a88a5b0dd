namespace Bravatec.Core.Interfaces.Api.Account {
	/// <summary>
	/// A single sign-on provider.
	/// </summary>
	public interface ISingleSignOn {
	}
}

/*
 * Two-step authorization through GetUrlForAuth, then GetUpdatedAuthToken. Neither returns a value.
 */
namespace ObsaDex.Jing.Engine
{
    public interface IUrlAuthTarget : ICustomAccountSettingsTarget
	{
		void GetUrlForAuth();
		void GetUpdatedAuthToken();
	}
}

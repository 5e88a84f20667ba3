namespace ObsaDex.Jing.Engine
{
	/// <summary>
	/// Marks a share target whose account is set up through a dialog of its own, such as creating
	/// an account or authorizing through a web page.
	/// </summary>
	public interface ICustomAccountSettingsTarget
	{
	}
}

namespace ObsaDex.Jing.Engine
{
	public enum ShareTargetType
	{
		//Used for save to media library
		None,
		Screencast,
		Flickr,
		Ftp,
		File,
		Save,
		Copy
	}
}

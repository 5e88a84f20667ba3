/*
 * The kind of media an IContentDocument reports through its ContentType property.
 */
namespace ObsaDex.Jing.Engine
{
	public enum ContentType
	{
		None, Image, Video
	}
}

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// Marks an entity whose text fields may hold tagged text (TitleTagged, SubtitleTagged, ...).
	/// No first-commit line calls a member through it.
	/// </summary>
	public interface ITaggable
	{
	}
}

namespace ZenlaNia.Epub
{
	/// <summary>
	/// An entry of an EPUB book's table of contents (its navigation map); the preview pane keys the page elements it
	/// jumped to by it. No line of the program reads one of its members yet, so it holds none.
	/// </summary>
	public class NavPoint
	{
	}
}

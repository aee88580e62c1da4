namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>A form that runs a command by its key for an item a control hands it (e.g. the preview pane's "AttachFile" for a knowledge item).</summary>
	public interface ICanPerformCommand
	{
		void PerformCommand(string key, object tag);
	}
}

using System;
using System.IO;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// A hidden task that deletes a file, for example a half-written copy. A file that is still
	/// locked is tried again a few times before the task faults.
	/// </summary>
	public class DeleteFileTask : BackgroundTask
	{
		public DeleteFileTask(string path, BackgroundTaskSettings settings = null) : base(settings)
		{
			if (string.IsNullOrEmpty(path))
				throw new ArgumentNullException(nameof(path));
			Path = path;
		}

		public override bool Hidden => true;

		public override bool IsCancelable => false;

		public string Path { get; }

		protected override async Task RunAsync()
		{
			for (var attempt = 1; ; attempt++)
			{
				try
				{
					if (File.Exists(Path))
						File.Delete(Path);
					return;
				}
				catch (IOException) when (attempt < 5)
				{
					await Task.Delay(200 * attempt);
				}
			}
		}
	}
}

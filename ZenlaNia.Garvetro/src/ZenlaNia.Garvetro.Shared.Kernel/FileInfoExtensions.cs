using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace ZenlaNia.Garvetro.Shared.Kernel
{
	public static class FileInfoExtensions
	{
		/// <summary>
		/// Keeps name/value metadata with a local file, as blob storage keeps it with a blob (for example the
		/// ContentDisposition of a cached download): as JSON in "&lt;file&gt;.metadata" beside the file, replacing
		/// what was there.
		/// </summary>
		public static void SetMetadata(this FileInfo fileInfo, IDictionary<string, string> metadata)
		{
			File.WriteAllText(fileInfo.FullName + ".metadata", JsonConvert.SerializeObject(metadata));
		}
	}
}

/*
 * Sends a batch of recycle bin items to the cloud for processing. The items are serialized to JSON
 * in a temporary file, and that file is uploaded as a blob to a temporary container reached
 * through a shared access signature. Then the "ProcessRecycleBinItems" web job is started with the
 * container name and blob name. Progress runs 0–20 during the upload and 20–96 during the web job.
 * The local temporary file is deleted whatever the outcome.
 */
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json;
using ZenlaNia.Azure.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
	public class ProcessRecycleBinItemsTask : BackgroundTask
	{
		private IEnumerable<RecycleBinItem> _items;

		public override int AllowedNumberOfParallelTasks => 1;
		public override bool IsCancelable => false;
		public override string LongName => "Papierkorb atualisieren";
		public override ProjectCloseBehaviorWhenFaulted ProjectCloseBehaviorWhenFaulted => ProjectCloseBehaviorWhenFaulted.Warning;
		public override string ShortName => "Papierkorb aktualisieren";

		public ProcessRecycleBinItemsTask(IEnumerable<RecycleBinItem> items, Project project)
		{
			Project  = project ?? throw new ArgumentNullException(nameof(project));
			_items   = items   ?? throw new ArgumentNullException(nameof(items));
		}

		protected override async Task RunAsync()
		{
			// Only DesktopCloud projects have the cloud project info used below.
			if (Project.ProjectType != ProjectType.DesktopCloud) throw new InvalidOperationException("Invalid ProjectType");
			// An empty batch finishes before any container is requested.
			if (!_items.Any()) return;

			// A fresh GUID gives each upload its own blob name, which the web job receives as
			// FileName.
			var blobName = Guid.NewGuid().ToString();
			var temporaryContainerAccess = await Project.DesktopProjectConfiguration.CloudProjectInfo.GetTemporaryContainerAsync();

			var storageCredentials       =  new StorageCredentials(temporaryContainerAccess.SharedAccessSignature);
			var container                =  new CloudBlobContainer(temporaryContainerAccess.Uri, storageCredentials);
			var blob                     =  container.GetBlockBlobReference(blobName);

			// GetTempFileName creates an empty file on disk, which is why FileMode.Open succeeds.
			string file = Path.GetTempFileName();
			try
			{
				using (var fileStream   = new FileStream(file, FileMode.Open, FileAccess.ReadWrite))
				using (var streamWriter = new StreamWriter(fileStream))
				using (JsonWriter jsonWriter = new JsonTextWriter(streamWriter))
				{
					var serializer = new JsonSerializer();
					serializer.Serialize(jsonWriter, _items);

					// Flushing pushes all buffered JSON into the file before it is rewound and
					// uploaded.
					await jsonWriter.FlushAsync();

					// Scales upload percent into 0–20: 50 becomes ceil(10) = 10, and 100 becomes
					// 20.
					var tempProgress = new Progress<int>(i => ReportProgress((int) Math.Ceiling(i * 0.2)));

					// Writing left the position at the end, so the uploader would read nothing
					// without this rewind.
					fileStream.Seek(0, SeekOrigin.Begin);
					var uploader = new AzureBlockBlobUploader(blob, tempProgress);
					await uploader.ExecuteAsync(fileStream, CancellationToken);
				}

				var webJob = new GarvetroWebJob(Project.DesktopProjectConfiguration.CloudProjectInfo.WebApiClient, "ProcessRecycleBinItems");

				var properties = new Dictionary<string, string>();
				properties.Add("TemporaryKey", temporaryContainerAccess.ContainerName);
				properties.Add("FileName",     blobName);

				// Maps web job percent to 20 + ceil(p × 0.76): 50 becomes 58, and 100 becomes 96.
				// The last argument, 60000, is passed to RunAsync as well.
				await webJob.RunAsync(properties, CancellationToken, new Progress<PercentageAndTextProgressInfo>(i => ReportProgress(20 + (int)Math.Ceiling(i.Percentage * .76), i.Text) ), 60000);
			}
			finally
			{
				try
				{
					// A failed delete is only sent to telemetry, so it cannot replace an exception
					// from the upload or web job.
					File.Delete(file);
				}
				catch (Exception ignored)
				{
					ApplicationInsights.Telemetry.TrackException(ignored);
				}
			}
		}
	}
}

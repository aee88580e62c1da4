/*
 * Exercises the project's attachment background tasks on a desktop engine with a new local
 * project: copying a linked file into the attachments folder and moving it with that folder,
 * recycling deleted files, downloading and caching files from a local blob server, closing a
 * project after its tasks have ended, and zipping an archive. Each test starts its own
 * EngineProject, awaits the task it started through AwaitBackgroundTask, and then checks the
 * address's type and status and the files on disk. The SQLiteAlone collection keeps these tests
 * from running in parallel with the other classes in it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvetro.Tests.DataExchange;
using Xunit;
using ZenlaNia.Garvetro;
using ZenlaNia.Garvetro.Shared.Kernel.Models;

namespace Garvetro.Tests.Tasks
{
	[Collection(nameof(Engine.SQLiteAlone))]
	public class AttachmentTaskTests
	{
		[Fact]
		public async Task LinkedFileIsCopiedIntoTheAttachmentsFolderAndMovedWithIt()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				var project = temp.Project;
				// The source file lies outside the project's folders, so attaching it means
				// copying it in.
				var source = temp.WriteFile("paper.pdf", "%PDF paper");
				var reference = project.References.Add(new Reference(project) { Title = "Paper" });
				var location = reference.Locations.Add(LocationType.ElectronicAddress, source, null);
				await project.SaveAsync(CancellationToken.None);

				// The address hands out its attaching task, and the test awaits it without calling
				// Start.
				var copy = location.Address.GetAttachingTask();
				Assert.IsType<CopyOrMoveFileAttachmentTask>(copy);
				await copy.AwaitBackgroundTask();

				Assert.Equal(LinkedResourceType.AttachmentFile, location.Address.LinkedResourceType);
				Assert.Equal(LinkedResourceStatus.Attached, location.Address.LinkedResourceStatus);
				// The changed address counts as an unsaved change of the project.
				Assert.True(project.PersistenceManager.HasChanges);
				// OriginalString now holds the file's name relative to the attachments folder.
				var attached = Path.Combine(project.Addresses.GetFolderPath(GarvetroFolder.Attachments), location.Address.OriginalString);
				Assert.Equal("%PDF paper", File.ReadAllText(attached));
				// The copy leaves the source file in place.
				Assert.True(File.Exists(source));
				Assert.Null(location.Address.GetAttachingTask());

				// A new attachments folder: the attached file is moved there (as the program moves it).
				var newFolder = Path.Combine(temp.Root, "new attachments");
				// The move deletes the file from the old folder, and the same relative name still
				// resolves in the new one.
				await project.Addresses.ChangeAttachmentsFolderPath(newFolder);
				Assert.Equal("%PDF paper", File.ReadAllText(Path.Combine(newFolder, location.Address.OriginalString)));
				Assert.False(File.Exists(attached));
				Assert.Equal(LinkedResourceStatus.Attached, location.Address.LinkedResourceStatus);

				// A file that is not there: the copy fails, and the address gives that copy until an attach is asked for again.
				var missing = reference.Locations.Add(LocationType.ElectronicAddress, Path.Combine(temp.Root, "missing.pdf"), null).Address;
				var failed = missing.GetAttachingTask();
				await failed.AwaitBackgroundTask();
				Assert.Equal(LinkedResourceStatus.GenericError, missing.LinkedResourceStatus);
				Assert.Same(failed, missing.GetAttachingTask());
				await missing.AttachLinkedFileAsync(false, AttachmentNaming.Auto);
				Assert.NotSame(failed, missing.GetAttachingTask());
			}
		}

		[Fact]
		public async Task AnExtensionForAKnowledgeItemWithoutReferenceKeepingOriginalNamesIsNamedByItsCoreStatement()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				var item = new KnowledgeItem(temp.Project) { CoreStatement = "Thesis" };
				// The item belongs to no reference, so its core statement names the file: "Thesis"
				// with ".pdf" gives Thesis.pdf in the attachments folder.
				var path = FileNameUtility.ProposeLocalFilePath(item, ".pdf", false);
				Assert.Equal(Path.Combine(temp.Project.Addresses.GetFolderPath(GarvetroFolder.Attachments), "Thesis.pdf"), path);
			}
		}

		[Fact]
		public async Task DeletedAttachmentGoesToTheProjectsRecycleBinUnderAUniqueName()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				var recycleBin = temp.Project.Addresses.GetFolderPath(GarvetroFolder.RecycleBin);
				// Two files, both named old.pdf, go to the bin one after the other. Finding both
				// texts afterwards shows that the second file did not overwrite the first.
				foreach (var text in new[] { "first", "second" })
				{
					// Each pass writes to the same path again, because the previous file has been
					// moved away.
					var file = temp.WriteFile("old.pdf", text);
					var task = new MoveFileToRecycleBinTask(temp.Project, file);
					task.Start();
					await task.AwaitBackgroundTask();
					Assert.False(File.Exists(file));
				}

				// The recycled names are not checked, only the texts, so these are sorted before
				// they are compared.
				var recycled = Directory.GetFiles(recycleBin).Select(File.ReadAllText).OrderBy(t => t);
				Assert.Equal(new[] { "first", "second" }, recycled);
			}
		}

		/// <summary>A blob store on this machine that serves one blob, as Azure blob storage answers HEAD and GET.</summary>
		static LocalServer ServeBlob(string blobPath, byte[] content, string contentDisposition) => new LocalServer((HttpListenerContext context) =>
		{
			var response = context.Response;
			// Any path other than the one blob gets 404 with no body.
			if (context.Request.Url.AbsolutePath != blobPath)
			{
				response.StatusCode = 404;
				return;
			}
			// These are the headers of a block blob. HEAD gets them with the length but no body,
			// and GET also gets the bytes.
			response.Headers["x-ms-blob-type"] = "BlockBlob";
			response.Headers["ETag"] = "\"0x1\"";
			response.Headers["Last-Modified"] = DateTime.UtcNow.ToString("R");
			// The tests below use this header to decide the name of the downloaded file.
			response.Headers["Content-Disposition"] = contentDisposition;
			response.ContentType = "application/pdf";
			response.ContentLength64 = content.Length;
			if (context.Request.HttpMethod == "GET")
				response.OutputStream.Write(content, 0, content.Length);
		});

		[Fact]
		public async Task RemoteAttachmentIsDownloadedUnderItsContentDispositionNameAndAMissingOneFaultsTheTask()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				using (var blobs = ServeBlob("/account/files/blob-1", Encoding.ASCII.GetBytes("%PDF remote"), "attachment; filename=\"remote paper.pdf\""))
				{
					var baseUri = blobs.Address + "/";
					var project = temp.Project;
					// No author or title to name the file after (AttachmentNaming.Auto): it keeps the blob's name.
					var reference = project.References.Add(new Reference(project));
					var location = reference.Locations.Add(LocationType.ElectronicAddress, baseUri + "account/files/blob-1", null);

					var download = new DownloadRemoteAttachmentTask(location.Address);
					download.Start();
					await download.AwaitBackgroundTask();

					Assert.Equal(LinkedResourceType.AttachmentFile, location.Address.LinkedResourceType);
					// The name comes from Content-Disposition, not from the URL's last segment
					// "blob-1".
					Assert.Equal("remote paper.pdf", location.Address.OriginalString);
					Assert.Equal("%PDF remote", File.ReadAllText(Path.Combine(project.Addresses.GetFolderPath(GarvetroFolder.Attachments), "remote paper.pdf")));

					// A blob that is not there: the task faults, reports its error and stays listed for the project.
					var missing = reference.Locations.Add(LocationType.ElectronicAddress, baseUri + "account/files/gone", null);
					var failing = new DownloadRemoteAttachmentTask(missing.Address);
					failing.Start();
					// The fault reaches the caller when the task is awaited.
					await Assert.ThrowsAnyAsync<Exception>(() => failing.AwaitBackgroundTask());

					Assert.Equal(LinkedResourceStatus.GenericError, missing.Address.LinkedResourceStatus);
					// The failed address stays a remote URI and carries an error status.
					Assert.Equal(LinkedResourceType.RemoteUri, missing.Address.LinkedResourceType);
					Assert.Equal(BackgroundTaskErrorInfo.BackgroundTaskErrorCode.UnknownError, failing.ErrorInfo.ErrorCode);
					// A faulted download only warns when the project is closed.
					Assert.Equal(ProjectCloseBehaviorWhenFaulted.Warning, failing.ProjectCloseBehaviorWhenFaulted);
					// The static engine task list keeps the failed task for the project as faulted
					// and not running.
					Assert.Same(failing, GarvetroEngine.BackgroundTasks.GetByProject(project, out var running, out var faulted).Single());
					Assert.True(faulted && !running);
				}
			}
		}

		[Fact]
		public async Task RemoteAddressIsCachedInTheProjectCacheUnderTheEntityId()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				// "inline" carries no file name, so the file name is taken from the URL's path.
				using (var blobs = ServeBlob("/files/paper.pdf", Encoding.ASCII.GetBytes("%PDF cached"), "inline"))
				{
					var baseUri = blobs.Address + "/";
					var project = temp.Project;
					var reference = project.References.Add(new Reference(project) { Title = "Web" });
					var location = reference.Locations.Add(LocationType.ElectronicAddress, baseUri + "files/paper.pdf", null);

					var cache = new CacheRemoteUriAttachmentTask(location.Address);
					cache.Start();
					// The status is already Caching when Start returns.
					Assert.Equal(CachingStatus.Caching, location.Address.CachingStatus);
					await cache.AwaitBackgroundTask();

					Assert.Equal(CachingStatus.Cached, location.Address.CachingStatus);
					// The cache file is named by the location's Id plus the URL's extension, so an
					// Id X gives X.pdf in the project's remote-attachments cache folder.
					Assert.Equal(Path.Combine(project.Addresses.GetFolderPath(GarvetroFolder.ProjectCacheRemoteAttachments), location.Id + ".pdf"), location.Address.CacheFilePath);
					Assert.Equal("%PDF cached", File.ReadAllText(location.Address.CacheFilePath));
					// The file name property keeps the URL's last segment, paper.pdf.
					Assert.Equal("paper.pdf", location.Address.Properties.FileName);
					Assert.Equal(LinkedResourceType.RemoteUri, location.Address.LinkedResourceType);
					// An address of a local file is refused in the constructor, before Start is
					// ever called.
					Assert.Throws<InvalidOperationException>(() => new CacheRemoteUriAttachmentTask(reference.Locations.Add(LocationType.ElectronicAddress, temp.WriteFile("local.pdf", "x"), null).Address));
				}
			}
		}

		[Fact]
		public async Task CloseTaskClosesTheProjectOnceItsOtherTasksHaveEnded()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				var project = temp.Project;
				var reference = project.References.Add(new Reference(project) { Title = "Paper" });
				var location = reference.Locations.Add(LocationType.ElectronicAddress, temp.WriteFile("paper.pdf", "%PDF paper"), null);
				// The copy task of the new address is one of the project's tasks that are handed
				// to the close task below.
				var copy = location.Address.GetAttachingTask();

				// The settings take the project's current task list, and the close task waits for
				// those tasks to end before it closes the project.
				var close = new CloseProjectTask(project, new BackgroundTaskSettings(GarvetroEngine.BackgroundTasks.GetByProject(project, out _, out _), false));
				Assert.True(close.Hidden);
				close.Start();
				await close.AwaitBackgroundTask();

				// The copy has run to completion and the file is attached, which shows that the
				// close waited for it.
				Assert.Equal(TaskStatus.RanToCompletion, copy.Task.Status);
				Assert.Equal(LinkedResourceStatus.Attached, location.Address.LinkedResourceStatus);
				// The closed project is disposed and removed from the engine's project list.
				Assert.True(project.IsDisposed);
				Assert.DoesNotContain(project, temp.Engine.Projects);
			}
		}

		[Fact]
		public async Task ArchiveZipsACopyOfTheProjectWithItsLinkedAndAttachedFiles()
		{
			using (var temp = await EngineProject.StartAsync())
			{
				var project = temp.Project;
				var reference = project.References.Add(new Reference(project) { Title = "Paper" });
				// An attached file that has since gone, before the others: the archive ends without it and holds them.
				var gone = reference.Locations.Add(LocationType.ElectronicAddress, temp.WriteFile("gone.pdf", "%PDF gone"), null);
				// Attaching gone.pdf is awaited first, so the file sits in the attachments folder
				// before it is deleted below.
				await gone.Address.GetAttachingTask().AwaitBackgroundTask();
				// No attaching task is requested for linked.pdf, and it is archived as a linked
				// file.
				reference.Locations.Add(LocationType.ElectronicAddress, temp.WriteFile("linked.pdf", "%PDF linked"), null);
				var attachment = reference.Locations.Add(LocationType.ElectronicAddress, temp.WriteFile("attached.pdf", "%PDF attached"), null);
				await attachment.Address.GetAttachingTask().AwaitBackgroundTask();
				Assert.Equal(LinkedResourceType.AttachmentFile, attachment.Address.LinkedResourceType);
				// After this deletion the location points at an attachment that is no longer
				// there, and the archive leaves it out.
				File.Delete(Path.Combine(project.Addresses.GetFolderPath(GarvetroFolder.Attachments), gone.Address.OriginalString));
				await project.SaveAsync();

				// By default the archive folder is the engine's Archive folder.
				Assert.Equal(temp.Engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.Archive), new ProjectArchiveTaskSettings(temp.Engine).ArchiveDirectory);
				var settings = new ProjectArchiveTaskSettings(temp.Engine) { ArchiveDirectory = Path.Combine(temp.Root, "archives"), NewProjectName = "Archived" };
				var archive = new CreateProjectArchiveTask(project, settings);
				archive.Start();
				// The task must finish within one minute; otherwise WhenAny returns the delay and
				// the assert fails instead of the test waiting forever.
				Assert.Same(archive.Task, await Task.WhenAny(archive.Task, Task.Delay(TimeSpan.FromMinutes(1))));
				await archive.AwaitBackgroundTask();

				// The zip is named from the project's name "Test", then " Archive ", then today's
				// date as yyyy-MM-dd, then .zip. NewProjectName renames only the project file
				// inside the zip.
				Assert.Equal(Path.Combine(temp.Root, "archives", "Test Archive " + DateTime.Today.ToString("yyyy-MM-dd") + ".zip"), archive.ResultingFilePath);
				using (var zip = ZipFile.OpenRead(archive.ResultingFilePath))
				{
					var names = zip.Entries.Select(e => e.FullName).ToList();
					Assert.Contains("ArchiveInfo.json", names);
					Assert.Contains(names, n => n.EndsWith("Archived.ctv6", StringComparison.Ordinal));
					// Only two PDF texts are found, because gone.pdf was deleted before the
					// archive was made.
					var texts = zip.Entries.Where(e => e.FullName.EndsWith(".pdf", StringComparison.Ordinal)).Select(e => new StreamReader(e.Open()).ReadToEnd()).OrderBy(t => t);
					Assert.Equal(new[] { "%PDF attached", "%PDF linked" }, texts);
				}
			}
		}
	}
}

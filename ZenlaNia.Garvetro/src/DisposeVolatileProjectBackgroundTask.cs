/*
 * Disposes a project of type Volatile as a hidden background task. The constructor rejects null
 * and every other project type. RunAsync disposes the project and clears the Project reference,
 * logging any exception through TrackException instead of rethrowing it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZenlaNia.Garvetro.Shared.Kernel.Models;

namespace ZenlaNia.Garvetro
{
    public class DisposeVolatileProjectBackgroundTask : BackgroundTask
    {
        public override Boolean Hidden => true;

        public DisposeVolatileProjectBackgroundTask(Project project, BackgroundTaskSettings settings = null) : base(settings)
        {
            if (project == null)
                throw new ArgumentNullException(nameof(project));

            if (project.ProjectType != ProjectType.Volatile)
                throw new InvalidOperationException();

            this.Project = project;
        }

        protected override Task RunAsync()
        {
            try
            {
                this.Project.Dispose();
                // If Dispose throws, this line is skipped and the reference is kept.
                this.Project = null;
            }
            catch (Exception ex)
            {
                ex.TrackException();
            }

            return Task.CompletedTask;
        }
    }
}

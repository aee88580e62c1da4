/*
 * Closes a project as a hidden background task. BackgroundTaskSettings can be passed through to
 * the base class. RunAsync calls Close synchronously and returns a completed task.
 */
using System;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro
{
    public class CloseProjectTask : BackgroundTask
    {
        #region Properties

        public override Project Project { get; set; }

        public override Boolean Hidden => true;

        #endregion

        #region Constructors

        public CloseProjectTask(Project project): this(project, null) { }

        public CloseProjectTask(Project project, BackgroundTaskSettings settings) : base(settings)
        {
            // A null project is rejected here, so RunAsync can call Close without a null check.
            if (project == null)
                throw new ArgumentNullException(nameof(project));

            this.Project = project;
        }

        #endregion

        #region Methods

        protected override Task RunAsync()
        {
            this.Project.Close();

            return Task.CompletedTask;
        }

        #endregion
    }
}

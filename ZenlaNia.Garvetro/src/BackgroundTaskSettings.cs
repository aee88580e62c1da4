/*
 * Bundles a list of background tasks with a completion-only flag; tasks receive it through their
 * constructor or their Settings property.
 */
using System.Collections.Generic;

namespace ZenlaNia.Garvetro
{
    public class BackgroundTaskSettings
    {
        public BackgroundTaskSettings(IEnumerable<BackgroundTask> tasksToAwait, bool onlyOnRanToCompletion)
        {
            TasksToAwait = tasksToAwait;
            OnlyOnRanToCompletion = onlyOnRanToCompletion;
        }

        public bool OnlyOnRanToCompletion { get; }
        public IEnumerable<BackgroundTask> TasksToAwait { get; }
    }
}

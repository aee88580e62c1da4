/*
 * Holds task planner item filters, flags the program's filter settings as changed on each
 * collection change, finds filters by name without regard to case, and loads filters from XML one
 * element at a time.
 */
using ZenlaNia.Garvetro.Controls.Wpf;
using ZenlaNia.Resources;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ZenlaNia.Garvetro.Shell
{
	public class TaskPlannerTaskItemFilterCollection : Collections.NotificationCollection<TaskPlannerTaskItemFilter>
	{
		protected override void OnCollectionChanged(Collections.CollectionChangedEventArgs<TaskPlannerTaskItemFilter> e)
		{
			base.OnCollectionChanged(e);
			// Runs after the base handling, so each add, remove or other change also reports the
			// TaskPlannerTaskItemFilters setting as changed.
			Program.OnSettingsChanged(this, nameof(Program.TaskPlannerTaskItemFilters));
		}

		public TaskPlannerTaskItemFilterCollection() : base(false, false, false, false) { }

		public TaskPlannerTaskItemFilter Find(string name)
		{
			// Returns the first match in collection order, or the default value when no name
			// matches.
			return this.FirstOrDefault(item => StringComparer.OrdinalIgnoreCase.Compare(item.Name, name) == 0);
		}

		#region XML

		internal void LoadXml(System.Xml.XmlReader r)
		{
			while (r.ReadToFollowing("TaskPlannerTaskItemFilter"))
			{
				// The subtree reader keeps each filter's LoadXml inside its own element; disposing
				// it moves the outer reader past that element.
				using (var rsub = r.ReadSubtree())
				{
					var item = new TaskPlannerTaskItemFilter();
					item.LoadXml(rsub);
					Add(item);
				}
			}
		}

		#endregion
	}

}

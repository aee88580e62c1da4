using System;

namespace ZenlaNia.Garvetro
{
	public sealed partial class Project
	{
		/// <summary>Raised when the project's unsaved changes changed other than by an entity's own edit (the cloud multi-user sync took some back).</summary>
		public event EventHandler Changed;

		/// <summary>Tells that the unsaved changes changed: raises <see cref="Changed"/>.</summary>
		internal void SetChangedAndExecuteOnChanged() => Changed?.Invoke(this, EventArgs.Empty);
	}
}

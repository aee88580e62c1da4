using System.Collections.Generic;

namespace ZenlaNia.Garvetro
{
    public partial class DesktopProjectConfiguration
    {
        /// <summary>The project's target groups (by name); a PDF window of the preview pane takes them over from the project it shows.</summary>
        public TargetGroupCollection TargetGroups { get; } = new TargetGroupCollection();
    }

    /// <summary>The target groups of a project configuration.</summary>
    public class TargetGroupCollection : List<string>
    {
        /// <summary>Makes <paramref name="target"/> hold the same groups.</summary>
        public void CopyTargetGroupsTo(TargetGroupCollection target)
        {
            if (target == null || ReferenceEquals(target, this)) return;
            target.Clear();
            target.AddRange(this);
        }
    }
}

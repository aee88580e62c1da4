/*
 * An attribute allowed only on properties that carries DesktopOnly, KeyFormat and
 * DesktopUserSpecific. Each constructor sets at most one of them, and the rest keep their default
 * values (false, or the enum's zero value) unless set as named arguments.
 */
using System;

namespace ZenlaNia.Garvetro.Settings
{
	[global::System.AttributeUsage(global::System.AttributeTargets.Property)]
	public class GarvetroSettingsPropertyAtrribute : Attribute
	{
		#region Fields

		private bool _desktopOnly;
		private PropertyKeyFormat _keyFormat;
		private bool _desktopUserSpecific;

		#endregion

		#region Constructors

		public GarvetroSettingsPropertyAtrribute()
		{
		}

		public GarvetroSettingsPropertyAtrribute(PropertyKeyFormat keyFormat)
		{
			KeyFormat = keyFormat;
		}

		public GarvetroSettingsPropertyAtrribute(bool desktopOnly)
		{
			DesktopOnly = desktopOnly;
		}

		#endregion

		#region Properties

		public bool DesktopOnly { get { return _desktopOnly; } set { _desktopOnly = value; } }
		public PropertyKeyFormat KeyFormat { get { return _keyFormat; } set { _keyFormat = value; } }
		public bool DesktopUserSpecific { get { return _desktopUserSpecific; } set { _desktopUserSpecific = value; } }

		#endregion
	}
}

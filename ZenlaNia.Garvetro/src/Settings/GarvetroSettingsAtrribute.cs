/*
 * An attribute allowed only on classes that carries one flag, DesktopUserSpecific, which is false
 * unless set through the constructor or the property.
 */
using System;

namespace ZenlaNia.Garvetro.Settings
{
	[global::System.AttributeUsage(global::System.AttributeTargets.Class)]
	public class GarvetroSettingsAtrribute : Attribute
	{
		#region Fields

		private bool _desktopUserSpecific;

		#endregion

		#region Constructors

		public GarvetroSettingsAtrribute()
		{
		}

		public GarvetroSettingsAtrribute(bool desktopUserSpecific)
		{
			DesktopUserSpecific = desktopUserSpecific;
		}

		#endregion

		#region Properties

		public bool DesktopUserSpecific { get { return _desktopUserSpecific; } set { _desktopUserSpecific = value; } }

		#endregion
	}
}

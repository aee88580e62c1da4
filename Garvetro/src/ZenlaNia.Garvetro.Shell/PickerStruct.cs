using System;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// A picker's client id read: the picker (its first digit) and its version (the eight digits after it, yyyymmdd as
	/// yyyy.mm.dd).
	/// </summary>
	internal struct PickerStruct
	{
		public PickerType Type;
		public Version Version;
	}
}

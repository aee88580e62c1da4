namespace ZenlaNia
{
	/// <summary>Windows message numbers that message filters look at.</summary>
	public enum WindowMessages
	{
		WM_NCLBUTTONDOWN = 0x00A1,
		WM_NCRBUTTONDOWN = 0x00A4,
		WM_NCMBUTTONDOWN = 0x00A7,
		WM_LBUTTONDOWN = 0x0201,
		WM_RBUTTONDOWN = 0x0204,
		WM_MBUTTONDOWN = 0x0207,
	}
}

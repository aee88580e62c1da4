using System.Runtime.InteropServices;

namespace ZenlaNia.Garvetro.IEPicker
{
    /// <summary>
    /// An online transformer (catalogue) as the desktop program returns it through the pipe
    /// (GetISBNTransformer): the leading fields of the desktop's TransformerData wire layout.
    /// </summary>
    [ComVisible(false)]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct TransformerData
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
        public string Id;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DisplayName;
    }
}

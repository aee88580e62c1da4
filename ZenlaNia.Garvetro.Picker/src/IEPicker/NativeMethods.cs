/*
 * Declares Win32 and Internet Explorer imports for windows, messages, files, named pipes,
 * memory-mapped files and tokens, plus two helpers built on them. IEGetWriteableFolderPath asks
 * Internet Explorer for a folder it may write to and falls back step by step to the temp path.
 * GetLogonId reads the current token's groups and returns the string SID of the logon group.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Security.Principal;
using System.IO;
using System.Security.Permissions;
using System.Threading;

namespace ZenlaNia.Garvetro.IEPicker
{
	[ComVisible(false)]
	static class NativeMethods
	{
		/// <summary>
		/// Kept as writable static fields because they are passed by ref to
		/// IEGetWriteableFolderPath, which a readonly field would not allow outside a static
		/// constructor.
		/// </summary>
		private static Guid FOLDERID_InternetCache = new Guid("352481E8-33BE-4251-BA85-6007CAEDCF9D");
		private static Guid FOLDERID_History = new Guid("D9DC8A3B-B784-432E-A781-5A1130A75963"); 
		private static Guid FOLDERID_Cookies = new Guid("2B0F765D-C0E9-4171-908E-08A611B84FF6");
		private static Guid FOLDERID_LocalAppDataLow = new Guid("A520A1A4-1780-4FF6-BD18-167343C5AF16");
		
		internal const uint FILE_SHARE_DELETE = 0x4;
		internal const uint FILE_SHARE_READ = 0x1;
		internal const uint FILE_SHARE_WRITE = 0x2;
		internal const uint OPEN_EXISTING = 0x3;
		internal const uint CREATE_ALWAYS = 2;
		internal const uint FILE_FLAG_OVERLAPPED = 0x40000000;
		internal const uint DUPLEX = 0x00000003;

		/// <summary>
		/// Both high bits form the mask; GetLogonId requires both to be set on a group.
		/// </summary>
		public const UInt32 SE_GROUP_LOGON_ID = 0xC0000000;	
		public const Int32 TokenGroups = 2;
		[DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr LocalFree(IntPtr p);
		[DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		[DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr LocalAlloc(int flag, int size);
		[DllImport("User32", CharSet = CharSet.Auto)]
		internal static extern int RegisterWindowMessage(string msgName);
		[DllImport("kernel32.dll")]
        internal static extern int ReadProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, out string buffer, int size, out int lpNumberOfBytesRead);
		/// <summary>
		/// These Internet Explorer exports return an HRESULT and hand results back through the ref
		/// arguments.
		/// </summary>
		[DllImport("ieframe.dll", EntryPoint = "IEGetWriteableHKCU")]
		public static extern int IEGetWriteableHKCU(ref IntPtr phKey);
		[DllImport("ieframe.dll", EntryPoint = "IEGetWriteableFolderPath")]
		public static extern int IEGetWriteableFolderPath(ref Guid clsidFolderID, ref IntPtr lppwstrPath);
		[DllImport("ieframe.dll", EntryPoint = "IEIsProtectedModeProcess")]
		public static extern Int32 IEIsProtectedModeProcess(ref Boolean pbResult);
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern SafeFileHandle CreateFile(String pipeName, UInt32 dwDesiredAccess, UInt32 dwShareMode, IntPtr lpSecurityAttributes, UInt32 dwCreationDisposition, UInt32 dwFlagsAndAttributes, IntPtr hTemplate);
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern Int32 ConnectNamedPipe(SafeFileHandle hNamedPipe, IntPtr lpOverlapped);
		[DllImport("kernel32.dll")]
		static extern bool WriteFile(IntPtr hFile, Byte[] lpBuffer, UInt32 nNumberOfBytesToWrite, out UInt32 lpNumberOfBytesWritten, [In] ref System.Threading.NativeOverlapped lpOverlapped);
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern IntPtr OpenFileMapping(UInt32 dwDesiredAccess, Boolean bInheritHandle, String lpName);
		/// <summary>
		/// Two MapViewOfFile overloads reach the same export and differ only in the access enum and
		/// the byte count type.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, FileMapAccess dwDesiredAccess, UInt32 dwFileOffsetHigh, UInt32 dwFileOffsetLow, Int32 dwNumberOfBytesToMap);
		[DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpAttributes, FileProtection flProtect, UInt32 dwMaximumSizeHigh, UInt32 dwMaximumSizeLow, String lpName);
		[DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr CreateFileMappingFromApp(IntPtr hFile, IntPtr lpAttributes, FileProtection flProtect, UInt32 dwMaximumSizeHigh, String lpName);
		[DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, FileRights dwDesiredAccess, UInt32 dwFileOffsetHigh, UInt32 dwFileOffsetLow, UInt32 dwNumberOfBytesToMap);
		[DllImport("Kernel32.dll")]
		internal static extern Boolean UnmapViewOfFile(IntPtr map);
		[DllImport("kernel32.dll")]
		internal static extern Int32 CloseHandle(IntPtr hObject);

		/// <summary>
		/// Values follow the Win32 token information classes; GetLogonId asks only for TokenGroups.
		/// </summary>
		enum TOKEN_INFORMATION_CLASS
		{
			TokenUser = 1,
			TokenGroups = 2,
			TokenPrivileges = 3,
			TokenOwner = 4,
			TokenPrimaryGroup = 5,
			TokenDefaultDacl = 6,
			TokenSource = 7,
			TokenType = 8,
			TokenImpersonationLevel = 9,
			TokenStatistics = 10,
			TokenRestrictedSids = 11,
			TokenSessionId = 12,
			TokenGroupsAndPrivileges = 13,
			TokenSessionReference = 14,
			TokenSandBoxInert = 15,
			TokenAuditPolicy = 16,
			TokenOrigin = 17
		}
		[Flags]
		internal enum FileMapAccess : uint
		{
			FileMapCopy = 0x0001,
			FileMapWrite = 0x0002,
			FileMapRead = 0x0004,
			FileMapAllAccess = 0x001f,
			FileMapExecute = 0x0020
		}
		internal enum FileProtection : uint
		{
			ReadOnly = 0x02,
			ReadWrite = 0x04
		}
		internal enum FileRights : uint
		{
			Read = 4,
			Write = 0x2,
			/// <summary>
			/// Read | Write gives 6.
			/// </summary>
			ReadWrite = Read | Write
		}

		/// <summary>
		/// A pointer followed by a 32-bit value, so Marshal.SizeOf gives 8 bytes in a 32-bit
		/// process and 16 in a 64-bit one, where padding follows Attributes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SID_AND_ATTRIBUTES
		{
			public IntPtr Sid;
			public UInt32 Attributes;
		}
		/// <summary>
		/// Only the first group is marshalled through Groups; GetLogonId reads the others by
		/// pointer arithmetic.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct TOKEN_GROUPS
		{
			public Int32 GroupCount;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public SID_AND_ATTRIBUTES[] Groups;
		}
		[DllImport("advapi32", SetLastError = true, CharSet = CharSet.Auto)]
		static extern bool ConvertSidToStringSid(IntPtr pSID, out IntPtr ptrSid);
		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool GetTokenInformation(IntPtr TokenHandle, TOKEN_INFORMATION_CLASS TokenInformationClass, IntPtr TokenInformation, Int32 TokenInformationLength, out Int32 ReturnLength);
		/// <summary>
		/// Tries the low-integrity local data folder, then the internet cache folder, then the temp
		/// path; any exception from the imports yields an empty string.
		/// </summary>
		public static string IEGetWriteableFolderPath()
		{
			try
			{
				IntPtr pptrPath = IntPtr.Zero;
				int result;
				
				result = NativeMethods.IEGetWriteableFolderPath(ref FOLDERID_LocalAppDataLow, ref pptrPath);
				// PtrToStringAuto on a zero pointer returns null, so a call that leaves the
				// pointer unset moves on to the next fallback.
				string path = Marshal.PtrToStringAuto(pptrPath);
				if (string.IsNullOrWhiteSpace(path))
				{
					result = NativeMethods.IEGetWriteableFolderPath(ref FOLDERID_InternetCache, ref pptrPath);
					path = Marshal.PtrToStringAuto(pptrPath);
				}
				if (string.IsNullOrWhiteSpace(path))
				{
					// An exception from GetTempPath is swallowed, and the blank path is returned.
					try
					{
						return System.IO.Path.GetTempPath();
					}
					catch { }
				}
				return path;
			}
			catch
			{
				return String.Empty;
			}
			
		}
		
		/// <summary>
		/// Uses the two-call pattern: the first GetTokenInformation call only reports the needed
		/// buffer size.
		/// </summary>
		public static string GetLogonId()
		{
			Int32 index = 0;
			// With a zero-length buffer the call fails and writes the required byte count into
			// index.
			bool result = GetTokenInformation(WindowsIdentity.GetCurrent().Token, TOKEN_INFORMATION_CLASS.TokenGroups, IntPtr.Zero, index, out index);
			IntPtr intPtr = Marshal.AllocHGlobal(index);
			result = GetTokenInformation(WindowsIdentity.GetCurrent().Token, TOKEN_INFORMATION_CLASS.TokenGroups, intPtr, index, out index);
			if (result != true)
			{
				Marshal.FreeHGlobal(intPtr);
				return String.Empty;
			}
			String logonId = String.Empty;
			TOKEN_GROUPS groups = (TOKEN_GROUPS)Marshal.PtrToStructure(intPtr, typeof(TOKEN_GROUPS));
			Int32 szStruct = Marshal.SizeOf(new SID_AND_ATTRIBUTES());
			for (int groupIndex = 0; groupIndex < groups.GroupCount; groupIndex++)
			{
				// The array starts IntPtr.Size bytes in because GroupCount is padded to pointer
				// alignment; in a 64-bit process group 2 sits at 8 + 2 * 16 = 40, in a 32-bit one
				// at 4 + 2 * 8 = 20.
				SID_AND_ATTRIBUTES sidAndAttr = (SID_AND_ATTRIBUTES)Marshal.PtrToStructure(new IntPtr(intPtr.ToInt64() + groupIndex * szStruct + IntPtr.Size), typeof(SID_AND_ATTRIBUTES));
				if ((sidAndAttr.Attributes & SE_GROUP_LOGON_ID) == SE_GROUP_LOGON_ID)
				{
					IntPtr stringPtr = IntPtr.Zero;
					// ConvertSidToStringSid allocates the string with LocalAlloc, which is why
					// LocalFree releases it.
					ConvertSidToStringSid(sidAndAttr.Sid, out stringPtr);
					logonId = Marshal.PtrToStringAuto(stringPtr);
					NativeMethods.LocalFree(stringPtr);
					// Only the first logon group found is returned; the result stays empty when no
					// group has both bits.
					break;
				}
			}
			Marshal.FreeHGlobal(intPtr);
			return logonId;
		}
	}
}

using System;
using System.ComponentModel;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>The picker pipe's calls into the operating system and its messages (see <see cref="PickerBridge"/>).</summary>
	internal static partial class NativeMethods
	{
		const uint SE_GROUP_LOGON_ID = 0xC0000000;
		const int TokenGroups = 2;

		/// <summary>The file in which the browser picker hands over a message's text where it may write files.</summary>
		internal const string PickerImportFileName = "PickerImport.tmp";

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		internal static extern SafeFileHandle CreateNamedPipe(string name, uint openMode, uint pipeMode, uint maxInstances, uint outBufferSize, uint inBufferSize, uint defaultTimeout, IntPtr securityAttributes);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int ConnectNamedPipe(SafeFileHandle namedPipe, IntPtr overlapped);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool DisconnectNamedPipe(SafeFileHandle namedPipe);

		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		internal static extern uint RegisterWindowMessage(string message);

		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, IntPtr tokenInformation, int tokenInformationLength, out int returnLength);

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool ConvertStringSecurityDescriptorToSecurityDescriptor(string stringSecurityDescriptor, uint revision, out IntPtr securityDescriptor, IntPtr securityDescriptorSize);

		/// <summary>
		/// The logon SID of this logon session as text (S-1-5-5-x-y), empty where the token has none: the pickers name the pipe
		/// with the same, so each logon session has its own.
		/// </summary>
		internal static string GetLogonId()
		{
			var token = WindowsIdentity.GetCurrent().Token;
			// The first call only tells the size of the token's groups.
			GetTokenInformation(token, TokenGroups, IntPtr.Zero, 0, out var size);
			var groups = Marshal.AllocHGlobal(size);
			try
			{
				if (!GetTokenInformation(token, TokenGroups, groups, size, out size)) return string.Empty;
				// TOKEN_GROUPS: the count, then from one pointer on the SID_AND_ATTRIBUTES (a SID pointer and its attributes).
				var count = Marshal.ReadInt32(groups);
				for (var i = 0; i < count; i++)
				{
					var group = groups + IntPtr.Size + i * 2 * IntPtr.Size;
					if (((uint)Marshal.ReadInt32(group + IntPtr.Size) & SE_GROUP_LOGON_ID) == SE_GROUP_LOGON_ID)
						return new SecurityIdentifier(Marshal.ReadIntPtr(group)).Value;
				}
				return string.Empty;
			}
			finally
			{
				Marshal.FreeHGlobal(groups);
			}
		}

		/// <summary>
		/// The security of the picker pipe: the low mandatory label, so that a browser in protected mode (low integrity) may
		/// write to it; the access list is the token's default.
		/// </summary>
		internal static SECURITY_ATTRIBUTES CreateLowIntegrityNamedPipe()
		{
			if (!ConvertStringSecurityDescriptorToSecurityDescriptor("S:(ML;;NW;;;LW)", 1, out var descriptor, IntPtr.Zero))
				throw new Win32Exception(Marshal.GetLastWin32Error());
			return new SECURITY_ATTRIBUTES { nLength = Marshal.SizeOf(typeof(SECURITY_ATTRIBUTES)), lpSecurityDescriptor = descriptor };
		}

		/// <summary>
		/// The text of a picker's content message (Import, AddReferenceTitleData). The browser picker hands it over in a file
		/// mapping (<see cref="GarvetroPickerPipeData.FileMappingName"/>, <see cref="GarvetroPickerPipeData.FileMappingSize"/>
		/// bytes of UTF-16) or, where it may write files, in its import file, whose path is the message's first field. A message
		/// that names neither is refused (<see cref="InvalidDataException"/>); one with no text at all gives an empty text.
		/// </summary>
		internal static string ReadPipeContent(GarvetroPickerPipeData message)
		{
			if (!string.IsNullOrEmpty(message.FileMappingName))
			{
				var bytes = new byte[message.FileMappingSize];
				using (var mapping = MemoryMappedFile.OpenExisting(message.FileMappingName, MemoryMappedFileRights.Read))
				using (var view = mapping.CreateViewAccessor(0, bytes.Length, MemoryMappedFileAccess.Read))
					view.ReadArray(0, bytes, 0, bytes.Length);
				return Encoding.Unicode.GetString(bytes);
			}
			if (string.IsNullOrEmpty(message.Content)) return string.Empty;
			if (!string.Equals(Path.GetFileName(message.Content), PickerImportFileName, StringComparison.OrdinalIgnoreCase) || !File.Exists(message.Content))
				throw new InvalidDataException("The picker's message names no import file: " + message.Content);
			return File.ReadAllText(message.Content);
		}

		/// <summary>
		/// Answers a picker with one message; the picker reads it as its message or, where it waits for success, by its first
		/// field ("1" is true).
		/// </summary>
		internal static void WritePipeData(Stream stream, GarvetroPickerPipeData answer)
		{
			var size = Marshal.SizeOf(typeof(GarvetroPickerPipeData));
			var buffer = Marshal.AllocHGlobal(size);
			try
			{
				Marshal.StructureToPtr(answer, buffer, false);
				var bytes = new byte[size];
				Marshal.Copy(buffer, bytes, 0, size);
				stream.Write(bytes, 0, size);
				stream.Flush();
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct SECURITY_ATTRIBUTES
		{
			public int nLength;
			public IntPtr lpSecurityDescriptor;
			public int bInheritHandle;
		}

		/// <summary>A connected client of the picker pipe: its pipe instance and the stream that reads and answers it.</summary>
		internal class PipeClient
		{
			public SafeFileHandle handle;
			public FileStream stream;
		}

		/// <summary>
		/// The browser picker's pipe message, and the server's answer to it: six strings of 256 UTF-16 characters and one
		/// number, 3076 bytes, in this order (the browser picker's GarvetroBridge.GarvetroPickerPipeData). The first field is
		/// what the picker calls its Argument: the identifier to check, the index of a transformer, the answer ("1", a count),
		/// or for a content message the path of its import file (<see cref="ReadPipeContent"/>).
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct GarvetroPickerPipeData
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string Content;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string ClientId;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string FileMappingName;

			public uint FileMappingSize;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string ImportFormat;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string Message;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string ReferenceProperty;
		}

		/// <summary>
		/// The PDF reader picker's pipe message (any client id that does not start with the browser picker's "2"): four
		/// strings of 256 UTF-16 characters; Message names the registered window message of the request, Content is its text
		/// ("Clipboard": the clipboard's text).
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct AbobePickerPipeData
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string ClientId;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string Content;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string Message;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string ReferenceProperty;
		}
	}
}

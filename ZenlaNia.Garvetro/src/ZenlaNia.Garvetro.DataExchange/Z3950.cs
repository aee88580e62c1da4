using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace ZenlaNia.Garvetro.DataExchange
{
	/// <summary>
	/// The Z39.50 calls of the ZOOM API of the YAZ toolkit. The process bitness picks the entry
	/// point of the matching library build; under Mono the library name is mapped to libyaz.so.5
	/// (ZenlaNia.Garvetro.dll.config).
	/// </summary>
	internal static partial class NativeMethods
	{
		/// <summary>
		/// Both builds export the same entry points. Every X64 import needs an X86 twin with the
		/// same signature, since each caller picks one by Environment.Is64BitProcess.
		/// </summary>
		const string Yaz64 = "yaz5";
		const string Yaz86 = "yaz5_x86";

		[DllImport(Yaz64, EntryPoint = "ZOOM_connection_connect", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		internal static extern void ConnectX64(IntPtr connection, string host, int port);
		[DllImport(Yaz86, EntryPoint = "ZOOM_connection_connect", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		internal static extern void ConnectX86(IntPtr connection, string host, int port);

		[DllImport(Yaz64, EntryPoint = "ZOOM_connection_destroy", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void DestroyConnectionX64(IntPtr connection);
		[DllImport(Yaz86, EntryPoint = "ZOOM_connection_destroy", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void DestroyConnectionX86(IntPtr connection);

		[DllImport(Yaz64, EntryPoint = "ZOOM_query_create", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr GetQueryIntPtrX64();
		[DllImport(Yaz86, EntryPoint = "ZOOM_query_create", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr GetQueryIntPtrX86();

		[DllImport(Yaz64, EntryPoint = "ZOOM_query_prefix", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		internal static extern int CreateQueryPrefixX64(IntPtr query, string prefixQuery);
		[DllImport(Yaz86, EntryPoint = "ZOOM_query_prefix", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		internal static extern int CreateQueryPrefixX86(IntPtr query, string prefixQuery);

		[DllImport(Yaz64, EntryPoint = "ZOOM_query_destroy", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void DestroyQueryX64(IntPtr query);
		[DllImport(Yaz86, EntryPoint = "ZOOM_query_destroy", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void DestroyQueryX86(IntPtr query);

		[DllImport(Yaz64, EntryPoint = "ZOOM_connection_search", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr GetResultSetX64(IntPtr connection, IntPtr query);
		[DllImport(Yaz86, EntryPoint = "ZOOM_connection_search", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr GetResultSetX86(IntPtr connection, IntPtr query);

		[DllImport(Yaz64, EntryPoint = "ZOOM_connection_errcode", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int GetErrorCodeX64(IntPtr connection);
		[DllImport(Yaz86, EntryPoint = "ZOOM_connection_errcode", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int GetErrorCodeX86(IntPtr connection);

		[DllImport(Yaz64, EntryPoint = "ZOOM_resultset_destroy", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void DestroyResultSetX64(IntPtr resultSet);
		[DllImport(Yaz86, EntryPoint = "ZOOM_resultset_destroy", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void DestroyResultSetX86(IntPtr resultSet);

		// The fetchers call the same entry point under both spellings.
		internal static void DestroyResultsetX64(IntPtr resultSet) => DestroyResultSetX64(resultSet);
		internal static void DestroyResultsetX86(IntPtr resultSet) => DestroyResultSetX86(resultSet);

		[DllImport(Yaz64, EntryPoint = "ZOOM_resultset_size", CallingConvention = CallingConvention.Cdecl)]
		internal static extern uint GetCountX64(IntPtr resultSet);
		[DllImport(Yaz86, EntryPoint = "ZOOM_resultset_size", CallingConvention = CallingConvention.Cdecl)]
		internal static extern uint GetCountX86(IntPtr resultSet);

		[DllImport(Yaz64, EntryPoint = "ZOOM_resultset_record", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr GetRecordX64(IntPtr resultSet, int position);
		[DllImport(Yaz86, EntryPoint = "ZOOM_resultset_record", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr GetRecordX86(IntPtr resultSet, int position);

		[DllImport(Yaz64, EntryPoint = "ZOOM_record_get", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		internal static extern IntPtr GetRecordDataX64(IntPtr record, string type, out int length);
		[DllImport(Yaz86, EntryPoint = "ZOOM_record_get", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		internal static extern IntPtr GetRecordDataX86(IntPtr record, string type, out int length);

		[DllImport(Yaz64, EntryPoint = "ZOOM_options_create", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr CreateOptionsX64();
		[DllImport(Yaz86, EntryPoint = "ZOOM_options_create", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr CreateOptionsX86();

		[DllImport(Yaz64, EntryPoint = "ZOOM_options_set", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		internal static extern void SetOptionX64(IntPtr options, string name, string value);
		[DllImport(Yaz86, EntryPoint = "ZOOM_options_set", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		internal static extern void SetOptionX86(IntPtr options, string name, string value);

		[DllImport(Yaz64, EntryPoint = "ZOOM_options_destroy", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void DestroyOptionsX64(IntPtr options);
		[DllImport(Yaz86, EntryPoint = "ZOOM_options_destroy", CallingConvention = CallingConvention.Cdecl)]
		internal static extern void DestroyOptionsX86(IntPtr options);

		[DllImport(Yaz64, EntryPoint = "ZOOM_connection_create", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr CreateConnectionX64(IntPtr options);
		[DllImport(Yaz86, EntryPoint = "ZOOM_connection_create", CallingConvention = CallingConvention.Cdecl)]
		internal static extern IntPtr CreateConnectionX86(IntPtr options);
	}

	/// <summary>
	/// The character set a catalogue's records come in, where it is not Unicode: MARC-8 (ANSEL)
	/// or ISO 5426 (MAB2). The toolkit converts them to UTF-8.
	/// </summary>
	public enum SubEncoding
	{
		None,
		Marc8,
		Iso5426
	}

	/// <summary>
	/// The options of a Z39.50 connection. Values are kept as set; timeOut is in milliseconds and
	/// handed to the toolkit as its timeout in seconds.
	/// </summary>
	internal sealed class Z3950ConnectionOptions : IDisposable
	{
		/// <summary>
		/// The values as the caller set them. The getter reads these, never the converted native
		/// ones, so timeOut reads back in milliseconds.
		/// </summary>
		readonly Dictionary<string, string> _values = new Dictionary<string, string>();
		IntPtr _options;

		public Z3950ConnectionOptions()
		{
			// The native options live until Dispose, and every setter writes through to them.
			_options = Environment.Is64BitProcess ? NativeMethods.CreateOptionsX64() : NativeMethods.CreateOptionsX86();
		}

		public string this[string name]
		{
			// A name never set reads as null.
			get { return _values.TryGetValue(name, out var value) ? value : null; }
			set
			{
				_values[name] = value;
				var nativeName = name;
				var nativeValue = value;
				if(name == "timeOut")
				{
					nativeName = "timeout";
					// Milliseconds become whole seconds, rounded down, at least 1: 2500 gives 2,
					// 500 gives 1. A null value converts to 0 and so also gives 1.
					nativeValue = Math.Max(1, Convert.ToInt32(value) / 1000).ToString();
				}
				if(Environment.Is64BitProcess) NativeMethods.SetOptionX64(_options, nativeName, nativeValue);
				else NativeMethods.SetOptionX86(_options, nativeName, nativeValue);
			}
		}

		public IntPtr CreateConnection()
		{
			// The connection is built from these options; this class never destroys it.
			return Environment.Is64BitProcess ? NativeMethods.CreateConnectionX64(_options) : NativeMethods.CreateConnectionX86(_options);
		}

		public void Dispose()
		{
			// Repeat calls do nothing, since the handle is zeroed after the first.
			if(_options == IntPtr.Zero) return;
			if(Environment.Is64BitProcess) NativeMethods.DestroyOptionsX64(_options);
			else NativeMethods.DestroyOptionsX86(_options);
			_options = IntPtr.Zero;
		}
	}

	/// <summary>
	/// One record of a result set, rendered as text lines (tag, indicators, $-subfields for MARC).
	/// The record belongs to its result set.
	/// </summary>
	internal sealed class Z3950Record
	{
		/// <summary>
		/// This class never destroys the record; it is valid only while its result set lives.
		/// </summary>
		readonly IntPtr _record;
		readonly ImportRecordFormat _syntax;

		public Z3950Record(IntPtr record, ImportRecordFormat syntax)
		{
			_record = record;
			_syntax = syntax;
		}

		/// <summary>
		/// The record as text. With a sub-encoding the toolkit converts it to UTF-8; else the bytes
		/// are read in the code page of the record layout. The format argument asks for a display
		/// other than the record's own syntax; None keeps it.
		/// </summary>
		public string ToString(int textFormat, SubEncoding subEncoding, ImportRecordFormat format)
		{
			// A missing record gives null, whereas a record with no data gives an empty string
			// below.
			if(_record == IntPtr.Zero) return null;
			var type = "render";
			Encoding encoding;
			switch(subEncoding)
			{
				case SubEncoding.Marc8:
					// The toolkit converts from MARC-8 to UTF-8, so the returned bytes are read as
					// UTF-8.
					type += ";charset=marc8,utf-8";
					encoding = Encoding.UTF8;
					break;
				case SubEncoding.Iso5426:
					type += ";charset=iso5426,utf-8";
					encoding = Encoding.UTF8;
					break;
				default:
					// textFormat is taken as a code page; zero or less falls back to UTF-8. An
					// unknown code page makes GetEncoding throw.
					encoding = textFormat > 0 ? Encoding.GetEncoding(textFormat) : Encoding.UTF8;
					break;
			}
			// Only the leading word changes and the charset part stays:
			// "render;charset=iso5426,utf-8" becomes "xml;charset=iso5426,utf-8".
			if(format == ImportRecordFormat.Xml || (format == ImportRecordFormat.None && _syntax == ImportRecordFormat.Xml))
				type = type.Replace("render", "xml");

			var data = Environment.Is64BitProcess ? NativeMethods.GetRecordDataX64(_record, type, out var length) : NativeMethods.GetRecordDataX86(_record, type, out length);
			if(data == IntPtr.Zero || length <= 0) return string.Empty;
			var bytes = new byte[length];
			// The bytes are copied into managed memory before decoding; the native buffer is not
			// freed here.
			Marshal.Copy(data, bytes, 0, length);
			return encoding.GetString(bytes);
		}
	}
}

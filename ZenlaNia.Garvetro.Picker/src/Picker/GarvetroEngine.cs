/*
 * Sends data from the picker to the running Garvetro application through Win32 window messages and
 * reads back its replies. Outgoing requests find Garvetro's window by its title, pack a string,
 * JPEG image or XML stream into a COPYDATA block in unmanaged memory, send it synchronously with a
 * registered id in wParam, and free the block afterwards. Requests that expect an answer pass the
 * handle of the shared PickerCommunictaionForm, which stores Garvetro's replies while the send is
 * still in progress, so InitializeCommunicationWindow must run before any of them. Most public
 * senders first call ConnectToGarvetro, which can offer to launch Garvetro.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace ZenlaNia.Garvetro.Picker
{
	/// <summary>
	/// This class provides methods for communication with the Garvetro application.
	/// </summary>
	internal static class GarvetroEngine
	{
		#region Fields

		private const int WM_COPYDATA = 0x004A;
		private static PickerCommunictaionForm _pickerComForm;
		/// <summary>
		/// RegisterWindowMessage returns the same id in every process that registers the same
		/// string, so these ids match Garvetro's only if its strings are identical; most are sent
		/// as the wParam of WM_COPYDATA rather than as the message itself.
		/// </summary>
		private static readonly int WM_PICKER_HUNTER_IMPORT = RegisterWindowMessage("PickerHunterImportMessage");
		private static readonly int WM_PICKER_COVER = RegisterWindowMessage("PickerCoverMessage");
		private static readonly int WM_PICKER_COINS = RegisterWindowMessage("PickerCOInSMessage");
		private static readonly int WM_PICKER_NEW_REFERENCE = RegisterWindowMessage("PickerNewReferenceMessage");
		private static readonly int WM_PICKER_IMPORT = RegisterWindowMessage("PickerImportMessage");
		private static readonly int WM_PICKER_TITLE_DATA = RegisterWindowMessage("PickerTitleDataMessage");
		private static readonly int WM_PICKER_QUOTATION_IMAGE = RegisterWindowMessage("PickerQuotationImageMessage");
		private static readonly int WM_PICKER_GET_ISBN_CRD_FAVS = RegisterWindowMessage("PickerGetISBNTransformerFavoritesMessage");
		private static readonly int WM_PICKER_GET_CRD_FAVS = RegisterWindowMessage("PickerGetTransformerFavoritesMessage");
		private static readonly int WM_PICKER_REFERENCE_DUPLICATECHECK = RegisterWindowMessage("PickerReferenceDuplicateCheckMessage");
		private static readonly int WM_PICKER_GET_REFERENCE_PLACEHOLDER = RegisterWindowMessage("PickerGetReferencePlaceholderMessage");
		private static readonly int WM_PICKER_FORMAT_RTF_DOCUMENT = RegisterWindowMessage("PickerFormatRTFDocumentMessage");
		private static readonly int WM_PICKER_GET_REFERENCE_SHORTTITLE = RegisterWindowMessage("PickerGetReferenceShorttitleMessage");
		private static readonly int WM_PICKER_SET_COMMUNICATION_WINDOW = RegisterWindowMessage("PickerSetCommunicationWindowMessage");
		#endregion Fields

		#region Structs

		/// <summary>
		/// Mirrors the Win32 COPYDATASTRUCT layout passed by reference with WM_COPYDATA: cbData is
		/// the byte count and lpData the buffer. Dispose frees a LocalAlloc buffer and zeroes the
		/// pointer, so a second call does nothing.
		/// </summary>
		public struct CopyDataStruct : IDisposable
		{
			public IntPtr dwData;
			public Int32 cbData;
			public IntPtr lpData;

			public void Dispose()
			{
				if(lpData != IntPtr.Zero)
				{
					LocalFree(lpData);
					lpData = IntPtr.Zero;
				}
			}
		}

		#endregion Structs

		#region External methods

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern IntPtr LocalFree(IntPtr p);

		[DllImport("User32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, Int32 Msg, Int32 wParam, ref CopyDataStruct lParam);

		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, Int32 Msg, Int32 wParam, IntPtr lParam);

		[DllImport("user32")]
		private static extern IntPtr SendMessage(IntPtr hWnd, int wMsg, int wParam, int lParam);

		[DllImport("user32")]
		private static extern Int32 SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern IntPtr LocalAlloc(Int32 flag, Int32 size);

		[DllImport("User32", CharSet = CharSet.Auto)]
		private static extern int RegisterWindowMessage(string msgName);


		[DllImport("kernel32.dll")]
		public static extern int ReadProcessMemory(
		IntPtr hProcess,
		IntPtr lpBaseAddress,
		out string buffer,
		int size,
		out int lpNumberOfBytesRead
		);

		#endregion External methods

		internal static bool GarvetroIsRunning
		{
			get { return GarvetroCommunicationHandle != IntPtr.Zero; }
		}

		#region Properties

		/// <summary>
		/// The window is looked up again on every read and nothing is cached, so the result follows
		/// Garvetro starting or closing.
		/// </summary>
		private static IntPtr GarvetroCommunicationHandle
		{
			get { return FindWindow(null, "GarvetroCommunicationWindow"); }
		}

		#endregion Properties

		#region Public methods

		public static bool CreateNewReference(string htmlSource)
		{
			return ConnectToGarvetro() && SendMessage(htmlSource, WM_PICKER_NEW_REFERENCE);
		}

		public static bool ConnectToGarvetro()
		{
			return ConnectToGarvetro(true);
		}

		/// <summary>
		/// Returns the state found before any launch, so a call that starts Garvetro still returns
		/// false and callers skip their send. With showMessageBox false the check is silent and
		/// nothing is launched.
		/// </summary>
		public static bool ConnectToGarvetro(bool showMessageBox)
		{
			var GarvetroIsRunning = GarvetroCommunicationHandle != IntPtr.Zero;

			if(!GarvetroIsRunning)
			{
				if(showMessageBox)
				{
					var result = MessageBox.Show(Properties.Resources.GarvetroNotRunning, "Garvetro Picker", MessageBoxButtons.OKCancel,
						MessageBoxIcon.Information);
					if(result == DialogResult.OK)
					{
						StartGarvetro();
					}
				}
			}
			return GarvetroIsRunning;
		}

		/// <summary>
		/// Gets a list of the individual and publisher created transformers from the resource manager
		/// </summary>
		/// <returns>Returns a <see cref="List{TransformerData}"/> including all individual and publisher created transformers. 
		/// Returns <c>null</c>, if Garvetro isn't running.
		/// </returns>
		internal static List<TransformerData> GetTransformerFavorites()
		{
			if(ConnectToGarvetro())
			{
				// A fresh list is assigned first so entries from an earlier request are dropped.
				_pickerComForm.TransformerDataList = new List<TransformerData>();
				// SendMessage blocks until Garvetro's handler returns; Garvetro's WM_COPYDATA
				// replies to the form's handle are dispatched to its WndProc during that wait,
				// each appending one TransformerData, so the list is filled when the call returns.
				SendMessage(GarvetroCommunicationHandle, WM_PICKER_GET_CRD_FAVS, 0, _pickerComForm.Handle);
				return _pickerComForm.TransformerDataList;
			}

			return null;
		}

		/// <summary>
		/// Gets a list of the individual and publisher created isbn transformers from the resource manager.
		/// </summary>
		/// <returns>Returns a <see cref="List{TransformerData}"/> including all individual and publisher created isbn transformers. 
		/// Returns <c>null</c>, if Garvetro isn't running.
		/// </returns>
		internal static List<TransformerData> GetISBNTransformerFavorites()
		{
			if(ConnectToGarvetro())
			{
				// Same request and reply pattern as GetTransformerFavorites, wrapped in trace
				// entries.
				_pickerComForm.TransformerDataList = new List<TransformerData>();
				PickerEngine.Trace("SendMessage get isbn transformer (start)");
				SendMessage(GarvetroCommunicationHandle, WM_PICKER_GET_ISBN_CRD_FAVS, 0, _pickerComForm.Handle);
				PickerEngine.Trace("SendMessage get isbn transformer (end)");
				return _pickerComForm.TransformerDataList;
			}

			return null;
		}

		/// <summary>
		/// Initializes the <see cref="PickerCommunictaionForm"/> object.
		/// </summary>
		internal static void InitializeCommunicationWindow()
		{
			// Must run before any request that passes _pickerComForm.Handle, since those methods
			// use the field without a null check.
			_pickerComForm = new PickerCommunictaionForm();
		}

		/// <summary>
		/// Gets a placeholder from the active reference, based by the Placeholder Generator Dialog
		/// </summary>
		internal static string GetReferencePlaceholder()
		{
			// No connection check is made here. The result is whatever text the form last stored
			// from a placeholder or short-title reply, so if Garvetro sends nothing back the
			// earlier value is returned.
			SendMessage(GarvetroCommunicationHandle, WM_PICKER_GET_REFERENCE_PLACEHOLDER, 0, _pickerComForm.Handle);
			return _pickerComForm.CitationStringValue;
		}

		internal static string FormatRTFDocument(string fileName)
		{
			CopyDataStruct data = new CopyDataStruct();
			try
			{
				// Same null-terminated UTF-16 packing as SendMessage(string, int).
				data.cbData = (fileName.Length + 1) * 2;
				data.lpData = LocalAlloc(0x40, data.cbData);
				Marshal.Copy(fileName.ToCharArray(), 0, data.lpData, fileName.Length);
				data.dwData = (IntPtr)PickerEngine._identifier;
				//first set communication window
				SendMessage(GarvetroCommunicationHandle, WM_PICKER_SET_COMMUNICATION_WINDOW, 0, _pickerComForm.Handle);
				//then send message
				SendMessage(GarvetroCommunicationHandle, GarvetroEngine.WM_COPYDATA, WM_PICKER_FORMAT_RTF_DOCUMENT, ref data);
				// Holds the path only if Garvetro sent it back to the form before the send
				// returned; otherwise an earlier path, or null, comes back. Any exception yields
				// an empty string, and the finally block frees the buffer on both paths.
				return _pickerComForm.FormattedPublicationPath;
			}
			catch { }
			finally
			{
				data.Dispose();
			}
			return "";
		}

		/// <summary>
		/// Gets a fieldcontent from the active reference
		/// </summary>
		internal static string GetActiveReferenceShortTitle()
		{
			SendMessage(GarvetroCommunicationHandle, WM_PICKER_GET_REFERENCE_SHORTTITLE, 0, _pickerComForm.Handle);
			return _pickerComForm.CitationStringValue;
		}

		#endregion Public methods

		#region Private methods

		/// <summary>
		/// Returns true once the send completes without an exception; Garvetro's return value is
		/// ignored. Freeing the buffer in finally works because WM_COPYDATA is synchronous and the
		/// system copies the block to the receiver before SendMessage returns.
		/// </summary>
		private static bool SendMessage(string text, int wParam)
		{
			CopyDataStruct cds = new CopyDataStruct();
			try
			{
				// UTF-16 takes two bytes per char plus two for the terminator: "abc" gives cbData
				// 8, six bytes are copied, and the last two stay zero because LocalAlloc's 0x40
				// flag zero-fills the block.
				cds.cbData = (text.Length + 1) * 2;
				cds.lpData = LocalAlloc(0x40, cds.cbData);
				Marshal.Copy(text.ToCharArray(), 0, cds.lpData, text.Length);
				cds.dwData = (IntPtr)PickerEngine._identifier;
				SendMessage(GarvetroCommunicationHandle, WM_COPYDATA, wParam, ref cds);
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				cds.Dispose();
			}
		}

		private static bool SendMessage(Bitmap image, int wParam)
		{
			CopyDataStruct cds = new CopyDataStruct();
			try
			{
				MemoryStream stream = new MemoryStream();
				// Images are re-encoded as JPEG here; cbData is the exact encoded length with no
				// terminator.
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);

				cds.cbData = Convert.ToInt32(stream.Length);
				cds.lpData = LocalAlloc(0x40, cds.cbData);
				Marshal.Copy(stream.ToArray(), 0, cds.lpData, Convert.ToInt32(stream.Length));
				cds.dwData = (IntPtr)PickerEngine._identifier;
				SendMessage(GarvetroCommunicationHandle, WM_COPYDATA, wParam, ref cds);
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				cds.Dispose();
			}
		}

		private static bool SendMessage(MemoryStream stream, int wParam)
		{
			CopyDataStruct cds = new CopyDataStruct();
			try
			{
				cds.cbData = Convert.ToInt32(stream.Length);
				cds.lpData = LocalAlloc(0x40, cds.cbData);
				// ToArray copies the whole stream regardless of Position, so callers need not
				// rewind after writing.
				Marshal.Copy(stream.ToArray(), 0, cds.lpData, Convert.ToInt32(stream.Length));
				cds.dwData = (IntPtr)PickerEngine._identifier;
				SendMessage(GarvetroCommunicationHandle, WM_COPYDATA, wParam, ref cds);
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				cds.Dispose();
			}
		}

		public static bool SendCover(Bitmap bitamp)
		{
			if(!ConnectToGarvetro())
				return false;

			return SendMessage(bitamp, WM_PICKER_COVER);
		}

		/// <summary>
		/// Downloads synchronously; network or decoding errors reach the caller instead of
		/// returning false. The bitmap is disposed only after the send has copied it.
		/// </summary>
		public static bool SendCover(string url)
		{
			using(WebResponse response = WebRequest.Create(url).GetResponse())
			using(Stream responseStream = response.GetResponseStream())
			using(Bitmap bitmap = (Bitmap)Image.FromStream(responseStream))
				return SendCover(bitmap);
		}

		public static bool SendCOInS(string coins)
		{
			if(!ConnectToGarvetro())
				return false;

			return SendMessage(coins, WM_PICKER_COINS);
		}

		public static bool SendTitleData(string content, string fieldName)
		{
			if(!ConnectToGarvetro())
				return false;

			// Field name and value travel in one string split by CRLF, e.g. ("Title", "Foo") sends
			// "Title\r\nFoo".
			return SendMessage(fieldName + "\r\n" + content, WM_PICKER_TITLE_DATA);
		}

		public static bool SendQuotationImage(Bitmap bitamp)
		{
			if(!ConnectToGarvetro())
				return false;

			return SendMessage(bitamp, WM_PICKER_QUOTATION_IMAGE);
		}

		public static bool SendQuotationImage(string url)
		{
			using(WebResponse response = WebRequest.Create(url).GetResponse())
			using(Stream responseStream = response.GetResponseStream())
			using(Bitmap bitmap = (Bitmap)Image.FromStream(responseStream))
				return SendQuotationImage(bitmap);
		}

		public static bool SendHunterImport(string text)
		{
			if(!ConnectToGarvetro())
				return false;

			return SendMessage(text, WM_PICKER_HUNTER_IMPORT);
		}

		public static bool SendXMLImport(List<ReferenceData> references)
		{
			try
			{
				if(!ConnectToGarvetro())
					return false;

				using(MemoryStream ms = new MemoryStream())
				{
					// The writer is disposed before sending so its buffered output is flushed into
					// ms; the root References element wraps each reference's own XML.
					using(var xmlWriter = XmlWriter.Create(ms))
					{
						xmlWriter.WriteStartElement("References");

						foreach(ReferenceData reference in references)
							reference.WriteXml(xmlWriter);

						xmlWriter.WriteEndElement();
					}

					return SendMessage(ms, WM_PICKER_IMPORT);
				}
			}
			catch(Exception ex)
			{
				PickerEngine.Trace(ex);
			}

			return false;
		}

		internal static void StartGarvetro()
		{
			try
			{
				// An empty path skips the launch; the process is started without waiting, so
				// Garvetro's window may not exist yet when this returns.
				if(PickerEngine.GarvetroPath.Length > 0)
				{
					ProcessStartInfo info = new ProcessStartInfo(PickerEngine.GarvetroPath);
					Process p = new Process();
					p.StartInfo = info;
					p.Start();
				}
			}
			catch(Exception ex)
			{
				PickerEngine.Trace(ex);
			}
		}

		internal static bool IsIdentifierAlreadyInProject(string identifier)
		{
			// Connects without the message box so this check never prompts; not running, or any
			// exception, counts as no duplicate.
			if(ConnectToGarvetro(false))
			{
				CopyDataStruct cds = new CopyDataStruct();
				try
				{
					cds.cbData = (identifier.Length + 1) * 2;
					cds.lpData = LocalAlloc(0x40, cds.cbData);
					Marshal.Copy(identifier.ToCharArray(), 0, cds.lpData, identifier.Length);
					cds.dwData = (IntPtr)PickerEngine._identifier;

					// Garvetro answers through the SendMessage return value rather than a reply
					// message: any nonzero result means the identifier is already present.
					IntPtr response = SendMessage(GarvetroCommunicationHandle, WM_COPYDATA, GarvetroEngine.WM_PICKER_REFERENCE_DUPLICATECHECK, ref cds);
					bool duplicateFound = response != IntPtr.Zero;
					return duplicateFound;
				}
				catch
				{
					return false;
				}
				finally
				{
					cds.Dispose();
				}
			}
			return false;
		}
		#endregion Private methods	

	}
}

/*
 * Hidden message-only window that receives Garvetro's WM_COPYDATA replies and stores them for
 * GarvetroEngine, which reads the stored values once its synchronous request returns. The
 * registered id in wParam selects whether the payload is appended to the transformer list or saved
 * as a string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Picker
{
	/// <summary>
	/// This class represents a communication window.
	/// </summary>
	internal class PickerCommunictaionForm : NativeWindow
	{
		private const int HWND_MESSAGE = -3;
		string _placeholder;
		string _formattedPubPath;
		private static readonly int  WM_GARVETRO_TRANSFORMER_ISBN_FAVORITES = RegisterWindowMessage("GarvetroISBNTransformerFavoritesMessage");
		private static readonly int WM_GARVETRO_TRANSFORMER_FAVORITES = RegisterWindowMessage("GarvetroTransformerFavoritesMessage");
		private static readonly int WM_GARVETRO_REFERENCE_PLACEHOLDER = RegisterWindowMessage("GarvetroReferencePlaceholderMessage");
		private static readonly int WM_GARVETRO_REFERENCE_SHORTTITLE = RegisterWindowMessage("GarvetroReferenceShorttitleMessage");
		private static readonly int WM_GARVETRO_FORMATTED_PUBLICATION_PATH = RegisterWindowMessage("GarvetroFormattedPublicationPathMessage");
		private static readonly int WM_GARVETRO_REFERENCE_DUPLICATECHECKRESULT = RegisterWindowMessage("GarvetroReferenceDuplicateCheckMessage");

		internal PickerCommunictaionForm()
		{
			CreateParams cp = new CreateParams();
			cp.Caption = "InternetExplorerPickerCommunicationWindow";
			cp.Width = 0;
			cp.Height = 0;
			// HWND_MESSAGE as parent makes a message-only window: it is never shown and gets only
			// messages sent straight to its handle, which GarvetroEngine passes to Garvetro.
			cp.Parent = (IntPtr)HWND_MESSAGE;
			CreateHandle(cp);
		}

		internal string FormattedPublicationPath
		{
			get { return _formattedPubPath; }
		}

		#region Properties

		internal List<TransformerData> TransformerDataList
		{
			get { return _crdStruct; }
			set { _crdStruct = value; }
		}

		internal string CitationStringValue { get { return _placeholder; } }

		#endregion Properties

		protected override void WndProc(ref Message m)
		{
			// 74 is WM_COPYDATA (0x4A); other messages go straight to the default handling.
			if(m.Msg == 74)
			{
				try
				{
					PickerEngine.Trace("WndProc: Msg:" + m.WParam.ToString());
					if(m.WParam.ToInt32() == WM_GARVETRO_TRANSFORMER_ISBN_FAVORITES || m.WParam.ToInt32() == WM_GARVETRO_TRANSFORMER_FAVORITES)
					{
						var cds = (CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(CopyDataStruct));
						// The bytes at lpData are marshalled as one TransformerData, so the
						// sender's layout must match that struct; each message adds one entry and
						// returns without the default handling.
						var transformer = (TransformerData)Marshal.PtrToStructure(cds.lpData, typeof(TransformerData));
						PickerEngine.Trace("WndProc.WM_GARVETRO_TRANSFORMER: " + transformer.DisplayName);

						_crdStruct.Add(transformer);
						return;
					}
					else if (m.WParam.ToInt32() == WM_GARVETRO_REFERENCE_PLACEHOLDER)
					{
						var cds = (CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(CopyDataStruct));
						// Reads a null-terminated UTF-16 string. Placeholder and short-title
						// replies share _placeholder, so CitationStringValue holds whichever
						// arrived last.
						_placeholder = Marshal.PtrToStringUni(cds.lpData);
					}
					else if (m.WParam.ToInt32() == WM_GARVETRO_REFERENCE_SHORTTITLE)
					{
						var cds = (CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(CopyDataStruct));
						_placeholder = Marshal.PtrToStringUni(cds.lpData);
					}
					else if (m.WParam.ToInt32() == WM_GARVETRO_FORMATTED_PUBLICATION_PATH)
					{
						var cds = (CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(CopyDataStruct));		
						_formattedPubPath = Marshal.PtrToStringUni(cds.lpData);
					}
				}
				catch(Exception ex)
				{
					PickerEngine.Trace(ex);
				}
			}
			base.WndProc(ref m);
		}

		#region Structs

		/// <summary>
		/// Matches COPYDATASTRUCT only to read lParam; the block belongs to the sender, so Dispose
		/// merely clears the pointer.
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
					lpData = IntPtr.Zero;
				}

			}
		}

		#endregion Structs

		#region Fields

		/// <summary>
		/// Starts empty and is replaced by GarvetroEngine before each favorites request.
		/// </summary>
		private List<TransformerData> _crdStruct = new List<TransformerData>();

		#endregion Fields

		[DllImport("User32", CharSet = CharSet.Auto)]
		private static extern int RegisterWindowMessage(string msgName);
		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, Int32 Msg, Int32 wParam, IntPtr lParam);
	}
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Drawing;
using ZenlaNia.Resources;

namespace ZenlaNia.Controls
{
	/// <summary>
	/// The base of the product's forms: localizes itself from the resources (<see cref="Localize"/>), takes the colour scheme
	/// of its owner (<see cref="ColorScheme"/>), refreshes its state (<see cref="UpdateGui"/>) and performs the commands of its
	/// toolbars (<see cref="PerformCommand(string)"/>).
	/// </summary>
	public partial class FormBase : Form
	{
		const int WM_NCACTIVATE = 0x0086;
		const int WM_QUERYENDSESSION = 0x0011;

		ColorScheme _colorScheme;
		SizeF _scaleFactor = new SizeF(1f, 1f);

		static FormBase()
		{
			try
			{
				Microsoft.Win32.SystemEvents.SessionEnding += (sender, e) => SystemShutdown = true;
			}
			catch (Exception e) when (e is InvalidOperationException || e is NotSupportedException || e is System.Runtime.InteropServices.ExternalException)
			{
				// No system events here; WM_QUERYENDSESSION below still sets the flag.
			}
		}

		public FormBase() : this(null)
		{
		}

		/// <param name="dialogOwner">The form that opens this one; it gives the colour scheme and the place on the screen.</param>
		public FormBase(Form dialogOwner)
		{
			DialogOwner = dialogOwner;
			if (dialogOwner != null)
			{
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
			}
		}

		/// <summary>True once Windows or the user's session is shutting down; forms then close without asking.</summary>
		public static bool SystemShutdown { get; private set; }

		/// <summary>The form that opened this one.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Form DialogOwner { get; }

		/// <summary>While true (e.g. while a drop-down of this form is open), the form keeps looking active.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool KeepFocus { get; set; }

		/// <summary>The colour scheme of the form: the one set, else that of the owner, else the default.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ColorScheme ColorScheme
		{
			get => _colorScheme ?? (DialogOwner as FormBase)?.ColorScheme ?? (Owner as FormBase)?.ColorScheme ?? ColorSchemes.GetColorScheme(ColorSchemeIdentifier.Blue);
			set
			{
				_colorScheme = value;
				if (IsHandleCreated && value != null) ChangeColorScheme(value);
			}
		}

		#region Scaling

		/// <summary>A position or length given for 100 percent, scaled as the form has been scaled.</summary>
		public int ScalePositionValueX(int value) => (int)Math.Round(value * _scaleFactor.Width);

		public int ScalePositionValueY(int value) => (int)Math.Round(value * _scaleFactor.Height);

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			if ((specified & BoundsSpecified.Width) != 0) _scaleFactor.Width *= factor.Width;
			if ((specified & BoundsSpecified.Height) != 0) _scaleFactor.Height *= factor.Height;
			base.ScaleControl(factor, specified);
		}

		#endregion

		#region Localization, colours, state

		protected override void OnLoad(EventArgs e)
		{
			if (!Environment.DesignTime)
			{
				Localize();
				ChangeColorScheme(ColorScheme);
				UpdateGui();
			}
			base.OnLoad(e);
		}

		/// <summary>Gives the form and its controls their texts; derived forms localize their controls and call the base.</summary>
		public virtual void Localize()
		{
			LocalizeFormText();
			LocalizeToolbars();
		}

		/// <summary>Sets the title from the FormTexts entry named after the form's type, where there is one.</summary>
		public virtual void LocalizeFormText()
		{
			var text = FormTexts.ResourceManager.GetString(GetType().Name, FormTexts.Culture);
			if (text != null) Text = text;
		}

		/// <summary>Gives the tools of the form's toolbars their captions.</summary>
		protected virtual void LocalizeToolbars()
		{
			LocalizeToolCaptions();
		}

		partial void LocalizeToolCaptions();

		/// <summary>Colours the form's own controls after the scheme; derived forms colour theirs and call the base.</summary>
		protected virtual void ChangeColorScheme(ColorScheme colorScheme)
		{
			ColorToolbars(colorScheme);
		}

		partial void ColorToolbars(ColorScheme colorScheme);

		// The form's state follows what the user types and selects: UpdateGui runs whenever the thread's messages are done.
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (!Environment.DesignTime) Application.Idle += Application_Idle;
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			Application.Idle -= Application_Idle;
			base.OnHandleDestroyed(e);
		}

		void Application_Idle(object sender, EventArgs e)
		{
			if (Visible && !IsDisposed && !InvokeRequired) UpdateGui();
		}

		/// <summary>Brings enabled states and texts up to date with the form's data.</summary>
		protected virtual void UpdateGui()
		{
			UpdateToolbars();
		}

		/// <summary>Brings the enabled and checked states of the toolbar tools up to date.</summary>
		protected virtual void UpdateToolbars()
		{
		}

		#endregion

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_QUERYENDSESSION)
				SystemShutdown = true;
			else if (m.Msg == WM_NCACTIVATE && KeepFocus && m.WParam == IntPtr.Zero)
				m.WParam = (IntPtr)1;
			base.WndProc(ref m);
		}
	}
}

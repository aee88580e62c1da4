/*
 * Edits the page range of a placeholder entry. OnLoad copies the entry's range text, numeral
 * system and numbering type into the controls, and the PageRange and NumberingType properties read
 * the controls back. The text box and the three numeral-system buttons keep each other in step:
 * typing re-parses the text and checks the matching numeral button, while checking a numeral
 * button rewrites the text in that system. The shared _eventsSuspended flag stops these handlers
 * from reacting to each other's changes.
 */
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Controls;
using System;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	public partial class PlaceholderEntryPageNumbersDialog : ProjectShellForm
	{
		private RawFileFormatPlaceholderEntry _entry;
		/// <summary>
		/// Set while code changes controls itself, so the CheckedChanged and TextChanged handlers
		/// return at once instead of reacting to those changes.
		/// </summary>
		private bool _eventsSuspended;

		protected override void OnLoad(EventArgs e)
		{
			_eventsSuspended = true;

			pageRangeEditor.Text = _entry.PageRange.ToString();

			// Arabic has no case here; the designer checks arabicRadioButton by default, and the
			// call after the flag clears re-syncs the buttons from the text anyway.
			switch (_entry.PageRange.NumeralSystem)
			{
				case NumeralSystem.RomanLowerCase:
					romanLowerCaseRadioButton.Checked = true;
					break;

				case NumeralSystem.RomanUpperCase:
					romanUpperCaseRadioButton.Checked = true;
					break;
			}

			switch (_entry.PageRange.NumberingType)
			{
				case NumberingType.Column:
					columnRadioButton.Checked = true;
					break;

				case NumberingType.Other:
					otherRadioButton.Checked = true;
					break;

				case NumberingType.Page:
					pageRadioButton.Checked = true;
					break;

				case NumberingType.Paragraph:
					paragraphRadioButton.Checked = true;
					break;

				case NumberingType.Margin:
					marginRadioButton.Checked = true;
					break;
			}

			_eventsSuspended = false;
			// The text assignment above was ignored while suspended, so this runs once to set the
			// numeral buttons and their Enabled state from the parsed text.
			pageRangeEditor_TextChanged(null, EventArgs.Empty);

			base.OnLoad(e);
		}

		#region Constructor

		public PlaceholderEntryPageNumbersDialog(ProjectShellForm dialogOwner, RawFileFormatPlaceholderEntry entry) : base(dialogOwner)
		{
			InitializeComponent();
			_entry = entry;
		}

		#endregion
		#region Properties

		public PageRange PageRange
		{
			get
			{
				// No numeral system is passed here; the numeral buttons affect the result only
				// through the text they rewrite.
				return PageRange.Empty.Update(pageRangeEditor.Text).Update(NumberingType);
			}
		}

		public NumberingType NumberingType
		{
			get
			{
				// Buttons are tested in a fixed order, and Page is the fallback, also when no
				// button is checked.
				if (paragraphRadioButton.Checked)
					return NumberingType.Paragraph;

				if (marginRadioButton.Checked)
					return NumberingType.Margin;

				if (columnRadioButton.Checked)
					return NumberingType.Column;

				if (otherRadioButton.Checked)
					return NumberingType.Other;

				return NumberingType.Page;
			}
		}

		#endregion
		#region Methods

		public override void Localize()
		{
			LocalizationSupport.LocalizeControls(this, pageRangeLabel, numberingTypeGroupBox, pageRadioButton, marginRadioButton, paragraphRadioButton, columnRadioButton, otherRadioButton, numeralSystemGroupBox, arabicRadioButton, romanUpperCaseRadioButton, romanLowerCaseRadioButton, okButton, cancelledButton);
			base.Localize();
		}

		#endregion
		#region Events

		private void arabicRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (_eventsSuspended) return;

			try
			{
				_eventsSuspended = true;

				// Unchecking also raises CheckedChanged, so only the newly checked button
				// converts; the text is rewritten only when the parser reads it as a number.
				if (arabicRadioButton.Checked)
				{
					var parser = new PageRangeParser();
					parser.Split(pageRangeEditor.Text);

					if (parser.IsNumber)
						pageRangeEditor.Text = PageRangeParser.Join(parser.StartPage, parser.EndPage, NumeralSystem.Arabic);
				}

				// On an exception the flag stays set, and after the message the dialog closes with
				// Cancel.
				_eventsSuspended = false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				DialogResult = DialogResult.Cancel;
			}
		}

		private void pageRangeEditor_TextChanged(object sender, EventArgs e)
		{
			if (_eventsSuspended) return;
			_eventsSuspended = true;

			var parser = new PageRangeParser();
			parser.Split(pageRangeEditor.Text);

			// For numeric text both Roman buttons are enabled and the button for the parsed system
			// is checked; the CheckedChanged this raises returns early because of the flag.
			if (parser.IsNumber)
			{
				romanLowerCaseRadioButton.Enabled = true;
				romanUpperCaseRadioButton.Enabled = true;

				switch (parser.NumeralSystem)
				{
					case NumeralSystem.Arabic:
						arabicRadioButton.Checked = true;
						break;

					case NumeralSystem.RomanLowerCase:
						romanLowerCaseRadioButton.Checked = true;
						break;

					case NumeralSystem.RomanUpperCase:
						romanUpperCaseRadioButton.Checked = true;
						break;
				}
			}
			else
			{
				// Text that isn't a number can only stay Arabic, so the Roman choices are
				// disabled.
				arabicRadioButton.Checked = true;
				romanLowerCaseRadioButton.Enabled = false;
				romanUpperCaseRadioButton.Enabled = false;
			}

			_eventsSuspended = false;
		}

		private void radioButton_MouseDown(object sender, MouseEventArgs e)
		{
			// Clicks above one means a double click, which closes the modal dialog with OK.
			if (e.Clicks > 1) DialogResult = DialogResult.OK;
		}

		private void romanLowerCaseRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (_eventsSuspended) return;

			try
			{
				_eventsSuspended = true;

				// Same steps as the Arabic handler, rewriting the range in lower-case Roman
				// numerals.
				if (romanLowerCaseRadioButton.Checked)
				{
					var parser = new PageRangeParser();
					parser.Split(pageRangeEditor.Text);

					if (parser.IsNumber)
						pageRangeEditor.Text = PageRangeParser.Join(parser.StartPage, parser.EndPage, NumeralSystem.RomanLowerCase);
				}

				_eventsSuspended = false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				DialogResult = DialogResult.Cancel;
			}
		}

		private void romanUpperCaseRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (_eventsSuspended) return;

			try
			{
				_eventsSuspended = true;

				// Same steps as the Arabic handler, rewriting the range in upper-case Roman
				// numerals.
				if (romanUpperCaseRadioButton.Checked)
				{
					var parser = new PageRangeParser();
					parser.Split(pageRangeEditor.Text);

					if (parser.IsNumber)
						pageRangeEditor.Text = PageRangeParser.Join(parser.StartPage, parser.EndPage, NumeralSystem.RomanUpperCase);
				}

				_eventsSuspended = false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				DialogResult = DialogResult.Cancel;
			}
		}

		#endregion
	}
}

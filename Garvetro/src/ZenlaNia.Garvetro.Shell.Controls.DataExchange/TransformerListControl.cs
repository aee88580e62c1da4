using System;
using System.Linq;
using System.Windows.Forms;
using ZenlaNia.Drawing;
using ZenlaNia.Garvetro.DataExchange;

namespace ZenlaNia.Garvetro.Shell.Controls.DataExchange
{
	/// <summary>
	/// The Shell's list of export transformers (the export wizard's format page): the engine's transformers that export to
	/// a file, by name (but the copy-or-move transformer, as nothing here copies or moves to another project), the last
	/// used BibTeX transformer selected first.
	/// </summary>
	public class TransformerListControl : GarvetroUserControl
	{
		readonly ListBox _listBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, DisplayMember = nameof(Transformer.Name) };

		public TransformerListControl()
		{
			Controls.Add(_listBox);
			_listBox.SelectedIndexChanged += (sender, e) => SelectedTransformerChanged?.Invoke(this, EventArgs.Empty);
			_listBox.DoubleClick += (sender, e) => { if (SelectedTransformer != null) TransformerDoubleClick?.Invoke(this, EventArgs.Empty); };
		}

		/// <summary>The transformer picked in the list, or null.</summary>
		public Transformer SelectedTransformer => _listBox.SelectedItem as Transformer;

		public event EventHandler SelectedTransformerChanged;
		public event EventHandler TransformerDoubleClick;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Program.Engine == null) return;
			var transformers = Program.Engine.TransformerManager.AllTransformers.Where(transformer => transformer.FileExportSettings != null && transformer.Id != TransformerManager.CopyOrMoveToProjectTransformer.Id).OrderBy(transformer => transformer.Name, StringComparer.CurrentCultureIgnoreCase).ToArray();
			_listBox.Items.AddRange(transformers);
			var preferred = transformers.FirstOrDefault(transformer => transformer.Id == Program.Settings?.PublicationAssistant.DefaultBibTeXTransformerId);
			if (preferred != null) _listBox.SelectedItem = preferred;
		}

		public void ChangeColorScheme(ColorScheme colorScheme)
		{
			_listBox.BackColor = colorScheme.Light;
		}
	}
}

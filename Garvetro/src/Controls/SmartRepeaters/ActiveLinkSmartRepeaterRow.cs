/*
 * Lays out one row of an entity-link list: an icon for the link's relation type, a read-only text
 * showing the passive entity with its pages, and the link's notes beneath it when there are any.
 * Each child control is created lazily by its property getter, and each panel is attached to
 * ContentPanel as it is made. Refresh stacks these blocks top to bottom between StartLayout and
 * EndLayout, fills text and image on a ReloadData action, and sets ContentPanel's height to the
 * bottom of the last block. GetControlContext maps the entity text, its panel or the icon back to
 * a context.
 */
using System.Drawing;
using System.Windows.Forms;
using ZenlaNia.Collections;
using ZenlaNia.Controls;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.Shell.Properties;

namespace ZenlaNia.Garvetro.Shell.Controls.SmartRepeaters
{
	using Resources = ZenlaNia.Garvetro.Shell.Properties.Resources; // the bare name would bind to the namespace ZenlaNia.Resources

	internal class ActiveLinkSmartRepeaterRow : SmartRepeaterRow<EntityLink>
	{
		#region Controls

		private TextEditor _passiveEntityEditor;
		public TextEditor PassiveEntityEditor
		{
			get
			{
				// Reading PassiveEntityPanel here creates that panel first, so the editor is
				// always placed inside it.
				if (_passiveEntityEditor == null)
					_passiveEntityEditor = CreateTextEditor(PassiveEntityPanel);
				return _passiveEntityEditor;
			}
		}

		private Panel _passiveEntityPanel;
		public Panel PassiveEntityPanel
		{
			get { return _passiveEntityPanel ?? (_passiveEntityPanel = CreatePanel()); }
		}

		private PictureBox _iconBox;
		public PictureBox IconBox
		{
			// Hosted in the entity panel as well, so the icon shares the first block with the
			// entity text.
			get { return _iconBox ?? (_iconBox = CreatePictureBox(PassiveEntityPanel)); }
		}

		private TextEditor _notesEditor;
		public TextEditor NotesEditor
		{
			get
			{
				if (_notesEditor == null)
					_notesEditor = CreateTextEditor(NotesPanel);
				return _notesEditor;
			}
		}

		private Panel _notesPanel;
		public Panel NotesPanel
		{
			get { return _notesPanel ?? (_notesPanel = CreatePanel()); }
		}

		/// <summary>
		/// Every panel goes straight onto ContentPanel at (0,0); Refresh moves and sizes it
		/// afterwards.
		/// </summary>
		private Panel CreatePanel()
		{
			var panel = new Panel { Location = new Point(0, 0) };
			ContentPanel.Controls.Add(panel);
			ObserveControl(panel, true);
			return panel;
		}

		private PictureBox CreatePictureBox(Panel parentPanel)
		{
			var pictureBox = new PictureBox
			{
				Location = new Point(SmartRepeater.ScalePositionValueX(3), 0),
				Size = new Size(16,16)
			};

			// Both callers in this file pass a panel, so ContentPanel is only the fallback for a
			// null parent.
			if(parentPanel == null)
				ContentPanel.Controls.Add(pictureBox);
			else
				parentPanel.Controls.Add(pictureBox);
				
			ObserveControl(pictureBox, true);
			return pictureBox;
		}

		private TextEditor CreateTextEditor(Panel parentPanel)
		{
			// Display-only settings: read-only, with no cut, paste, context menu or tab stop. The
			// scaled X of 130 does not last, because Refresh moves the editor to the scaled X of
			// 25.
			var textEditor = new TextEditor
			{
				AllowContextMenu = false,
				AllowCut = false,
				AllowPaste = false,
				AmbientBackColor = true,
				AutoHeight = true,
				BorderStyle = ZenlaNia.Controls.BorderStyle.None,
				Location = new Point(SmartRepeater.ScalePositionValueX(130), 0),
				Multiline = true,
				ReadOnly = true,
				SelectionMode = ZenlaNia.Controls.SelectionMode.Control,
				TabStop = false
			};

			ObserveControl(textEditor, true);

            if (parentPanel == null)
                ContentPanel.Controls.Add(textEditor);
            else
                parentPanel.Controls.Add(textEditor);
            
			return textEditor;
		}

		#endregion

		internal ActiveLinkSmartRepeaterRow(ActiveEntityLinkSmartRepeater smartRepeater) : base(smartRepeater) { }

		public new ActiveEntityLinkSmartRepeater SmartRepeater
		{
			get
			{
				// The constructor only takes an ActiveEntityLinkSmartRepeater, which it passes to
				// the base, so this cast expects that type.
				return (ActiveEntityLinkSmartRepeater)base.SmartRepeater;
			}
		}

		#region Overrides

		public override ISmartRepeaterRowControlContext<EntityLink> GetControlContext(Control control)
		{
			if (control == null)
				return null;

			// Compares with the backing fields rather than the properties, so asking for a context
			// never creates a control. Notes controls fall through to the base.
			if (control == _passiveEntityEditor || control == _passiveEntityPanel)
				return new SmartRepeaterRowControlContext<EntityLink>(control, EntityLinkPropertyDescriptor.PassiveEntity);

			if (control == _iconBox)
				return new SmartRepeaterRowControlContext<EntityLink>(control, null, false, true);

			return base.GetControlContext(control);
		}

		internal override void Localize()
		{
		}

		internal override void Refresh(SmartRepeaterRefresh action)
		{
			// A row with no list item is left as it is.
			if (ListItem == null)
				return;

			StartLayout();

			var x = SmartRepeater.ScalePositionValueX(25);
			// Only the row showing DataSource[0] gets a scaled top offset of 2; every other row
			// starts at 0.
			int y = ((ListItem == SmartRepeater.DataSource[0]) ? SmartRepeater.ScalePositionValueY(2) : 0);

			// Dummy rows never read IconBox, so they never create the icon.
			if (!IsDummy)
				IconBox.Location = new Point(SmartRepeater.ScalePositionValueX(3), y);


			// Requires action to equal ReloadData exactly; any other action keeps the current
			// image.
			if (!IsDummy && action == SmartRepeaterRefresh.ReloadData)
			{

				switch (ListItem.RelationType)
				{
					case EntityLinkRelationType.Negative:
						IconBox.Image = Resources.EntityLinkRelationTypeNegative;
						break;

					case EntityLinkRelationType.SomewhatNegative:
						IconBox.Image = Resources.EntityLinkRelationTypeSomewhatNegative;
						break;

					case EntityLinkRelationType.SomewhatPositive:
						IconBox.Image = Resources.EntityLinkRelationTypeSomewhatPositive;
						break;

					case EntityLinkRelationType.Positive:
						IconBox.Image = Resources.EntityLinkRelationTypePositive;
						break;

					// Any relation type other than the four listed gets the neutral image.
					default:
						IconBox.Image = Resources.EntityLinkRelationTypeNeutral;
						break;
				}
			}

			PassiveEntityPanel.Location = new Point(0, 0);
			PassiveEntityPanel.Width = ContentPanel.Width;

			PassiveEntityEditor.Location = new Point(x, y);
			// The editor fills the rest of the panel: with ContentPanel 400 wide and x scaled to
			// 25, the width is 375.
			PassiveEntityEditor.Width = PassiveEntityPanel.Width - PassiveEntityEditor.Left;

			if (action == SmartRepeaterRefresh.ReloadData)
			{
				// With pages, entity A and pages "12-14" read "A (12-14)"; without pages, the
				// entity's ToString alone.
				PassiveEntityEditor.Text = !string.IsNullOrEmpty(ListItem.PassiveEntityPages) ? string.Format("{0} ({1})", ListItem.PassiveEntity, ListItem.PassiveEntityPages) : ListItem.PassiveEntity.ToString();
			}

			// The panel ends at the editor's bottom, which follows its auto-height text; y then
			// moves below the panel.
			PassiveEntityPanel.Height = PassiveEntityEditor.Bottom;
			y = PassiveEntityPanel.Bottom;

			// Notes controls are created only once a row has notes.
			if (!string.IsNullOrEmpty(ListItem.Notes))
			{
				NotesPanel.Location = new Point(0, y);
				NotesPanel.Width = ContentPanel.Width;

				// Relative to NotesPanel, hence the 0 for y.
				NotesEditor.Location = new Point(x, 0);
				NotesEditor.Width = NotesPanel.Width - NotesEditor.Left;
				// A flag test, unlike the equality checks above, so any action that includes the
				// ReloadData bit reloads the notes.
				if ((action & SmartRepeaterRefresh.ReloadData) == SmartRepeaterRefresh.ReloadData)
				{
					NotesEditor.Text = ListItem.Notes;
				}
				
				NotesPanel.Height = NotesEditor.Bottom;
				y = NotesPanel.Bottom;
			}

			// The row's height is the bottom of the entity panel, or of the notes panel when notes
			// are shown.
			ContentPanel.Height = y;

			EndLayout();
		}

		#endregion
	}
}

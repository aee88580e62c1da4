/*
 * Keeps a citation style's notes in step with a text box and opens a settings dialog for the style
 * editor's current style. The notes are written back to the style as the user types. After the
 * dialog closes with OK, the editor's preview is refreshed. While the control writes the text box
 * or the notes itself, _eventsEnabled is cleared so the handlers ignore those changes. Choosing
 * another style first saves the typed notes to the old style, then loads the new one.
 */
using ZenlaNia.Garvetro.Citations;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZenlaNia.Controls;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Shell.StyleEditor
{
    partial class StylePropertyEditorControl : UserControl, IPropertyEditorControl
    {
        #region Fields

        CitationStyle _citationStyle;
        /// <summary>
        /// Cleared during programmatic updates so the handlers return early, and restored in
        /// finally blocks even if an update throws.
        /// </summary>
        bool _eventsEnabled = true;

        StyleEditorControl _styleEditorControl;

        #endregion

        #region Initialization

        public StylePropertyEditorControl()
        {
            InitializeComponent();
            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Sets the field directly instead of going through the property, so no Accept runs for an
        /// earlier style.
        /// </summary>
        internal StylePropertyEditorControl(StyleEditorControl styleEditorControl)
            : this()
        {
            _styleEditorControl = styleEditorControl;
            _citationStyle = styleEditorControl.CitationStyle;
        }

        protected override void OnLoad(EventArgs e)
        {
            RefreshInternal();
            Localize();
            base.OnLoad(e);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the text box into the current style's notes, with handlers suspended meanwhile,
        /// and does nothing when no style is selected.
        /// </summary>
        void Accept()
        {
            if (CitationStyle == null)
                return;
            try
            {
                _eventsEnabled = false;
                CitationStyle.Notes = notesEditor.Text;
            }
            finally
            {
                _eventsEnabled = true;
            }
        }

        public void Localize()
        {
            LocalizationSupport.LocalizeControls(this, settingsButton, notesLabel);
        }

        public override void Refresh()
        {
            RefreshInternal();
            base.Refresh();
        }

        void RefreshInternal()
        {
            try
            {
                _eventsEnabled = false;
                if (CitationStyle != null)
                {
                    notesEditor.Text = CitationStyle.Notes;
                    Localize();
                }
            }
            finally
            {
                _eventsEnabled = true;
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Writes every user edit straight to the style, so a later Accept writes the same text
        /// again.
        /// </summary>
        void notesEditor_UserInputChanged(object sender, EventArgs e)
        {
            if (!_eventsEnabled)
                return;

            CitationStyle.Notes = notesEditor.Text;
        }

        void settingsButton_Click(object sender, EventArgs e)
        {
            if (!_eventsEnabled)
                return;

            // The dialog edits the editor's own style, which may not be this control's selected
            // style. Any result other than OK skips the preview refresh.
            using (var dialog = new CitationStyleSettingsDialog(FindForm(), _styleEditorControl.CitationStyle))
            {
                dialog.ColorScheme = _styleEditorControl._colorScheme;

                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;

                _styleEditorControl.RefreshPreview();
            }
        }
        #endregion

        #region Properties

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal CitationStyle CitationStyle
        {
            get { return _citationStyle; }
            set
            {
                // Reference check: assigning the same style again neither saves nor reloads.
                if (value == _citationStyle)
                    return;

                // Must run before the swap so pending text lands on the outgoing style rather than
                // the new one.
                Accept();

                _citationStyle = value;

                RefreshInternal();
            }
        }

        object IPropertyEditorControl.SelectedObject
        {
            get { return CitationStyle; }
            // Null passes the cast, but a non-null object of another type throws
            // InvalidCastException; AcceptsObject tells which objects fit.
            set { CitationStyle = (CitationStyle)value; }
        }

        void IPropertyEditorControl.Accept()
        {
            Accept();
        }

        bool IPropertyEditorControl.AcceptsObject(object selectedObject)
        {
            return selectedObject is CitationStyle;
        }

        void IPropertyEditorControl.ChangeColorScheme(ColorScheme colorScheme)
        {
        }

        bool IPropertyEditorControl.Visible
        {
            get
            {
                return Visible;
            }
            set
            {
                Visible = value;
            }
        }
        #endregion
    }
}

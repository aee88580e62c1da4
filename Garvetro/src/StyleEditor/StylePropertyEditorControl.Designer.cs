using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell.StyleEditor
{
    partial class StylePropertyEditorControl
    {
        private void InitializeComponent()
        {
            notesEditor = new ZenlaNia.Controls.TextEditor();
            notesLabel = new ZenlaNia.Controls.Label();
            settingsButton = new ZenlaNia.Controls.Button();
            this.SuspendLayout();

            //
            // notesEditor
            //
            this.notesEditor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.notesEditor.Location = new System.Drawing.Point(90, 43);
            this.notesEditor.Name = "notesEditor";
            this.notesEditor.Margin = new Padding(3, 3, 3, 0);
            this.notesEditor.Multiline = true;
            this.notesEditor.Size = new System.Drawing.Size(308, 80);
            this.notesEditor.TabIndex = 2;
            this.notesEditor.UserInputChanged += new System.EventHandler(this.notesEditor_UserInputChanged);

            //
            // notesLabel
            //
            this.notesLabel.Location = new System.Drawing.Point(11, 46);
            this.notesLabel.Name = "notesLabel";
            this.notesLabel.Size = new System.Drawing.Size(34, 13);
            this.notesLabel.TabIndex = 1;
            this.notesLabel.Text = "Notiz:";

            //
            // settingsButton
            //
            this.settingsButton.Location = new System.Drawing.Point(90, 10);
            this.settingsButton.Name = "settingsButton";
            this.settingsButton.Size = new System.Drawing.Size(220, 23);
            this.settingsButton.Margin = new Padding(3, 10, 3, 3);
            this.settingsButton.TabIndex = 0;
            this.settingsButton.Text = "Eigenschaften des Zitationsstils...";
            this.settingsButton.Click += new System.EventHandler(this.settingsButton_Click);

            //
            // StylePropertyEditorControl
            //
            this.AutoScroll = true;
            this.Controls.Add(this.settingsButton);
            this.Controls.Add(this.notesEditor);
            this.Controls.Add(this.notesLabel);
            
            this.Name = "StylePropertyEditorControl";
            this.Size = new System.Drawing.Size(408, 173);
            
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private ZenlaNia.Controls.TextEditor notesEditor;
        private ZenlaNia.Controls.Label notesLabel;
        private ZenlaNia.Controls.Button settingsButton;
    }
}

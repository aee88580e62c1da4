/*
 * Runs a catalogue lookup for an ISBN or a DOI while a marquee bar spins. OnLoad starts a
 * BackgroundWorker, and DoWork asks one catalogue after another. Before each catalogue it reports
 * that catalogue's name, which ProgressChanged shows in the label. RunWorkerCompleted turns the
 * outcome into the dialog result and closes the form. The Cancel button only asks the worker to
 * stop, and DoWork checks for that before and after each fetch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.IEPicker.Dialogs
{
    /// <summary>
    /// Modal window that looks up an ISBN or DOI in the online catalogues on a BackgroundWorker and
    /// closes itself with OK (References holds the records found) or Cancel.
    /// </summary>
    [ComVisible(false)]
    internal class ProgressDialog : FormBase
    {
        /// <summary>
        /// The catalogue a DOI is looked up in (CrossRef).
        /// </summary>
        const string CrossRefTransformerId = "CC35FE7F-7D00-4816-9304-71121159FEF4";

        private ProgressBar progressBar;
        private Button cancelButton;
        private Label infoLabel;
        /// <summary>
        /// Starts empty, so References is an empty list rather than null when no catalogue finds
        /// anything.
        /// </summary>
        private List<ReferenceData> _references = new List<ReferenceData>();
        private readonly List<SearchTerm> _searchTerms;
        private BackgroundWorker _searchWorker;

        internal ProgressDialog(List<SearchTerm> searchTerms)
        {
            _searchTerms = searchTerms;
            Application.EnableVisualStyles();
            InitializeComponent();
        }

        /// <summary>
        /// Read this after the dialog returns OK; it holds the records of the first catalogue that
        /// found any.
        /// </summary>
        internal List<ReferenceData> References
        {
            get { return _references; }
        }

        private void InitializeComponent()
        {
            progressBar = new ProgressBar();
            cancelButton = new Button();
            infoLabel = new Label();
            SuspendLayout();
            progressBar.Location = new System.Drawing.Point(10, 10);
            progressBar.Size = new System.Drawing.Size(322, 20);
            progressBar.Style = ProgressBarStyle.Marquee;
            progressBar.TabIndex = 0;
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(252, 57);
            cancelButton.Size = new System.Drawing.Size(80, 23);
            cancelButton.TabIndex = 1;
            cancelButton.Click += new EventHandler(cancelButton_Click);
            infoLabel.AutoEllipsis = true;
            infoLabel.Location = new System.Drawing.Point(10, 35);
            infoLabel.Size = new System.Drawing.Size(322, 19);
            infoLabel.TabIndex = 2;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(344, 86);
            Controls.Add(infoLabel);
            Controls.Add(cancelButton);
            Controls.Add(progressBar);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProgressDialog";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Garvetro Picker";
            ResumeLayout(false);
        }

        internal override void Localize()
        {
            cancelButton.Text = Properties.Resources.Cancel;
            base.Localize();
        }

        protected override void OnLoad(EventArgs e)
        {
            // The worker starts once the form is loaded, so its completion can always close it.
            _searchWorker = new BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            _searchWorker.DoWork += new DoWorkEventHandler(SearchWorker_DoWork);
            _searchWorker.ProgressChanged += new ProgressChangedEventHandler(SearchWorker_ProgressChanged);
            _searchWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SearchWorker_RunWorkerCompleted);
            _searchWorker.RunWorkerAsync();

            base.OnLoad(e);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The worker is null until OnLoad runs, and IsBusy is false once it has completed, so
            // neither case calls CancelAsync.
            if (_searchWorker != null && _searchWorker.IsBusy)
                _searchWorker.CancelAsync();
        }

        private void SearchWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState is the catalogue's display name; the percentage passed with it is always 0
            // and unused, since the bar is a marquee.
            infoLabel.Text = e.UserState.ToString();
        }

        private void SearchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // DoWork catches every exception and sets e.Cancel, so failures arrive here as
            // Cancelled and give Cancel, not OK.
            DialogResult = (e.Error != null || e.Cancelled) ? DialogResult.Cancel : DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Asks each catalogue in turn and stops at the first one that returns a record: an ISBN goes
        /// to the desktop program's ISBN catalogues, a DOI to CrossRef.
        /// </summary>
        private void SearchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Find returns null when no term has that attribute; when both terms are present,
                // the ISBN wins.
                var isbn = _searchTerms.Find(item => item.SearchAttribute == "Isbn");
                var doi = _searchTerms.Find(item => item.SearchAttribute == "Doi");

                List<TransformerData> transformers;
                // If the desktop program returns no favourites, the list is empty: the loop below
                // does nothing and the dialog closes with OK and no records.
                if (isbn != null)
                    transformers = GarvetroBridge.GetISBNTransformerFavorites() ?? new List<TransformerData>();
                else
                    transformers = new List<TransformerData> { new TransformerData { Id = CrossRefTransformerId, DisplayName = "CrossRef" } };

                if (transformers.Count == 0)
                    PickerEngine.Trace("No transformer", nameof(SearchWorker_DoWork));

                foreach (var transformer in transformers)
                {
                    if (_searchWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    _searchWorker.ReportProgress(0, transformer.DisplayName);
                    PickerEngine.Trace("Search in: " + transformer.DisplayName, nameof(SearchWorker_DoWork));

                    var references = isbn != null
                        ? PickerEngine.GarvetroWebService.FetchByIsbn(transformer, isbn.Text)
                        : PickerEngine.GarvetroWebService.FetchByDoi(transformer, doi.Text);

                    // A fetch can take a while, so a cancel that arrives during it discards the
                    // result instead of returning it.
                    if (_searchWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    if (references.Count > 0)
                    {
                        // Replaces the list rather than adding to it, and returning here skips the
                        // remaining catalogues.
                        _references = references;
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                PickerEngine.Trace(exception, nameof(SearchWorker_DoWork));
                e.Cancel = true;
            }
        }
    }
}

/*
 * Shows a modal wait dialog while an online search runs on a BackgroundWorker started in OnLoad.
 * The worker picks a list of transformers from the search terms, builds an XML search term, and
 * queries the transformers in order. It stops at the first one that returns references, keeping up
 * to 20 of them in References. When the worker completes, the dialog sets DialogResult to OK or
 * Cancel and closes. The cancel button sets CancelRequest and asks the worker to stop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Picker.Dialogs {
    public class ProgressDialog : ZenlaNia.Garvetro.Picker.FormBase {

        private IContainer components = null;
        private ProgressBar progressBar1;
        private Button cancelButton;
        private Label infoLabel;
        /// <summary>
        /// Set only by the cancel button; callers read it through CancelRequest after the dialog
        /// closes.
        /// </summary>
        private bool _cancelRequest = false;
        /// <summary>
        /// Starts empty and is replaced by each fetch, so References stays empty when no
        /// transformer returns anything.
        /// </summary>
        private List<ReferenceData> _references = new List<ReferenceData>();

        private List<SearchTerm> _searchTerms;
        private BackgroundWorker _searchWorker;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDialog));
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.cancelButton = new System.Windows.Forms.Button();
            this.infoLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(10, 10);
            this.progressBar1.Maximum = 20;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(322, 20);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 0;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(252, 57);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(80, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Abbrechen";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // infoLabel
            // 
            this.infoLabel.AutoEllipsis = true;
            this.infoLabel.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.infoLabel.Location = new System.Drawing.Point(10, 35);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(322, 19);
            this.infoLabel.TabIndex = 2;
            // 
            // ProgressDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(344, 86);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.progressBar1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Bitte warten...";
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Only stores the terms; the search does not start until the form loads.
        /// </summary>
        internal ProgressDialog(List<SearchTerm> searchTerms) {
            _searchTerms = searchTerms;
            Application.EnableVisualStyles();
            InitializeComponent();
        }

        internal bool CancelRequest {
            get {
                return _cancelRequest;
            }
        }

        internal List<ReferenceData> References {
            get {
                return _references;
            }
            set {
                _references = value;
            }
        }

        /// <summary>
        /// Overrides the designer texts with resource strings.
        /// </summary>
        internal override void Localize() {
            this.Text = Properties.Resources.WaitDialog_Title;
            cancelButton.Text = Properties.Resources.CancelButton;
        }

        /// <summary>
        /// The flag is set before cancelling so CancelRequest reports the click even if the worker
        /// has already finished; any exception here is swallowed.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e) {
            try {
                _cancelRequest = true;

                if(_searchWorker.IsBusy)
                    _searchWorker.CancelAsync();
            }
            catch { }
        }

        #region OnLoad

        /// <summary>
        /// All three handlers are wired before RunWorkerAsync, so no progress or completion event
        /// is missed; ProgressChanged and RunWorkerCompleted are raised on the UI thread, which
        /// lets them touch controls.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            _searchWorker = new BackgroundWorker();
            _searchWorker.WorkerSupportsCancellation = true;
            _searchWorker.WorkerReportsProgress = true;
            _searchWorker.DoWork += new DoWorkEventHandler(SearchWorker_DoWork);
            _searchWorker.ProgressChanged += new ProgressChangedEventHandler(SearchWorker_ProgressChanged);
            _searchWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SearchWorker_RunWorkerCompleted);
            _searchWorker.RunWorkerAsync();

            base.OnLoad(e);
        }

        #endregion

        #region SearchWorker-Events

        private void SearchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // DoWork's catch sets e.Cancel, so a failed search arrives here as Cancelled and
            // yields DialogResult.Cancel.
            this.DialogResult = (e.Error != null || e.Cancelled) ? DialogResult.Cancel : DialogResult.OK;
            this.Close();
        }

        private void SearchWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // UserState is the message passed to ReportProgress; the percentage is ignored, and
            // Refresh repaints the label at once.
            infoLabel.Text = e.UserState.ToString();
            infoLabel.Refresh();
        }

        private void SearchWorker_DoWork(object sender, DoWorkEventArgs e) {
            try {
                List<TransformerData> transformerList;
                // ISBN terms win over DOI terms if both are present; DOI terms use a single
                // CrossRef transformer identified by a fixed Id, and anything else uses the
                // general favorites.
                if(_searchTerms.Exists(item => item.SearchAttribute == "Isbn")) transformerList = GarvetroEngine.GetISBNTransformerFavorites();
                else if (_searchTerms.Exists(item => item.SearchAttribute == "Doi")) {
                    transformerList = new List<TransformerData>();
                    var cr = new TransformerData();
                    cr.DisplayName = "CrossRef";
                    cr.Id = "CC35FE7F-7D00-4816-9304-71121159FEF4";
                    transformerList.Add(cr);
                }
                else transformerList = GarvetroEngine.GetTransformerFavorites();

                // The builder is filled by the static SearchTermFactory through the Create,
                // AddRangeSearchTerm, Close sequence in that order.
                StringBuilder xmlSearchTerm = new StringBuilder();
                SearchTermFactory.Create(xmlSearchTerm);
                SearchTermFactory.AddRangeSearchTerm(_searchTerms);
                SearchTermFactory.Close();

                //ExecutionCount
                int count = 0;
                if(transformerList.Count == 0)
                    PickerEngine.Trace("transformerList.Count == 0!");

                // Transformers are tried one after another; a failed connection ends the whole
                // search without a result.
                foreach(TransformerData data in transformerList) {
                    if(!GarvetroEngine.ConnectToGarvetro(false))
                        return;

                    PickerEngine.Trace("Search in: " + data.DisplayName);
                    // count is the number of transformers started so far and serves only as the
                    // reported percentage.
                    _searchWorker.ReportProgress(count, String.Format(Properties.Resources.SearchDialog_Progress, data.DisplayName));

                    count++;

                    Int32 resultCount = 0;
                    resultCount = PickerEngine.GarvetroWebService.StartOnlineSearch(
                        data,
                        xmlSearchTerm);

                    PickerEngine.Trace("Results count: " + resultCount);

                    //Search abort
                    if(_searchWorker.CancellationPending)
                        return;
                    //When at least 1 references have been found
                    if(resultCount > 0) {
                        //Means "downloading bibliographic data"
                        _searchWorker.ReportProgress(count, Properties.Resources.DownloadReferences);
                        // Caps the fetch at 20; for example, 57 hits fetch references 0 to 19.
                        if(resultCount > 20) resultCount = 20;
                        //Search abort
                        if(_searchWorker.CancellationPending)
                            return;

                        _references = PickerEngine.GarvetroWebService.GetReferences(0, resultCount);

                        // An empty fetch moves on to the next transformer; the last fetch's list
                        // is what References returns.
                        if(_references.Count > 0)
                            break;
                    }
                }
            }
            catch(Exception exception) {
                // The error is traced and turned into a cancellation rather than rethrown.
                PickerEngine.Trace(exception);
                e.Cancel = true;
            }
        }
        #endregion
    }
}

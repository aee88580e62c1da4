// Stand-in for the product's WPF PDF view over PDFTron's PDFNet (a renderer, not rebuilt). WPF does not load under
// Mono, so this is a Windows Forms control: it opens the PDF with PDFsharp and shows its title and the current page of
// its page count, asks for the password of a protected file, pages, zooms, searches the pages' text (the sidebar shows
// the number of pages found) and keeps the view's settings and events.
// It draws no page, so it has no text selection and no annotation adornments; the document counts as changed when the
// open location's annotations change. Written from the preview pane's calls
// (001 PreviewControl*.cs, ProjectShell.cs); only the members they use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PageViewMode = pdftron.PDF.PDFViewWPF.PageViewMode;

namespace ZenlaNia.Garvetro.Controls.Wpf
{
	public class PdfViewControl : UserControl
	{
		// The passwords that opened a protected file, by path, for this run of the program.
		static readonly Dictionary<string, string> _validatedPasswords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		// The page each location was left at (SaveEntryPoint), for this run of the program.
		static readonly Dictionary<Location, int> _entryPages = new Dictionary<Location, int>();

		readonly Label _titleLabel;
		readonly Label _pageLabel;
		readonly TextBox _passwordTextBox;
		string _path;
		int _currentPage;
		double _currentZoom = 1;
		PageViewMode _pageViewMode = PageViewMode.e_fit_width;
		bool _isSidebarVisible;
		bool _isBitmapScalingActive;
		Annotation _currentAnnotation;
		Location _observedLocation;
		bool _isDocumentChanged;
		string _searchResult;

		/// <summary>A view for the files of <paramref name="project"/>'s locations.</summary>
		public PdfViewControl(Project project)
		{
			_titleLabel = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 40, TextAlign = ContentAlignment.MiddleCenter };
			_pageLabel = new Label { Dock = DockStyle.Fill, AutoSize = false, TextAlign = ContentAlignment.MiddleCenter };
			_passwordTextBox = new TextBox { Dock = DockStyle.Top, UseSystemPasswordChar = true, Visible = false };
			_passwordTextBox.KeyDown += PasswordTextBox_KeyDown;
			_pageLabel.MouseDown += (sender, e) => OnMouseDown(e);
			Controls.Add(_pageLabel);
			Controls.Add(_passwordTextBox);
			Controls.Add(_titleLabel);
		}

		#region Events

		public event EventHandler<AnnotationCreatingArgs> AnnotationCreating;
		public event EventHandler<AnnotationDeletingArgs> AnnotationDeleting;
		/// <summary>The sender is the annotation to show.</summary>
		public event EventHandler AnnotationDisplaying;
		/// <summary>The sender is the annotation to edit.</summary>
		public event EventHandler AnnotationEdited;
		/// <summary>The sender is the annotation that was highlighted.</summary>
		public event EventHandler AnnotationHighlighted;
		public event EventHandler<DocumentClosingArgs> DocumentClosing;
		public event EventHandler DocumentChanged;
		public event EventHandler<ExceptionThrowArgs> ExceptionThrow;
		public event EventHandler Focusing;
		/// <summary>The sender is the new value, a boxed bool.</summary>
		public event EventHandler IsBitmapScalingActiveChanged;
		public event EventHandler IsSidebarVisibleChanged;
		public event EventHandler PageNumberChanged;
		public event EventHandler PasswordValidatedSuccessfully;
		public event EventHandler ViewerSizeChanged;
		public event EventHandler<PdfSearchExecutedEventArgs> SearchExecuted;
		public event EventHandler SelectionChanged;

		#endregion

		/// <summary>The preview hosts the view in a WPF ElementHost, whose child is a WPF element: this Windows Forms view goes
		/// there inside a WindowsFormsHost (System.Windows.Forms.Integration, which Mono does not have).</summary>
		public static implicit operator System.Windows.UIElement(PdfViewControl view) => new System.Windows.Forms.Integration.WindowsFormsHost { Child = view };

		/// <summary>The location whose file is shown.</summary>
		public new Location Location { get; set; }

		public PdfViewDocument Document { get; private set; }

		public int PageCount => Document?.PageCount ?? 0;

		public int CurrentPage
		{
			get => _currentPage;
			set
			{
				if (Document is null) return;
				var page = Math.Max(1, Math.Min(PageCount, value));
				if (page == _currentPage) return;
				_currentPage = page;
				RefreshPageLabel();
				PageNumberChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public PageViewMode PageViewMode
		{
			get => _pageViewMode;
			set
			{
				_pageViewMode = value;
				RefreshZoom();
			}
		}

		/// <summary>The zoom factor (1 is 100%); setting it is meant with PageViewMode.e_zoom.</summary>
		public double CurrentZoom
		{
			get => _currentZoom;
			set
			{
				_currentZoom = value;
				RefreshPageLabel();
			}
		}

		public bool IsSidebarVisible
		{
			get => _isSidebarVisible;
			set
			{
				if (_isSidebarVisible == value) return;
				_isSidebarVisible = value;
				RefreshPageLabel();
				IsSidebarVisibleChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool IsBitmapScalingActive
		{
			get => _isBitmapScalingActive;
			set
			{
				if (_isBitmapScalingActive == value) return;
				_isBitmapScalingActive = value;
				IsBitmapScalingActiveChanged?.Invoke(value, EventArgs.Empty);
			}
		}

		/// <summary>Which of the location's annotations the view shows and goes through.</summary>
		public Func<Annotation, bool> AnnotationFilter { get; set; }

		public Tool Tool { get; } = new Tool(ToolType.TextSelection);

		/// <summary>The password field for a protected file is shown.</summary>
		public bool IsPasswordControlActive => _passwordTextBox.Visible;

		/// <summary>The open location's annotations changed since the document was opened.</summary>
		public bool IsDocumentChanged => _isDocumentChanged;

		/// <summary>The view draws no annotation adornments.</summary>
		public IEnumerable<AdornmentCanvas> AdornmentCanvases => Enumerable.Empty<AdornmentCanvas>();

		/// <summary>Opens the file of <paramref name="location"/> at <paramref name="path"/>; a null password uses the one that opened it before, if any.</summary>
		public void OpenDocument(Location location, string path, string password)
		{
			CloseDocument();
			Location = location;
			_path = path;
			if (password is null && path != null) _validatedPasswords.TryGetValue(path, out password);
			TryOpen(password);
		}

		public void CloseDocument()
		{
			if (_path is null) return;
			DocumentClosing?.Invoke(this, new DocumentClosingArgs(Location));
			ObserveLocation(null);
			_searchResult = null;
			_path = null;
			Document = null;
			_currentPage = 0;
			_currentAnnotation = null;
			_passwordTextBox.Visible = false;
			_titleLabel.Text = string.Empty;
			RefreshPageLabel();
			DocumentChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Keeps the page the open location is left at; it opens there again.</summary>
		public void SaveEntryPoint()
		{
			if (Location is null || Document is null) return;
			_entryPages[Location] = _currentPage;
		}

		public void NextPage() => CurrentPage = _currentPage + 1;

		public void PreviousPage() => CurrentPage = _currentPage - 1;

		/// <summary>The label the document gives the current page (such as "iv"), or null.</summary>
		public string GetLogicalPageNumberFromCurrentPage() => Document?.GetPageLabel(_currentPage);

		public ContentType GetSelectedContentType() => ContentType.None;

		/// <summary>The selection of the given type; this view has none.</summary>
		public Content GetSelectedContentFromType(ContentType contentType, int maxWordCount, bool quadsOnly, bool includeSources) => null;

		/// <summary>Searches the document's text, shows the number of pages found and goes to the first of them from the current page on.</summary>
		public async Task Search(PdfSearchInfo pdfSearchInfo)
		{
			if (pdfSearchInfo is null || Document is null || string.IsNullOrEmpty(pdfSearchInfo.Text)) return;
			var document = Document;
			List<int> pages;
			try
			{
				pages = await Task.Run(() => document.FindPages(pdfSearchInfo));
			}
			catch (Exception exception)
			{
				ExceptionThrow?.Invoke(this, new ExceptionThrowArgs(exception, false, false));
				return;
			}
			if (document != Document) return;
			_searchResult = $"\"{pdfSearchInfo.Text}\": {pages.Count}";
			var next = pages.FirstOrDefault(page => page >= _currentPage);
			if (pages.Count != 0) CurrentPage = next != 0 ? next : pages[0];
			RefreshPageLabel();
			SearchExecuted?.Invoke(this, new PdfSearchExecutedEventArgs(pdfSearchInfo));
		}

		/// <summary>The password that opened the file at <paramref name="path"/>, or null.</summary>
		public string GetPassword(string path) => path != null && _validatedPasswords.TryGetValue(path, out var password) ? password : null;

		/// <summary>The password that the password field validated for the file at <paramref name="path"/>, or null.</summary>
		public static string D1284302788628769(string path) => path != null && _validatedPasswords.TryGetValue(path, out var password) ? password : null;

		/// <summary>Makes the link's annotation the current one.</summary>
		public void GoToLink(EntityLink entityLink)
		{
			if (entityLink?.Target is Annotation annotation && annotation.Location == Location) _currentAnnotation = annotation;
		}

		public void GoToNextAnnotation() => GoToAnnotation(1);

		public void GoToPreviousAnnotation() => GoToAnnotation(-1);

		/// <summary>Called while the program is idle; the view has no pending drawing.</summary>
		public void ApplicationIdle()
		{
		}

		void GoToAnnotation(int step)
		{
			if (Location is null) return;
			var annotations = Location.Annotations.Where(a => a.Visible && (AnnotationFilter is null || AnnotationFilter(a))).ToList();
			if (annotations.Count == 0) return;
			var index = annotations.IndexOf(_currentAnnotation);
			index = index < 0 ? (step > 0 ? 0 : annotations.Count - 1) : (index + step + annotations.Count) % annotations.Count;
			_currentAnnotation = annotations[index];
			AnnotationHighlighted?.Invoke(_currentAnnotation, EventArgs.Empty);
		}

		void TryOpen(string password)
		{
			PdfViewDocument document;
			try
			{
				document = PdfViewDocument.Open(_path, password);
			}
			catch (Exception exception)
			{
				_path = null;
				ExceptionThrow?.Invoke(this, new ExceptionThrowArgs(exception, true, false));
				return;
			}
			if (document is null)
			{
				// A protected file whose password is missing or wrong: the password field asks for it.
				_titleLabel.Text = System.IO.Path.GetFileName(_path);
				_passwordTextBox.Visible = true;
				_passwordTextBox.Clear();
				_passwordTextBox.Focus();
				RefreshPageLabel();
				return;
			}
			Document = document;
			ObserveLocation(Location);
			var validated = _passwordTextBox.Visible;
			_passwordTextBox.Visible = false;
			if (document.Password != null) _validatedPasswords[_path] = document.Password;
			_titleLabel.Text = Document.Title;
			_currentPage = Location != null && _entryPages.TryGetValue(Location, out var page) ? Math.Max(1, Math.Min(PageCount, page)) : Math.Min(1, PageCount);
			RefreshZoom();
			DocumentChanged?.Invoke(this, EventArgs.Empty);
			if (validated) PasswordValidatedSuccessfully?.Invoke(this, EventArgs.Empty);
		}

		void ObserveLocation(Location location)
		{
			if (_observedLocation != null) _observedLocation.PropertyChanged -= Location_PropertyChanged;
			_observedLocation = location;
			_isDocumentChanged = false;
			if (_observedLocation != null) _observedLocation.PropertyChanged += Location_PropertyChanged;
		}

		void Location_PropertyChanged(Location sender, ZenlaNia.Collections.PropertyChangedEventArgs<Location> e)
		{
			if (e.Property == Metadata.LocationPropertyDescriptor.Annotations) _isDocumentChanged = true;
		}

		void PasswordTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Enter || _path is null) return;
			e.SuppressKeyPress = true;
			TryOpen(_passwordTextBox.Text);
		}

		// In the fit modes the zoom follows the view's size and the first page's size (points at 96 dpi).
		void RefreshZoom()
		{
			if (Document != null && ClientSize.Width > 0 && ClientSize.Height > 0)
			{
				var pageWidth = Document.PageWidth * 96 / 72;
				var pageHeight = Document.PageHeight * 96 / 72;
				if (_pageViewMode == PageViewMode.e_fit_width)
					_currentZoom = ClientSize.Width / pageWidth;
				else if (_pageViewMode == PageViewMode.e_fit_page)
					_currentZoom = Math.Min(ClientSize.Width / pageWidth, ClientSize.Height / pageHeight);
			}
			RefreshPageLabel();
		}

		void RefreshPageLabel()
		{
			_pageLabel.Text = Document is null ? string.Empty : $"{_currentPage} / {PageCount}  ({Math.Round(_currentZoom * 100)}%)"
				+ (IsSidebarVisible && _searchResult != null ? "\n" + _searchResult : string.Empty);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			RefreshZoom();
			ViewerSizeChanged?.Invoke(this, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) ObserveLocation(null);
			base.Dispose(disposing);
		}

		// A click into the view asks its host to take the focus.
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focusing?.Invoke(this, EventArgs.Empty);
		}
	}
}

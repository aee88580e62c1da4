using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Manages all icons and images needed in several controls of Garvetro. Provides a singleton instance of an ImageList that can be used to render icons in controls.
	/// </summary>
	public sealed class TreeNodeIconManager
	{
		#region Variables

		/// <summary>
		/// volatile lets the double-checked test in Instance see a fully built manager on every
		/// thread.
		/// </summary>
		private static volatile TreeNodeIconManager _instance;
		/// <summary>
		/// A separate list from the style editor one, so index numbers from the two managers are
		/// not interchangeable.
		/// </summary>
		private ImageList _imageList;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TreeNodeIconManager"/> class.
		/// </summary>
		TreeNodeIconManager()
		{
			// ColorDepth is left at the ImageList default here, unlike the style editor list,
			// which forces 32 bits.
			_imageList = new ImageList();
		}

		#endregion

		#region Properties
		/// <summary>
		/// Returns the <see cref="ImageList"/> used in controls to render icons.
		/// </summary>
		public ImageList ImageList { get { return _imageList; } }
		/// <summary>
		/// Returns the singleton instance of <see cref="TreeNodeIconManager"/>.
		/// </summary>
		public static TreeNodeIconManager Instance
		{
			get
			{
				// Once the instance exists, later reads skip the lock.
				if (_instance == null)
				{
					lock (_syncRoot)
					{
						// The test is repeated inside the lock because another thread may have
						// created the instance while this one waited; without it two lists could
						// exist.
						if (_instance == null)
						{
							_instance = new TreeNodeIconManager();
						}
					}
				}

				// The constructor is private and this is its only caller, so all users share one
				// list.
				return _instance;
			}
		}

		#region None

		/// <summary>
		/// Returns the index of None in the <see cref="ImageList"/>.
		/// </summary>
		public static int None
		{
			get
			{
				// Every getter adds its image on first request only and then returns the position
				// for the key. Indices therefore depend on which getters ran first in the process,
				// so callers must use these properties rather than fixed numbers.
				if (!Instance.ImageList.Images.ContainsKey("None"))
				{
					// The key None is backed by the Empty resource, giving nodes a slot that still
					// occupies an index.
					Instance._imageList.Images.Add("None", Properties.Resources.Empty);
				}
				return Instance.ImageList.Images.IndexOfKey("None");
			}
		}

		#endregion

		#region Category

		/// <summary>
		/// Returns the index of Category in the <see cref="ImageList"/>.
		/// </summary>
		public static int Category
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Category"))
				{
					Instance._imageList.Images.Add("Category", Properties.Resources.Category);
				}
				return Instance.ImageList.Images.IndexOfKey("Category");
			}
		}
		#endregion

		#region Done

		/// <summary>
		/// Returns the index of Done in the <see cref="ImageList"/>.
		/// </summary>
		public static int Done
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Done"))
				{
					Instance._imageList.Images.Add("Done", Properties.Resources.Done);
				}
				return Instance.ImageList.Images.IndexOfKey("Done");
			}
		}
		#endregion

		#region Error

		/// <summary>
		/// Returns the index of Error in the <see cref="ImageList"/>.
		/// </summary>
		public static int Error
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Error"))
				{
					Instance._imageList.Images.Add("Error", Properties.Resources.Error);
				}
				return Instance.ImageList.Images.IndexOfKey("Error");
			}
		}
		#endregion

		#region EntityLink

		/// <summary>
		/// Returns the index of EntityLink in the <see cref="ImageList"/>.
		/// </summary>
		public static int EntityLink
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("EntityLink"))
				{
					// The key EntityLink is filled from the EntityLinkActive resource.
					Instance._imageList.Images.Add("EntityLink", Properties.Resources.EntityLinkActive);
				}
				return Instance.ImageList.Images.IndexOfKey("EntityLink");
			}
		}
		#endregion

		#region File

		/// <summary>
		/// Returns the index of File in the <see cref="ImageList"/>.
		/// </summary>
		public static int File
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("File"))
				{
					// The key differs from the resource name. Other code has to look this up as
					// File, not by the resource name.
					Instance._imageList.Images.Add("File", Properties.Resources.LocationLocalFile);
				}
				return Instance.ImageList.Images.IndexOfKey("File");
			}
		}
		#endregion
		
		#region InsertFootnote

		/// <summary>
		/// Returns the index of InsertFootnote in the <see cref="ImageList"/>.
		/// </summary>
		public static int InsertFootnote
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("InsertFootnote"))
				{
					Instance._imageList.Images.Add("InsertFootnote", Properties.Resources.InsertFootnote);
				}
				return Instance.ImageList.Images.IndexOfKey("InsertFootnote");
			}
		}
		#endregion

		#region InsertPlaceholder

		/// <summary>
		/// Returns the index of InsertPlaceholder in the <see cref="ImageList"/>.
		/// </summary>
		public static int InsertPlaceholder
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("InsertPlaceholder"))
				{
					Instance._imageList.Images.Add("InsertPlaceholder", Properties.Resources.InsertPlaceholder);
				}
				return Instance.ImageList.Images.IndexOfKey("InsertPlaceholder");
			}
		}
		#endregion
		
		#region Group

		/// <summary>
		/// Returns the index of Group in the <see cref="ImageList"/>.
		/// </summary>
		public static int Group
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Group"))
				{
					Instance._imageList.Images.Add("Group", Properties.Resources.Group);
				}
				return Instance.ImageList.Images.IndexOfKey("Group");
			}
		}
		#endregion

		#region Keyword

		/// <summary>
		/// Returns the index of Keyword in the <see cref="ImageList"/>.
		/// </summary>
		public static int Keyword
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Keyword"))
				{
					Instance._imageList.Images.Add("Keyword", Properties.Resources.Keyword);
				}
				return Instance.ImageList.Images.IndexOfKey("Keyword");
			}
		}
		#endregion

		#region KnowledgeItem

		/// <summary>
		/// Returns the index of KnowledgeItem in the <see cref="ImageList"/>.
		/// </summary>
		public static int KnowledgeItem
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("KnowledgeItem"))
				{
					Instance._imageList.Images.Add("KnowledgeItem", Properties.Resources.KnowledgeItem);
				}
				return Instance.ImageList.Images.IndexOfKey("KnowledgeItem");
			}
		}
		#endregion

		#region Location

		/// <summary>
		/// Returns the index of Location in the <see cref="ImageList"/>.
		/// </summary>
		public static int Location
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Location"))
				{
					Instance._imageList.Images.Add("Location", Properties.Resources.Location);
				}
				return Instance.ImageList.Images.IndexOfKey("Location");
			}
		}
		#endregion

		#region Library

		/// <summary>
		/// Returns the index of Library in the <see cref="ImageList"/>.
		/// </summary>
		public static int Library
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Library"))
				{
					Instance._imageList.Images.Add("Library", Properties.Resources.Library);
				}
				return Instance.ImageList.Images.IndexOfKey("Library");
			}
		}
		#endregion

		#region Literature

		/// <summary>
		/// Returns the index of Literature in the <see cref="ImageList"/>.
		/// </summary>
		public static int Literature
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Literature"))
				{
					// The key Literature maps to a workspace reference editor resource. The key,
					// not the resource name, is what GetImage and AddImage see.
					Instance._imageList.Images.Add("Literature", Properties.Resources.Workspace_ReferenceEditor16White_NoBorder);
				}
				return Instance.ImageList.Images.IndexOfKey("Literature");
			}
		}
		#endregion

		#region OnlineSearchCancelled

		/// <summary>
		/// Returns the index of OnlineSearchCancelled in the <see cref="ImageList"/>.
		/// </summary>
		public static int OnlineSearchCancelled
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("OnlineSearchCancelled"))
				{
					Instance._imageList.Images.Add("OnlineSearchCancelled", Properties.Resources.OnlineSearchCancelled);
				}
				return Instance.ImageList.Images.IndexOfKey("OnlineSearchCancelled");
			}
		}
		#endregion

		#region OnlineSearchCancelledRed

		/// <summary>
		/// Returns the index of OnlineSearchCancelledRed in the <see cref="ImageList"/>.
		/// </summary>
		public static int OnlineSearchCancelledRed
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("OnlineSearchCancelledRed"))
				{
					Instance._imageList.Images.Add("OnlineSearchCancelledRed", Properties.Resources.OnlineSearchCancelledRed);
				}
				return Instance.ImageList.Images.IndexOfKey("OnlineSearchCancelledRed");
			}
		}
		#endregion
		
		#region OnlineSearchFailure
		/// <summary>
		/// Returns the index of OnlineSearchFailure in the <see cref="ImageList"/>.
		/// </summary>
		public static int OnlineSearchFailure
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("OnlineSearchFailure"))
				{
					Instance._imageList.Images.Add("OnlineSearchFailure", Properties.Resources.OnlineSearchFailure);
				}
				return Instance.ImageList.Images.IndexOfKey("OnlineSearchFailure");
			}
		}
		#endregion

		#region Periodical

		/// <summary>
		/// Returns the index of Periodical in the <see cref="ImageList"/>.
		/// </summary>
		public static int Periodical
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Periodical"))
				{
					Instance._imageList.Images.Add("Periodical", Properties.Resources.Periodical);
				}
				return Instance.ImageList.Images.IndexOfKey("Periodical");
			}
		}
		#endregion

		#region Person

		/// <summary>
		/// Returns the index of Person in the <see cref="ImageList"/>.
		/// </summary>
		public static int Person
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Person"))
				{
					Instance._imageList.Images.Add("Person", Properties.Resources.Person);
				}
				return Instance.ImageList.Images.IndexOfKey("Person");
			}
		}
		#endregion

		#region PersonNeutral

		/// <summary>
		/// Returns the index of PersonNeutral in the <see cref="ImageList"/>.
		/// </summary>
		public static int PersonNeutral
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("PersonNeutral"))
				{
					Instance._imageList.Images.Add("PersonNeutral", Properties.Resources.PersonNeutral);
				}
				return Instance.ImageList.Images.IndexOfKey("PersonNeutral");
			}
		}
		#endregion
		
		#region PersonSexUnknown

		/// <summary>
		/// Returns the index of PersonSexUnknown in the <see cref="ImageList"/>.
		/// </summary>
		public static int PersonSexUnknown
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("PersonSexUnknown"))
				{
					Instance._imageList.Images.Add("PersonSexUnknown", Properties.Resources.PersonSexUnknown);
				}
				return Instance.ImageList.Images.IndexOfKey("PersonSexUnknown");
			}
		}
		#endregion
		
		#region PrivateCollection

		/// <summary>
		/// Returns the index of PrivateCollection in the <see cref="ImageList"/>.
		/// </summary>
		public static int PrivateCollection
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("PrivateCollection"))
				{
					// PrivateCollection and File both draw from Location resources but under
					// separate keys, so each gets its own index.
					Instance._imageList.Images.Add("PrivateCollection", Properties.Resources.LocationPrivateCollection);
				}
				return Instance.ImageList.Images.IndexOfKey("PrivateCollection");
			}
		}
		#endregion

		#region ProjectTask

		/// <summary>
		/// Returns the index of ProjectTask in the <see cref="ImageList"/>.
		/// </summary>
		public static int ProjectTask
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("ProjectTask"))
				{
					Instance._imageList.Images.Add("ProjectTask", Properties.Resources.ProjectTask);
				}
				return Instance.ImageList.Images.IndexOfKey("ProjectTask");
			}
		}
		#endregion

		#region Publisher

		/// <summary>
		/// Returns the index of Publisher in the <see cref="ImageList"/>.
		/// </summary>
		public static int Publisher
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Publisher"))
				{
					Instance._imageList.Images.Add("Publisher", Properties.Resources.Publisher);
				}
				return Instance.ImageList.Images.IndexOfKey("Publisher");
			}
		}
		#endregion

		#region Quotation

		/// <summary>
		/// Returns the index of Quotation in the <see cref="ImageList"/>.
		/// </summary>
		public static int Quotation
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Quotation"))
				{
					// Quotation and QuotationText load the same resource under two keys. The list
					// holds two copies at two indices, and both getters must be read by their own
					// names.
					Instance._imageList.Images.Add("Quotation", Properties.Resources.QuotationText);
				}
				return Instance.ImageList.Images.IndexOfKey("Quotation");
			}
		}
		#endregion

		#region QuotationComment

		/// <summary>
		/// Returns the index of QuotationComment in the <see cref="ImageList"/>.
		/// </summary>
		public static int QuotationComment
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("QuotationComment"))
				{
					Instance._imageList.Images.Add("QuotationComment", Properties.Resources.QuotationComment);
				}
				return Instance.ImageList.Images.IndexOfKey("QuotationComment");
			}
		}
		#endregion

		#region QuotationFile

		/// <summary>
		/// Returns the index of QuotationFile in the <see cref="ImageList"/>.
		/// </summary>
		public static int QuotationFile
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("QuotationFile"))
				{
					Instance._imageList.Images.Add("QuotationFile", Properties.Resources.QuotationFile);
				}
				return Instance.ImageList.Images.IndexOfKey("QuotationFile");
			}
		}
		#endregion
	
		#region QuotationIndirect

		/// <summary>
		/// Returns the index of QuotationIndirect in the <see cref="ImageList"/>.
		/// </summary>
		public static int QuotationIndirect
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("QuotationIndirect"))
				{
					Instance._imageList.Images.Add("QuotationIndirect", Properties.Resources.QuotationIndirect);
				}
				return Instance.ImageList.Images.IndexOfKey("QuotationIndirect");
			}
		}
		#endregion
		
		#region QuotationQuickReference

		/// <summary>
		/// Returns the index of QuotationQuickReference in the <see cref="ImageList"/>.
		/// </summary>
		public static int QuotationQuickReference
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("QuotationQuickReference"))
				{
					Instance._imageList.Images.Add("QuotationQuickReference", Properties.Resources.QuotationQuickReference);
				}
				return Instance.ImageList.Images.IndexOfKey("QuotationQuickReference");
			}
		}
		#endregion
		
		#region QuotationSummary

		/// <summary>
		/// Returns the index of QuotationSummary in the <see cref="ImageList"/>.
		/// </summary>
		public static int QuotationSummary
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("QuotationSummary"))
				{
					Instance._imageList.Images.Add("QuotationSummary", Properties.Resources.QuotationSummary);
				}
				return Instance.ImageList.Images.IndexOfKey("QuotationSummary");
			}
		}
		#endregion
		
		#region QuotationText

		/// <summary>
		/// Returns the index of QuotationText in the <see cref="ImageList"/>.
		/// </summary>
		public static int QuotationText
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("QuotationText"))
				{
					// This slot is separate from the Quotation key above even though the image is
					// the same.
					Instance._imageList.Images.Add("QuotationText", Properties.Resources.QuotationText);
				}
				return Instance.ImageList.Images.IndexOfKey("QuotationText");
			}
		}
		#endregion

		#region Reference

		/// <summary>
		/// Returns the index of Reference in the <see cref="ImageList"/>.
		/// </summary>
		public static int Reference
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Reference"))
				{
					// The key is the singular Reference while the resource is References.
					Instance._imageList.Images.Add("Reference", Properties.Resources.References);
				}
				return Instance.ImageList.Images.IndexOfKey("Reference");
			}
		}
		#endregion

		#region ReferenceTask

		/// <summary>
		/// Returns the index of ReferenceTask in the <see cref="ImageList"/>.
		/// </summary>
		public static int ReferenceTask
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("ReferenceTask"))
				{
					Instance._imageList.Images.Add("ReferenceTask", Properties.Resources.ReferenceTask);
				}
				return Instance.ImageList.Images.IndexOfKey("ReferenceTask");
			}
		}
		#endregion
		
		#region RtfDocument

		/// <summary>
		/// Returns the index of RtfDocument in the <see cref="ImageList"/>.
		/// </summary>
		public static int RtfDocument
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("RtfDocument"))
				{
					Instance._imageList.Images.Add("RtfDocument", Properties.Resources.RtfDocument);
				}
				return Instance.ImageList.Images.IndexOfKey("RtfDocument");
			}
		}
		#endregion

		#region RuleSetBibliography

		/// <summary>
		/// Returns the index of RuleSetBibliography in the <see cref="ImageList"/>.
		/// </summary>
		public static int RuleSetBibliography
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("RuleSetBibliography"))
				{
					Instance._imageList.Images.Add("RuleSetBibliography", Properties.Resources.RuleSetBibliography);
				}
				return Instance.ImageList.Images.IndexOfKey("RuleSetBibliography");
			}
		}
		#endregion

		#region SeriesTitle

		/// <summary>
		/// Returns the index of SeriesTitle in the <see cref="ImageList"/>.
		/// </summary>
		public static int SeriesTitle
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("SeriesTitle"))
				{
					Instance._imageList.Images.Add("SeriesTitle", Properties.Resources.SeriesTitle);
				}
				return Instance.ImageList.Images.IndexOfKey("SeriesTitle");
			}
		}
		#endregion

		#region Subheading

		/// <summary>
		/// Returns the index of Subheading in the <see cref="ImageList"/>.
		/// </summary>
		public static int Subheading
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Subheading"))
				{
					Instance._imageList.Images.Add("Subheading", Properties.Resources.Subheading);
				}
				return Instance.ImageList.Images.IndexOfKey("Subheading");
			}
		}
		#endregion

		#region TaskItem

		/// <summary>
		/// Returns the index of TaskItem in the <see cref="ImageList"/>.
		/// </summary>
		public static int TaskItem
		{
			get
			{
				// The key is Task, not TaskItem. Anything reading this slot through GetImage or
				// AddImage must use Task. A call with TaskItem would miss it or add a second
				// entry.
				if (!Instance.ImageList.Images.ContainsKey("Task"))
				{
					Instance._imageList.Images.Add("Task", Properties.Resources.TaskItem);
				}
				return Instance.ImageList.Images.IndexOfKey("Task");
			}
		}
		#endregion

		#region ThoughtFile

		/// <summary>
		/// Returns the index of ThoughtFile in the <see cref="ImageList"/>.
		/// </summary>
		public static int ThoughtFile
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("ThoughtFile"))
				{
					Instance._imageList.Images.Add("ThoughtFile", Properties.Resources.ThoughtFile);
				}
				return Instance.ImageList.Images.IndexOfKey("ThoughtFile");
			}
		}
		#endregion

		#region ThoughtText

		/// <summary>
		/// Returns the index of ThoughtText in the <see cref="ImageList"/>.
		/// </summary>
		public static int ThoughtText
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("ThoughtText"))
				{
					// ThoughtText and Thought both load ThoughtTextOn under different keys, so two
					// equal images hold two indices.
					Instance._imageList.Images.Add("ThoughtText", Properties.Resources.ThoughtTextOn);
				}
				return Instance.ImageList.Images.IndexOfKey("ThoughtText");
			}
		}
		#endregion
	
		#region Thought

		/// <summary>
		/// Returns the index of Thought in the <see cref="ImageList"/>.
		/// </summary>
		public static int Thought
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Thought"))
				{
					// Shares its image with ThoughtText but not its index. Comparing the two
					// indices will never show them equal.
					Instance._imageList.Images.Add("Thought", Properties.Resources.ThoughtTextOn);
				}
				return Instance.ImageList.Images.IndexOfKey("Thought");
			}
		}
		#endregion
		
		#region WindowsExclamation

		/// <summary>
		/// Returns the index of WindowsExclamation in the <see cref="ImageList"/>.
		/// </summary>
		public static int WindowsExclamation
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("WindowsExclamation"))
				{
					Instance._imageList.Images.Add("WindowsExclamation", Properties.Resources.WindowsExclamation);
				}
				return Instance.ImageList.Images.IndexOfKey("WindowsExclamation");
			}
		}
		#endregion

		#region Webpage

		/// <summary>
		/// Returns the index of Webpage in the <see cref="ImageList"/>.
		/// </summary>
		public static int Webpage
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Webpage"))
				{
					// The key Webpage is backed by the LocationInternet resource.
					Instance._imageList.Images.Add("Webpage", Properties.Resources.LocationInternet);
				}

				return Instance.ImageList.Images.IndexOfKey("Webpage");
			}
		}
		#endregion
		
		#region Word

		/// <summary>
		/// Returns the index of Word in the <see cref="ImageList"/>.
		/// </summary>
		public static int Word
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Word"))
				{
					Instance._imageList.Images.Add("Word", Properties.Resources.Word);
				}
				return Instance.ImageList.Images.IndexOfKey("Word");
			}
		}
		#endregion

		#region Writer

		/// <summary>
		/// Returns the index of Writer in the <see cref="ImageList"/>.
		/// </summary>
		public static int Writer
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Writer"))
				{
					Instance._imageList.Images.Add("Writer", Properties.Resources.Writer);
				}
				return Instance.ImageList.Images.IndexOfKey("Writer");
			}
		}
		#endregion
		#endregion

		#region Methods

		/// <summary>
		/// Adds an image to the <see cref="ImageList"/>.
		/// </summary>
		/// <param name="key">The unique key of the image.</param>
		/// <param name="image">The image.</param>
		public void AddImage(string key, Image image)
		{
			// Instance is this same object, since the private constructor runs only once.
			if (!Instance.ImageList.Images.ContainsKey(key))
			{
				Instance.ImageList.Images.Add(key, image);
			}
		}

		/// <summary>
		/// Adds an icon to the <see cref="ImageList"/>.
		/// </summary>
		/// <param name="key">The unique key of the icon.</param>
		/// <param name="icon">The icon as System.Icon.</param>
		public void AddIcon(string key, Icon icon)
		{
			if (!Instance.ImageList.Images.ContainsKey(key))
			{
				Instance.ImageList.Images.Add(key, icon);
			}
		}

		/// <summary>
		/// Gets an image from the <see cref="ImageList"/>.
		/// </summary>
		/// <param name="key">The unique identifier for the image.</param>
		/// <returns>The image.</returns>
		public Image GetImage(string key)
		{
			if (Instance.ImageList.Images.ContainsKey(key))
			{
				return Instance.ImageList.Images[Instance.ImageList.Images.IndexOfKey(key)];
			}
			return null;
		}

		/// <summary>
		/// Gets an icon from the <see cref="ImageList"/>.
		/// </summary>
		/// <param name="key">The unique identifier for the icon.</param>
		/// <returns>The icon.</returns>
		public Icon GetIcon(string key)
		{
			if (Instance.ImageList.Images.ContainsKey(key))
			{
				// The cast assumes the stored entry is a Bitmap. Icon.FromHandle does not own the
				// handle that GetHicon returns.
				using (Bitmap bitmap = (Bitmap)Instance.ImageList.Images[Instance.ImageList.Images.IndexOfKey(key)])
				{
					IntPtr hIcon = bitmap.GetHicon();
					try
					{
						using (Icon icon = Icon.FromHandle(hIcon))
						{
							return (Icon)icon.Clone();
						}
					}
					finally
					{
						try
						{
							DestroyIcon(hIcon);
						}
						catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
						{
							// Not Windows: there is no user32 to destroy the handle.
						}
					}
				}
			}
			return null;
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool DestroyIcon(IntPtr hIcon);
		#endregion
		
		/// <summary>
		/// Static initializers run before the first use of any static member, so this object is
		/// ready before Instance takes the lock.
		/// </summary>
		private static object _syncRoot = new object();
	}
}

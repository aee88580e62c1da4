using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZenlaNia.Garvetro.Shell
{
	/// <summary>
	/// Manages all icons and images needed in several controls of Garvetro. Provides a singleton instance of an ImageList that can be used to render icons in controls.
	/// </summary>
	public sealed class StyleEditorIconManager
	{
		#region Variables

		/// <summary>
		/// volatile makes a fully constructed manager visible to every thread once the reference is
		/// published, which the double-checked test in Instance relies on.
		/// </summary>
		private static volatile StyleEditorIconManager _instance;
		/// <summary>
		/// One list is shared by every control that reads Instance.ImageList, so an index returned
		/// by any getter means the same image in all of them.
		/// </summary>
		private ImageList _imageList;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="StyleEditorIconManager"/> class.
		/// </summary>
		StyleEditorIconManager()
		{
			_imageList = new ImageList();
			// Set in the constructor so the 32-bit depth is in force before any image is added;
			// the lazy getters below only ever add to this list.
			_imageList.ColorDepth = ColorDepth.Depth32Bit;
		}

		#endregion

		#region Properties
		/// <summary>
		/// Returns the <see cref="ImageList"/> used in controls to render icons.
		/// </summary>
		public ImageList ImageList { get { return _imageList; } }
		/// <summary>
		/// Returns the singleton instance of <see cref="StyleEditorIconManager"/>.
		/// </summary>
		public static StyleEditorIconManager Instance
		{
			get
			{
				// The fast path skips the lock once the instance exists, so later reads cost only
				// a field read.
				if (_instance == null)
				{
					lock (_syncRoot)
					{
						// The second test is needed because another thread may have created the
						// instance while this one waited for the lock; without it two managers,
						// and two image lists, could be built.
						if (_instance == null)
						{
							_instance = new StyleEditorIconManager();
						}
					}
				}

				// The constructor is private and this is the only place it is called, so every
				// caller gets the same object.
				return _instance;
			}
		}

		#region Cloud

		/// <summary>
		/// Returns the index of Waiting in the <see cref="ImageList"/>.
		/// </summary>
		public static int CloudStateWaiting
		{
			get
			{
				// Every getter follows the same rule. The image is added under a fixed key on
				// first use only, then its position is looked up by that key. Positions follow the
				// order in which getters are first called. If Gear is read first it gets 0, and a
				// later first read of Cloud gets 1. Callers must store the property value, never a
				// literal number.
				if (!Instance.ImageList.Images.ContainsKey("CloudStateWaiting"))
				{
					// Entries are never removed in this class, so an index, once handed out, keeps
					// pointing at the same image.
					Instance._imageList.Images.Add("CloudStateWaiting", Properties.Resources.CloudStateWaiting);
				}

				// ImageList key lookups ignore case, so a key passed to AddImage that differs from
				// this one only in case would take this slot instead.
				return Instance.ImageList.Images.IndexOfKey("CloudStateWaiting");
			}
		}

		/// <summary>
		/// Returns the index CloudUp in the <see cref="ImageList"/>.
		/// </summary>
		public static int CloudUp
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("CloudUp"))
				{
					// The key string must match the one in ContainsKey and IndexOfKey exactly. A
					// mismatch would add a new copy on every read and return a different index.
					Instance._imageList.Images.Add("CloudUp", Properties.Resources.CloudUp);
				}

				return Instance.ImageList.Images.IndexOfKey("CloudUp");
			}
		}

		/// <summary>
		/// Returns the index CloudStateNew in the <see cref="ImageList"/>.
		/// </summary>
		public static int CloudStateNew
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("CloudStateNew"))
				{
					Instance._imageList.Images.Add("CloudStateNew", Properties.Resources.CloudStateNew);
				}

				return Instance.ImageList.Images.IndexOfKey("CloudStateNew");
			}
		}

		/// <summary>
		/// Returns the index CloudStateError in the <see cref="ImageList"/>.
		/// </summary>
		public static int CloudStateError
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("CloudStateError"))
				{
					Instance._imageList.Images.Add("CloudStateError", Properties.Resources.CloudStateError);
				}

				return Instance.ImageList.Images.IndexOfKey("CloudStateError");
			}
		}

		/// <summary>
		/// Returns the index CloudStateExisting in the <see cref="ImageList"/>.
		/// </summary>
		public static int CloudStateExisting
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("CloudStateExisting"))
				{
					Instance._imageList.Images.Add("CloudStateExisting", Properties.Resources.CloudStateExisting);
				}

				return Instance.ImageList.Images.IndexOfKey("CloudStateExisting");
			}
		}

		/// <summary>
		/// Returns the index CloudStateEditing in the <see cref="ImageList"/>.
		/// </summary>
		public static int CloudStateEditing
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("CloudStateEditing"))
				{
					Instance._imageList.Images.Add("CloudStateEditing", Properties.Resources.CloudStateEditing);
				}

				return Instance.ImageList.Images.IndexOfKey("CloudStateEditing");
			}
		}

		/// <summary>
		/// Returns the index Cloud in the <see cref="ImageList"/>.
		/// </summary>
		public static int Cloud
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Cloud"))
				{
					Instance._imageList.Images.Add("Cloud", Properties.Resources.Cloud);
				}

				return Instance.ImageList.Images.IndexOfKey("Cloud");
			}
		}

		/// <summary>
		/// Returns the index CloudStateDeleting in the <see cref="ImageList"/>.
		/// </summary>
		public static int CloudStateDeleting
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("CloudStateDeleting"))
				{
					Instance._imageList.Images.Add("CloudStateDeleting", Properties.Resources.CloudStateDeleting);
				}

				return Instance.ImageList.Images.IndexOfKey("CloudStateDeleting");
			}
		}

		#endregion

		#region ComponentPart

		/// <summary>
		/// Returns the index ComponentPart in the <see cref="ImageList"/>.
		/// </summary>
		public static int ComponentPart
		{
			get
			{
				// The same lazy pattern holds here. Keys are shared with AddImage, so an image a
				// caller added earlier under this name is returned instead of the resource.
				if (!Instance.ImageList.Images.ContainsKey("ComponentPart"))
				{
					Instance._imageList.Images.Add("ComponentPart", Properties.Resources.ComponentPart);
				}
				return Instance.ImageList.Images.IndexOfKey("ComponentPart");
			}
		}

		/// <summary>
		/// Returns the index ComponentPartWithActiveFilter in the <see cref="ImageList"/>.
		/// </summary>
		public static int ComponentPartWithActiveFilter
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("ComponentPartWithActiveFilter"))
				{
					Instance._imageList.Images.Add("ComponentPartWithActiveFilter", Properties.Resources.ComponentPartWithActiveFilter);
				}
				return Instance.ImageList.Images.IndexOfKey("ComponentPartWithActiveFilter");
			}
		}

		/// <summary>
		/// Returns the index ComponentPartWithDeactivatedFilter in the <see cref="ImageList"/>.
		/// </summary>
		public static int ComponentPartWithDeactivatedFilter
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("ComponentPartWithDeactivatedFilter"))
				{
					Instance._imageList.Images.Add("ComponentPartWithDeactivatedFilter", Properties.Resources.ComponentPartWithDeactivatedFilter);
				}
				return Instance.ImageList.Images.IndexOfKey("ComponentPartWithDeactivatedFilter");
			}
		}

		/// <summary>
		/// Returns the index ComponentPartParentReference in the <see cref="ImageList"/>.
		/// </summary>
		public static int ComponentPartParentReference
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("ComponentPartParentReference"))
				{
					// Each filter and parent-reference variant has its own key, so switching a
					// node between variants only changes its image index. The underlying image is
					// not replaced.
					Instance._imageList.Images.Add("ComponentPartParentReference", Properties.Resources.ComponentPartParentReference);
				}

				return Instance.ImageList.Images.IndexOfKey("ComponentPartParentReference");
			}
		}

		/// <summary>
		/// Returns the index ComponentPartWithActiveFilterParentReference in the <see cref="ImageList"/>.
		/// </summary>
		public static int ComponentPartWithActiveFilterParentReference
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("ComponentPartWithActiveFilterParentReference"))
				{
					Instance._imageList.Images.Add("ComponentPartWithActiveFilterParentReference", Properties.Resources.ComponentPartWithActiveFilterParentReference);
				}

				return Instance.ImageList.Images.IndexOfKey("ComponentPartWithActiveFilterParentReference");
			}
		}

		/// <summary>
		/// Returns the index ComponentPartWithDeactivatedFilterParentReference in the <see cref="ImageList"/>.
		/// </summary>
		public static int ComponentPartWithDeactivatedFilterParentReference
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("ComponentPartWithDeactivatedFilterParentReference"))
				{
					Instance._imageList.Images.Add("ComponentPartWithDeactivatedFilterParentReference", Properties.Resources.ComponentPartWithDeactivatedFilterParentReference);
				}

				return Instance.ImageList.Images.IndexOfKey("ComponentPartWithDeactivatedFilterParentReference");
			}
		}

		#endregion

		#region FieldElement

		/// <summary>
		/// Returns the index FieldElement in the <see cref="ImageList"/>.
		/// </summary>
		public static int FieldElement
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("FieldElement"))
				{
					Instance._imageList.Images.Add("FieldElement", Properties.Resources.FieldElement);
				}
				return Instance.ImageList.Images.IndexOfKey("FieldElement");
			}
		}

		#endregion

		#region Gear

		/// <summary>
		/// Returns the index Gear in the <see cref="ImageList"/>.
		/// </summary>
		public static int Gear
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Gear"))
				{
					// Gear and Gear9 and their deactivated forms are distinct keys with separate
					// resources, each added on first request.
					Instance._imageList.Images.Add("Gear", Properties.Resources.Gear);
				}
				return Instance.ImageList.Images.IndexOfKey("Gear");
			}
		}

		/// <summary>
		/// Returns the index Gear9Deactivated in the <see cref="ImageList"/>.
		/// </summary>
		public static int Gear9Deactivated
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Gear9Deactivated"))
				{
					Instance._imageList.Images.Add("Gear9Deactivated", Properties.Resources.Gear9Deactivated);
				}
				return Instance.ImageList.Images.IndexOfKey("Gear9Deactivated");
			}
		}

		/// <summary>
		/// Returns the index Gear9 in the <see cref="ImageList"/>.
		/// </summary>
		public static int Gear9
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("Gear9"))
				{
					Instance._imageList.Images.Add("Gear9", Properties.Resources.Gear9);
				}
				return Instance.ImageList.Images.IndexOfKey("Gear9");
			}
		}

		/// <summary>
		/// Returns the index GearDeactivated in the <see cref="ImageList"/>.
		/// </summary>
		public static int GearDeactivated
		{
			get
			{
				if (!Instance.ImageList.Images.ContainsKey("GearDeactivated"))
				{
					Instance._imageList.Images.Add("GearDeactivated", Properties.Resources.GearDeactivated);
				}
				return Instance.ImageList.Images.IndexOfKey("GearDeactivated");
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
			// Instance is the same object as this, since the only constructor is private and
			// called once.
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
				// The key is resolved to its position first and the image is then read by that
				// index.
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
				// The cast assumes the stored image is a Bitmap. GetHicon creates a new native
				// handle on every call, and Icon.FromHandle does not take ownership of it, so the
				// icon is cloned into an owned copy and the temporary handle is destroyed.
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
		/// Static initializers run before any static member is first used, so this lock object
		/// exists before Instance can be read even though it is declared last.
		/// </summary>
		private static object _syncRoot = new Object();
	}
}

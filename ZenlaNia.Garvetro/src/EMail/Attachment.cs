/*
 * Models a mail message in memory. An Attachment holds a trimmed file name, and
 * AttachmentCollection is a typed list of them. MailMessage groups attachments, To, Cc and Bcc
 * recipient collections, a subject and a body. The setters normalise text: file names turn null
 * into empty and trim whitespace, while subject and body pass through StringUtility.Clean, the
 * subject with the FixedChars set. Each message creates its collections once and offers only
 * getters, so callers change their contents rather than replacing them.
 */
namespace ZenlaNia.Garvetro.EMail
{
	public class Attachment
	{
		#region Variables

		string _fileName = string.Empty;
		#endregion

		#region Constructors

		public Attachment()
		{
		}

		/// <summary>
		/// Null becomes an empty string and surrounding whitespace is removed, so "  report.pdf "
		/// is stored as "report.pdf".
		/// </summary>
		public Attachment(string fileName)
		{
            fileName = fileName ?? string.Empty;
            _fileName = fileName.Trim();
		}

		#endregion

		#region Properties

		public string FileName
		{
			get { return _fileName; }
			set
			{
				value = value ?? string.Empty;
				value = value.Trim();

				if (value != _fileName)
					_fileName = value;
			}
		}


		#endregion
	}
	#region AttachmentCollection

	/// <summary>
	/// ReadOnlyCollectionBase supplies Count and enumeration, but the methods below write straight
	/// to InnerList, so this collection can be changed freely.
	/// </summary>
	public class AttachmentCollection : System.Collections.ReadOnlyCollectionBase
	{
		#region Constructors

		public AttachmentCollection()
		{
		}

		#endregion

		#region Indexers

		public Attachment this[int index]
		{
			get { return (Attachment)InnerList[index]; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Appends by inserting at Count and returns the new item's index: with two attachments it
		/// inserts at 2 and returns 2.
		/// </summary>
		public int Add(Attachment attachment)
		{
			Insert(Count, attachment);
			return (Count - 1);
		}

		/// <summary>
		/// Builds the Attachment through its trimming constructor and returns the new object rather
		/// than its index.
		/// </summary>
		public Attachment Add(string fileName)
		{
			Attachment attachment = new Attachment(fileName);
			Add(attachment);
			return attachment;
		}

		public void Clear()
		{
			InnerList.Clear();
		}

		public int IndexOf(Attachment attachment)
		{
			return InnerList.IndexOf(attachment);
		}

		public void Insert(int index, Attachment attachment)
		{
			InnerList.Insert(index, attachment);
		}

		public void Remove(Attachment attachment)
		{
			InnerList.Remove(attachment);
		}

		public void RemoveAt(int index)
		{
			InnerList.RemoveAt(index);
		}

		#endregion
	}
	#endregion

	public class MailMessage
	{
		#region Variables

		/// <summary>
		/// Body has no initial value, so it reads null until it is first assigned, whereas Subject
		/// starts as an empty string.
		/// </summary>
		string _body;
		AttachmentCollection _attachments = new AttachmentCollection();
		RecipientCollection _bcc = new RecipientCollection();
		RecipientCollection _cc = new RecipientCollection();
		string _subject = string.Empty;
		RecipientCollection _to = new RecipientCollection();

        #endregion

        #region Consructors

        public MailMessage()
		{

		}

		#endregion

		#region Properties

		public AttachmentCollection Attachments
		{
			get { return _attachments; }
		}

		public string Body
		{
			get { return _body; }
			set
			{
				// The value is cleaned before the comparison, so what gets stored and compared is
				// always the cleaned form.
				value = System.StringUtility.Clean(value);

				if (System.StringComparer.Ordinal.Compare(value, _body) == 0)
					return;

				_body = value;
			}
		}

		public RecipientCollection Bcc
		{
			get { return _bcc; }
		}

		public RecipientCollection Cc
		{
			get { return _cc; }
		}

		public string Subject
		{
			get { return _subject; }
			set
			{
				// The subject is cleaned with the FixedChars set, unlike the body, which uses
				// Clean's single-argument form.
				value = System.StringUtility.Clean(value, System.IllegalCharacters.FixedChars);

				if (System.StringComparer.Ordinal.Compare(value, _subject) == 0)
					return;

				_subject = value;
			}
		}

		public RecipientCollection To
		{
			get { return _to; }
		}

		#endregion
	}
}

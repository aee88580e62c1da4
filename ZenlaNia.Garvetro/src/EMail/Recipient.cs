/*
 * Models mail recipients. Recipient holds a display name and an address; its constructor and both
 * setters turn null into an empty string and trim whitespace, and they do no format checks.
 * RecipientCollection is a typed list of recipients, changed through methods that write to
 * ReadOnlyCollectionBase's InnerList, and MailMessage uses it for To, Cc and Bcc.
 */
namespace ZenlaNia.Garvetro.EMail
{
	public class Recipient
	{
		#region Variables

		private string _address = string.Empty;
		private string _name = string.Empty;
		#endregion Variables

		public Recipient()
		{
		}

		public Recipient(string name, string address)
		{
            name = name ?? string.Empty;
            address = address ?? string.Empty;
            _name = name.Trim();
            _address = address.Trim();
		}

		#region Properties

		public string Address
		{
			get { return _address; }
			set
			{
				value = value ?? string.Empty;
				value = value.Trim();

				if (value != _address)
					_address = value;
			}
		}

		public string Name
		{
			get { return _name; }
			set
			{
				value = value ?? string.Empty;
				value = value.Trim();

				if (value != _name)
					_name = value;
			}
		}

		#endregion 
	}
	#region RecipientCollection

	public class RecipientCollection : System.Collections.ReadOnlyCollectionBase
	{
		#region Constructors

		public RecipientCollection()
		{
		}

		#endregion

		#region Indexers

		public Recipient this[int index]
		{
			get { return (Recipient)InnerList[index]; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Inserts at the current Count and returns Count - 1, which is the appended item's index.
		/// </summary>
		public int Add(Recipient recipient)
		{
			Insert(Count, recipient);
			return (Count - 1);
		}

		/// <summary>
		/// Builds the recipient through the normalising constructor and returns the new object, not
		/// its index.
		/// </summary>
		public Recipient Add(string name, string address)
		{
			Recipient recipient = new Recipient(name, address);
			Add(recipient);
			return recipient;
		}

		public void Clear()
		{
			InnerList.Clear();
		}

		public int IndexOf(Recipient recipient)
		{
			return InnerList.IndexOf(recipient);
		}

		public void Insert(int index, Recipient recipient)
		{
			InnerList.Insert(index, recipient);
		}

		public void Remove(Recipient recipient)
		{
			InnerList.Remove(recipient);
		}

		public void RemoveAt(int index)
		{
			InnerList.RemoveAt(index);
		}

		#endregion
	}
	#endregion 
}

/*
 * Holds a title and id for one choice in ImportDialog, with a Checked flag the dialog writes and a
 * free Tag; the private constructor leaves the Create overloads as the only way to build one.
 */
using System.Reflection;

namespace ZenlaNia.Garvetro.Picker.Hunters
{
	public class HunterReference
	{
		string _id;
		string _title;
		bool _checked;
		object _tag;

		HunterReference( string title, string id )
		{
			_title = title;
			_id = id;
		}

		internal bool Checked
		{
			get { return _checked; }
			set { _checked = value; }
		}

		internal string Id
		{
			get { return _id; }
		}

		internal string Title
		{
			get { return _title; }
		}

		internal object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		internal static HunterReference Create( string shortTitle, string id )
		{
			return new HunterReference( shortTitle, id );
		}

		internal static HunterReference Create( object proxyObj )
		{
			try
			{
				// Reads the late-bound shortTitle and id properties by reflection; a missing
				// member, a non-string value or a null proxyObj throws, is caught, and yields
				// null.
				string shortTitle = (string)proxyObj.GetType().InvokeMember("shortTitle",
					BindingFlags.GetProperty,
					null,
					proxyObj,
					null);

				string id = (string)proxyObj.GetType().InvokeMember("id",
					BindingFlags.GetProperty,
					null,
					proxyObj,
					null);

				return new HunterReference( shortTitle, id );
			}
			catch
			{

			}

			return null;
		}
	}
}

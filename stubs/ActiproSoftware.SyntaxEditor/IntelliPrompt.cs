// Stand-in for Actipro SyntaxEditor's IntelliPrompt: the member list filled by reflection and shown as a
// list under the caret; choosing an item inserts its text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
	[Flags]
	public enum IntelliPromptTypeMemberFlags
	{
		None = 0,
		Constructors = 0x1, Events = 0x2, Fields = 0x4, Methods = 0x8, Properties = 0x10,
		AllMemberTypes = Constructors | Events | Fields | Methods | Properties,
		Public = 0x100, NonPublic = 0x200,
		AllAccessTypes = Public | NonPublic,
		Instance = 0x1000, Static = 0x2000,
	}

	[Flags]
	public enum IntelliPromptNamespaceAndTypeFlags
	{
		None = 0,
		Namespaces = 0x1, Types = 0x2,
		NamespacesAndTypes = Namespaces | Types,
		Public = 0x100, NonPublic = 0x200,
	}

	public class IntelliPrompt
	{
		internal IntelliPrompt(SyntaxEditor editor)
		{
			SmartTag = new SmartTagSettings();
			MemberList = new IntelliPromptMemberList(editor);
		}

		public bool DropShadowEnabled { get; set; }
		public SmartTagSettings SmartTag { get; }
		public IntelliPromptMemberList MemberList { get; }
	}

	public class SmartTagSettings
	{
		public bool ClearOnDocumentModification { get; set; }
		public bool MultipleSmartTagsEnabled { get; set; }
	}

	public class IntelliPromptMemberListItem
	{
		public IntelliPromptMemberListItem(string text, int imageIndex) { Text = text; ImageIndex = imageIndex; }
		public string Text { get; }
		public int ImageIndex { get; }
		public string Description { get; set; }
		public object Tag { get; set; }
	}

	public class IntelliPromptMemberList : IEnumerable<IntelliPromptMemberListItem>
	{
		// Image indexes of the member list's image list, as the editor's callers read them (22: namespace).
		const int ClassImage = 0, MethodImage = 14, PropertyImage = 17, FieldImage = 8, EventImage = 11, NamespaceImage = 22;

		readonly SyntaxEditor _editor;
		readonly List<IntelliPromptMemberListItem> _items = new List<IntelliPromptMemberListItem>();
		ListBox _listBox;

		internal IntelliPromptMemberList(SyntaxEditor editor) { _editor = editor; }

		public int Count => _items.Count;

		public void Clear() => _items.Clear();

		/// <summary>No characters besides identifier characters end the list; the stand-in has no other set.</summary>
		public void ResetAllowedCharacters() { }

		public void AddReflectionForTypeMembers(Type type, IntelliPromptTypeMemberFlags flags)
		{
			var binding = BindingFlags.FlattenHierarchy;
			if ((flags & IntelliPromptTypeMemberFlags.Public) != 0) binding |= BindingFlags.Public;
			if ((flags & IntelliPromptTypeMemberFlags.NonPublic) != 0) binding |= BindingFlags.NonPublic;
			if ((flags & IntelliPromptTypeMemberFlags.Static) != 0) binding |= BindingFlags.Static;
			if ((flags & IntelliPromptTypeMemberFlags.Instance) != 0) binding |= BindingFlags.Instance;

			foreach (var member in type.GetMembers(binding).Where(m => !(m is MethodBase method && method.IsSpecialName)).GroupBy(m => m.Name).OrderBy(g => g.Key))
			{
				var first = member.First();
				int image;
				switch (first.MemberType)
				{
					case MemberTypes.Method when (flags & IntelliPromptTypeMemberFlags.Methods) != 0: image = MethodImage; break;
					case MemberTypes.Property when (flags & IntelliPromptTypeMemberFlags.Properties) != 0: image = PropertyImage; break;
					case MemberTypes.Field when (flags & IntelliPromptTypeMemberFlags.Fields) != 0: image = FieldImage; break;
					case MemberTypes.Event when (flags & IntelliPromptTypeMemberFlags.Events) != 0: image = EventImage; break;
					case MemberTypes.NestedType: image = ClassImage; break;
					default: continue;
				}
				_items.Add(new IntelliPromptMemberListItem(member.Key, image) { Tag = first, Description = first.ToString() });
			}
		}

		/// <summary>
		/// Adds the namespaces and types directly below each of <paramref name="namespaceNames"/> (all top-level
		/// ones for an empty name) found in <paramref name="assemblies"/>.
		/// </summary>
		public void AddReflectionForAssemblyNamespacesAndTypes(Assembly[] assemblies, IntelliPromptNamespaceAndTypeFlags[] flags, StringCollection namespaceNames, string parentNamespace, bool includeNestedTypes)
		{
			var names = new HashSet<string>();
			for (int i = 0; i < assemblies.Length; i++)
			{
				Type[] types;
				try { types = assemblies[i].GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				catch (NotSupportedException) { continue; }

				foreach (var type in types)
				{
					if (type.IsNested && !includeNestedTypes) continue;
					if (type.IsPublic ? (flags[i] & IntelliPromptNamespaceAndTypeFlags.Public) == 0 : (flags[i] & IntelliPromptNamespaceAndTypeFlags.NonPublic) == 0) continue;
					foreach (string name in namespaceNames)
					{
						var ns = type.Namespace ?? string.Empty;
						var prefix = string.IsNullOrEmpty(name) ? string.Empty : name + ".";
						if (ns == name && (flags[i] & IntelliPromptNamespaceAndTypeFlags.Types) != 0)
						{
							if (names.Add("T:" + type.FullName))
								_items.Add(new IntelliPromptMemberListItem(type.Name, ClassImage) { Tag = type });
						}
						else if (ns.StartsWith(prefix, StringComparison.Ordinal) && ns.Length > prefix.Length && (flags[i] & IntelliPromptNamespaceAndTypeFlags.Namespaces) != 0)
						{
							var child = ns.Substring(prefix.Length).Split('.')[0];
							if (names.Add("N:" + prefix + child))
								_items.Add(new IntelliPromptMemberListItem(child, NamespaceImage) { Tag = prefix + child });
						}
					}
				}
			}
			_items.Sort((a, b) => string.CompareOrdinal(a.Text, b.Text));
		}

		/// <summary>Shows the items in a list under the caret; Enter or a double-click inserts the chosen one.</summary>
		public void Show()
		{
			if (_listBox == null)
			{
				_listBox = new ListBox { Width = 240, Height = 160, IntegralHeight = false };
				_listBox.DoubleClick += (s, e) => Commit();
				_listBox.KeyDown += (s, e) =>
				{
					if (e.KeyCode == Keys.Enter) { Commit(); e.Handled = true; }
					else if (e.KeyCode == Keys.Escape) { Hide(); e.Handled = true; }
				};
				_listBox.LostFocus += (s, e) => Hide();
			}
			_listBox.Items.Clear();
			foreach (var item in _items)
				_listBox.Items.Add(item.Text);
			_listBox.SelectedIndex = _listBox.Items.Count > 0 ? 0 : -1;

			var position = _editor.GetPositionFromCharIndex(Math.Max(0, _editor.SelectionStart - 1));
			_listBox.Location = new System.Drawing.Point(_editor.Left + position.X, _editor.Top + position.Y + _editor.Font.Height + 2);
			_editor.Parent?.Controls.Add(_listBox);
			_listBox.BringToFront();
			_listBox.Visible = true;
		}

		void Commit()
		{
			if (_listBox.SelectedItem is string text)
			{
				// The list is shown before the trigger character is typed; the chosen name follows it.
				_editor.SelectedText = (_editor.SelectionStart > 0 && _editor.Text[_editor.SelectionStart - 1] == '.' ? string.Empty : ".") + text;
			}
			Hide();
			_editor.Focus();
		}

		void Hide()
		{
			if (_listBox != null) _listBox.Visible = false;
		}

		public IEnumerator<IntelliPromptMemberListItem> GetEnumerator() => _items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}

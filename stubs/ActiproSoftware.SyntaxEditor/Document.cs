// Stand-in for Actipro SyntaxEditor's Document: the text (shared with the editor showing it), file load and
// save, undo/redo, language settings and the token list of a small C# tokenizer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace ActiproSoftware.SyntaxEditor
{
	public class SyntaxLanguage { }

	public class Outlining
	{
		public OutliningMode Mode { get; set; }
	}

	public class Document
	{
		string _text = string.Empty;
		bool _restoring;
		internal SyntaxEditor Editor;

		public Document()
		{
			Outlining = new Outlining();
			UndoRedo = new UndoRedo(this);
		}

		public string Filename { get; set; }
		public bool LineModificationMarkingEnabled { get; set; }
		public Outlining Outlining { get; }
		public UndoRedo UndoRedo { get; }
		public SyntaxLanguage Language { get; set; }
		public object LanguageData { get; set; }
		public bool SemanticParsingEnabled { get; set; }
		public bool LexicalParsingEnabled { get; set; }

		public string Text
		{
			get => Editor != null ? Editor.Text : _text;
			set
			{
				if (Editor != null) Editor.Text = value;
				else { UndoRedo.Push(_text); _text = value ?? string.Empty; }
			}
		}

		internal void OnEditorTextChanged()
		{
			if (!_restoring) UndoRedo.Push(_text);
			_text = Editor.Text;
		}

		internal void Restore(string text)
		{
			_restoring = true;
			try { if (Editor != null) Editor.Text = text; else _text = text; }
			finally { _restoring = false; }
		}

		public void LoadFile(string path)
		{
			Filename = path;
			Text = File.ReadAllText(path);
		}

		public void SaveFile(string path, LineTerminator lineTerminator)
		{
			var terminator = lineTerminator == LineTerminator.Newline ? "\n" : lineTerminator == LineTerminator.CarriageReturn ? "\r" : "\r\n";
			File.WriteAllText(path, Regex.Replace(Text, "\r\n|\r|\n", terminator));
			Filename = path;
		}

		#region Tokens

		static readonly HashSet<string> NativeTypes = new HashSet<string> { "bool", "byte", "char", "decimal", "double", "short", "int", "long", "object", "sbyte", "float", "string", "ushort", "uint", "ulong", "void" };
		static readonly Regex TokenRegex = new Regex(@"(?<w>\s+)|(?<c>//[^\n]*|/\*[\s\S]*?\*/)|(?<s>@?""(?:[^""\\]|\\.)*""|'(?:[^'\\]|\\.)*')|(?<n>\d[\w.]*)|(?<i>[A-Za-z_]\w*)|(?<p>[^\s\w])", RegexOptions.Compiled);

		/// <summary>The tokens of the text, in order.</summary>
		public TokenCollection Tokens
		{
			get
			{
				var tokens = new List<IToken>();
				foreach (Match m in TokenRegex.Matches(Text))
				{
					string key;
					if (m.Groups["w"].Success) key = "WhitespaceToken";
					else if (m.Groups["c"].Success) key = "CommentToken";
					else if (m.Groups["s"].Success) key = "StringToken";
					else if (m.Groups["n"].Success) key = "NumberToken";
					else if (m.Groups["i"].Success) key = NativeTypes.Contains(m.Value) ? "NativeTypeToken" : "IdentifierToken";
					else key = "PunctuationToken";
					tokens.Add(new Token(key, m.Index, m.Length));
				}
				return new TokenCollection(tokens);
			}
		}

		/// <summary>A stream whose first <see cref="TokenStream.ReadReverse"/> returns the token at <paramref name="index"/>.</summary>
		public TokenStream GetTokenStream(int index) => new TokenStream(Tokens, index + 1);

		public string GetTokenText(IToken token) => Text.Substring(token.StartOffset, token.Length);

		#endregion
	}

	public class UndoRedo
	{
		readonly Document _document;
		readonly Stack<string> _undo = new Stack<string>();
		readonly Stack<string> _redo = new Stack<string>();

		internal UndoRedo(Document document) { _document = document; }

		internal void Push(string previousText)
		{
			_undo.Push(previousText);
			_redo.Clear();
		}

		public void Undo()
		{
			if (_undo.Count == 0) return;
			_redo.Push(_document.Text);
			_document.Restore(_undo.Pop());
		}

		public void Redo()
		{
			if (_redo.Count == 0) return;
			_undo.Push(_document.Text);
			_document.Restore(_redo.Pop());
		}
	}

	public interface IToken
	{
		string Key { get; }
		int StartOffset { get; }
		int Length { get; }
	}

	class Token : IToken
	{
		public Token(string key, int startOffset, int length) { Key = key; StartOffset = startOffset; Length = length; }
		public string Key { get; }
		public int StartOffset { get; }
		public int Length { get; }
	}

	public class TokenCollection
	{
		readonly List<IToken> _tokens;
		internal TokenCollection(List<IToken> tokens) { _tokens = tokens; }

		public int Count => _tokens.Count;
		public IToken this[int index] => _tokens[index];

		/// <summary>The index of the token holding the character at <paramref name="offset"/>, or -1.</summary>
		public int IndexOf(int offset) => _tokens.FindIndex(t => offset >= t.StartOffset && offset < t.StartOffset + t.Length);
	}

	public class TokenStream
	{
		readonly TokenCollection _tokens;
		internal TokenStream(TokenCollection tokens, int position) { _tokens = tokens; Position = Math.Max(0, Math.Min(position, tokens.Count)); }

		public int Position { get; set; }

		public IToken ReadReverse() => _tokens[--Position];
	}

	/// <summary>Stand-in for the background parser service; the stand-in tokenizes on demand, so there is nothing to start.</summary>
	public static class SemanticParserService
	{
		public static void Start() { }
	}
}

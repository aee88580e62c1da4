/*
 * Reads and writes RTF documents. ReadFile or ReadRtfString runs an RtfReader and keeps its Root
 * group tree, and body text, ranges, footnotes and serialised RTF are all derived from that root.
 * Until a read succeeds the root is null: BodyText and Rtf return empty strings, Footnotes and
 * Range return null, and GetRange and Save throw. The formattable-document and story-range
 * interfaces delegate to the same members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Gibraltar.Agent;

namespace ZenlaNia.Garvetro.Citations.Rtf
{
	[Serializable]
	internal class RtfDocument : IFormattableDocument, IStoryRange, IDisposable
	{
		/// <summary>
		/// Static, so one Encoding for code page 1252 is shared by all instances and created on
		/// first use.
		/// </summary>
		private static Encoding _defaultEncoding;
		private Groups.Root _root;
		/// <summary>
		/// Recorded by ReadFile so Save can write back from the source file.
		/// </summary>
		private string _sourceFileName;
		/// <summary>
		/// Recorded by ReadRtfString and passed to RtfWriter by Rtf and Save.
		/// </summary>
		private string _sourceRtf;

		public string BodyText
		{
			get
			{
				if (Root == null)
				{
					return String.Empty;
				}

				return Root.BodyText;
			}
		}

		public static Encoding DefaultEncoding
		{
			get
			{
				if (_defaultEncoding == null)
				{
					_defaultEncoding = Encoding.GetEncoding(1252);
				}

				return _defaultEncoding;
			}
		}

		public FootnoteCollection Footnotes
		{
			get
			{
				if (Root == null)
				{
					return null;
				}

				return Root.Footnotes;
			}
		}

		public StaticRange Range
		{
			get
			{
				if (Root == null)
				{
					return null;
				}

				string bodyText = Root.BodyText;

			    // A trailing CRLF, such as the one a final Row adds, is left out of the range. For
			    // body text "ab\r\n" (length 4) the range is 0 to 2.
			    var staticRange = bodyText.EndsWith("\r\n") ? new StaticRange(Root, 0, (bodyText.Length - 2)) : new StaticRange(Root, 0, bodyText.Length);

			    return staticRange;
			}
		}

		public string Rtf
		{
			get
			{
				if (Root == null) return string.Empty;

				var rtfWriter = new RtfWriter();
				// The source string is null for a document that has only been read from a file.
				return rtfWriter.WriteRtfString(Root, _sourceRtf);
			}
		}

		public RtfDocument()
		{
		}

		public RtfDocument(String rtf)
		{
			ReadRtfString(rtf);
		}

		internal Groups.Root Root
		{
			get
			{
				return _root;
			}
		}

		public StaticRange GetRange(int start, int end)
		{
			if (Root == null)
			{
				throw new InvalidOperationException("Must read a file or rtf string before calling GetRange.");
			}

			return new StaticRange(Root, start, end);
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public StaticRange GetTextEndRange(bool omitTrailingWhitespace)
		{
			int i = 0;
			var bodyTextStringBuilder = new StringBuilder(BodyText);

			if (omitTrailingWhitespace)
			{
				if (bodyTextStringBuilder.Length > 0)
				{
                    for (int j = (bodyTextStringBuilder.Length - 1); j >= 0; j--)
				    {
						switch (bodyTextStringBuilder[j])
						{
							case '\r':
							case '\n':
							case ' ':
							case '\u00a0':
								break;
							default:
								i = j + 1;
								break;
						}

						// Any other character at position j makes i at least 1, so a positive i
						// means the end was found.
						if (i > 0)
						{
							break;
						}
					}
				}
			}
			else
			{
				i = bodyTextStringBuilder.Length;
			}

			return GetRange(i, i);
		}
        
        /// <summary>
        /// A null or empty name raises ArgumentNullException, which the catch below logs and
        /// rethrows. On cancellation the root is cleared instead of kept. On any failure the root
        /// and file name are cleared, the exception is logged as a warning, and it is rethrown.
        /// </summary>
        public void ReadFile(String fileName, BackgroundWorker backgroundWorker = null)
		{
			try
			{
				if ((fileName == null) || (fileName.Length == 0))
				{
					throw new ArgumentNullException("FileName must not be null or empty.");
				}

				_sourceFileName = fileName;
				var rtfReader = new RtfReader(this);
				rtfReader.ReadFile(fileName, backgroundWorker);

				if (backgroundWorker != null && backgroundWorker.CancellationPending)
				{
					_root = null;
				}
				else
				{
					_root = rtfReader.Root;
				}
			}
			catch (Exception ex)
			{
				Log.Warning(ex, string.Empty, ex.Message, null);
				_root = null;
				_sourceFileName = null;
				throw;
			}
		}

		/// <summary>
		/// Same flow as ReadFile. On failure only the root is cleared, so _sourceRtf keeps the
		/// string that failed to read.
		/// </summary>
		public void ReadRtfString(String rtf, BackgroundWorker backgroundWorker = null)
		{
			try
			{
				if ((rtf == null) || (rtf.Length == 0))
				{
					throw new ArgumentNullException("FileName must not be null or empty.");
				}

				_sourceRtf = rtf;
				var rtfReader = new RtfReader(this);

				rtfReader.ReadRtfString(rtf, backgroundWorker);

				if (backgroundWorker != null && backgroundWorker.CancellationPending)
				{
					_root = null;
				}
				else
				{
					_root = rtfReader.Root;
				}
			}
			catch (Exception ex)
			{
				Log.Warning(ex, string.Empty, ex.Message, null);
				_root = null;

                throw;
            }
		}

		public void Save(string targetFileName)
		{
			if (Root == null) throw new InvalidOperationException("Must read a file or rtf string before calling Save.");

			var rtfWriter = new RtfWriter();

			// A document read from a file is written back by file. One read from a string is
			// re-serialised and the result is written to the target file.
			if (!string.IsNullOrEmpty(_sourceFileName))
			{
				rtfWriter.WriteFile(Root, _sourceFileName, targetFileName);
			}
			else if (!string.IsNullOrEmpty(_sourceRtf))
			{
				// Writes nothing if neither a source file name nor a source string was recorded.
				System.IO.File.WriteAllText(targetFileName, rtfWriter.WriteRtfString(Root, _sourceRtf), DefaultEncoding);
			}
		}

		#region IDisposable Members 

		/// <summary>
		/// Clearing the static encoding affects every instance; the next DefaultEncoding access
		/// recreates it. With the root cleared, the document behaves as if nothing had been read.
		/// </summary>
		void IDisposable.Dispose()
		{
			_defaultEncoding = null;
			_root = null;
		}

		#endregion

		#region IFormattableDocument Members

		IList<IStoryRange> IFormattableDocument.Footnotes
		{
			get { return Footnotes; }
		}

		string IFormattableDocument.FormattedString
		{
			get { return this.Rtf; }
		}

		void IFormattableDocument.ReadString(string formattedText, BackgroundWorker backgroundWorker)
		{
            ReadRtfString(formattedText, backgroundWorker);
		}

		#endregion

		#region IStoryRange Members

		IFormattableDocument IStoryRange.Document
		{
			get { return this; }
		}

		IStaticRange IStoryRange.Range
		{
			get { return this.Range; }
		}

		StoryRangeType IStoryRange.StoryRangeType
		{
			get { return StoryRangeType.BodyText; }
		}

		string IStoryRange.Text
		{
			get { return BodyText; }
		}

		IStaticRange IStoryRange.GetRange(int start, int end)
		{
			return GetRange(start, end);
		}

		#endregion
	}
}

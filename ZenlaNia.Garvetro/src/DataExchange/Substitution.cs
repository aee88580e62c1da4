/*
 * Holds one regex substitution applied to imported text in place. It is read from XML attributes,
 * cloned, and saved back as a Substitution element. DoReplace turns the escaped two-character
 * forms \n in the pattern and \r\n in the replacement into real line breaks.
 */
using System;
using ZenlaNia.ApplicationInsights;
using System.Text.RegularExpressions;
using System.Xml;

namespace ZenlaNia.Garvetro.DataExchange
	{
	public class Substitution
		{
		#region Variables

		private string _pattern = string.Empty;
		private string _replaceBy = string.Empty;

		#endregion

		#region Properties

		public string Pattern
			{
			get
				{
				// The two-character text \n is given back as a real newline, so a pattern stored
				// that way matches line breaks.
				if(_pattern == @"\n") return "\n";
				return _pattern;
				}
			set
				{
				_pattern = value;
				}
			}

		public string ReplaceBy
			{
			get
				{
				return _replaceBy;
				}
			set
				{
				_replaceBy = value;
				}
			}

		#endregion

		#region Constructors

		public Substitution()
			{
			}

		internal Substitution(XmlReader reader)
			{
			// Attributes are taken by position, not by name, so pattern must come first and
			// replaceBy second.
			reader.MoveToFirstAttribute();
			_pattern = reader.Value;
			reader.MoveToNextAttribute();
			_replaceBy = reader.Value;
			}

		#endregion

		#region Methods

		internal Substitution Clone()
			{
			return new Substitution()
				{
				_pattern = this._pattern,
				_replaceBy = this._replaceBy
				};
			}

		public void DoReplace(ref string input)
			{
			if(String.IsNullOrEmpty(this.Pattern)) return;

			try
				{
				// A pattern of "?" means no substitution and leaves input untouched.
				if(this.Pattern == "?") return;
				if(_replaceBy == @"\r\n")
					{
					// The result is trimmed, so leading and trailing whitespace created by the
					// replacement is removed as well.
					input = Regex.Replace(input, this.Pattern, "\r\n", RegexOptions.Multiline).Trim();
					}
				else
					{
					input = Regex.Replace(input, this.Pattern, this._replaceBy, RegexOptions.Multiline).Trim();
					}
				}
			catch(Exception ex)
				{
				// An invalid pattern is logged, and input keeps its value from before the call.
				ApplicationInsights.Telemetry.TrackException(ex, SeverityLevel.Warning, ExceptionFlow.Eat);
				}
			}

		internal void Save(XmlWriterSafe writer)
			{
			// Empty patterns are not saved, and the raw stored pattern is written rather than the
			// converted Pattern value.
			if(String.IsNullOrEmpty(this._pattern))
				return;

			writer.WriteStartElement("Substitution");
			writer.WriteAttributeString("pattern", _pattern);
			writer.WriteAttributeString("replaceBy", _replaceBy);
			writer.WriteEndElement();
			}
		#endregion
		}
	}

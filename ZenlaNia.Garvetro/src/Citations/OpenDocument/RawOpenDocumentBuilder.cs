/*
 * Builds an OpenDocument text body and its styles as two XML documents, fed by strings, text
 * units, font styles, bibliography settings and other builders. The content document holds
 * office:text with paragraphs of spans. The separate StylesDocument holds office:styles, which
 * gains one named character style per font-style combination plus paragraph styles copied from
 * OpenDocumentDoc.FontStyles. Writing is positional: _currentSpan is the insertion point, and new
 * spans go directly after it and become current. Ordinary characters gather in a buffer that
 * FlushPlainText writes into the current span, and each structural change flushes first, so text
 * keeps its order relative to breaks, tabs, paragraphs and headings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro.Citations.OpenDocument
{
    using ZenlaNia.Garvetro.Properties;

    internal class RawOpenDocumentBuilder : IRawFileFormatBuilder
    {
        /// <summary>
        /// The office:styles element of StylesDocument; every style this builder creates or imports
        /// is appended here, and Append(RawOpenDocumentBuilder) checks it by name before copying a
        /// style across.
        /// </summary>
        XmlElement _stylesNode;
        /// <summary>
        /// Paragraph that receives spans; it is replaced by each new text:p from AppendNode and is
        /// the parent for spans imported by Append(RawOpenDocumentBuilder).
        /// </summary>
        XmlElement _currentParagraph;
        /// <summary>
        /// Set by BeginBibliography; every paragraph AppendNode creates afterwards gets it as
        /// text:style-name, while paragraphs made before keep none.
        /// </summary>
        string _currentParagraphStyleName;
        /// <summary>
        /// Insertion point: new spans are inserted right after it and become current, and text,
        /// line-break and tab nodes are appended inside it.
        /// </summary>
        XmlElement _currentSpan;
        /// <summary>
        /// Font style of the span opened last by Append(FontStyle). Starting at None means an
        /// initial Append(FontStyle.None) adds no span, and AppendNode reads it to decide whether a
        /// new paragraph inherits the span style.
        /// </summary>
        FontStyle _lastFontStyle = FontStyle.None;
        /// <summary>
        /// Pending ordinary characters; null when nothing is pending, created by AppendChar and
        /// reset to null by FlushPlainText.
        /// </summary>
        StringBuilder _plainTextStringBuilder;

        /// <summary>
        /// The office:text element; new paragraphs are always appended at its end.
        /// </summary>
        XmlElement _textNode;
        XmlDocumentWithStyles _xmlDocumentWithStyles;

        internal XmlDocumentWithStyles XmlDocumentWithStyles
        {
            get { return _xmlDocumentWithStyles; }
        }

        /// <summary>
        /// Both skeletons are built up front, so text appended before any style or paragraph call
        /// already has a paragraph and an unstyled span to land in.
        /// </summary>
        public RawOpenDocumentBuilder()
        {
            _xmlDocumentWithStyles = new XmlDocumentWithStyles();
            _xmlDocumentWithStyles.StylesDocument = new XmlDocument();

            var documentNode = _xmlDocumentWithStyles.AppendChild(_xmlDocumentWithStyles.CreateElement("office", "document-content", Resources.XmlNsOffice));
            var officeBodyNode = documentNode.AppendChild(_xmlDocumentWithStyles.CreateElement("office", "body", Resources.XmlNsOffice));

            _textNode = (XmlElement) officeBodyNode.AppendChild(_xmlDocumentWithStyles.CreateElement("office", "text", Resources.XmlNsOffice));
            _currentParagraph = (XmlElement) _textNode.AppendChild(_xmlDocumentWithStyles.CreateElement("text", "p", Resources.XmlNsText));
            _currentSpan = (XmlElement) _currentParagraph.AppendChild(_xmlDocumentWithStyles.CreateElement("text", "span", Resources.XmlNsText));

            var documentStylesNode = _xmlDocumentWithStyles.StylesDocument.AppendChild(_xmlDocumentWithStyles.StylesDocument.CreateElement("office", "document-styles", Resources.XmlNsOffice));
            _stylesNode = (XmlElement) documentStylesNode.AppendChild(_xmlDocumentWithStyles.StylesDocument.CreateElement("office", "styles", Resources.XmlNsOffice));
        }

        public void AppendBibliographyHeading(string heading)
        {
            // Flushing first keeps buffered text in the span before the heading instead of inside
            // it.
            FlushPlainText();

            var xpath = @"office:document-styles/office:styles/style:style[@style:name=""Garvetro-OOo-10-BibliographyHeading""]";
            var styleNode = _xmlDocumentWithStyles.SelectSingleNode(xpath, OpenDocumentDoc.NamespaceManager);

            // The heading style is imported from OpenDocumentDoc.FontStyles only when this lookup
            // returns null; ImportNode with deep copying brings the whole style subtree into
            // StylesDocument so it can be appended there.
            if (styleNode == null)
            {
                var bibliographyStyleNode = OpenDocumentDoc.FontStyles.SelectSingleNode(xpath, OpenDocumentDoc.NamespaceManager);
                var bibliographyStyleNodeImported = _xmlDocumentWithStyles.StylesDocument.ImportNode(bibliographyStyleNode, true);

                _stylesNode.AppendChild(bibliographyStyleNodeImported);
            }

            XmlElement currentSpanNew = _xmlDocumentWithStyles.CreateElement("text", "span", Resources.XmlNsText);
            XmlAttribute attributeStyleName = _xmlDocumentWithStyles.CreateAttribute("text", "style-name", Resources.XmlNsText);
            attributeStyleName.Value = "Garvetro-OOo-10-BibliographyHeading";
            currentSpanNew.Attributes.Append(attributeStyleName);

            // The heading span follows the current span in the same parent and becomes current.
            // _lastFontStyle is not changed, so a following Append(FontStyle) with the style
            // already in force opens no new span and that text continues inside the heading span;
            // a different style, including None, starts a fresh span after it.
            _currentSpan = (XmlElement) _currentSpan.ParentNode.InsertAfter(currentSpanNew, _currentSpan);

            XmlText xmlText = _xmlDocumentWithStyles.CreateTextNode(heading);
            _currentSpan.AppendChild(xmlText);
        }

        /// <summary>
        /// Chooses the span for the unit at startIndex. Language units open none. For a
        /// SuperscriptUntilLanguage unit, the style comes from a later unit: FindNextFontStyleIndex
        /// supplies its index, which is kept in nextFontStyleIndex so that units before it skip the
        /// search and reuse the span already opened. Once the search yields -1, the first guard
        /// stops every later unit of the list from searching again. Any other unit opens a span for
        /// its own style.
        /// </summary>
        void Append(IList<ITextUnit> textUnits, int startIndex, ref int nextFontStyleIndex)
        {
            switch (textUnits[startIndex].FontStyle)
            {
                case FontStyle.Language:
                    return;
                case FontStyle.SuperscriptUntilLanguage:
                    if (nextFontStyleIndex == -1) return; // Unnötig, aber macht FxCop zufrieden.
                    if (nextFontStyleIndex >= startIndex) return; // Wurde bereits im Zurürckgehen verarbeitet oder der sequenzielle Gang durch die Liste wird überprüft.

                    nextFontStyleIndex = TextUnitCollectionUtility.FindNextFontStyleIndex(textUnits, startIndex);
                    if (nextFontStyleIndex == -1) return;

                    Append(textUnits[nextFontStyleIndex].FontStyle); // Mit der Typhochstellung, weil in der Reihe von ganz vorne aus (vom Aufruf der Methode beginnend) heraus.
                    break;
                default:
                    Append(textUnits[startIndex].FontStyle);
                    break;
            }
        }

        /// <summary>
        /// Opens a span for fontStyle unless it equals the last style or contains the Language or
        /// SuperscriptUntilLanguage flag. Pending text is not flushed here; Append(string) flushes
        /// at its end, so the buffer is already empty when this runs between units. None opens a
        /// span without a style name. Any other combination gets a span that refers to a style
        /// named after its set flags, created in StylesDocument the first time the lookup misses.
        /// </summary>
        public void Append(FontStyle fontStyle)
        {
            if (fontStyle == _lastFontStyle || (fontStyle & FontStyle.Language) == FontStyle.Language || (fontStyle & FontStyle.SuperscriptUntilLanguage) == FontStyle.SuperscriptUntilLanguage)
                return;

            XmlElement xmlElementSpanStart;

            if (fontStyle == FontStyle.None)
            {
                xmlElementSpanStart = _xmlDocumentWithStyles.CreateElement("text", "span", Resources.XmlNsText);
                _currentSpan = (XmlElement) _currentSpan.ParentNode.InsertAfter(xmlElementSpanStart, _currentSpan);
            }
            else
            {
                var fontStyleNameBuilder = new StringBuilder();

                // The style name is the concatenation of all set flag names in enum order. For
                // example, Bold|Italic gives "Garvetro-OOo-10-BoldItalic", so each combination gets
                // its own style.
                foreach (FontStyle value in Enum.GetValues(typeof(FontStyle)))
                {
                    if (value == FontStyle.None)
                        continue;

                    if ((fontStyle & value) == value)
                    {
                        fontStyleNameBuilder.Append(Enum.GetName(typeof(FontStyle), value)); // GetName: Mono's ToString() of a flag adds the names of FontStyle's zero members
                    }
                }

                var fontStyleName = "Garvetro-OOo-10-" + fontStyleNameBuilder.ToString();
                var xpath = @"office:document-styles/office:styles/style:style[@style:name=""" + fontStyleName + @"""]";
                // The style is built only when this lookup returns null; otherwise the span simply
                // refers to the existing name.
                var styleNode = _xmlDocumentWithStyles.SelectSingleNode(xpath, OpenDocumentDoc.NamespaceManager);

                if (styleNode == null)
                {
                    // The new style has family text and a single text-properties element, which
                    // the loop below fills.
                    styleNode = _xmlDocumentWithStyles.StylesDocument.CreateElement("style", "style", Resources.XmlNsStyle);
                    XmlAttribute styleNameAttribute = _xmlDocumentWithStyles.StylesDocument.CreateAttribute("style", "name", Resources.XmlNsStyle);
                    styleNameAttribute.Value = fontStyleName;
                    styleNode.Attributes.Append(styleNameAttribute);
                    XmlAttribute styleStyleFamilyAttribute = _xmlDocumentWithStyles.StylesDocument.CreateAttribute("style", "family", Resources.XmlNsStyle);
                    styleStyleFamilyAttribute.Value = "text";
                    styleNode.Attributes.Append(styleStyleFamilyAttribute);

                    var stylestyleTextPropertiesNode = _xmlDocumentWithStyles.StylesDocument.CreateElement("style", "text-properties", Resources.XmlNsStyle);
                    styleNode.AppendChild(stylestyleTextPropertiesNode);

                    // The combined style merges the text-properties attributes of each single-flag
                    // style from FontStyles. Every set flag must have a "Garvetro-OOo-10-<flag>"
                    // entry there, or the Attributes loop throws on a null node.
                    foreach (FontStyle value in Enum.GetValues(typeof(FontStyle)))
                    {
                        if (value == FontStyle.None)
                            continue;

                        if ((fontStyle & value) == value)
                        {
                            var propertyName = "Garvetro-OOo-10-" + Enum.GetName(typeof(FontStyle), value);
                            xpath = @"office:document-styles/office:styles/style:style[@style:name=""" + propertyName + @"""]/style:text-properties";
                            var stylestyleTextPropertiesNodeSourceNode = OpenDocumentDoc.FontStyles.SelectSingleNode(xpath, OpenDocumentDoc.NamespaceManager);

                            foreach (XmlAttribute attribute in stylestyleTextPropertiesNodeSourceNode.Attributes)
                            {
                                // Attributes are imported shallowly into StylesDocument because a
                                // node from FontStyles cannot be appended to another document.
                                // When two flags define the same attribute, Attributes.Append
                                // replaces the earlier one, so the flag later in enum order wins.
                                var textPropertiesAttribute = (XmlAttribute) _xmlDocumentWithStyles.StylesDocument.ImportNode(attribute, false);
                                stylestyleTextPropertiesNode.Attributes.Append(textPropertiesAttribute);
                            }
                        }
                    }
                    // The style is appended only after its properties are filled, so an exception
                    // in the loop above leaves no partly built style in office:styles.
                    _stylesNode.AppendChild(styleNode);
                }
                xmlElementSpanStart = _xmlDocumentWithStyles.CreateElement("text", "span", Resources.XmlNsText);
                XmlAttribute attributeStyleName = _xmlDocumentWithStyles.CreateAttribute("text", "style-name", Resources.XmlNsText);
                attributeStyleName.Value = fontStyleName;
                xmlElementSpanStart.Attributes.Append(attributeStyleName);
                _currentSpan = (XmlElement) _currentSpan.ParentNode.InsertAfter(xmlElementSpanStart, _currentSpan);
            }
            // This is recorded for None as well, so a repeated None is skipped until another style
            // has been used.
            _lastFontStyle = fontStyle;
        }
        /// <summary>
        /// Merges another builder's output at this builder's current position. Styles are copied
        /// across by style:name, skipping names already in this office:styles, and then paragraph
        /// content is copied. Only the text:span children of each source paragraph are imported;
        /// other direct children are not copied.
        /// </summary>
        public void Append(RawOpenDocumentBuilder openDocumentBuilder)
        {
            // Flushing first keeps pending text before the imported spans.
            FlushPlainText();

            XmlDocumentWithStyles source = openDocumentBuilder.XmlDocumentWithStyles;

            var stylesList = source.SelectNodes(@"office:document-styles/office:styles/style:style", OpenDocumentDoc.NamespaceManager);
            foreach (XmlNode styleNode in stylesList)
            {
                var xpath = string.Format(@"style:style[@style:name=""{0}""]", styleNode.Attributes["style:name"].Value);
                var destinationNode = _stylesNode.SelectSingleNode(xpath, OpenDocumentDoc.NamespaceManager);
                if (destinationNode == null)
                {
                    // The style node is imported into this builder's StylesDocument.
                    destinationNode = _xmlDocumentWithStyles.StylesDocument.ImportNode(styleNode, true);

                    _stylesNode.AppendChild(destinationNode);
                }
            }

            var paragraphNodes = openDocumentBuilder.XmlDocumentWithStyles.SelectNodes(@"office:document-content/office:body/office:text/text:p", OpenDocumentDoc.NamespaceManager);

            // The first source paragraph's spans join the current paragraph, and each further
            // source paragraph first starts a new one. Example: a source with paragraphs P1 and P2
            // puts P1's spans after _currentSpan, opens one new paragraph, then places P2's spans
            // after that paragraph's initial empty span.
            for (int i = 0; i < paragraphNodes.Count; i++)
            {
                if (i != 0)
                {
                    AppendNode("text:p");
                }

                var spanNodes = paragraphNodes[i].SelectNodes("text:span", OpenDocumentDoc.NamespaceManager);

                foreach (XmlNode spanNode in spanNodes)
                {
                    var spanNodeImported = (XmlElement) _xmlDocumentWithStyles.ImportNode(spanNode, true);
                    // Each imported span becomes current, so the next one lands after it and
                    // source order is kept; _lastFontStyle is not updated by imported spans.
                    _currentSpan = (XmlElement) _currentParagraph.InsertAfter(spanNodeImported, _currentSpan);
                }
            }
        }

        /// <summary>
        /// Writes text into the current span and turns control characters into elements. A null
        /// text throws on Length, so callers pass at least an empty string. Example: "a\tb\r\nc"
        /// yields "a", a tab element and "b" in the current span, then a new paragraph whose span
        /// holds "c".
        /// </summary>
        public void Append(string text)
        {
            if (text.Length == 0)
                return;

            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];

                switch (c)
                {
                    case '\f':
                        // Keine Seitenumbrüche in OOo-Dokumenten vorgesehen.
                        break;
                    case '\n':
                        AppendNode("text:line-break");
                        break;
                    case '\r':
                        // A CR followed by LF counts as one paragraph break; a lone LF is a line
                        // break within the paragraph instead.
                        AppendNode("text:p");

                        if (i < text.Length - 1 && text[i + 1] == '\n')
                        {
                            i++;
                        }

                        break;
                    case '\t':
                        AppendNode("text:tab");
                        break;
                    default:
                        AppendChar(c);
                        break;
                }
            }
            // Flushing here leaves the buffer empty after every call, which Append(FontStyle)
            // relies on when it switches spans.
            FlushPlainText();
        }

        /// <summary>
        /// Writes each unit with non-empty text, switching the span to the unit's style before
        /// appending its text. Units with null or empty text are skipped entirely, so a style
        /// carried only by an empty unit has no effect.
        /// </summary>
        public void Append(IList<ITextUnit> textUnits)
        {
            // With None as zero this starts at -2, which is neither -1 nor at or after any index,
            // so the first SuperscriptUntilLanguage unit runs the search.
            var nextFontStyleIndex = (int) FontStyle.None - 2;

            for (int i = 0; i < textUnits.Count; i++)
            {
                var text = textUnits[i].Text;

                if (string.IsNullOrEmpty(text))
                    continue;

                Append(textUnits, i, ref nextFontStyleIndex);

                Append(text);
            }
        }

        /// <summary>
        /// Creates the buffer lazily with the first character, so FlushPlainText can treat null as
        /// nothing pending.
        /// </summary>
        void AppendChar(char c)
        {
            if (_plainTextStringBuilder == null)
            {
                _plainTextStringBuilder = new StringBuilder(c.ToString());
            }
            else
            {
                _plainTextStringBuilder.Append(c);
            }
        }

        /// <summary>
        /// Adds a structural element at the insertion point; names other than the three handled
        /// here do nothing. Each case flushes first so buffered text precedes the new element.
        /// </summary>
        void AppendNode(string name)
        {
            switch (name)
            {
                case "text:line-break":
                {
                    FlushPlainText();

                    var lineBreakNode = _xmlDocumentWithStyles.CreateElement("text", "line-break", Resources.XmlNsText);
                    _currentSpan.AppendChild(lineBreakNode);

                    break;
                }
                case "text:p":
                {
                    FlushPlainText();

                    // The new paragraph's span keeps the font style in force; a heading span's
                    // style is not one (it leaves _lastFontStyle as it was) and stays behind.
                    var previousSpanStyleName = _lastFontStyle == FontStyle.None ? null : _currentSpan.GetAttributeNode("style-name", Resources.XmlNsText);
                    // The paragraph is appended at the end of office:text, not after
                    // _currentParagraph, and becomes the target for later spans.
                    var newParagraphNode = _xmlDocumentWithStyles.CreateElement("text", "p", Resources.XmlNsText);
                    _currentParagraph = (XmlElement) _textNode.AppendChild(newParagraphNode);

                    if (!string.IsNullOrEmpty(_currentParagraphStyleName))
                    {
                        XmlAttribute attributeStyleName = _currentParagraph.OwnerDocument.CreateAttribute("text", "style-name", Resources.XmlNsText);
                        attributeStyleName.Value = _currentParagraphStyleName;
                        _currentParagraph.Attributes.Append(attributeStyleName);
                    }

                    _currentSpan = (XmlElement) _currentParagraph.AppendChild(_xmlDocumentWithStyles.CreateElement("text", "span", Resources.XmlNsText));

                    if (previousSpanStyleName != null)
                    {
                        // A clone is appended because the attribute still belongs to the previous
                        // span. This carries the style across the break, so italic text
                        // interrupted by a CR continues in italic in the next paragraph.
                        _currentSpan.Attributes.Append((XmlAttribute) previousSpanStyleName.CloneNode(true));
                    }

                    break;
                }
                case "text:tab":
                {
                    FlushPlainText();

                    var tabNode = _xmlDocumentWithStyles.CreateElement("text", "tab", Resources.XmlNsText);
                    _currentSpan.AppendChild(tabNode);

                    break;
                }
            }
        }

        public void BeginBibliography(MeasurementUnitValue indentation, MeasurementUnitType indentationMeasurementUnitType, MeasurementUnitValue spaceAfter, MeasurementUnitType spaceAfterMeasurementUnitType)
        {
            // Sets up the "Garvetro-OOo-10-Bibliography" paragraph style, then opens a paragraph
            // that uses it. Calling this again appends another paragraph-properties element to the
            // same style node.
            var xPath = string.Format(@"office:document-styles/office:styles/style:style[@style:name=""Garvetro-OOo-10-Bibliography""]");
            var styleNode = _xmlDocumentWithStyles.SelectSingleNode(xPath, OpenDocumentDoc.NamespaceManager);

            // Set whether or not the style already exists, so the paragraph opened at the end, and
            // every later one, uses it.
            _currentParagraphStyleName = "Garvetro-OOo-10-Bibliography";

            if (styleNode == null)
            {
                var bibliographyStyleNode = OpenDocumentDoc.FontStyles.SelectSingleNode(xPath, OpenDocumentDoc.NamespaceManager);
                var bibliographyStyleNodeImported = _xmlDocumentWithStyles.StylesDocument.ImportNode(bibliographyStyleNode, true);

                // styleNode now points at the imported copy, which the paragraph properties below
                // extend.
                styleNode = _stylesNode.AppendChild(bibliographyStyleNodeImported);
            }

            XmlNode paragraphPropertiesNode;

            // A positive indentation gives a hanging indent: margin-left is the value and
            // text-indent its negative, so the first line starts at the margin and the following
            // lines are indented. Example: a value of 5 in the chosen unit yields margin-left "5"
            // plus the unit abbreviation, and text-indent "-5" plus the same abbreviation.
            // InvariantCulture keeps a dot as the decimal separator, as in 12.5 rather than 12,5.
            if (indentation.NumericValue > 0)
            {
                var literal = indentation.GetValue(indentationMeasurementUnitType).ToString(CultureInfo.InvariantCulture.NumberFormat) + MeasurementUnit.FindMeasurementUnitType(indentationMeasurementUnitType).Abbreviation;

                paragraphPropertiesNode = _xmlDocumentWithStyles.StylesDocument.CreateElement("style", "paragraph-properties", Resources.XmlNsStyle);
                styleNode.AppendChild(paragraphPropertiesNode);

                var marginLeftAttribute = _xmlDocumentWithStyles.StylesDocument.CreateAttribute("fo", "margin-left", Resources.XmlNsFoCompatible);
                marginLeftAttribute.Value = literal;
                paragraphPropertiesNode.Attributes.Append(marginLeftAttribute);

                var textIndentAttribute = _xmlDocumentWithStyles.StylesDocument.CreateAttribute("fo", "text-indent", Resources.XmlNsFoCompatible);
                textIndentAttribute.Value = "-" + literal;
                paragraphPropertiesNode.Attributes.Append(textIndentAttribute);

                var styleAutoTextIndentAttribute = _xmlDocumentWithStyles.StylesDocument.CreateAttribute("style", "auto-text-indent", Resources.XmlNsStyle);
                styleAutoTextIndentAttribute.Value = "false";
                paragraphPropertiesNode.Attributes.Append(styleAutoTextIndentAttribute);
            }
            else if (indentation.NumericValue < 0)
            {
                // A negative indentation indents only the first line by the absolute value;
                // NumericValue is wrapped as millimetres here and then converted into the
                // requested unit. Zero indentation adds no paragraph-properties.
                var numericValue = new MeasurementUnitValue(Math.Abs(indentation.NumericValue), MeasurementUnitType.Millimeter);
                var literal = numericValue.GetValue(indentationMeasurementUnitType).ToString(CultureInfo.InvariantCulture.NumberFormat) + MeasurementUnit.FindMeasurementUnitType(indentationMeasurementUnitType).Abbreviation;

                paragraphPropertiesNode = _xmlDocumentWithStyles.StylesDocument.CreateElement("style", "paragraph-properties", Resources.XmlNsStyle);
                styleNode.AppendChild(paragraphPropertiesNode);

                var textIndentAttribute = _xmlDocumentWithStyles.StylesDocument.CreateAttribute("fo", "text-indent", Resources.XmlNsFoCompatible);
                textIndentAttribute.Value = literal;
                paragraphPropertiesNode.Attributes.Append(textIndentAttribute);

                var styleAutoTextIndentAttribute = _xmlDocumentWithStyles.StylesDocument.CreateAttribute("style", "auto-text-indent", Resources.XmlNsStyle);
                styleAutoTextIndentAttribute.Value = "false";
                paragraphPropertiesNode.Attributes.Append(styleAutoTextIndentAttribute);
            }

            if (spaceAfter.NumericValue != 0)
            {
                xPath = "style:paragraph-properties";
                // Reuses the first paragraph-properties under the style, whether it was created
                // above or brought in by the import, and creates one only when none exists.
                paragraphPropertiesNode = styleNode.SelectSingleNode(xPath, OpenDocumentDoc.NamespaceManager);

                if (paragraphPropertiesNode == null)
                {
                    paragraphPropertiesNode = _xmlDocumentWithStyles.StylesDocument.CreateElement("style", "paragraph-properties", Resources.XmlNsStyle);
                    styleNode.AppendChild(paragraphPropertiesNode);
                }

                var marginBottomAttribute = _xmlDocumentWithStyles.StylesDocument.CreateAttribute("fo", "margin-bottom", Resources.XmlNsFoCompatible);
                marginBottomAttribute.Value = spaceAfter.GetValue(spaceAfterMeasurementUnitType).ToString(CultureInfo.InvariantCulture.NumberFormat) + MeasurementUnit.FindMeasurementUnitType(spaceAfterMeasurementUnitType).Abbreviation;
                paragraphPropertiesNode.Attributes.Append(marginBottomAttribute);
            }

            // Opens the first bibliography paragraph; text already written stays in the earlier
            // paragraphs without this style.
            AppendNode("text:p");
        }

        /// <summary>
        /// Writes all buffered characters as one text node into the current span and resets the
        /// buffer, so text gathered over many AppendChar calls becomes a single node.
        /// </summary>
        void FlushPlainText()
        {
            if (_plainTextStringBuilder == null || _plainTextStringBuilder.Length == 0)
                return;

            XmlText textNode = _xmlDocumentWithStyles.CreateTextNode(_plainTextStringBuilder.ToString());
            _currentSpan.AppendChild(textNode);

            _plainTextStringBuilder = null;
        }


        /// <summary>
        /// The interface overload casts, so passing any other IRawFileFormatBuilder type throws
        /// InvalidCastException.
        /// </summary>
        void IRawFileFormatBuilder.Append(IRawFileFormatBuilder rawFileFormatBuilder)
        {
            Append((RawOpenDocumentBuilder)rawFileFormatBuilder);
        }
    }
}

/*
 * Writes knowledge items and bibliographies into an Aspose.Words document through DocumentBuilder
 * extension methods. InsertKnowledgeItems walks the items in order and writes core statements,
 * rich text, images or links, captions and metadata lines. It resets builder formatting between
 * items so styles do not carry into the next one. Source references are not formatted as text
 * here: InsertKnowledgeItemReference chooses footnote or in-text placement. The two inserters then
 * either write a page range or short title directly, or add an empty run that is registered in the
 * composition's AsposeWordsPlaceholderEntries. InsertReferences builds a sorted CitationManager
 * and hands it to AsposeWordsPublication to compose a bibliography.
 */
using ZenlaNia.AI;
using ZenlaNia.ApplicationInsights;
using Aspose.Words;
using ZenlaNia.Garvetro.Citations;
using ZenlaNia.Garvetro.Metadata;
using ZenlaNia.Garvetro.BackOffice;
using ZenlaNia.FileSerialization;
using ZenlaNia.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace ZenlaNia.Garvetro.Composition
{
	/// <summary>
	/// Static holder for DocumentBuilder extensions; the attribute keeps the public class out of
	/// IntelliSense listings in consuming code.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class CompositionUtility
	{
		/// <summary>
		/// Returns either A4 or Letter depending on the user's system settings.
		/// </summary>
		public static Aspose.Words.PaperSize DefaultPaperSize
		{
			get
			{
				// Metric regions get A4; every other region gets Letter.
				return RegionInfo.CurrentRegion.IsMetric
				? Aspose.Words.PaperSize.A4
				: Aspose.Words.PaperSize.Letter;
			}
		}
		/// <summary>
		/// Fits an image file into a container given in points, height before width, and keeps the
		/// aspect ratio. An image smaller than the container in both dimensions keeps its natural
		/// size. Otherwise the dimension with the larger overflow ratio stays at the container size
		/// and the other shrinks. Example: container 300 by 300 and image 600 wide by 400 high give
		/// a width ratio of 2 and a height ratio of 1.33. Height becomes 300 × 1.33 / 2 = 200, so
		/// the result is 300 wide by 200 high. All outputs are rounded to two decimals.
		/// </summary>
		internal static void CalculateImageSize(string imagePath, double containerHeight, double containerWidth, out double targetHeight, out double targetWidth)
		{
			using Image srcImage = Image.FromFile(imagePath);
			targetHeight = Math.Round(containerHeight, 2);
			targetWidth = Math.Round(containerWidth, 2);
			// Pixel sizes are converted to points with Aspose's ConvertUtil so they compare in the
			// same unit as the container.
			double imageHeight = ConvertUtil.PixelToPoint(srcImage.Height);
			double imageWidth = ConvertUtil.PixelToPoint(srcImage.Width);
			// The comparison is strict: an image exactly the container's size goes to the scaling
			// branch, where both ratios are 1 and the size stays the same.
			if (imageHeight < targetHeight && imageWidth < targetWidth)
			{
				targetHeight = Math.Round(imageHeight, 2);
				targetWidth = Math.Round(imageWidth, 2);
			}
			else
			{
				var resizeWidthProportion = imageWidth / targetWidth;
				var resizeHeightPorportion = imageHeight / targetHeight;
				// normalize the image width and height to the bounds of the target bounds.
				if (resizeWidthProportion > resizeHeightPorportion)
					targetHeight = Math.Round(targetHeight * (resizeHeightPorportion / resizeWidthProportion), 2);
				else
					targetWidth = Math.Round(targetWidth * (resizeWidthProportion / resizeHeightPorportion), 2);
			}
		}
		/// <summary>
		/// Runs the batch routine on a one-element list, so a single item gets the same image and
		/// reference handling but never a trailing separator.
		/// </summary>
		internal static void InsertKnowledgeItem(this DocumentBuilder builder, KnowledgeItem knowledgeItem, KnowledgeItemComposition composition)
		{
			InsertKnowledgeItems(builder, new List<KnowledgeItem>() { knowledgeItem }, composition);
		}
		internal static void InsertKnowledgeItems(this DocumentBuilder builder, IEnumerable<KnowledgeItem> knowledgeItems, KnowledgeItemComposition composition)
		{
			// Nothing is written for null or empty input.
			if (knowledgeItems is null || !knowledgeItems.Any()) { return; }
			// The citation style comes from the first item's project and is used for every item.
			// Under OmitReference it stays null; both reference calls below check the same
			// condition, so the null style is never passed on.
			var citationStyle = composition.ReferenceHandling == KnowledgeItemCompositionReferenceHandling.OmitReference ? default : knowledgeItems.First().Project.ProjectUserSettings.CitationStyle;
			var count = knowledgeItems.Count();

			// Indexed with ElementAt so the separator step at the end can look at the next item's
			// type.
			for (int i = 0; i < count; i++)
			{
				var knowledgeItem = knowledgeItems.ElementAt(i);
				// Highlights are skipped before anything is written, including the separator step
				// at the end of the loop.
				if(knowledgeItem.QuotationType == QuotationType.Highlight ) { continue; }  // Don't include highlights in report

				switch (knowledgeItem.KnowledgeItemType)
				{
					case KnowledgeItemType.File:
						{
							if (composition.IsRowVisible(KnowledgeItemPropertyDescriptor.CoreStatement))
							{
								if (composition.CoreStatementStyle is not null)
								{
									builder.ParagraphFormat.Style = composition.CoreStatementStyle;
								}

								builder.Writeln(knowledgeItem.ToString());
								// Formatting is cleared right after the core statement so its
								// style does not carry into the link, image or caption below.
								builder.Font.ClearFormatting();
								builder.ParagraphFormat.ClearFormatting();
							}

							// The body (link or image, caption, reference) is written only when
							// some visible row other than the core statement exists; otherwise the
							// file item is reduced to its core statement line.
							if (composition.Rows.Where(row => row.Visible).Any(item => item.Property != KnowledgeItemPropertyDescriptor.CoreStatement))
							{
								var resourceType = knowledgeItem.Address.LinkedResourceType;
								switch (resourceType)
								{
									case LinkedResourceType.RemoteUri:
										// Remote addresses become a hyperlink whose display text
										// is the resolved URI in ReverseHierarchical form; unlike
										// the file cases, no line break follows.
										builder.InsertHyperlink(knowledgeItem.Address, knowledgeItem.Address.Resolve().ToString(UriFormatStyle.ReverseHierarchical), false);
										break;
									case LinkedResourceType.AttachmentFile:
									case LinkedResourceType.AttachmentRemote:
									case LinkedResourceType.AbsoluteFileUri:
									case LinkedResourceType.RelativeFileUri:
										// Local and attachment addresses are resolved to a file.
										// Only an existing file can become an image; anything else
										// falls back to a hyperlink.
										var fileInfo = knowledgeItem.Address.Resolve().GetFileInfo();
										if (fileInfo != null && fileInfo.Exists)
										{
											// Lowercased so that ".PNG" and ".png" reach the same
											// case.
											var extension = fileInfo.Extension.ToLowerInvariant();
											switch (extension)
											{
												case ".bmp":
												case ".gif":
												case ".jpg":
												case ".jpeg":
												case ".png":
												case ".wmf":
												case ".emf":
													// There are three image modes. With EmbedImage off,
													// the image is linked through a field. With
													// embedding and resampling, it is embedded as a
													// thumbnail. With embedding but no resampling, it is
													// embedded at a fitted size. Each mode reports its
													// exception to telemetry and swallows it, so one
													// failing image does not stop the remaining items.
													if (!composition.EmbedImage)
													{
														try
														{
															// Backslashes in the path are doubled because a
															// field code treats a backslash as an escape. The \d
															// switch makes Word keep only the link and not store
															// the picture data in the document.
															string includePictureField = $"INCLUDEPICTURE \"{fileInfo.FullName.Replace(@"\", @"\\")}\" \\* MERGEFORMAT \\d";
															builder.InsertField(includePictureField);
															Telemetry.TrackTrace("InsertKnowledgeItem > Image > Link",
															SeverityLevel.Verbose,
															("KnowledgeItem", knowledgeItem.CoreStatement),
															("Image", fileInfo.FullName),
															("Field code", includePictureField));
														}
														catch (Exception ex)
														{
															Telemetry.TrackException(ex, SeverityLevel.Error);
														}
													}
													else if (composition.EmbedImage && composition.ResampleImage)
													{
														try
														{
															// The thumbnail width is 300 passed through
															// PointToPixel and truncated to int.
															var targetWidth = (int)300d.PointToPixel();
															RtfUtility.InsertThumbnail(builder, fileInfo.FullName, targetWidth);
														}
														catch (Exception ex)
														{
															Telemetry.TrackException(ex, SeverityLevel.Error);
														}
													}
													else if (composition.EmbedImage && !composition.ResampleImage)
													{
														try
														{
															var width = 300;
															var height = 300;
															// Fits the image into a 300 by 300 point box.
															// CalculateImageSize takes height before width,
															// while InsertImage below takes width before height.
															CalculateImageSize(fileInfo.FullName, height, width, out double outHeight, out double outWidth);
															builder.InsertImage(fileInfo.FullName, outWidth, outHeight);
															Telemetry.TrackTrace(new SasTraceTelemetry
															{
																Message = "InsertKnowledgeItem > Image > Embed",
																SeverityLevel = SeverityLevel.Verbose,
																Properties =
																{
																	{ "KnowledgeItem", knowledgeItem?.CoreStatement.ToStringSafe() },
																	{ "Image", fileInfo.FullName },
																	{ "Inserted Width", outWidth.ToString() },
																	{ "Inserted Height", outHeight.ToString() }
																}
															});
														}
														catch (Exception ex)
														{
															Telemetry.TrackException(ex, SeverityLevel.Error);
														}
													}
													break;
												default:
													builder.InsertHyperlink(knowledgeItem.Address, knowledgeItem.Address.Resolve().ToString(UriFormatStyle.ReverseHierarchical), false);
													break;
											}
											// Ends the paragraph after the image or link of any
											// existing file.
											builder.Writeln();
										}
										else
										{
											builder.InsertHyperlink(knowledgeItem.Address, knowledgeItem.Address.Resolve().ToString(UriFormatStyle.ReverseHierarchical), false);
											builder.Writeln();
										}
										break;
									// Items without a usable address get no link or image, but can
									// still get a caption and reference below.
									case LinkedResourceType.Empty:
									case LinkedResourceType.NotAnUri:
										break;
								}

								// The caption starts a new paragraph in the built-in Caption
								// style. It is written without a line break, so an in-text
								// reference follows on the same line.
								if (!string.IsNullOrEmpty(knowledgeItem.ImageDescription))
								{
									builder.Writeln();
									builder.ParagraphFormat.StyleIdentifier = StyleIdentifier.Caption;
									builder.Write(knowledgeItem.ImageDescription);
								}

								if (knowledgeItem.Reference is not null && composition.ReferenceHandling != KnowledgeItemCompositionReferenceHandling.OmitReference)
								{
									InsertKnowledgeItemReference(knowledgeItem, builder, composition, citationStyle);
								}
							}
						}
						break;
					case KnowledgeItemType.Subheading:
						{
							if (composition.SubheadingStyle is not null)
							{
								builder.ParagraphFormat.Style = composition.SubheadingStyle;
							}
							// Written without a line break; the separator step closes the
							// paragraph and clears the subheading style. A subheading that comes
							// last gets no separator.
							builder.Write(knowledgeItem.ToString());
						}
						break;
					default:
						{
							if (composition.IsRowVisible(KnowledgeItemPropertyDescriptor.CoreStatement))
							{
								if (composition.CoreStatementStyle is not null)
								{
									builder.ParagraphFormat.Style = composition.CoreStatementStyle;
								}

								builder.Writeln(knowledgeItem.ToString());
								// Text-like items reset the paragraph style to Normal instead of
								// clearing all formatting.
								builder.ParagraphFormat.StyleIdentifier = StyleIdentifier.Normal;
							}

							if (composition.Rows.Where(row => row.Visible).Any(item => item.Property != KnowledgeItemPropertyDescriptor.CoreStatement))
							{
								builder.ParagraphFormat.StyleIdentifier = StyleIdentifier.Normal;
								// The item's body is inserted as RTF. Font formatting is then
								// cleared so the RTF's character formatting does not reach the
								// reference or metadata lines.
								builder.InsertRtf(knowledgeItem.TextRtf);
								builder.Font.ClearFormatting();

								if (knowledgeItem.Reference is not null && composition.ReferenceHandling != KnowledgeItemCompositionReferenceHandling.OmitReference)
								{
									InsertKnowledgeItemReference(knowledgeItem, builder, composition, citationStyle);
								}
							}
						}
						break;
				}

				// Only text and file items get metadata lines. Each line opens a new paragraph,
				// resets font and paragraph formatting to the Normal style, and writes a localized
				// label with the values joined by "; ". Categories, keywords and groups are
				// skipped when empty; modification info is written whenever its row is visible.
				if (knowledgeItem.KnowledgeItemType is KnowledgeItemType.Text or KnowledgeItemType.File)
				{
					if (composition.IsRowVisible(KnowledgeItemPropertyDescriptor.Categories) && knowledgeItem.Categories.Any())
					{
						builder.Writeln();
						builder.Font.ClearFormatting();
						builder.ParagraphFormat.ClearFormatting();
						builder.ParagraphFormat.Style = builder.Document.Styles[StyleIdentifier.Normal];
						builder.Write(KnowledgeItemPropertyDescriptor.Categories.GetNameLocalized(false) + ": " + knowledgeItem.Categories.ToString("; "));
					}

					if (composition.IsRowVisible(KnowledgeItemPropertyDescriptor.Keywords) && knowledgeItem.Keywords.Any())
					{
						builder.Writeln();
						builder.Font.ClearFormatting();
						builder.ParagraphFormat.ClearFormatting();
						builder.ParagraphFormat.Style = builder.Document.Styles[StyleIdentifier.Normal];
						builder.Write(KnowledgeItemPropertyDescriptor.Keywords.GetNameLocalized(false) + ": " + knowledgeItem.Keywords.ToString("; "));
					}

					if (composition.IsRowVisible(KnowledgeItemPropertyDescriptor.Groups) && knowledgeItem.Groups.Any())
					{
						builder.Writeln();
						builder.Font.ClearFormatting();
						builder.ParagraphFormat.ClearFormatting();
						builder.ParagraphFormat.Style = builder.Document.Styles[StyleIdentifier.Normal];
						builder.Write(KnowledgeItemPropertyDescriptor.Groups.GetNameLocalized(false) + ": " + knowledgeItem.Groups.ToString("; "));
					}

					if (composition.IsRowVisible(KnowledgeItemPropertyDescriptor.ModifiedBy))
					{
						builder.Writeln();
						builder.Font.ClearFormatting();
						builder.ParagraphFormat.ClearFormatting();
						builder.ParagraphFormat.Style = builder.Document.Styles[StyleIdentifier.Normal];
						builder.Write(KnowledgeItemPropertyDescriptor.ModifiedBy.GetNameLocalized(true) + ": " + knowledgeItem.GetModificationText());
					}
				}

				// Separators go only between items, never after the last one.
				if (i < count - 1)
				{
					// Don't add extra spaces in between non-visible core statements and subheadings
					// except before knowledge items with core statements.
					if (!composition.IsRowVisible(KnowledgeItemPropertyDescriptor.CoreStatement) && knowledgeItem.KnowledgeItemType != KnowledgeItemType.Subheading && knowledgeItems.ElementAt(i + 1).KnowledgeItemType != KnowledgeItemType.Subheading)
					{
						builder.Writeln();
						builder.ParagraphFormat.ClearFormatting();
					}

					// New paragraph
					builder.Writeln();
					// The next item starts on a fresh paragraph with cleared font and the Normal
					// style, so nothing from this item carries over.
					builder.Font.ClearFormatting();
					builder.ParagraphFormat.ClearFormatting();
					builder.ParagraphFormat.Style = builder.Document.Styles[StyleIdentifier.Normal];
				}
			}
		}
		/// <summary>
		/// Explicit handling values decide the placement directly. Full format with footnotes goes
		/// to a footnote; full format with in-text citations, page range and short title go in
		/// text. Any other value falls back to the style's citation system, where the three
		/// footnote-based systems produce footnotes. citationStyle is read only in that fallback.
		/// </summary>
		private static void InsertKnowledgeItemReference(KnowledgeItem knowledgeItem, DocumentBuilder builder, KnowledgeItemComposition composition, CitationStyle citationStyle, string overridingPlaceholder = null)
		{
			switch (composition.ReferenceHandling)
			{
				case KnowledgeItemCompositionReferenceHandling.FullFormatWithFootnotes:
					{
						Telemetry.TrackTrace($"Calling {nameof(InsertKnowledgeItemReferenceAsFootnote)}", SeverityLevel.Verbose, ("KnowledgeItemCompositionReferenceHandling", composition.ReferenceHandling.ToStringSafe()));
						InsertKnowledgeItemReferenceAsFootnote(knowledgeItem, builder, composition, overridingPlaceholder);
					}
					break;
				case KnowledgeItemCompositionReferenceHandling.FullFormatWithInTextCitations:
				case KnowledgeItemCompositionReferenceHandling.InsertPageRange:
				case KnowledgeItemCompositionReferenceHandling.InsertShortTitle:
					{
						Telemetry.TrackTrace($"Calling {nameof(InsertKnowledgeItemReferenceInText)}", SeverityLevel.Verbose, ("KnowledgeItemCompositionReferenceHandling", composition.ReferenceHandling.ToStringSafe()));
						InsertKnowledgeItemReferenceInText(knowledgeItem, builder, composition, overridingPlaceholder);
					}
					break;
				// Use the bibliography settings so that we don't end up having citations that don't occur in the bibliography.
				default:
					{
						switch (citationStyle.CitationSystem)
						{
							case CitationSystem.AuthorTitleForewordFootnoteStyle:
							case CitationSystem.AuthorTitleFootnoteStyle:
							case CitationSystem.TitleFootnoteStyle:
							{
								Telemetry.TrackTrace($"Calling {nameof(InsertKnowledgeItemReferenceAsFootnote)}", SeverityLevel.Verbose, (nameof(KnowledgeItemCompositionReferenceHandling), composition.ReferenceHandling.ToStringSafe()), (nameof(CitationStyle.CitationSystem), citationStyle.CitationSystem.ToStringSafe()));
								InsertKnowledgeItemReferenceAsFootnote(knowledgeItem, builder, composition, overridingPlaceholder);
							}
							break;
							default:
							{
								Telemetry.TrackTrace($"Calling {nameof(InsertKnowledgeItemReferenceInText)}", SeverityLevel.Verbose, (nameof(KnowledgeItemCompositionReferenceHandling), composition.ReferenceHandling.ToStringSafe()), (nameof(CitationStyle.CitationSystem), citationStyle.CitationSystem.ToStringSafe()));
								InsertKnowledgeItemReferenceInText(knowledgeItem, builder, composition, overridingPlaceholder);
							}
							break;
						}
						break;
					}
			}
		}

		private static void InsertKnowledgeItemReferenceInText(KnowledgeItem knowledgeItem, DocumentBuilder builder, KnowledgeItemComposition composition, string overridingPlaceholder = null)
		{
			switch (composition.ReferenceHandling)
			{
				case KnowledgeItemCompositionReferenceHandling.InsertPageRange:
					if (knowledgeItem.Reference is null) { return; }
					var pageRange = knowledgeItem.PageRange;
					// The prefix is a single space, except for a file item without an image
					// description, where the reference follows the link or image paragraph
					// directly.
					var text = knowledgeItem.KnowledgeItemType == KnowledgeItemType.File ?
						string.IsNullOrEmpty(knowledgeItem.ImageDescription) ? string.Empty : " " : // No additional space needed if no image description is available.
						" ";
					// Nothing is written when the start page renders as an empty string.
					if (string.IsNullOrEmpty(pageRange.StartPage.ToString())) { return; }
					var numberingType = string.Empty;
					// Picks a localized caption prefix for the numbering type; types not listed
					// use the page prefix.
					switch (knowledgeItem.PageRange.NumberingType)
					{
						case NumberingType.Column:
							numberingType = Strings.NumberingTypeSmartRepeaterRowCaption_Column;
							break;
						case NumberingType.Margin:
							numberingType = Strings.NumberingTypeSmartRepeaterRowCaption_Margin;
							break;
						case NumberingType.Other:
							numberingType = Strings.NumberingTypeSmartRepeaterRowCaption_Other;
							break;
						case NumberingType.Paragraph:
							numberingType = Strings.NumberingTypeSmartRepeaterRowCaption_Paragraph;
							break;
						default:
							numberingType = Strings.NumberingTypeSmartRepeaterRowCaption_Page;
							break;
					}
					// Example: a text item with range 12–15 and page numbering writes " (" plus
					// the page prefix plus "12–15)". With NumberingType.Other the prefix is
					// dropped, giving " (12–15)".
					if (knowledgeItem.PageRange.NumberingType == NumberingType.Other)
					{
						builder.Write(string.Format("{0}({1})", text, pageRange));
					}
					else
					{
						builder.Write(string.Format("{0}({1}{2})", text, numberingType, pageRange));
					}
					break;
				case KnowledgeItemCompositionReferenceHandling.InsertShortTitle:
					if (knowledgeItem.Reference is null) { return; }
					// Writes a space and the reference's string form, with no parentheses.
					builder.Write(" " + knowledgeItem.Reference.ToString());
					break;
				default:
					// The extra space is written only for text items, and only when the project's
					// citation style requires it.
					if (knowledgeItem.Project.ProjectUserSettings.CitationStyle.IsSpaceBeforeCitationRequired && knowledgeItem.KnowledgeItemType == KnowledgeItemType.Text)
					{
						builder.Write(" ");
					}
					// Writes no citation text. An empty run is appended to the current paragraph
					// as a position marker. The AsposeWordsPlaceholderEntry ties that run to the
					// item and the BodyText story, and is collected on the composition.
					var run = new Run(builder.Document);
					builder.CurrentParagraph.Runs.Add(run);
					var entry = new AsposeWordsPlaceholderEntry(builder, run, knowledgeItem, StoryRangeType.BodyText);
					composition.AsposeWordsPlaceholderEntries.Add(entry);
					break;
			}
		}
		/// <summary>
		/// Creates a footnote at the builder position with a single space as its initial text. An
		/// empty run is added to the footnote's first paragraph and registered as a placeholder
		/// entry with the Footnote story type, the same way the in-text path registers its entry.
		/// </summary>
		private static void InsertKnowledgeItemReferenceAsFootnote(KnowledgeItem knowledgeItem, DocumentBuilder builder, KnowledgeItemComposition composition, string overridingPlaceholder = null)
		{
			var footnote = builder.InsertFootnote(FootnoteType.Footnote, " ");
			var run = new Run(builder.Document);
			footnote.Paragraphs[0].Runs.Add(run);
			var entry = new AsposeWordsPlaceholderEntry(builder, run, knowledgeItem, StoryRangeType.Footnote);
			composition.AsposeWordsPlaceholderEntries.Add(entry);
		}

		#region Reference
		/// <summary>
		/// Inserts the content of the <see cref="Reference"/> into the <see cref="DocumentBuilder"/>.
		/// </summary>
		/// <param name="builder">The document builder instance.</param>
		/// <param name="reference">The <see cref="Reference"/> that contains the information.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void InsertReference(this DocumentBuilder builder, Reference reference)
		{
			// Wraps a single reference in a list and uses the defaults: project citation style, no
			// grouping set, custom sort and grouping not suppressed.
			InsertReferences(builder, new List<Reference>() { reference });
		}
		/// <summary>
		/// Inserts the content of the <see cref="Reference"/> into the <see cref="DocumentBuilder"/>.
		/// </summary>
		/// <param name="builder">The document builder instance.</param>
		/// <param name="references">A collection of <see cref="Reference"/> publications.</param>
		/// <param name="citationStyle">Optional parameter that overrides the composition's <see cref="CitationStyle"/>.</param>
		/// <param name="groupingSet">Optional parameter that overrides the composition's <see cref="BibliographyGroupingSet"/>.</param>
		/// <param name="sortOption">Determines whether to sort the references by the chosen <see cref="CitationStyle"/>'s sorting definition or by the custom order.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void InsertReferences(this DocumentBuilder builder, IEnumerable<Reference> references, CitationStyle citationStyle = null, BibliographyGroupingSet groupingSet = null, ReferenceCompositionSortOption sortOption = ReferenceCompositionSortOption.Custom, bool suppressGrouping = false)
		{
			// Returns without writing for null or empty input.
			if (references is null || !references.Any()) return;
			// The engine and the fallback citation style come from the first reference's project
			// and are used for the whole collection.
			var engine = references.First().Project.Engine;
			citationStyle = citationStyle ?? references.First().Project.ProjectUserSettings.CitationStyle;
			var citationManager = new CitationManager(engine, citationStyle, references.Cast<Reference>());
			// The grouping set is assigned as passed, including null.
			citationManager.GroupingSet = groupingSet;
			citationManager.SuppressGrouping = suppressGrouping;
			// Only SortByCitationStyle sorts by the style's ordering; Custom, the default, sorts
			// by grouping.
			if (sortOption == ReferenceCompositionSortOption.SortByCitationStyle)
			{
				citationManager.BibliographyCitations.Sort(citationStyle);
			}
			else
			{
				citationManager.BibliographyCitations.SortByGrouping();
			}
			// AsposeWordsPublication composes the bibliography from the configured manager.
			AsposeWordsPublication.ComposeBibliography(builder, citationManager);
		}
		#endregion
	}
}

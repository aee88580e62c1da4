/*
 * Turns a block of text into bibliographic references by finding every line that starts with
 * "Coins:" (case-insensitive) and reading the key/value pairs after it. For each line, Import
 * undoes percent and entity escaping and picks a reference type from the genre, type or format
 * field. It then walks the "&rft." pairs in order, filling one Reference and, for contributions, a
 * parent edited book that is created on first need. Page and author-name parts collected across
 * pairs are combined after the walk, and some book fields depend on whether an earlier pair
 * already created the parent. An exception anywhere discards all results and returns null after
 * reporting telemetry.
 */
using ZenlaNia.ApplicationInsights;
using ZenlaNia.Garvetro.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZenlaNia.Garvetro.Metadata;

namespace ZenlaNia.Garvetro.DataExchange
{
    /// <summary>
    /// Keeps no instance state, since Import builds its settings, result list and per-line
    /// variables on each call.
    /// </summary>
    public class COInS
    {
        /// <summary>
        /// A fixed Guid parsed from a literal at type initialization and shared by all instances.
        /// </summary>
        public static Guid Id = new Guid("54B6DF2C-9C53-4D8A-9508-B72A552016FB");

        /// <summary>
        /// Uri.EscapeUriString percent-encodes characters not allowed in a URI but leaves reserved
        /// characters such as '&amp;', '=' and '/' as they are.
        /// </summary>
        private string Encode(string coins)
        {
            coins = Uri.EscapeUriString(coins);
            return coins;
        }

        /// <summary>
        /// Returns a list holding each parsed reference, directly followed by its parent book when
        /// one was created. An input with no "Coins:" line gives an empty list, while a thrown
        /// exception, including the one Regex raises on null text, gives null. The project is
        /// passed to every Reference, Person, Periodical, Publisher and SeriesTitle created here.
        /// </summary>
        public List<Reference> Import(string coinsText, Project project)
        {
            var personSettings = new PersonTextParserSettings();
            personSettings.Sequence = PersonNameSequence.FirstnameLastname;
            personSettings.Splitter = ",";

            // Collects references across all matched lines. A failure on any later line returns
            // null instead of this partial list.
            var results = new List<Reference>();

            try
            {
                //extract the coins all COinS adds' starts with "Coins"
                var coins_adds = Regex.Matches(coinsText, "Coins:.+?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

                // The lazy pattern runs to '$' under Multiline, and '.' does not cross a newline,
                // so each match is one line from "Coins:" to its end. With Windows line endings
                // the trailing '\r' stays in the match.
                foreach (Match coins in coins_adds)
                {
                    // Starts as an internet document, and every branch of the genre mapping below
                    // overwrites this type.
                    var result = new Reference(project, ReferenceType.InternetDocument);

                    var coinsData = coins.Value;

                    // Replace is ordinal and case-sensitive, so only the exact spelling "Coins:"
                    // is removed.
                    coinsData = coinsData.Replace("Coins:", string.Empty);

                    // '+' becomes a space before unescaping, so a literal plus survives only if it
                    // was sent as %2B. For example, "Data+Science%2B" ends as "Data Science+".
                    coinsData = coinsData.Replace("+", " ");
                    // The Replace calls that follow turn percent sequences and entities still
                    // present after this call into characters, so text escaped twice, such as
                    // "%2523", still ends as "#".
                    coinsData = UriUtility.UnescapeDataString(coinsData);
                    // Decodes the entities for a double quote and an ampersand, so an "&amp;rft."
                    // sequence becomes the "&rft." separator the pair pattern looks for.
                    coinsData = coinsData.Replace("&#34;", "\"");
                    coinsData = coinsData.Replace("&amp;", "&");

                    // Each Replace is ordinal and case-sensitive, so lowercase escapes such as
                    // "%2f" are not changed by this list.
                    coinsData = coinsData.Replace("%23", "#");
                    coinsData = coinsData.Replace("%25", "%");
                    coinsData = coinsData.Replace("%26", "&");
                    coinsData = coinsData.Replace("%2F", "/");
                    coinsData = coinsData.Replace("%3C", "<");
                    coinsData = coinsData.Replace("%3D", "=");
                    coinsData = coinsData.Replace("%3E", ">");
                    coinsData = coinsData.Replace("%3F", "?");
                    coinsData = coinsData.Replace("%3A", ":");
                    coinsData = coinsData.Replace("&amp;", ";");
                    coinsData = coinsData.Replace("%21", "!");
                    coinsData = coinsData.Replace("%23", "#");
                    coinsData = coinsData.Replace("%24", "$");
                    coinsData = coinsData.Replace("%25", "%");
                    coinsData = coinsData.Replace("%26", "&");
                    coinsData = coinsData.Replace("%27", "'");
                    coinsData = coinsData.Replace("%28", "(");
                    coinsData = coinsData.Replace("%29", ")");
                    coinsData = coinsData.Replace("%2A", "*");
                    coinsData = coinsData.Replace("%2B", "+");
                    coinsData = coinsData.Replace("%2F", "/");
                    coinsData = coinsData.Replace("%2C", ",");
                    coinsData = coinsData.Replace("%3C", "<");
                    coinsData = coinsData.Replace("%3D", "=");
                    coinsData = coinsData.Replace("%3E", ">");
                    coinsData = coinsData.Replace("%3F", "?");
                    coinsData = coinsData.Replace("%3B", ";");
                    coinsData = coinsData.Replace("%3A", ":");
                    coinsData = coinsData.Replace("%40", "@");
                    coinsData = coinsData.Replace("%5B", "[");
                    coinsData = coinsData.Replace("%5D", "]");
                    coinsData = coinsData.Replace("&lt", "<");
                    coinsData = coinsData.Replace("&rt", ">");

                    // Page and author-name parts are only stored while the pairs are walked, then
                    // combined after the loop, because spage, epage, aulast and aufirst can come
                    // in any order.
                    var pages = string.Empty;
                    var epages = string.Empty;
                    var firstname = string.Empty;
                    var lastname = string.Empty;
                    var middlename = string.Empty;
                    var suffix = string.Empty;

                    //gets the genre/type
                    var genre = Regex.Match(coinsData, "rft.genre=.+?\\&|rft.genre=.+?>", RegexOptions.IgnoreCase).Value;
                    // The first pattern keeps "rft.genre=" up to the first '&' after it, or up to
                    // a '>' if no '&' follows on the line. This fallback ends the value at a
                    // double quote instead. For example, "rft.genre=book&rft.btitle=X" yields
                    // "rft.genre=book&", which the cleanup below reduces to "book".
                    if (genre.Length == 0)
                    {
                        genre = Regex.Match(coinsData, "rft.genre=.+?\"", RegexOptions.IgnoreCase).Value;
                    }
                    if (genre.Length == 0)
                    {
                        // rft.type is read only when no rft.genre pattern matched.
                        genre = Regex.Match(coinsData, "rft.type=.+?&", RegexOptions.IgnoreCase | RegexOptions.Singleline).Value;
                    }
                    if (genre.Length == 0)
                    {
                        // The last resort reads the format named by rft_val_fmt and strips its
                        // fixed prefix, so a format ending in ":book&" leaves "book&". This runs
                        // before "rft_" is rewritten to "rft.", so the underscore form is what
                        // matches here.
                        genre = Regex.Match(coinsData, "rft_val_fmt=.+?\\&", RegexOptions.IgnoreCase | RegexOptions.Singleline).Value;
                        genre = genre.Replace("rft_val_fmt=info:ofi/fmt:kev:mtx:", string.Empty);
                    }

                    // The cleanup applies to whichever pattern matched. It leaves an empty string
                    // when none did, and an empty genre falls through to the final else as an
                    // internet document.
                    genre = genre.Replace("rft.type=", string.Empty);
                    genre = genre.Replace("rft.genre=", string.Empty);
                    genre = genre.Replace("&", string.Empty);
                    genre = genre.Replace("\"", string.Empty);
                    genre = genre.Replace(">", string.Empty);
                    genre = genre.ToLower();

                    // Genres are compared after lowercasing, and several are German terms. Any
                    // value not listed here maps to an internet document.
                    if (genre == "article" || genre == "artikel" || genre == "journal")
                    {
                        //Handles old version of Helveticat.ch coins
                        var isbn = Regex.Match(coinsData, "rft.isbn=(?<ISBN>.*?)&", RegexOptions.IgnoreCase).Groups["ISBN"].Value;
                        var issn = Regex.Match(coinsData, "rft.issn=(?<ISSN>.*?)&", RegexOptions.IgnoreCase).Groups["ISSN"].Value;
                        // An article-like genre that still has an ISBN is treated as a
                        // contribution in a book. The ISBN pattern needs a '&' after the value, so
                        // an ISBN that is the last pair on the line is not seen here.
                        if (!string.IsNullOrEmpty(isbn))
                        {
                            result.ReferenceType = ReferenceType.Contribution;
                        }
                        else
                        {
                            result.ReferenceType = ReferenceType.JournalArticle;
                        }
                    }
                    else if (genre == "issue" || genre == "andere")
                    {
                        result.ReferenceType = ReferenceType.Unknown;
                    }
                    else if (genre == "proceeding")
                    {
                        result.ReferenceType = ReferenceType.Contribution;
                    }
                    else if (genre == "conference")
                    {
                        result.ReferenceType = ReferenceType.ConferenceProceedings;
                    }
                    else if (genre == "preprint")
                    {
                        result.ReferenceType = ReferenceType.Unknown; ;
                    }
                    else if (genre == "unknown")
                    {
                        result.ReferenceType = ReferenceType.Unknown;
                    }
                    else if (genre == "book" || genre == "monographie")
                    {
                        result.ReferenceType = ReferenceType.Book;
                    }
                    else if (genre == "bookitem" || genre.IndexOf("beitrag im") != -1)
                    {
                        result.ReferenceType = ReferenceType.Contribution;
                    }
                    else if (genre == "sammelwerk")
                    {
                        result.ReferenceType = ReferenceType.BookEdited;
                    }
                    else if (genre == "report")
                    {
                        result.ReferenceType = ReferenceType.Unknown;
                    }
                    else if (genre == "blogpost")
                    {
                        result.ReferenceType = ReferenceType.InternetDocument;
                    }
                    else if (genre == "diplomarbeit" || genre == "dissertation" || genre == "thesis" ||
                        genre == "magisterarbeit" || genre == "abschulssarbeit" || genre == "dissertation"
                        || genre == "abschlußarbeit")
                    {
                        result.ReferenceType = ReferenceType.Thesis;
                    }
                    else if (genre == "interview")
                    {
                        result.ReferenceType = ReferenceType.InterviewMaterial;
                    }
                    else if (genre == "graues werk")
                    {
                        result.ReferenceType = ReferenceType.UnpublishedWork;
                    }
                    else if (genre == "vortrag")
                    {
                        result.ReferenceType = ReferenceType.Lecture;
                    }
                    else if (genre == "zeitungsartikel")
                    {
                        result.ReferenceType = ReferenceType.NewspaperArticle;
                    }
                    else if (genre == "manuskript" || genre == "transkript")
                    {
                        result.ReferenceType = ReferenceType.Manuscript;
                    }
                    else
                    {
                        result.ReferenceType = ReferenceType.InternetDocument;
                    }

                    // Parent book for contributions, created on first need by btitle, title,
                    // jtitle, date or isbn and linked as ParentReference. Edition, issue, series,
                    // place and publisher pairs go to it only when it already exists at that point
                    // in the walk.
                    Reference book = null;

                    // Turns "rft_" forms such as "&rft_id=" into "&rft.id=", so one pattern and
                    // one key format serve both. The Replace works on the whole line, values
                    // included.
                    coinsData = coinsData.Replace("rft_", "rft.");
                    // TYPE is "&rft." or "&rfr_", and KEY runs lazily to the first '='. VALUE runs
                    // lazily to the next "&rft", "&rfr", '<' or line end, so
                    // "&rft.date=2001&rft.volume=3" gives KEY "date" and VALUE "2001". A value
                    // containing a plain '&', as in "A & B", is kept whole. A pair at the very
                    // start of the line, with no '&' before it, is never read.
                    var tagregex = new Regex(@"(?<TYPE>&rft\.|&rfr_)(?<KEY>.+?)=(?<VALUE>.*?)(&rft|&rfr|<|$)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    var finder = 0;
                    // Both Match calls search from the same start and find the same pair.
                    while (tagregex.Match(coinsData, finder).Success)
                    {
                        var match = tagregex.Match(coinsData, finder);
                        // Because the terminator is consumed, the next pair's '&' lies inside this
                        // match, so the search resumes at match start plus 5, the length of
                        // "&rft." and "&rfr_". That lands on the key and always moves forward,
                        // which ends the loop.
                        finder = match.Index + 5;
  

                        var key = string.Empty;
                        if (!match.Groups["TYPE"].Value.StartsWith("&rfr_")) //if it is the ressource identifier then we do not need it
                        {
                            key = match.Groups["KEY"].Value;
                        }
                        
                        // Pairs of the "&rfr_" kind keep an empty key and skip the switch
                        // entirely.
                        if (key.Length > 0)
                        {
                            var value = match.Groups["VALUE"].Value;

                            key = key.Replace("=", string.Empty);

                            if (key.StartsWith("rtf."))
                            {
                                key = key.Replace("rtf.", "rft.");
                            }

                            // The pattern strips the prefix, and it is added back here so the
                            // cases read like the wire keys. The switch is case-sensitive, so
                            // "&RFT.Date" gives "rft.Date", which matches no case.
                            key = "rft." + key;

                            // Composes the value to Unicode form C, so a base letter followed by a
                            // combining accent becomes one precomposed character before it is
                            // stored.
                            if (!value.IsNormalized())
                            {
                                value = value.Normalize();
                            }

                            // Removes the not sign. A value made only of that sign becomes empty,
                            // and the length check below then drops the pair.
                            value = value.Replace("¬", string.Empty);

                            // Empty values never reach the switch, so a repeated key with no value
                            // cannot clear a field set earlier.
                            if (value.Length > 0)
                            {
                                switch (key)
                                {
                                    // The first btitle or atitle seen becomes the main title. A
                                    // later btitle on a contribution sets the parent book's title,
                                    // while a later atitle, or a second title on any other type,
                                    // is dropped.
                                    case "rft.btitle":
                                    case "rft.atitle":
                                        if (value.Length > 0 && result.Title.Length == 0)
                                        {
                                            result.Title = value;
                                        }
                                        else if (result.ReferenceType.ReferenceTypeId == ReferenceTypeId.Contribution)
                                        {

                                            if (key == "rft.btitle")
                                            {
                                                if (book == null)
                                                {
                                                    book = new Reference(project, ReferenceType.BookEdited);
                                                    result.ParentReference = book;
                                                }
                                                book.Title = value;
                                            }

                                        }
                                        break;

                                    case "rft.description":
                                        // Each description pair overwrites the abstract, so only
                                        // the last one is kept.
                                        result.Abstract.Text = value;
                                        break;

                                    case "rft.title":
                                        // Meaning depends on the type: journal and newspaper
                                        // articles take this as the periodical name, and
                                        // contributions take it as the parent book's title. Any
                                        // other type takes it as the main title, overwriting one
                                        // set from btitle or atitle.
                                        if (result.ReferenceType.ReferenceTypeId == ReferenceTypeId.JournalArticle || result.ReferenceType.ReferenceTypeId == ReferenceTypeId.NewspaperArticle)
                                        {
                                            result.Periodical = new Periodical(project, value);
                                        }
                                        else if (result.ReferenceType.ReferenceTypeId == ReferenceTypeId.Contribution)
                                        {
                                            if (book == null)
                                                book = new Reference(project, ReferenceType.BookEdited);

                                            book.Title = value;
                                            result.ParentReference = book;
                                        }
                                        else
                                        {
                                            // Splits at the first '?', '!', ':' or '/' that has
                                            // text on both sides. "Data: A Primer" gives title
                                            // "Data" and subtitle " A Primer" with its space kept,
                                            // and only ':' and '/' are trimmed from the title.
                                            // "Why?" has nothing after the mark, so it stays whole
                                            // as the title.
                                            var Match = Regex.Match(value, "(?<TITLE>.+?(\\?|!|:|/))(?<SUBTITLE>.+)");
                                            if (Match.Success)
                                            {
                                                result.Title = Match.Groups["TITLE"].Value.TrimEnd(new char[] { ':', '/' });
                                                result.Subtitle = Match.Groups["SUBTITLE"].Value;
                                            }
                                            else
                                            {
                                                result.Title = value;
                                            }
                                        }
                                        break;

                                    case "rft.jtitle":
                                        // A jtitle equal to the main title is ignored, so a work
                                        // does not become its own periodical or parent.
                                        if (result.Title == value) break;

                                        if (result.ReferenceType.ReferenceTypeId == ReferenceTypeId.Contribution)
                                        {
                                            if (book == null)
                                            {
                                                book = new Reference(project, ReferenceType.BookEdited);
                                                result.ParentReference = book;
                                            }
                                            book.Title = value;
                                        }
                                        else
                                        {
                                            // On any non-contribution type, jtitle creates a
                                            // periodical and turns a book, internet document or
                                            // other type into a journal article. This happens
                                            // mid-walk, so pairs after it see the new type.
                                            result.Periodical = new Periodical(project, value);
                                            if (result.ReferenceType.ReferenceTypeId != ReferenceTypeId.JournalArticle && result.ReferenceType.ReferenceTypeId != ReferenceTypeId.NewspaperArticle)
                                            {
                                                result.ReferenceType = ReferenceType.JournalArticle;
                                            }
                                        }
                                        break;

                                    case "rft.stitle":
                                        // stitle needs an existing periodical, so it is dropped
                                        // when it comes before the title or jtitle that creates
                                        // one.
                                        if (result.Periodical != null)
                                        {
                                            result.Periodical.StandardAbbreviation = value;
                                        }
                                        break;

                                    case "rft.date":
                                        var year = string.Empty;
                                        // When DateTimeInformation.TryParse succeeds only the year
                                        // is kept; otherwise the raw value is stored unchanged as
                                        // the year.
                                        if (DateTimeInformation.TryParse(value, out DateTime dateTime))
                                        {
                                            year = dateTime.Year.ToString();
                                        }
                                        else
                                        {
                                            year = value;
                                        }

                                        // For contributions the year goes to the parent book,
                                        // created here if needed, and the contribution's own Year
                                        // is left untouched.
                                        if (result.ReferenceType.ReferenceTypeId == ReferenceTypeId.Contribution)
                                        {
                                            if (book == null)
                                            {
                                                book = new Reference(project, ReferenceType.BookEdited);
                                                result.ParentReference = book;
                                            }
                                            book.Year = year;
                                        }
                                        else
                                        {
                                            result.Year = year;
                                        }
                                        break;

                                    case "rft.volume":
                                        // Strips ASCII letters and dots, so "Vol. 12" becomes "
                                        // 12" with its space kept, while characters such as '-'
                                        // survive.
                                        result.Volume = Regex.Replace(value, "[a-z]|\\.", string.Empty, RegexOptions.IgnoreCase);
                                        break;

                                    case "rft.edition":

                                        // Keeps only digits, so "2nd ed." becomes "2".
                                        var edition = Regex.Replace(value, "\\D", string.Empty);
                                        // In case we do not find any number try to use all
                                        if (edition.Length == 0)
                                        {
                                            edition = value;
                                        }

                                        // Edition, issue, series, place and publisher go to the
                                        // parent book only if an earlier pair created it;
                                        // otherwise they stay on the reference itself.
                                        if (book != null)
                                        {
                                            book.Edition = edition;
                                        }
                                        else
                                        {
                                            result.Edition = edition;
                                        }
                                        break;

                                    case "rft.issue":
                                        if (book != null)
                                        {
                                            book.Number = value;
                                        }
                                        else
                                        {
                                            result.Number = value;
                                        }
                                        break;

                                    case "rft.spage":
                                        pages = value;
                                        // Removes "S." and trims, so "S. 45" becomes "45".
                                        if (pages.StartsWith("S."))
                                        {
                                            pages = pages.Replace("S.", string.Empty).Trim();
                                        }
                                        break;

                                    case "rft.epage":
                                        epages = value;
                                        break;

                                    case "rft.pages":
                                        // Removes "s.", "p." and "pp." in any case, so "pp. 10-20"
                                        // becomes "10-20". Types with a page-range core field take
                                        // it through PageRange.Update, and all others store the
                                        // text as a page count.
                                        value = Regex.Replace(value, @"s\.|(?:p\.)|pp\.", string.Empty, RegexOptions.IgnoreCase).Trim();

                                        if (result.HasCoreField(ReferenceTypeCoreFieldId.PageRange))
                                        {
                                            result.PageRange = result.PageRange.Update(value);
                                            break;
                                        }
                                        else
                                        {
                                            result.PageCount = value;
                                            break;
                                        }

                                    case "rft.tpages":
                                        // Only a contribution whose value has a "--" range reads
                                        // it as a page range, with "12--30" becoming "12-30".
                                        // Everything else is stored as a page count.
                                        if (result.ReferenceType.ReferenceTypeId == ReferenceTypeId.Contribution && value.IndexOf("--") != -1)
                                        {
                                            result.PageRange = result.PageRange.Update(value.Replace("--", "-"));
                                        }
                                        else
                                        {
                                            result.PageCount = value;
                                        }
                                        break;

                                    case "rft.artnum":
                                        // An article number fills the page range of a journal
                                        // article. On other types it is written to Notes,
                                        // replacing any earlier notes.
                                        if (result.ReferenceType.ReferenceTypeId == ReferenceTypeId.JournalArticle)
                                        {
                                            result.PageRange = result.PageRange.Update(value);
                                        }
                                        else
                                            result.Notes = value;
                                        break;

                                    case "rft.issn":
                                        // Like stitle, the ISSN is dropped when no periodical
                                        // exists yet.
                                        if (result.Periodical != null)
                                        {
                                            result.Periodical.Issn = value;
                                        }
                                        break;

                                    case "rft.isbn":
                                        // A contribution's ISBN belongs to the containing book, so
                                        // it goes to the parent, which is created here when
                                        // missing.
                                        if (result.ReferenceType.ReferenceTypeId == ReferenceTypeId.Contribution)
                                        {
                                            if (book == null)
                                            {
                                                book = new Reference(project, ReferenceType.BookEdited);
                                                result.ParentReference = book;
                                            }
                                            book.Isbn = value;
                                        }
                                        else
                                            result.Isbn = value;
                                        break;

                                    case "rft.series":
                                        var series = string.Empty;
                                        var volume = string.Empty;

                                        // Splits at the first ';' into a series title and the
                                        // digits after it, so "Studies; Bd. 4" gives series
                                        // "Studies" and volume "4". A volume is written only when
                                        // digits were found, and it overwrites any earlier
                                        // rft.volume.
                                        if (value.IndexOf(";") != -1)
                                        {
                                            series = value.Substring(0, value.IndexOf(";"));
                                            volume = Regex.Replace(value.Substring(value.IndexOf(";") + 1), "\\D", string.Empty);
                                        }
                                        else
                                        {
                                            series = value;
                                        }

                                        if (book != null)
                                        {
                                            book.SeriesTitle = new SeriesTitle(project, series);
                                            if (volume.Length > 0)
                                                book.Volume = volume;
                                        }
                                        else
                                        {
                                            result.SeriesTitle = new SeriesTitle(project, series);
                                            if (volume.Length > 0)
                                                result.Volume = volume;
                                        }
                                        break;

                                    case "rft.eissn":
                                        // eissn writes the same Issn property, so whichever of
                                        // issn and eissn comes later wins.
                                        if (result.Periodical != null)
                                        {
                                            result.Periodical.Issn = value;
                                        }
                                        break;

                                    case "rft.aulast":
                                        // Name parts are only stored here and assembled into one
                                        // author after the loop. A repeated key keeps its last
                                        // value.
                                        lastname = value;
                                        break;

                                    case "rft.auinit1":
                                    case "rft.aufirst":
                                        firstname = value;
                                        // A single-letter first name gets a dot, so "J" becomes
                                        // "J.". The middle initial below follows the same rule.
                                        if (firstname.Length == 1)
                                        {
                                            firstname = firstname + ".";
                                        }
                                        break;

                                    case "rft.auinitm":
                                        middlename = value;
                                        if (middlename.Length == 1)
                                        {
                                            middlename = middlename + ".";
                                        }
                                        break;

                                    case "rft.ausuffix":
                                        suffix = value;
                                        break;

                                    case "rft.creator":
                                    case "rft.au":
                                        // Year ranges are removed before single years. Otherwise
                                        // "1900-1980" would leave a stray '-'; this way "Lastname,
                                        // Firstname 1900-1980" loses its dates entirely.
                                        if (value.IndexOf(" creator") != -1)
                                            value = value.Replace(" creator", string.Empty);

                                        if (Regex.IsMatch(value, @"\d\d\d\d-\d\d\d\d"))
                                        {
                                            value = Regex.Replace(value, @"\d\d\d\d-\d\d\d\d", string.Empty);
                                        }
                                        if (Regex.IsMatch(value, @"\d\d\d\d"))
                                        {
                                            value = Regex.Replace(value, @"\d\d\d\d", string.Empty);
                                        }

                                        var isEditor = false;
                                        // Editor detection runs before parentheses and brackets
                                        // are removed, so "Lastname, Firstname (Hrsg.)" is flagged
                                        // as an editor and only then loses "(Hrsg.)".
                                        if (Regex.IsMatch(value, @"hrsg(\.)*|\Wedt(\.)*|herausgeber|editor", RegexOptions.IgnoreCase))
                                            isEditor = true;

                                        value = value.Replace("..", string.Empty);
                                        value = Regex.Replace(value, @"\(.+?\)", string.Empty);
                                        value = Regex.Replace(value, @"\[.+?\]", string.Empty);
                                        // " and " and " & " become ';', the separator both parser
                                        // settings below use, so "A and B" is parsed as two names.
                                        value = value.Replace(" and ", ";");
                                        value = value.Replace(" & ", ";");
                                        value = value.Trim();

                                        // Count all white spaces and ensure no ',' is present.
                                        if (Regex.Matches(value, @"\s").Count < 3 && value.IndexOf(',') == -1)
                                        {
                                            // The count covers the whole joined value, not each
                                            // name. "Firstname Lastname" is read first name first,
                                            // while "Lastname, Firstname" or several joined names
                                            // are read last name first with a comma.
                                            personSettings = new PersonTextParserSettings(";", PersonNameSequence.FirstnameLastname);
                                        }
                                        else // If we find more than 3 blanks, we receive a different sequence.
                                        {
                                            personSettings = new PersonTextParserSettings(";", PersonNameSequence.LastnameFirstnameWithComma);
                                        }

                                        // Each returned person is checked by Key against its
                                        // target list before adding, so a name repeated in a later
                                        // pair is not added twice.
                                        var persons = PersonTextParser.ParseJoinedPersonNames(value, personSettings, project);

                                        foreach (var person in persons)
                                        {
                                            if (isEditor)
                                            {
                                                if (book != null)
                                                {
                                                    // Add the person only if he does not exist in the list.
                                                    if (!book.Editors.ContainsKey(person.Key))
                                                    {
                                                        book.Editors.Add(person);
                                                    }
                                                }
                                                else if (!result.Editors.ContainsKey(person.Key))
                                                {
                                                    // Add the person only if he does not exist in the list.
                                                    result.Editors.Add(person);
                                                    // Adding an editor to a type without an Editors core
                                                    // field turns the reference into an edited book.
                                                    // Editors that go to an existing parent book leave
                                                    // the type unchanged.
                                                    if (!result.ReferenceType.CoreFields.Contains(ReferenceTypeCoreFieldId.Editors))
                                                    {
                                                        result.ReferenceType = ReferenceType.BookEdited;
                                                    }
                                                }
                                            }
                                            else if (!result.Authors.ContainsKey(person.Key))
                                            {
                                                // Add the person only if he does not exist in the list.
                                                result.Authors.Add(person);
                                            }
                                        }
                                        break;

                                    case "rft.aucorp":
                                        // A corporate author is added as one Person built from the
                                        // whole value, without the duplicate check used for
                                        // rft.au.
                                        result.Authors.Add(new Person(project, value));
                                        break;

                                    case "rft.place":
                                        // Trailing ',', '.', ';' and ':' are cut before the commas
                                        // are converted, so "Berlin, Wien." is passed on as
                                        // "Berlin, Wien".
                                        value = value.TrimEnd(new char[] { ',', '.', ';', ':' });
                                        if (book != null)
                                        {
                                            book.PlaceOfPublication = PlaceOfPublicationTextParser.ConvertCommasToSemicolons(value);
                                        }
                                        else
                                        {
                                            result.PlaceOfPublication = PlaceOfPublicationTextParser.ConvertCommasToSemicolons(value);
                                        }
                                        break;

                                    case "rft.publisher":
                                    case "rft.pub":
                                        // Each publisher pair adds one more Publisher, and
                                        // repeated values are not merged.
                                        value = value.TrimEnd(new char[] { ',', '.', ';', ':' });
                                        if (book != null)
                                        {
                                            book.Publishers.Add(new Publisher(project, value));
                                        }
                                        else
                                        {
                                            result.Publishers.Add(new Publisher(project, value));
                                        }
                                        break;

                                    case "rft.source":
                                    case "rft.identifier":
                                    case "rft.id":
                                        // Identifiers are sorted by prefix. DOI and PubMed
                                        // prefixes become their own fields, "urn:ISBN:" must match
                                        // exactly, and an OCLC number is rewritten to a catalogue
                                        // address. Any other absolute http or https URI becomes
                                        // the online address, and anything else is ignored. OCLC
                                        // and URI values share OnlineAddress, so the later one
                                        // wins.
                                        if (value.ToLowerInvariant().StartsWith("info:doi/"))
                                        {
                                            result.Doi = value.Replace("info:doi/", string.Empty);
                                            break;
                                        }
                                        else if (value.ToLowerInvariant().StartsWith("info:pmid/"))
                                        {
                                            result.PubMedId = value.Replace("info:pmid/", string.Empty);
                                            break;
                                        }
                                        else if (value.ToLowerInvariant().StartsWith("info:oclcnum/"))
                                        {
                                            result.OnlineAddress = value.Replace("info:oclcnum/", "http://worldcatlibraries.org/wcpa/oclc/");
                                            break;
                                        }
                                        else if (value.StartsWith("urn:ISBN:"))
                                        {
                                            result.Isbn = value.Replace("urn:ISBN:", string.Empty);
                                            break;
                                        }
                                        else if (Uri.TryCreate(value, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                                        {
                                            result.OnlineAddress = value;
                                            break;
                                        }
                                        else
                                        {
                                            break;
                                        }

                                    case "rft.language":
                                        // Language and price are copied as given, and later pairs
                                        // overwrite earlier ones.
                                        result.Language = value;
                                        break;

                                    case "rft.price":
                                        result.Price = value;
                                        break;

                                    case "rft.subject":
                                        // Keywords are added only when the project's
                                        // IsbnDownloadKeywords data-exchange setting is on, one
                                        // keyword per subject pair.
                                        if (result.Project.Engine.Settings.DataExchange.IsbnDownloadKeywords)
                                        {
                                            result.Keywords.Add(value);
                                        }
                                        break;
                                }
                            }
                        }
                    }


                    // Pages are combined here so spage and epage can come in either order. With a
                    // page-range field, "45" and "60" give "45-60" through
                    // StringUtility.FormatString. Without one, the page count becomes "45, 60", or
                    // just whichever part is present.
                    if (!string.IsNullOrEmpty(pages) || !string.IsNullOrEmpty(epages))
                    {
                        if (result.HasCoreField(ReferenceTypeCoreFieldId.PageRange))
                        {
                            result.PageRange = result.PageRange.Update(string.IsNullOrEmpty(epages) ? pages : StringUtility.FormatString("{0}-{1}", pages, epages));
                        }
                        else
                        {
                            result.PageCount = string.IsNullOrEmpty(pages) ? epages : (string.IsNullOrEmpty(epages) ? pages : pages + ", " + epages);
                        }
                    }

                    //fügt den Autor von aufirst und aulast zusammen
                    if (!string.IsNullOrEmpty(lastname))
                    {
                        // The aulast/aufirst author is added only if no person in
                        // AuthorsOrEditorsOrOrganizations has exactly that last name, so a person
                        // given both as rft.au and rft.aulast is kept once.
                        var insert = true;
                        foreach (var person in result.AuthorsOrEditorsOrOrganizations)
                        {
                            if (person.LastName == lastname)
                            {
                                insert = false;
                                break;
                            }
                        }

                        if (insert)
                        {
                            var author = new Person(project, lastname, firstname);
                            author.Suffix = suffix;
                            author.MiddleName = middlename;

                            // The assembled author always ends up first in the list; Add covers
                            // the empty case and Insert(0) every other case.
                            if (result.Authors.Count == 0)
                            {
                                result.Authors.Add(author);
                            }
                            else
                            {
                                result.Authors.Insert(0, author);
                            }
                        }
                    }

                    // The reference is added before its parent book, so each contribution is
                    // directly followed by its book. The list holds the same object, so fields set
                    // after adding still show. The short title is built last so it sees the final
                    // title and authors.
                    results.Add(result);
                    result.SourceOfBibliographicInformation = "COinS";
                    result.ShortTitle = result.BuildAutoShortTitle();
                    
                    // A parent book is added only when some pair created one.
                    if (book != null)
                        results.Add(book);
                }
            }
            catch (Exception exception)
            {
                // The exception is reported to Telemetry at error level and not rethrown, and
                // references from earlier lines are discarded along with the failing one.
                Telemetry.TrackException(exception, SeverityLevel.Error, ExceptionFlow.Eat);
                
                return null;
            }

            return results;
        }
    }
}

/*
 * Holds the list of RSS feed URLs and the URLs of read entries as cloud-synced settings, and moves
 * the feed list to and from OPML files. Both collections are loaded through the settings base on
 * first access and then read from fields. Export writes the current Feeds, and Import adds to that
 * same collection.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using ZenlaNia.Collections;

namespace ZenlaNia.Garvetro.Settings
{
    /// <summary>
    /// Stores the settings for a RSS-Feed.
    /// </summary>
    [GarvetroSettings(CloudSync = true)]
    public class SyndicationFeedSettings : GarvetroSettingsBase
    {
        #region Variables

        private NotificationCollection<string> _feeds;
        private NotificationCollection<string> _readEntries;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the URLs to the RSS-Feeds.
        /// </summary>
        [DataMember]
        public NotificationCollection<string> Feeds
        {
            get
            {
                // The first access loads the stored value, or a new empty collection, through the
                // base class and caches it; later gets return the cached instance.
                return _feeds ?? (_feeds = GetValueOrCreateInstance<NotificationCollection<string>>());
            }
            private set
            {
                // Once loaded, the existing instance is cleared or refilled in place instead of
                // replaced, so references callers already hold stay current, and OnPropertyChanged
                // is raised explicitly. Before loading, the value goes through SetValue and
                // becomes the cached instance.
                if (_feeds != null)
                {
                    if (value == null)
                    {
                        _feeds.Clear();
                    }
                    else
                    {
                        _feeds.ReplaceBy(value);
                    }
                    OnPropertyChanged();
                }
                else
                {
                    SetValue(value);
                    _feeds = value;
                }
            }
        }

        /// <summary>
        /// Gets the URLs of the already read entries.
        /// </summary>
        [DataMember]
        public NotificationCollection<string> ReadEntries
        {
            get
            {
                return _readEntries ?? (_readEntries = GetValueOrCreateInstance<NotificationCollection<string>>());
            }
            private set
            {
                // When the collection is already loaded, a null value empties it in place and a
                // non-null value replaces its contents, followed by OnPropertyChanged.
                if (_readEntries != null)
                {
                    if (value == null)
                    {
                        _readEntries.Clear();
                    }
                    else
                    {
                        _readEntries.ReplaceBy(value);
                    }
                    OnPropertyChanged();
                }
                else
                {
                    SetValue(value);
                }
            }
        }

        #endregion

        #region Constructors

        internal SyndicationFeedSettings(GarvetroSettingsProvider provider)
            : base(provider)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes an OPML 1.1 document with a fixed title and one outline element per feed, holding
        /// its URL in the xmlUrl attribute; output is indented and UTF-8 encoded.
        /// </summary>
        public void Export(string path)
        {
            var settings = new XmlWriterSettings
            {
                Encoding = System.Text.Encoding.UTF8, Indent = true, 
            };

            using (var writer = XmlWriterSafe.Create(path, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("opml");
                writer.WriteAttributeString("version", "1.1");

                writer.WriteStartElement("head");
                writer.WriteElementString("title", "Garvetro RSS-Feeds");
                writer.WriteEndElement();

                writer.WriteStartElement("body");
                foreach (var feed in Feeds)
                {
                    writer.WriteStartElement("outline");
                    writer.WriteAttributeString("xmlUrl", feed);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// Returns how many URLs were added. The inner loop finds outline elements at any depth
        /// inside the opml element, so nested groups are flattened. Outlines with a missing or
        /// empty xmlUrl, and URLs already in Feeds, are skipped. E.g. three outlines, one already
        /// present and one without xmlUrl, add one feed and return 1.
        /// </summary>
        public int Import(string path)
        {
            var count = 0;

            using (var reader = XmlReader.Create(path))
            {
                reader.ReadToFollowing("opml");

                using (var subTree = reader.ReadSubtree())
                {
                    while (subTree.ReadToElement())
                    {
                        while (subTree.ReadToFollowing("outline"))
                        {
                            var url = subTree.GetAttribute("xmlUrl");
                            if (!string.IsNullOrEmpty(url) && !Feeds.Contains(url))
                            {
                                Feeds.Add(url);
                                count++;
                            }
                        }
                    }
                }
            }

            return count;
        }

        #endregion
    }
}

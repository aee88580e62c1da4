using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The citation styles of the desktop engine: the built-in default style and the style files
    /// added to it.
    /// </summary>
    public class DesktopCitationStyleManager : IDisposable
    {
        readonly List<KnownCitationStyle> _knownCitationStyles = new List<KnownCitationStyle>();
        readonly Dictionary<Guid, CitationStyle> _loaded = new Dictionary<Guid, CitationStyle>();

        public DesktopCitationStyleManager(GarvetroEngine engine)
        {
            Engine = engine;
            GarvetroDefaultCitationStyle = new CitationStyle { Id = new Guid("6a5b0e27-2c1b-4d55-9b7f-0d3c8f1e4a21"), Name = "Author Year" };
            _loaded[GarvetroDefaultCitationStyle.Id] = GarvetroDefaultCitationStyle;
            _knownCitationStyles.Add(new KnownCitationStyle(GarvetroDefaultCitationStyle));
        }

        public GarvetroEngine Engine { get; private set; }

        /// <summary>
        /// The style a new publication is formatted with.
        /// </summary>
        public CitationStyle GarvetroDefaultCitationStyle { get; private set; }

        public List<KnownCitationStyle> KnownCitationStyles
        {
            get { return _knownCitationStyles; }
        }

        /// <summary>
        /// Registers a style file; a file whose style is known already replaces the earlier file.
        /// </summary>
        public KnownCitationStyle Add(string fileName)
        {
            var citationStyle = CitationStyle.Load(fileName);
            _knownCitationStyles.RemoveAll(item => item.Id == citationStyle.Id);
            var knownCitationStyle = new KnownCitationStyle(citationStyle);
            _knownCitationStyles.Add(knownCitationStyle);
            _loaded[citationStyle.Id] = citationStyle;
            return knownCitationStyle;
        }

        /// <summary>
        /// The known style with this id; null if there is none.
        /// </summary>
        public CitationStyle Get(Guid id)
        {
            CitationStyle citationStyle;
            if (_loaded.TryGetValue(id, out citationStyle)) return citationStyle;

            var knownCitationStyle = _knownCitationStyles.Find(item => item.Id == id);
            if (knownCitationStyle == null) return null;

            citationStyle = CitationStyle.Load(knownCitationStyle.FileName);
            _loaded[id] = citationStyle;
            return citationStyle;
        }

        public Task<CitationStyle> GetAsync(KnownCitationStyle knownCitationStyle)
        {
            return Task.Run(() => Get(knownCitationStyle.Id));
        }

        public void Dispose()
        {
            _loaded.Clear();
            _knownCitationStyles.Clear();
        }
    }
}

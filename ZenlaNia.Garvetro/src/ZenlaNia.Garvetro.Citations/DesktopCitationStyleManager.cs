using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The citation styles of the desktop engine: the built-in default style (with the changes saved to its file) and the
    /// style files added to it.
    /// </summary>
    public class DesktopCitationStyleManager : IDisposable
    {
        readonly List<KnownCitationStyle> _knownCitationStyles = new List<KnownCitationStyle>();
        readonly Dictionary<Guid, CitationStyle> _loaded = new Dictionary<Guid, CitationStyle>();

        public DesktopCitationStyleManager(GarvetroEngine engine)
        {
            Engine = engine;
            // The default style's file, where the style editor saves its changes, is in the user's custom citation styles folder.
            var fileName = engine?.DesktopEngineConfiguration == null ? null : System.IO.Path.Combine(engine.DesktopEngineConfiguration.GetFolderPath(GarvetroFolder.CustomCitationStyles), "Author Year.ccs");
            GarvetroDefaultCitationStyle = System.IO.File.Exists(fileName) ? CitationStyle.Load(fileName) : new CitationStyle { Id = new Guid("6a5b0e27-2c1b-4d55-9b7f-0d3c8f1e4a21"), Name = "Author Year", FileName = fileName };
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

using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ZenlaNia.Garvetro.IEPicker.Hunters.Javascript
{
    /// <summary>
    /// The scripts the picker runs in a page, embedded beside this class as .js files.
    /// </summary>
    [ComVisible(false)]
    internal static class HunterResources
    {
        static readonly Dictionary<string, string> _scripts = new Dictionary<string, string>();

        /// <summary>
        /// Base of every site hunter: <c>Hunter</c> and the global <c>getHunter()</c>.
        /// </summary>
        internal static string Hunter => GetScript("Hunter");

        /// <summary>
        /// The <c>References</c> list a hunter's <c>scan()</c> returns (count, getReference).
        /// </summary>
        internal static string References => GetScript("References");

        /// <summary>
        /// Defines <c>initHunterIcon(count, text1, text2)</c>, the bar that offers a hunter's references.
        /// </summary>
        internal static string HunterIcon => GetScript("HunterIcon");

        /// <summary>
        /// Defines <c>detectISBNNodes()</c>, which marks ISBNs and DOIs in the page's text.
        /// </summary>
        internal static string ISBNDetector => GetScript("ISBNDetector");

        /// <summary>
        /// The page's bridge object <c>garvetroPicker</c>, which calls the picker through sentinel addresses.
        /// </summary>
        internal static string garvetroPicker => GetScript("garvetroPicker");

        static string GetScript(string name)
        {
            lock (_scripts)
            {
                string script;
                if (!_scripts.TryGetValue(name, out script))
                {
                    using (var stream = typeof(HunterResources).Assembly.GetManifestResourceStream(typeof(HunterResources).Namespace + "." + name + ".js"))
                    using (var reader = new StreamReader(stream))
                    {
                        script = reader.ReadToEnd();
                    }
                    _scripts[name] = script;
                }
                return script;
            }
        }
    }
}

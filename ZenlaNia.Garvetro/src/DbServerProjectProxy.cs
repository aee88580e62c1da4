/*
 * Holds one project schema found on a database server, with the permission probed for it and the
 * description and color scheme read from its settings.
 */
using System.Data.SqlTypes;
using ZenlaNia.Drawing;

namespace ZenlaNia.Garvetro
{
    public class DbServerProjectProxy
    {
        public DbServerProjectProxy()
        {
            ColorSchemeIdentifier = ColorSchemeIdentifier.MonochromeBlue;
        }

        public ColorSchemeIdentifier ColorSchemeIdentifier { get; set; }

        public string Description { get; set; }

        public ProjectDbPermission Permission { get; set; }

        public string Schema { get; set; }
    }
}

// Stand-in for BruTile.Wmts.CrsIdentifier (BruTile 1.x/2.x); own code, only the members the client calls.
namespace BruTile.Wmts
{
    public struct CrsIdentifier
    {
        public CrsIdentifier(string authority, string version, string identifier) : this()
        {
            Authority = authority; Version = version; Identifier = identifier;
        }

        public string Authority { get; private set; }
        public string Version { get; private set; }
        public string Identifier { get; private set; }

        /// <summary>Parses "AUTHORITY:CODE" or "urn:ogc:def:crs:AUTHORITY:[VERSION]:CODE".</summary>
        public static bool TryParse(string text, out CrsIdentifier crs)
        {
            crs = default(CrsIdentifier);
            if (string.IsNullOrWhiteSpace(text)) return false;
            var parts = text.Trim().Split(':');
            if (parts.Length == 2 && parts[0].Length > 0 && parts[1].Length > 0)
                crs = new CrsIdentifier(parts[0], string.Empty, parts[1]);
            else if (parts.Length == 7 && string.Join(":", parts, 0, 4).ToLowerInvariant() == "urn:ogc:def:crs" && parts[6].Length > 0)
                crs = new CrsIdentifier(parts[4], parts[5], parts[6]);
            else
                return false;
            return true;
        }
    }
}

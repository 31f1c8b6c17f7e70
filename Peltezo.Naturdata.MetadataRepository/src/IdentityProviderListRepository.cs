/*
 * Loads the partner organisations configuration section from an XML file whose path the caller
 * supplies, and returns an empty section when the file does not exist.
 */
using System.IO;
using System.Xml;

namespace Peltezo.Naturdata.Domain.Repositories
{
    /// <summary>The partner organisations (identity providers) section read from Partnerorganisationer.xml in the data folder.</summary>
    public class IdentityProviderListRepository : IIdentityProviderListRepository
    {
        private readonly string _file;

        public IdentityProviderListRepository(string file)
        {
            _file = file;
        }

        public PartnerorganisationerConfigurationSection Get()
        {
            var section = new Section();
            if (File.Exists(_file))
            {
                using (var reader = XmlReader.Create(_file))
                {
                    section.Read(reader);
                }
            }
            return section;
        }

        private class Section : PartnerorganisationerConfigurationSection
        {
            /// <summary>
            /// This class exists only so that Get can reach the protected DeserializeSection of the
            /// configuration section base.
            /// </summary>
            public void Read(XmlReader reader)
            {
                DeserializeSection(reader);
            }
        }
    }
}

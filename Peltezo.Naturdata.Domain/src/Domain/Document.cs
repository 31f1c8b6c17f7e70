/*
 * Aggregate for a file attached to an activity, built by copying a DocumentStructure: descriptive
 * text, file metadata, the stored and local activity ids, a local file path and an optional
 * location. The location is built only when the structure carries one. When it is absent,
 * LocationIdentifier returns 0 and LocalLocationIdentifier returns Guid.Empty instead of failing.
 */
using System;

namespace Peltezo.Naturdata.Domain.Domain
{
    public class Document : AggregateRoot
    {
        public string DescriptionText { get; private set; }
        public int Identifier { get; private set; }
        public DateTime? FileDateTime { get; private set; }
        public string FileTypeName { get; private set; }
        public string TitleName { get; private set; }
        public string UrlTest { get; private set; }
        public int ActivityId { get; private set; }
        public Guid LocalActivityId { get; private set; }
        public string LocalPathFile { get; private set; }
        public Location.Location Location { get; private set; }
        public int LocationIdentifier { get { return Location == null ? 0 : Location.Identifier; } }
        public Guid LocalLocationIdentifier { get { return Location == null ? Guid.Empty : Location.Id; } }

        /// <summary>
        /// Throws on a null structure; every other value, null included, is copied without
        /// validation.
        /// </summary>
        public Document(Guid id, DocumentStructure documentStructure) : base(id)
        {
            if (documentStructure == null)
            {
                throw new ArgumentNullException("documentStructure");
            }

            DescriptionText = documentStructure.DescriptionText;
            Identifier = documentStructure.Identifier;
            FileDateTime = documentStructure.FileDateTime.MinAsNull();
            FileTypeName = documentStructure.FileTypeName;
            TitleName = documentStructure.TitleName;
            UrlTest = documentStructure.UrlTest;
            ActivityId = documentStructure.ActivityId;
            LocalActivityId = documentStructure.LocalActivityId;
            LocalPathFile = documentStructure.LocalPathFile;
            if (documentStructure.LocationStructure != null)
            {
                Location = new Location.Location(documentStructure.LocationStructure.ID, documentStructure.LocationStructure);
            }

        }
    }
}

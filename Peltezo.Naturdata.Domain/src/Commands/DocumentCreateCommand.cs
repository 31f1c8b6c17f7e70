/*
 * Carries the structure of a document to create under documentId; the structure is stored as given
 * and exposed read-only through DocumentStructure.
 */
using System;


namespace Peltezo.Naturdata.Domain.Commands
{
    public class DocumentCreateCommand : CommandBase
    {
        readonly DocumentStructure _documentStructure;
        public DocumentCreateCommand(Guid documentId, DocumentStructure documentStructure)
            :base(documentId)
        {
            _documentStructure = documentStructure;
        }

        public DocumentStructure DocumentStructure
        {
            get { return _documentStructure; }
        }
    }
}

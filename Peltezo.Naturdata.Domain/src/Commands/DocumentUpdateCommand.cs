/*
 * Carries replacement data for the document named by documentId; the structure is stored as given
 * and exposed read-only through DocumentStructure.
 */
using System;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class DocumentUpdateCommand : CommandBase
    {
        readonly DocumentStructure _documentStructure;
        public DocumentUpdateCommand(Guid documentId, DocumentStructure documentStructure)
            : base(documentId)
        {
            _documentStructure = documentStructure;
        }

        public DocumentStructure DocumentStructure
        {
            get { return _documentStructure; }
        }
    }
}

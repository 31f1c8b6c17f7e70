/*
 * Handles an update that changes only a document's local file path. It passes the command's ID and
 * LocalPathFile to a dedicated update repository instead of rebuilding and saving the whole
 * Document.
 */
using System;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Repositories;

namespace Peltezo.Naturdata.Domain.CommandHandlers
{
    public class DocumentUpdateDocumentLocalPathFileCommandHandler : ICommandHandler<DocumentUpdateDocumentLocalPathFileCommand>
    {
        private readonly IDocumentUpdateRepository _repository;
        public DocumentUpdateDocumentLocalPathFileCommandHandler(IDocumentUpdateRepository repository)
        {
            if (repository == null) throw new ArgumentNullException("repository");

            _repository = repository;
        }

        public void Handle(DocumentUpdateDocumentLocalPathFileCommand command)
        {
            if (command == null) throw new ArgumentNullException("command");

            // LocalPathFile is not checked here. Any value, including null, goes straight to the
            // repository.
            _repository.UpdateLocalPathFile(command.ID, command.LocalPathFile);
        }
    }
}

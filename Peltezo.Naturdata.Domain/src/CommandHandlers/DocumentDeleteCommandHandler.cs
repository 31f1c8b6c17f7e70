/*
 * Handles a delete command by passing only the command's ID to a repository that supports
 * deletion. No Document is loaded or built first.
 */
using System;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Repositories;

namespace Peltezo.Naturdata.Domain.CommandHandlers
{
    public class DocumentDeleteCommandHandler : ICommandHandler<DocumentDeleteCommand>
    {
        private readonly ICanDeleteRepository<Document> _repository;

        public DocumentDeleteCommandHandler(ICanDeleteRepository<Document> repository)
        {
            if (repository == null) throw new ArgumentNullException("repository");
            _repository = repository;
        }

        /// <summary>
        /// A null command throws. What happens for an ID with no stored document is left to the
        /// repository's Delete.
        /// </summary>
        public void Handle(DocumentDeleteCommand command)
        {
            if (command == null) throw new ArgumentNullException("command");

            _repository.Delete(command.ID);
        }
    }
}

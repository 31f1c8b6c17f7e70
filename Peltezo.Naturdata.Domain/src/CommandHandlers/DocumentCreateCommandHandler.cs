/*
 * Handles a create command by building a Document from the command's DocumentStructure and saving
 * it. When the new document has a Location, that location is saved first through a separate
 * location repository. Both repositories are required at construction.
 */
using System;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Domain.Location;
using Peltezo.Naturdata.Domain.Repositories;

namespace Peltezo.Naturdata.Domain.CommandHandlers
{
    public class DocumentCreateCommandHandler : ICommandHandler<DocumentCreateCommand>
    {
        private readonly IRepository<Document> _repository;
        private readonly IRepository<Location> _locationRepository;
        public DocumentCreateCommandHandler(IRepository<Document> repository,
            IRepository<Location> locationRepository)
        {
            if (repository == null) throw new ArgumentNullException("repository");
            if (locationRepository == null) throw new ArgumentNullException("locationRepository");

            _repository = repository;
            _locationRepository = locationRepository;
        }

        public void Handle(DocumentCreateCommand command)
        {
            if (command == null) throw new ArgumentNullException("command");
            if (command.DocumentStructure == null) throw new ArgumentNullException("command", "DocumentStructure in command cannot be null");

            var document = new Document(command.ID, command.DocumentStructure);
            // The location is saved before the document, using the Location object the Document
            // built. A document without a location skips this step and only the document is saved.
            if (document.Location != null)
            {
                _locationRepository.Save(document.Location);
            }

            _repository.Save(document);
        }
    }
}

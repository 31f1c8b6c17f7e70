/*
 * Records one Receipt per receipt structure for a committed activity, each with a new Guid plus
 * the activity's local Id and server Identifier, and saves them all in one repository call.
 */
using System;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.Domain;
using Peltezo.Naturdata.Domain.Repositories;
using System.Linq;

namespace Peltezo.Naturdata.Domain.CommandHandlers
{
    public class ActivityReceiptsCommandHandlers : ICommandHandler<RecordCommitActivityReceiptsCommand>
    {
        private readonly IRepository<Receipt> _receiptRepository;

        public ActivityReceiptsCommandHandlers(IRepository<Receipt> receiptRepository)
        {
            if (receiptRepository == null)
            {
                throw new ArgumentNullException("receiptRepository");
            }
            _receiptRepository = receiptRepository;
        }


        public void Handle(RecordCommitActivityReceiptsCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            // The Select is deferred, so the Receipt objects are built while Save enumerates the
            // sequence; an empty ReceiptStructures list yields nothing to store.
            var receipts = command.ReceiptStructures.Select(structure => new Receipt(Guid.NewGuid(), command.ActivityStructure.Id, command.ActivityStructure.Identifier ,structure));
            _receiptRepository.Save(receipts);
        }
    }
}

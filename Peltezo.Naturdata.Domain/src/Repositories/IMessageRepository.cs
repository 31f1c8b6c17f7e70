/*
 * Message store with insert, update, delete and remove, marking as read by id, reads by id or all
 * at once, an unread count, add-or-update by updated date, and a separate SaveChange call. The
 * alias selects the Message type from Domain.Domain.
 */
using System.Collections.Generic;
using Peltezo.Naturdata.Domain.Domain;
using Message = Peltezo.Naturdata.Domain.Domain.Message;

namespace Peltezo.Naturdata.Domain.Repositories
{
    public interface IMessageRepository
    {
        void Insert(Message message);
        void MarkAsRead(int id);
        void Delete(int id);
        void Update(Message message);
        Message GetBy(int id);
        IEnumerable<Message> GetAllMessages();
        void SaveChange();
        IEnumerable<Message> Find();
        void Remove(Message message);
        int UnreadCount { get; }
        void AddOrUpdateByUpdatedDate(Message message);
    }
}

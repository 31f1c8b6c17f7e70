/*
 * Keeps the messages fetched from the message endpoint. Insert, Update, Delete and MarkAsRead are
 * staged on the repository's own context until SaveChange; Remove and AddOrUpdateByUpdatedDate
 * save at once. A message whose UpdatedDate changed is replaced and counts as unread again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain.Repositories;
using DomainMessage = Peltezo.Naturdata.Domain.Domain.Message;

namespace Peltezo.Naturdata.SqlDataAccess
{
    /// <summary>
    /// Holds one context, created in the constructor and kept for the repository's lifetime. It is
    /// separate from any other repository's context.
    /// </summary>
    public class MessageRepository : IMessageRepository
    {
        private readonly NaturDataEntities _db;

        public MessageRepository(SqlObjectContextFactory factory)
        {
            if (factory == null) throw new ArgumentNullException("factory");
            _db = factory.CreateObjectContext();
        }

        /// <summary>
        /// The key comes from the domain message and is not generated here. The row waits in the
        /// context until SaveChange.
        /// </summary>
        public void Insert(DomainMessage message)
        {
            var entity = new Message { Id = message.Id };
            Copy(message, entity);
            _db.Messages.AddObject(entity);
        }

        /// <summary>
        /// Goes through Query, so it also marks a message inserted but not yet saved. An unknown id
        /// does nothing.
        /// </summary>
        public void MarkAsRead(int id)
        {
            foreach (var entity in _db.Query(_db.Messages, m => m.Id == id))
                entity.Read = true;
        }

        public void Delete(int id)
        {
            _db.DeleteAll(_db.Query(_db.Messages, m => m.Id == id));
        }

        /// <summary>
        /// Copy also overwrites Read with the incoming value. This is how a replaced message
        /// becomes unread when the new copy has Read false.
        /// </summary>
        public void Update(DomainMessage message)
        {
            var id = message.Id;
            foreach (var entity in _db.Query(_db.Messages, m => m.Id == id))
                Copy(message, entity);
        }

        /// <summary>
        /// Sees unsaved inserts and hides staged deletes, and returns null when there is no match.
        /// </summary>
        public DomainMessage GetBy(int id)
        {
            return _db.Query(_db.Messages, m => m.Id == id).Select(ToDomain).FirstOrDefault();
        }

        /// <summary>
        /// Sorted newest StartDate first, in memory, because Query has already returned a list.
        /// </summary>
        public IEnumerable<DomainMessage> GetAllMessages()
        {
            return _db.Query(_db.Messages, m => true).OrderByDescending(m => m.StartDate).Select(ToDomain).ToList();
        }

        public void SaveChange()
        {
            _db.SaveChanges();
        }

        public IEnumerable<DomainMessage> Find()
        {
            return GetAllMessages();
        }

        /// <summary>
        /// The save here also flushes any other changes staged on this context.
        /// </summary>
        public void Remove(DomainMessage message)
        {
            Delete(message.Id);
            SaveChange();
        }

        /// <summary>
        /// Counts in the database through the ObjectSet and not Query, so unsaved inserts and
        /// unsaved MarkAsRead changes are not reflected.
        /// </summary>
        public int UnreadCount
        {
            get { return _db.Messages.Count(m => !m.Read); }
        }

        /// <summary>
        /// Example: if the stored UpdatedDate is T1 and the incoming one is T2, every field is
        /// copied, Read included. If both are T1, nothing is copied and the stored Read flag stays.
        /// </summary>
        public void AddOrUpdateByUpdatedDate(DomainMessage message)
        {
            var old = GetBy(message.Id);
            if (old == null)
                Insert(message);
            else if (old.UpdatedDate != message.UpdatedDate)
                Update(message);
            // Runs in every branch, so earlier staged changes are written too.
            SaveChange();
        }

        /// <summary>
        /// Null Subject or Content is stored as an empty string. Id is not copied, because the
        /// caller sets the key.
        /// </summary>
        private static void Copy(DomainMessage message, Message entity)
        {
            entity.Subject = message.Subject ?? string.Empty;
            entity.Content = message.Content ?? string.Empty;
            entity.StartDate = message.StartDate;
            entity.EndDate = message.EndDate;
            entity.UpdatedDate = message.UpdatedDate;
            entity.Read = message.Read;
        }

        private static DomainMessage ToDomain(Message entity)
        {
            return new DomainMessage { Id = entity.Id, Subject = entity.Subject, Content = entity.Content, StartDate = entity.StartDate, EndDate = entity.EndDate, UpdatedDate = entity.UpdatedDate, Read = entity.Read };
        }
    }
}

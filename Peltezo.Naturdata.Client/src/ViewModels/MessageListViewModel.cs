/*
 * Lists messages from a repository and tracks how many are unread. The unread count loads lazily
 * on first read, using -1 as its not-loaded value, and that same load fills the message list.
 * LoadData rebuilds the list through the notifying Messages setter. ViewCommand marks an unread
 * message as read in the item and the repository, saves, lowers the count, and reports the new
 * count through OnUnreadCountChanged. It then shows the full message in a detail view.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain.Repositories;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class MessageItem : NotificationObject
    {
        private bool _read;
        public int Id { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Notifies only on a real change, so marking a message as read updates its row in the
        /// list.
        /// </summary>
        public bool Read
        {
            get
            {
                return _read;
            }
            set
            {
                if (value == _read) return;
                _read = value;
                RaisePropertyChanged(() => Read);
            }
        }
        public DateTime? CreatedDate { get; set; }
    }

    public class MessageListViewModel : NotificationObject
    {
        private readonly IMessageRepository _repository;
        private readonly ICommand _viewCommand;
        /// <summary>
        /// Invoked only from ViewCommand, with the count after marking a message read.
        /// </summary>
        public Action<int> OnUnreadCountChanged;
        private ObservableCollection<MessageItem> _messages;
        /// <summary>
        /// The value -1 means not yet loaded. The next UnreadCount read then queries the
        /// repository.
        /// </summary>
        private int _unreadCount = -1;

        public MessageListViewModel(IMessageRepository repository)
        {
            if (repository == null) throw new ArgumentNullException("repository");
            _repository = repository;

            _viewCommand = new DelegateCommand<MessageItem>(m =>
            {
                // A null parameter does nothing.
                if (m == null)
                    return;
                if (!m.Read)
                {
                    // The read state is persisted before the count drops. Viewing an already-read
                    // message changes neither.
                    m.Read = true;
                    _repository.MarkAsRead(m.Id);
                    _repository.SaveChange();
                    _unreadCount--;
                    if (OnUnreadCountChanged != null)
                        OnUnreadCountChanged(_unreadCount);
                }
                
                // The full message is fetched again by Id and becomes the detail view's
                // DataContext.
                var message = _repository.GetBy(m.Id);
                AppWindowHelper.AddControlToCurrentActiveContentGrid(new MessageDetailView() { DataContext = message });
            });
        }

        public ObservableCollection<MessageItem> Messages
        {
            // Creates an empty collection on first access instead of returning null.
            get { return _messages ?? (_messages = new ObservableCollection<MessageItem>()); }
            set
            {
                if (value == _messages) return;
                _messages = value;
                RaisePropertyChanged(() => Messages);
            }
        }

        public int UnreadCount
        {
            get
            {
                if (_unreadCount != -1)
                    return _unreadCount;
                
                // Counts and builds the item list from one query. The list is assigned to the
                // field directly, so no Messages change is raised here.
                var messages = _repository.GetAllMessages().ToList();
                _unreadCount = messages.Count(x => !x.Read);
                _messages = new ObservableCollection<MessageItem>(messages.Select(x => new MessageItem()
                {
                    Read = x.Read,
                    Id = x.Id,
                    Subject = x.Subject,
                    CreatedDate = x.StartDate,
                }));
                
                return _unreadCount;
            }
        }

        public void SetUnreadCount(int unread)
        {
            // Overrides the cached count; passing -1 makes the next UnreadCount read reload from
            // the repository.
            _unreadCount = unread;
        }

        public ICommand ViewCommand
        {
            get { return _viewCommand; }
        }

        public void LoadData()
        {
            Messages = new ObservableCollection<MessageItem>(_repository.GetAllMessages().Select(x => new MessageItem()
            {
                Read = x.Read,
                Id = x.Id,
                Subject = x.Subject,
                CreatedDate = x.StartDate,
            }));
        }
    }
}

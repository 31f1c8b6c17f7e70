/*
 * Holds shared client state behind one instance that is created when the type initializes. The
 * event aggregator is resolved from the container on first use, and the logged-in user is created
 * empty on first read. User metadata is loaded lazily from a JSON file named by the app
 * configuration and then cached in memory. Saving and removing change that list and then rewrite
 * the whole file, sorted by common name, so the file matches the list after each change.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.DomainEvents;
using Microsoft.Practices.Prism.Events;
using Newtonsoft.Json;
using Peltezo.Naturdata.Client.Infrastructure.IoC;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class ApplicationContext
    {
        private IEventAggregator _eventAggregator;
        private LoggedInUser _loggedInUser;
        private List<UserMetadata> _userMetadatas;
        private static readonly ApplicationContext _current = new ApplicationContext();

        public static ApplicationContext Current
        {
            get { return _current; }
        }

        public IEventAggregator EventAggregator
        {
            // Resolved on first access, so that first access needs the container set up, which
            // Bootstrapper.Initialize does.
            get { return _eventAggregator ?? (_eventAggregator = Container.Current.Resolve<IEventAggregator>()); }
        }

        public LoggedInUser LoggedInUser
        {
            get { return _loggedInUser ?? (_loggedInUser = new LoggedInUser()); }
            set { _loggedInUser = value; }
        }

        public List<UserMetadata> UserMetadatas
        {
            get
            {
                if (_userMetadatas == null)
                {
                    string file = AppConfigManager.Instance.UserMetadataFile;

                    // A missing file or empty content gives an empty list. The list is cached, so
                    // later outside edits to the file are not reread.
                    if (!System.IO.File.Exists(file)) _userMetadatas = new List<UserMetadata>();
                    else
                    {
                        string json = System.IO.File.ReadAllText(file);
                        _userMetadatas = string.IsNullOrEmpty(json)
                                             ? new List<UserMetadata>()
                                             : JsonConvert.DeserializeObject<List<UserMetadata>>(json);
                    }
                }

                return _userMetadatas;
            }
        }

        public UserMetadata FindUserMetadata(UserMetadata user)
        {
            // An entry matches only when municipality, common name and mail all match; with no
            // match the result is null.
            return UserMetadatas.Find(x => x.MunicipalityID == user.MunicipalityID
                                           && x.CommonName == user.CommonName && x.Mail == user.Mail);
        }

        public void SaveUserMetadata(UserMetadata user)
        {
            UserMetadata find = FindUserMetadata(user);

            // A user matching an existing entry on those three fields is ignored, and the file is
            // not rewritten.
            if (find != null) return;

            UserMetadatas.Add(user);

            SaveUserMetadatas();
        }

        public void RemoveUserMetadata(UserMetadata user, bool includeDataFolder)
        {
            UserMetadata find = FindUserMetadata(user);

            if (find == null) return;
            UserMetadatas.Remove(find);

            SaveUserMetadatas();

            // The data folder is deleted recursively only after the file has been rewritten, only
            // when the caller asks for it and only when the folder exists.
            if (!includeDataFolder) return;
            if (!Directory.Exists(find.Path)) return;

            Directory.Delete(find.Path, true);
        }

        private void SaveUserMetadatas()
        {
            string json = JsonConvert.SerializeObject(UserMetadatas.OrderBy(x => x.CommonName), Formatting.Indented);
            System.IO.File.WriteAllText(AppConfigManager.Instance.UserMetadataFile, json);
        }
    }
}

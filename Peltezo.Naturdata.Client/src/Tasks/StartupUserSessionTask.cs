using System;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Tasks;

namespace Peltezo.Naturdata.Client.Tasks
{
    /// <summary>
    /// Opens the session of a local user profile: the user becomes the logged-in user (another user's service token is
    /// dropped), the user's data folder is ensured and the components that depend on it (database, repositories) are installed.
    /// </summary>
    public class StartupUserSessionTask : TaskBase
    {
        private readonly UserMetadata _user;
        private readonly bool _changeUserAfterLoaded;

        public StartupUserSessionTask(UserMetadata user, bool changeUserAfterLoaded)
            : base(Logger.Current, null)
        {
            if (user == null) throw new ArgumentNullException("user");
            _user = user;
            _changeUserAfterLoaded = changeUserAfterLoaded;
        }

        public override string Title
        {
            get { return (_changeUserAfterLoaded ? "Skifter til bruger " : "Starter som bruger ") + _user.CommonName; }
        }

        protected override void ExecuteTask()
        {
            Start(_user);
            App.ApplicationReady = true;
        }

        internal static void Start(UserMetadata user)
        {
            var previous = ApplicationContext.Current.LoggedInUser.UserMetadata;
            if (previous != null && previous.UniqueAccountKey != user.UniqueAccountKey)
                ApiTokenProvider.Forget();
            ApplicationContext.Current.LoggedInUser.SetUserMetadata(user);
            Logger.Current.Info("User session: " + AppConfigManager.Instance.GetDataLocationAndCreateIfNotExistsForLoggedInUser());
            IoC.Container.InstallComponentDependingOnDataLocation();
        }
    }
}

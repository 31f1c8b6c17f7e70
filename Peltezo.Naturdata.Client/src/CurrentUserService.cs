/*
 * Returns the logged-in user's metadata, read from the application context on each call.
 */
namespace Peltezo.Naturdata.Client {
    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Domain;

    public class CurrentUserService : ICurrentUser {
        public UserMetadata GetMetadata() {
            return ApplicationContext.Current.LoggedInUser.UserMetadata;
        }
    }
}

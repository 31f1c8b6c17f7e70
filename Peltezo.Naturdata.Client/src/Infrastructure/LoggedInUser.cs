/*
 * Holds the current user's metadata. The username is the metadata's CommonName, and the user
 * counts as authenticated only after SetUserMetadata has stored a non-empty name.
 */
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class LoggedInUser
    {
        private string _username;
        public string Username
        {
            get
            {
                return _username;
            }
        }
        public bool IsAuthenticated { get { return !string.IsNullOrEmpty(_username); } }

        public UserMetadata UserMetadata { get; private set; }

        public void SetUserMetadata(UserMetadata user)
        {
            _username = user.CommonName;
            UserMetadata = user;
        }
    }
}

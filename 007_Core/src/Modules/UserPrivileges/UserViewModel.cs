/*
 * Bindable user record holding a name, password and privilege. Each setter raises a change
 * notification only when the value actually differs.
 */
using Caliburn.Micro;

namespace Core.Modules.UserPrivileges
{
    public class UserViewModel : PropertyChangedBase
    {
        private string _userName;

        public string UserName
        {
            get { return _userName; }
            set { if (_userName != value) { _userName = value; NotifyOfPropertyChange(() => UserName); } }
        }

        private string _password;

        public string Password
        {
            get { return _password; }
            set { if (_password != value) { _password = value; NotifyOfPropertyChange(() => Password); } }
        }

        private Privileges _privilege;

        public Privileges Privilege
        {
            get { return _privilege; }
            set { if (_privilege != value) { _privilege = value; NotifyOfPropertyChange(() => Privilege); } }
        }

        /// <summary>
        /// Constructor for generating blank users
        /// </summary>
        public UserViewModel()
        {
            // Fills a placeholder name and root privilege and leaves the password null.
            UserName = "Test";
            Privilege = Privileges.Root;
        }

        /// <summary>
        /// Sets the users details
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        public UserViewModel(string username, string password, Privileges privilege)
        {
            // Assigns through the properties, so notifications are raised during construction,
            // before anything can have subscribed.
            UserName = username;
            Password = password;
            Privilege = privilege;
        }

    }
}

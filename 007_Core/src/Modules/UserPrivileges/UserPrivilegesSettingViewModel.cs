/*
 * Tracks the current user's privilege process-wide and drives a login that switches between user
 * and root. On construction the view model starts an asynchronous download of a password document.
 * On completion the newer of the downloaded hash and the hash kept in user settings becomes the
 * one to match. Login hashes the entered password with MD5 and compares it with that hash. A match
 * makes the user root, opens the log document and switches the button text to Logout; the next
 * call drops back to user privileges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using Caliburn.Micro;
using System.ComponentModel.Composition;
using Core.Framework.Services.Settings;
using System.Net;
using System.IO;
using System.Xml.XPath;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using Core.Framework.Services;
using Core.Modules.Log;
using Core.Modules.Log.ViewModels;
using Core.Framework;
using Core.Properties;
namespace Core.Modules.UserPrivileges
{
    /// <summary>
    /// Setting Privilege to a different value notifies both the static PrivilegeChanged event and
    /// event-aggregator subscribers. Setting the same value does nothing.
    /// </summary>
    public static class User
    {
        static Privileges _privilege;
        /// <summary>
        /// Resolved by the static initializer, so the IoC container must be configured before User
        /// is first used.
        /// </summary>
        static IEventAggregator m_eventAggregator = IoC.Get<IEventAggregator>();
        public static event EventHandler<UserPrivilegeChangedEventArgs> PrivilegeChanged;
        public static String Name { get; set; }
        public static Privileges Privilege
        {
            get
            {
                return _privilege;
            }
            set
            {
                if (_privilege != value)
                {
                    Privileges oldvalue = _privilege;
                    _privilege = value;
                    OnPrivilegeChanged(oldvalue, value);
                }
            }
        }



        static void OnPrivilegeChanged(Privileges oldvalue, Privileges newValue)
        {
            EventHandler<UserPrivilegeChangedEventArgs> handler = PrivilegeChanged;
            if (handler != null)
            {
                // The sender is null because the class is static. The same old and new values are
                // then published to aggregator subscribers, after the direct handlers have run.
                handler(null, new UserPrivilegeChangedEventArgs(oldvalue, newValue));
            }
            UserPrivilagesChangeEvent p = new UserPrivilagesChangeEvent(new UserPrivilegeChangedEventArgs(oldvalue, newValue));
            m_eventAggregator.Publish(p);
        }
    }
 
    [Export(typeof(ISetting))]
    [Export(typeof(UserPrivilegesSettingViewModel))]
    class UserPrivilegesSettingViewModel : SettingViewModelBase
    {
        /// <summary>
        /// Pairs a password hash with the date it was issued; Completed compares these dates to
        /// pick the newer hash.
        /// </summary>
        internal struct UserPassword
        {
            public DateTime Date { get; set; }
            public string Password { get; set; }
        }

        /// <summary>
        /// LoginMessage doubles as the login state. While it equals LOGIN_MESSAGE the user counts
        /// as logged out.
        /// </summary>
        const string LOGIN_MESSAGE = "Login";
        const string LOGOUT_MESSAGE = "Logout";

        private BindableCollection<UserViewModel> _users;
        private string _loginUserName;
        private string _password;
        private string _loginMessage;      
        private string tmpPathtoDownload;
        /// <summary>
        /// Login compares against this hash. It stays null until the download completes, so a login
        /// before then never matches.
        /// </summary>
        private string passwordTomatch;
        /// <summary>
        /// Loads an XML file into a read-only XPath document, with DTDs prohibited and no external
        /// resolver, and answers XPath queries against it.
        /// </summary>
        internal class PasswordReader
        {
            XPathDocument doc;
            XPathNavigator nav;
            string filePath;
            public PasswordReader(string filepath)
            {
                filePath = filepath;
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(filepath, settings))
                {
                    doc = new XPathDocument(reader);
                }
                nav = doc.CreateNavigator();
            }



            /// <summary>
            /// Returns the string value of each selected node in document order. An invalid query
            /// is swallowed and yields an empty list.
            /// </summary>
            IList<object> GetAllData(string query)
            {
                IList<object> objList = new List<object>();
                try
                {
                    XPathExpression expr = nav.Compile(query);
                    XPathNodeIterator iterator = nav.Select(expr);
                    while (iterator.MoveNext())   // IF there are node(s) in iterator, 
                        objList.Add(iterator.Current.Value);
                }
                catch (Exception exp) { string s = exp.Message; }
                return objList;
            }

            /// <summary>
            /// Takes the first hash element anywhere in the document and the date attribute of the
            /// first password element. If either is missing, indexing the empty list throws. The
            /// date is parsed with the current culture.
            /// </summary>
            internal UserPassword Read()
            {
                UserPassword psw = new UserPassword();
                psw.Password = Convert.ToString(GetAllData("//hash")[0]);
                var date = Convert.ToString(GetAllData("//password/@date")[0]);
                psw.Date = Convert.ToDateTime(date);
                return psw;
             }
         }
        public BindableCollection<UserViewModel> Users
        {
            get { return _users; }
            set { if (_users != value) { _users = value; NotifyOfPropertyChange(() => Users); } }
        }

        /// <summary>
        /// The getter is fixed, so an assignment reaches the base but never changes the displayed
        /// title.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return "UserPrivileges Settings";
            }
            set
            {
                base.DisplayName = value;
            }
        }
        
        public string LoginUserName
        {
            get { return _loginUserName; }
            set { if (_loginUserName != value) { _loginUserName = value; NotifyOfPropertyChange(() => LoginUserName); } }
        }

        public string Password
        {
            get { return _password; }
            set { if (_password != value) { _password = value; NotifyOfPropertyChange(() => Password); } }
        }

        public string LoginMessage
        {
            get { return _loginMessage; }
            set { if (_loginMessage != value) { _loginMessage = value; NotifyOfPropertyChange(() => LoginMessage); } }
        }
        /// <summary>
        /// Login starts disabled and the download begins at once. Completed runs later to set the
        /// hash to match. The temp file gets a random name in the user's temp folder.
        /// </summary>
        public UserPrivilegesSettingViewModel()
        {
            CanLogin = false;

            WebClient client = new WebClient();            
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
            tmpPathtoDownload = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            LoginMessage = LOGIN_MESSAGE;
            // The URL comes from user settings; a malformed value makes the Uri constructor throw
            // here.
            client.DownloadFileAsync(new Uri(Settings.Default.PswUrl), tmpPathtoDownload);

        }

      

        public override void Save()
        {
        }

        /// <summary>
        /// Becomes true only when the download succeeds and the downloaded date is not later than
        /// the stored one.
        /// </summary>
        public bool CanLogin { get; private set; }
       

        /// <summary>
        /// psw must be a non-null string. The user argument is not read, because the name comes
        /// from LoginUserName. In the logout state any call reverts privilege to User and restores
        /// the login text.
        /// </summary>
        public void Login(object user, object psw)
        {
            if (LoginMessage == LOGIN_MESSAGE)
            {

                using (MD5 md5Hash = MD5.Create())
                {

                    // Hash the input.
                    string matthash = GetMd5Hash(md5Hash, (string)psw);

                    // Verify the hashes
                    if (matthash == this.passwordTomatch)
                    {
                        User.Name = LoginUserName;
                        User.Privilege = Privileges.Root;
                        LoginMessage = LOGOUT_MESSAGE;
                        IShell _shell = IoC.Get<IShell>();
                        LogViewModel logview = IoC.Get<LogViewModel>();
                        _shell.OpenDocument(logview);
                        MessageBox.Show("Login Complete", "K-framework", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show("Password Incorrect", "K-framework", MessageBoxButton.OK, MessageBoxImage.Asterisk);                                          
                    }

                }
                       
            }
            else
            {
                User.Privilege = Privileges.User;
                LoginMessage = LOGIN_MESSAGE;
            }
        }


        /// <summary>
        /// Each byte becomes two lowercase hex digits, for example 0x0A becomes "0a", so the
        /// 16-byte digest gives 32 characters. Login compares these strings case-sensitively.
        /// </summary>
        private string GetMd5Hash(MD5 md5Hash, string input)
        {

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();

        }
        

        protected override void OnActivate()
        {
            base.OnActivate();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs once the download ends, whether it succeeded or failed. The downloaded hash
        /// replaces the stored one only when its date is strictly later; in that case it is also
        /// written into the settings. An equal or earlier date keeps the stored hash and enables
        /// login.
        /// </summary>
        void Completed(object sender, AsyncCompletedEventArgs e)
        {
            UserPassword oldPasw = new UserPassword()
            {
                Password = Settings.Default.AppHashPasw,
                Date = Settings.Default.AppHashDate
            };

            if (e.Error == null)
            {
                var reader = new PasswordReader(tmpPathtoDownload);
                UserPassword psw = reader.Read();

                if (psw.Date > oldPasw.Date)
                {
                    Settings.Default.AppHashPasw = psw.Password;
                    Settings.Default.AppHashDate = psw.Date;
                    passwordTomatch = psw.Password;
                }
                else
                {
                    CanLogin = true;
                    passwordTomatch = oldPasw.Password;
                }
                File.Delete(tmpPathtoDownload);
            }
            else
            {
                // On a download error the stored hash is still used, but login stays disabled.
                CanLogin = false;
                passwordTomatch = oldPasw.Password;
            }
        }
    }
}

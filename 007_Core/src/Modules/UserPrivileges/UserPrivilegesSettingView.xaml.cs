/*
 * Defines the data for a privilege change, the aggregator event that carries it, and the
 * code-behind of the settings view. The login button hands the typed name and password to the view
 * model bound as data context. It then clears both fields.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Security.Cryptography;
using Core.Properties;

namespace Core.Modules.UserPrivileges
{
    public class UserPrivilegeChangedEventArgs : EventArgs
    {
        public Privileges OldValue { get; private set; }
        public Privileges NewValue { get; private set; }

        public UserPrivilegeChangedEventArgs(Privileges oldPrivileges, Privileges newPrivileges)
        {
            OldValue = oldPrivileges;
            NewValue = newPrivileges;
        }
    }

    /// <summary>
    /// User publishes this through the event aggregator when its privilege changes. The constructor
    /// sets only Privileges, leaving Name, Command and Parameters at their defaults.
    /// </summary>
    public class UserPrivilagesChangeEvent : Framework.Services.Events.IGenericEvents
    {
        public string Name { get; set; }

        public string Command { get; set; }

        public Dictionary<string, object> Parameters { get; set; }

        public UserPrivilagesChangeEvent(UserPrivilegeChangedEventArgs e)
        {
            this.Privileges = e;
        }
        public UserPrivilegeChangedEventArgs Privileges { get; private set; }
    }

    


    /// <summary>
    /// Interaction logic for UserPrivilegesSettingView
    /// </summary>
    public partial class UserPrivilegesSettingView : UserControl
    {
        public UserPrivilegesSettingView()
        {
            InitializeComponent();
            btnLogin.Click += new RoutedEventHandler(btnLogin_Click);

           
        }

        /// <summary>
        /// The data context must be a UserPrivilegesSettingViewModel; any other context gives null
        /// and the Login call throws. The fields are cleared whether or not the login matched.
        /// </summary>
        void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            var context = this.DataContext as UserPrivilegesSettingViewModel;
            context.Login(user.Text, psw.Password);
            user.Text = "";
            psw.Password = "";
        }
    }
}

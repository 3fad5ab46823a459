/*
 * Checks a remote XML version list against the locally known version and, if the remote one is
 * newer and the user agrees, hands the update to a separate Updater.exe. A caller builds an
 * UpdateChecker with the URI of the remote file and calls CheckUpdate, which downloads that file
 * asynchronously into a fresh temp folder. The WebClient completion handler then branches on
 * m_state, runs VersionCompare, raises UpdateFounded and shows a message box. The fields carry
 * state between these steps: the temp paths, the version found and the file-to-URL map that
 * VersionCompare fills.
 */
using System;
using System.Net;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System.Windows;

namespace AutoUpdater
{
    public class UpdateChecker 
    {
        /// <summary>
        /// version.xml in the folder of the executing assembly; it is read only when no process
        /// named m_processToClose is running.
        /// </summary>
        string m_localVersionFileName = string.Format("{0}\\version.xml",new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName);
        /// <summary>
        /// Random file name inside the current temp folder, reassigned by every CheckUpdate that
        /// starts a download.
        /// </summary>
        string m_remoteTmpVersionFileName;
        string m_tmpFolderToDownload;
        WebClient m_webClient;
        Uri m_uriToCheck;
        UpdateState m_state;
        Version m_versionToDownload;
        bool m_showIfAlreadyUpToDate;
        string m_processToClose;
        string m_argumentToStart;
        /// <summary>
        /// Maps the full temp path of an installer to the URI it comes from; entries are added only
        /// when the remote version is newer.
        /// </summary>
        Dictionary<string, Uri> m_urlsToDownload;
        public event EventHandler UpdateCompled;
        public event DownloadProgressChangedEventHandler DownloadFileProgressChanged;
        public event EventHandler<VersionStateEventArgs> UpdateFounded;

        public UpdateChecker(string uri)
        {
            m_uriToCheck = new Uri(uri);
            m_webClient = new WebClient();
            m_urlsToDownload = new Dictionary<string, Uri>();
            // Default process name, used both to read the running version and as the second
            // argument passed to Updater.exe.
            m_processToClose = "K-framework";
            // The updater receives the check URI, a space, then the process name.
            m_argumentToStart = string.Format("{0} {1}", uri, m_processToClose);

            // Every asynchronous download finishes in webClient_DownloadFileCompleted, which
            // decides what to do from m_state.
            m_webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
            m_webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);

            m_state = UpdateState.Idle;
                    
        }
        /// <summary>
        /// Same setup as the other constructor, but with a caller-chosen process name.
        /// </summary>
        public UpdateChecker(string uri,string software)
        {
            m_uriToCheck = new Uri(uri);
            m_webClient = new WebClient();
            m_urlsToDownload = new Dictionary<string, Uri>();
            m_processToClose = software;
            m_argumentToStart = string.Format("{0} {1}", uri, m_processToClose);
            m_webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
            m_webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);
            m_state = UpdateState.Idle;
                   

        }
        /// <summary>
        /// Behaves like CheckUpdate(true), so "Already up to date" is always shown when the
        /// versions match.
        /// </summary>
        public void CheckUpdate()
        {
            // A call made while a download is still running is ignored without any notice.
            if (!m_webClient.IsBusy)
            {
                // Each check gets its own randomly named temp folder, so files from an earlier
                // check are not picked up.
                m_tmpFolderToDownload = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                string remoteTmpVersionFileName = Path.Combine(m_tmpFolderToDownload, Path.GetRandomFileName());
                Directory.CreateDirectory(m_tmpFolderToDownload);

                m_state = UpdateState.CheckNewVersion;
                m_remoteTmpVersionFileName = remoteTmpVersionFileName;
                m_showIfAlreadyUpToDate = true;
                m_webClient.DownloadFileAsync(m_uriToCheck, remoteTmpVersionFileName);
            }
        }
        public void CheckUpdate(bool showAlreadyUpToDate)
        {
            if(!m_webClient.IsBusy)
            {
                m_tmpFolderToDownload = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                string remoteTmpVersionFileName = Path.Combine(m_tmpFolderToDownload, Path.GetRandomFileName());
                Directory.CreateDirectory(m_tmpFolderToDownload);

                m_state = UpdateState.CheckNewVersion;
                m_remoteTmpVersionFileName = remoteTmpVersionFileName;
                m_showIfAlreadyUpToDate = showAlreadyUpToDate;
                m_webClient.DownloadFileAsync(m_uriToCheck,remoteTmpVersionFileName);
            }
        }
        /// <summary>
        /// Returns ErrorRetrivingVersion for any exception, including an unreadable file, a missing
        /// attribute or a version string that Version cannot parse.
        /// </summary>
        VersionState VersionCompare(string remoteFile,string localFile)
        {
            try
            {
                XPathManager remote = new XPathManager(remoteFile);

                // The last v attribute in document order counts as the newest. If there are none,
                // the index is -1 and the exception lands in the catch below.
                List<object> remoteVersions = new List<object>(remote.GetAllData("//version/@v"));
                Version remoteVersionNumber = new Version((string)remoteVersions[remoteVersions.Count() - 1]);
                m_versionToDownload = remoteVersionNumber;
                
                Version localVerions;
                string localVersionString = string.Empty;
                // A running process takes priority over version.xml: its main module's FileVersion
                // is used as the local version.
                Process[] processes = Process.GetProcessesByName(m_processToClose);
                if(processes.Count() > 0)
                {
                    localVersionString = processes[0].MainModule.FileVersionInfo.FileVersion;
                }
                else
                {
                    List<object> localVersions = new List<object>(new XPathManager(localFile).GetAllData("//version/@v"));
                    localVersionString = (string)localVersions[localVersions.Count() - 1];
                }
                // Version compares numerically field by field. For example, remote "1.10.0"
                // against local "1.2.0" gives 10 > 2, so the remote is greater, although a string
                // comparison would rank it lower.
                localVerions = new Version(localVersionString);
                if (remoteVersionNumber > localVerions)
                {
                    // Only the first url and the first name under the matching version element are
                    // used. If either list is empty, indexing throws and the result is an error.
                    List<object> urls = new List<object>(remote.GetAllData("//version[@v='" + remoteVersionNumber.ToString() + "']/file/url"));
                    List<object> names = new List<object>(remote.GetAllData("//version[@v='" + remoteVersionNumber.ToString() + "']/file/name"));

                    string url = urls[0] as string;
                    string name = names[0] as string;
                    Uri fileUrl = new Uri(url, UriKind.RelativeOrAbsolute);
                 
                    string fileName;
                    // A name such as "..\x.msi" resolves to the parent of the temp folder and
                    // fails the prefix test below. A plain "setup.msi" stays inside the folder and
                    // is accepted.
                    fileName = Path.GetFullPath(string.Format("{0}\\{1}", m_tmpFolderToDownload, name));
                    // The trailing backslash stops a sibling folder whose name merely starts with
                    // the same text from passing the prefix test.
                    string downloadFolder = Path.GetFullPath(m_tmpFolderToDownload).TrimEnd('\\') + "\\";
                    if (!fileName.StartsWith(downloadFolder, StringComparison.OrdinalIgnoreCase))
                        return VersionState.ErrorRetrivingVersion;
                    m_urlsToDownload.Add(fileName, fileUrl);
                    return VersionState.RemoteIsGreaterThenLocal;
                }
                else if (remoteVersionNumber < localVerions)
                    return VersionState.RemoteIsLessThenLocal;
                else
                    return VersionState.Equals;
            }
            catch
            {
                return VersionState.ErrorRetrivingVersion;
            }
        }
        public enum VersionState
        {
            Equals,
            RemoteIsGreaterThenLocal,
            RemoteIsLessThenLocal,
            ErrorRetrivingVersion
        }
        public class VersionStateEventArgs : EventArgs
        {
            VersionState state;
            public VersionState State
            {
                get { return state; }
                private set { state = value; }
            }
            public VersionStateEventArgs(VersionState state)
            {
                this.State = state;
            }
        }
        /// <summary>
        /// Loads an XML file once and returns the string values of XPath matches.
        /// </summary>
        class XPathManager
        {
            XPathDocument doc;
            XPathNavigator nav;
            public XPathManager(string fileName)
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // A file that contains a DTD makes XmlReader throw here, and VersionCompare turns
                // that into ErrorRetrivingVersion.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(fileName, settings))
                {
                    doc = new XPathDocument(reader);
                }
                nav = doc.CreateNavigator();
            }
            public object GetData(string query)
            {
                // Throws ArgumentOutOfRangeException when the query matches nothing.
                object returnData = GetAllData(query)[0];
                return returnData;
            }
            public IList<object> GetAllData(string query)
            {
                IList<object> ListResult = new List<object>();
                // A bad query does not throw. The exception is caught and the list gathered so far
                // is returned, which may be empty.
                try
                {
                    XPathExpression xPathExpression = nav.Compile(query);
                    XPathNodeIterator iterator = nav.Select(xPathExpression);
                    while (iterator.MoveNext())
                        ListResult.Add(iterator.Current.Value);
                }
                catch (Exception ex)
                {
                    string ss = ex.Message;
                }
                return ListResult;
            }
        }
        /// <summary>
        /// UpdateCompled is raised only through this method.
        /// </summary>
        protected virtual void OnUpdateCompleted(EventArgs e)
        {
            if (UpdateCompled != null)
            {
                UpdateCompled(this, e);
            }
        }
        protected virtual void OnDownloadFileProgressChanged(DownloadProgressChangedEventArgs e)
        {
            if (DownloadFileProgressChanged != null)
            {
                DownloadFileProgressChanged(this, e);
            }
        }
        /// <summary>
        /// Wraps the comparison result in VersionStateEventArgs for UpdateFounded subscribers.
        /// </summary>
        protected virtual void OnUpdateFounded(VersionState e)
        {
            if (UpdateFounded != null)
            {
                UpdateFounded(this, new VersionStateEventArgs(e));
            }
        }
        public void StartDownloader()
        {
            // Updater.exe is expected next to the executing assembly.
            string localFile = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName + "\\Updater.exe";
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = localFile;
            psi.Arguments = m_argumentToStart; 
            Process.Start(psi);
            // Removes the whole temp folder of the current check, including the downloaded version
            // file, right after the updater process starts.
            Directory.Delete(m_tmpFolderToDownload, true);
        }

        #region Private method
        void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            OnDownloadFileProgressChanged(e);
            // The trailing "\r" makes each progress line overwrite the previous one in the debug
            // output.
            System.Diagnostics.Debug.Write(string.Format("Bytes Receved {0}/{1}      \r", e.BytesReceived, e.TotalBytesToReceive));
        }
        void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A cancelled or failed download skips both branches.
            if (!e.Cancelled && e.Error == null)
            {
                switch (m_state)
                {
                    case UpdateState.CheckNewVersion:
                        VersionState result = VersionCompare(m_remoteTmpVersionFileName, m_localVersionFileName);
                        OnUpdateFounded(result);
                        
                        if (result == VersionState.RemoteIsGreaterThenLocal)
                        {
                            // The state is switched before the dialog is shown, so the next
                            // completed download is treated as an installer.
                            m_state = UpdateState.DownloadingNewVersion;
                            MessageBoxResult msgBoxResult = MessageBox.Show(string.Format("New version {0} was found\nDo you want to show details and download it?",m_versionToDownload.ToString()),
                                "Software Updater",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Asterisk);
                            if (msgBoxResult == MessageBoxResult.Yes)
                            {
                                StartDownloader();
                            }
                        }
                        else if (result == VersionState.Equals)
                        {
                            // Set by CheckUpdate; lets a background check stay silent when nothing
                            // is new.
                            if (m_showIfAlreadyUpToDate)
                                MessageBox.Show("Already up to date", "Software Updater",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk);
                        }
                        else if (result == VersionState.ErrorRetrivingVersion)
                        {
                            MessageBox.Show("Error Retreiving update", "Software Updater",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                        }
                        break;
                    case UpdateState.DownloadingNewVersion:
                        // With an empty map, FirstOrDefault returns a pair whose Key is null, and
                        // the ?? below turns it into an empty path.
                        KeyValuePair<string, Uri> element = m_urlsToDownload.FirstOrDefault();
                        ProcessStartInfo psi = new ProcessStartInfo();
                        psi.FileName = "msiexec";
                        // Quotes are stripped so the path stays a single quoted msiexec argument.
                        psi.Arguments = string.Format("/i \"{0}\"", (element.Key ?? string.Empty).Replace("\"", string.Empty));
                        psi.UseShellExecute = true;
                        Process process = Process.Start(psi);
                        // Blocks the handler until the installer exits.
                        process.WaitForExit();
                        break;
                }
            }
            else if (m_state == UpdateState.CheckNewVersion)
            {
                OnUpdateFounded(VersionState.ErrorRetrivingVersion);
                MessageBox.Show("Error Retreiving update", "Software Updater",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
            }
        }
        #endregion       

        /// <summary>
        /// The completion handler acts only on CheckNewVersion and DownloadingNewVersion; the
        /// constructors set Idle.
        /// </summary>
        enum UpdateState
        {
            Idle,
            CheckNewVersion,
            DownloadingNewVersion,
            UpdateNewVersion,
            DeleteTmp,
            Complete
        }
    }
}

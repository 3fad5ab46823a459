/*
 * Checks that building the software-update settings page starts a download of the Version.xml
 * named by the UpdateUrl setting. The test points that setting at a local file and catches the
 * download's completion on its own synchronization context. It then reads the checker's private
 * fields by reflection. The settings, the synchronization context and the temp folder are put back
 * in the finally block, because Properties.Settings.Default is one shared object for the whole
 * test run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using Checker = AutoUpdater.UpdateChecker;
using Melvilix.SoftwareUpdateSettings.ViewModels;
using Xunit;

namespace Melvilix.Tests.Shell
{
    public class SoftwareUpdateSettingTests
    {
        // Takes the download's completion instead of running it: under Mono its handler cannot run (WPF message boxes).
        class CompletionCatcher : SynchronizationContext
        {
            /// <summary>
            /// Set once a completion has been caught; the test blocks on it instead of polling.
            /// </summary>
            public readonly ManualResetEventSlim Posted = new ManualResetEventSlim();
            public AsyncCompletedEventArgs Completion;
            public override void Post(SendOrPostCallback d, object state)
            {
                // Only a posted AsyncCompletedEventArgs is kept; every other post is dropped
                // without running its callback.
                if (state is AsyncCompletedEventArgs) { Completion = (AsyncCompletedEventArgs)state; Posted.Set(); }
            }
        }

        [Fact]
        public void PageChecksTheUpdateUrlOfTheSettingsAtStart()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var versionXml = Path.Combine(folder, "Version.xml");
            File.WriteAllText(versionXml, "<versions><version v=\"9.0.0.0\"><file><url>http://127.0.0.1/b.msi</url><name>b.msi</name></file></version></versions>");
            var settings = Properties.Settings.Default;
            // The current values are saved here so the finally block can restore them for later
            // tests.
            var url = settings.UpdateUrl;
            var auto = settings.AutoUpdateEnable;
            var context = SynchronizationContext.Current;
            var catcher = new CompletionCatcher();
            try
            {
                // A file URI to the local Version.xml, so the download needs no server.
                settings.UpdateUrl = new Uri(versionXml).AbsoluteUri;
                settings.AutoUpdateEnable = true;
                // Installed before the view model is built, so the completion of the check it
                // starts is posted to the catcher.
                SynchronizationContext.SetSynchronizationContext(catcher);

                var page = new SoftwareUpdaterSettingViewModel();

                // Waits up to 20 seconds for the download to complete; a timeout fails the test
                // here.
                Assert.True(catcher.Posted.Wait(TimeSpan.FromSeconds(20)));
                Assert.Null(catcher.Completion.Error);

                // The checker holds the downloaded Version.xml; its outcome comes before the message boxes.
                var checker = (Checker)typeof(SoftwareUpdaterSettingViewModel).GetField("m_updateChecker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
                var downloaded = (string)typeof(Checker).GetField("m_remoteTmpVersionFileName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(checker);
                Assert.Equal(File.ReadAllText(versionXml), File.ReadAllText(downloaded));
                var outcome = typeof(Checker).GetMethod("VersionCompare", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(checker, new object[] { downloaded, null });
                // No K-framework process runs here, so its version cannot be read.
                Assert.Equal(Checker.VersionState.ErrorRetrivingVersion, outcome);
                // The downloaded copy sits in a folder of its own, which is removed here; the
                // finally block removes only the source folder.
                Directory.Delete(Path.GetDirectoryName(downloaded), true);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                settings.UpdateUrl = url;
                settings.AutoUpdateEnable = auto;
                Directory.Delete(folder, true);
            }
        }
    }
}

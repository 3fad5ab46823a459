/*
 * Checks that UpdateChecker reports ErrorRetrivingVersion when the remote version file is not XML,
 * calling its non-public VersionCompare by reflection.
 */
using System.IO;
using System.Reflection;
using AutoUpdater;
using Xunit;

namespace Melvilix.Tests.UpdateChecker
{
    public class UpdateCheckerTests
    {
        static AutoUpdater.UpdateChecker.VersionState Compare(AutoUpdater.UpdateChecker checker, string remoteFile)
        {
            // Looks the non-public instance method up by name. An exception thrown inside it would
            // arrive wrapped in TargetInvocationException, so the test needs VersionCompare to
            // return the error state, not throw.
            var compare = typeof(AutoUpdater.UpdateChecker).GetMethod("VersionCompare", BindingFlags.Instance | BindingFlags.NonPublic);
            return (AutoUpdater.UpdateChecker.VersionState)compare.Invoke(checker, new object[] { remoteFile, null });
        }

        [Fact]
        public void UnreadableVersionFileIsAnError()
        {
            var remote = Path.GetTempFileName();
            File.WriteAllText(remote, "not xml");
            // The remote address is the file URI of the temp file.
            var checker = new AutoUpdater.UpdateChecker(new System.Uri(remote).AbsoluteUri, "no-such-process-running");
            Assert.Equal(AutoUpdater.UpdateChecker.VersionState.ErrorRetrivingVersion, Compare(checker, remote));
            File.Delete(remote);
        }
    }
}

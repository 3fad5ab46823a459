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
            var compare = typeof(AutoUpdater.UpdateChecker).GetMethod("VersionCompare", BindingFlags.Instance | BindingFlags.NonPublic);
            return (AutoUpdater.UpdateChecker.VersionState)compare.Invoke(checker, new object[] { remoteFile, null });
        }

        [Fact]
        public void VersionFileWithoutRunningProgramOrUnreadableIsAnError()
        {
            var remote = Path.GetTempFileName();
            File.WriteAllText(remote, "<versions><version v=\"1.0.0.0\"/><version v=\"9.9.9.9\"><file><url>file:///tmp/x.msi</url><name>x.msi</name></file></version></versions>");
            var checker = new AutoUpdater.UpdateChecker(new System.Uri(remote).AbsoluteUri, "no-such-process-running");
            Assert.Equal(AutoUpdater.UpdateChecker.VersionState.ErrorRetrivingVersion, Compare(checker, remote));
            File.WriteAllText(remote, "not xml");
            Assert.Equal(AutoUpdater.UpdateChecker.VersionState.ErrorRetrivingVersion, Compare(checker, remote));
            File.Delete(remote);
        }
    }
}

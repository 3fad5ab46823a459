using System.IO;
using System.Reflection;
using MelviLix.SpeakerDeck;
using Xunit;

namespace Melvilix.Tests.SpeakerDeck
{
    public class WorkspaceFileTests
    {
        // Import resolves each device's preset src inside the unpacked folder (Read itself holds WPF types
        // and does not load under Mono, so the check is called as Read calls it).
        [Theory]
        [InlineData("a1b2c3d4.xyz", true)]
        [InlineData("../outside.xyz", false)]
        [InlineData("../{0}x/sibling.xyz", false)]
        public void PresetPathOutsideTheUnpackedFolderIsRefused(string src, bool inside)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var getPresetFile = typeof(SpeakerDeckPresetProvider).GetMethod("GetPresetFile", BindingFlags.NonPublic | BindingFlags.Static);
            var name = string.Format(src, Path.GetFileName(folder));

            if (inside)
                Assert.Equal(Path.Combine(folder, name), ((FileInfo)getPresetFile.Invoke(null, new object[] { folder, name })).FullName);
            else
                Assert.IsType<InvalidDataException>(Assert.Throws<TargetInvocationException>(() => getPresetFile.Invoke(null, new object[] { folder, name })).InnerException);
        }
    }
}

/*
 * Builds a firmware package on disk and checks that FirmwarePackageDataProvider.GetDataToUpload
 * reads it back. The package folder holds a header.xml naming an MCU file, an optional DSP file, a
 * resource and two presets, and is zipped with Ionic.Zip into a .fpk. Each file's bytes must come
 * back under the type, area, slot and default the header gives. The theory runs once with and once
 * without the DSP entry.
 */
using System;
using System.IO;
using System.Linq;
using MelviLix.Devices.BRD28K;
using Xunit;

namespace Melvilix.Tests.BRD28K
{
    public class FirmwarePackageTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PackageGivesTheFilesItsHeaderNames(bool withDsp)
        {
            // A random folder under the temp path keeps runs apart; the whole tree is removed
            // recursively in the finally block.
            var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var dir = Path.Combine(root, "pack");
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "header.xml"),
                    "<update type=\"14\"><micro><file>mcu.bin</file></micro>" + (withDsp ? "<dsp><file>dsp_fw_770.bin</file></dsp>" : "") +
                    "<resources><resource area=\"5\">res.bin</resource></resources>" +
                    "<presets default=\"1\"><preset slot=\"0\">p0.bin</preset><preset slot=\"1\">p1.bin</preset></presets></update>");
                File.WriteAllBytes(Path.Combine(dir, "mcu.bin"), new byte[] { 1, 2 });
                // The DSP file is written even when the header omits it, so a null DspFwData shows
                // the provider goes by the header and not by what the folder holds.
                File.WriteAllBytes(Path.Combine(dir, "dsp_fw_770.bin"), new byte[] { 3 });
                File.WriteAllBytes(Path.Combine(dir, "res.bin"), new byte[] { 4 });
                File.WriteAllBytes(Path.Combine(dir, "p0.bin"), new byte[] { 5 });
                File.WriteAllBytes(Path.Combine(dir, "p1.bin"), new byte[] { 6, 7 });
                var fpk = Path.Combine(root, "pack.fpk");
                // AddDirectory with "pack" puts the files under a pack folder inside the archive,
                // not at its root.
                using (var zip = new Ionic.Zip.ZipFile()) { zip.AddDirectory(dir, "pack"); zip.Save(fpk); }

                var package = FirmwarePackageDataProvider.GetDataToUpload(fpk);

                Assert.Equal(14, package.DeviceType);
                Assert.Equal(new byte[] { 1, 2 }, package.McuFwData);
                Assert.Equal(new byte[] { 4 }, package.ResourcesData[5]);
                Assert.Equal(new[] { 0, 1 }, package.PresetsData.Keys.OrderBy(k => k));
                Assert.Equal(new byte[] { 6, 7 }, package.PresetsData[1]);
                Assert.Equal(1, package.DefaultPresetId);
                if (withDsp)
                {
                    // 770 splits as 3 × 256 + 2, giving major 3 and minor 2.
                    Assert.Equal(new byte[] { 3 }, package.DspFwData);
                    Assert.Equal(new Version(3, 2), package.DspFirmwareVersion); // 770 = 0x0302
                }
                else
                    Assert.Null(package.DspFwData);
            }
            finally { Directory.Delete(root, true); }
        }
    }
}

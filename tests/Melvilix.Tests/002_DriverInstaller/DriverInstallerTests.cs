/*
 * Runs DriverInstaller.exe under mono from a scratch folder, beside a Drivers tree holding shell
 * scripts under the installer names it looks for, and checks its console output. The first test
 * expects the serial installer to run before the USB installer matching the machine's bitness,
 * with the success messages in order. The second expects both error messages when no Drivers
 * folder exists.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Melvilix.Tests.DriverInstaller
{
    public class DriverInstallerTests
    {
        // Runs DriverInstaller.exe from a folder of its own, beside a Drivers folder the test lays out.
        static string Run(Action<string> layOut)
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DriverInstaller.exe"), Path.Combine(dir, "DriverInstaller.exe"));
            layOut(dir);
            var psi = new ProcessStartInfo("mono", "DriverInstaller.exe") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
            // MONO_IOMAP=all lets Mono resolve paths case-insensitively and with backslashes, so
            // Windows-style paths used by the installer find the files.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // pipe. The child then gets up to 60 seconds to exit.
                var output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                Directory.Delete(dir, true);
                return output;
            }
        }

        static void Installer(string dir, string folder, string name, string text)
        {
            Directory.CreateDirectory(Path.Combine(dir, "Drivers", folder));
            var path = Path.Combine(dir, "Drivers", folder, name);
            File.WriteAllText(path, "#!/bin/sh\nsleep 0.3\necho " + text + "\n");
            // File.WriteAllText leaves the file without the execute bit, and the script must be
            // startable directly.
            Process.Start("chmod", "+x " + path).WaitForExit();
        }

        [Fact]
        public void RunsSerialThenUsbInstallerForTheMachinesBitness()
        {
            // The USB installer name is chosen from the OS bitness, so only the file the installer
            // should pick for this machine exists.
            var usb = Environment.Is64BitOperatingSystem ? "dpinst_amd64.exe" : "dpinst_x86.exe";
            var output = Run(dir =>
            {
                Installer(dir, "Integrated_USB", "CDM20814_Setup.exe", "serial-installer-ran");
                Installer(dir, "KB1_Piccolo_KRM33", usb, "usb-installer-ran");
            });
            var steps = new[] { "Driver Installer Wrapper", "Installing", "serial-installer-ran", "Serial converter drivers correctly installed",
                "Installing", "usb-installer-ran", "USB drivers correctly installed" };
            // Each search starts where the previous step was found, so every step must appear
            // after the one before. The second "Installing" is found only after
            // "serial-installer-ran".
            var at = 0;
            foreach (var step in steps)
            {
                at = output.IndexOf(step, at, StringComparison.Ordinal);
                Assert.True(at >= 0, step + " missing or out of order in:\n" + output);
            }
        }

        [Fact]
        public void WithoutDriversFolderPrintsBothErrors()
        {
            // Nothing is laid out, so the folder holds only the executable and no Drivers tree.
            var output = Run(dir => { });
            Assert.Contains("Error installing serial drivers", output);
            Assert.Contains("Error installing usb drivers", output);
        }
    }
}

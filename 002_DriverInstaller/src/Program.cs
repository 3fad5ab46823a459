/*
 * Runs two driver installers one after the other from a Drivers folder beside the running
 * executable, echoing progress to the console. The serial converter setup runs first; its failure
 * is caught locally so the USB driver installer still runs. A failure while launching the second
 * installer, or earlier, is reported by the outer handler instead. Both installer paths are built
 * from AssemblyDirectory.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;


namespace DriverInstaller
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                Console.WriteLine("[Zaltelix Driver Installer Wrapper v {0}]", Assembly.GetExecutingAssembly().GetName().Version);
                Console.WriteLine("");
                Console.WriteLine("");

                ProcessStartInfo p1 = new ProcessStartInfo();
                ProcessStartInfo p2 = new ProcessStartInfo();

                p1.FileName = string.Format("{0}\\Drivers\\Integrated_USB\\CDM20814_Setup.exe", AssemblyDirectory);
                // This tests the operating system's bitness, not the process's, so a 32-bit
                // process on 64-bit Windows still gets the amd64 installer.
                if (Environment.Is64BitOperatingSystem)
                {
                    p2.FileName = string.Format("{0}\\Drivers\\KB1_Piccolo_KRM33\\dpinst_amd64.exe", AssemblyDirectory);
                }
                else
                {
                    p2.FileName = string.Format("{0}\\Drivers\\KB1_Piccolo_KRM33\\dpinst_x86.exe", AssemblyDirectory);
                }

                // This inner handler keeps a failed serial install from skipping the USB install
                // below.
                try
                {
                    Console.WriteLine("Installing {0} Serial Converter Drivers", Path.GetFileNameWithoutExtension(p1.FileName));
                    Process pi1 = Process.Start(p1);
                    // Waiting here keeps the two installers from running at the same time.
                    pi1.WaitForExit();
                    Console.WriteLine("Serial converter drivers correctly installed");
                }
                catch (Exception e) 
                { 
                    Console.WriteLine(e); 
                    Console.WriteLine("Error installing serial drivers "); 
                }

                Console.WriteLine("Installing {0} USB drivers", Path.GetFileNameWithoutExtension(p2.FileName));
                Process pi2 = Process.Start(p2);
                pi2.WaitForExit();
                Console.WriteLine("USB drivers correctly installed");
            }
            catch (Exception e) 
            { 
                Console.WriteLine(e); 
                Console.WriteLine("Error installing usb drivers "); 
            }
        }

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI rather than a plain path, so it is converted below.
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;

                UriBuilder uri = new UriBuilder(codeBase);
                // Unescaping turns URI escapes back into characters, for example %20 into a space.
                string path = Uri.UnescapeDataString(uri.Path);

                return Path.GetDirectoryName(path);
            }
        }
    }
}

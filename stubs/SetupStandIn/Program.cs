/*
 * STAND-IN for the product's setup.exe, which cannot run here. It does what the installation
 * assistant sees of a setup: with "silent" on its command line it connects to the assistant's
 * named pipe and reports STEPS=n, STEP=1..n and FINISH; in both modes it installs a placeholder
 * program (InstallPath\bin\NormenexPDF.exe), records it under the product's HKLM key (Installed
 * "1", InstallPath) and exits with the code in setup.ini beside it (exitcode=1 finished,
 * exitcode=100 reboot required; 1 when absent). Started as that placeholder program, it writes
 * "NormenexPDF started" and exits with 0.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace SetupStandIn
{
    public static class Program
    {
        const string PipeName = "InstallationAssistantPipe";
        const int Steps = 20;

        public static int Main(string[] args)
        {
            if (Path.GetFileName(typeof(Program).Assembly.Location).Equals("NormenexPDF.exe", StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine("NormenexPDF started");
                return 0;
            }

            string folder = AppDomain.CurrentDomain.BaseDirectory;
            bool silent = args.Any(a => a.Equals("silent", StringComparison.OrdinalIgnoreCase));

            StreamWriter pipe = null;
            if (silent)
            {
                NamedPipeClientStream client = new NamedPipeClientStream(".", PipeName, PipeDirection.Out);
                client.Connect(30000);
                pipe = new StreamWriter(client) { AutoFlush = true };
                pipe.WriteLine("STEPS=" + Steps);
            }

            string installPath = Path.Combine(Path.Combine(Path.GetTempPath(), "Normenex"), "PDF");
            string bin = Path.Combine(installPath, "bin");
            Directory.CreateDirectory(bin);
            File.Copy(Path.Combine(folder, "setup.exe"), Path.Combine(bin, "NormenexPDF.exe"), true);

            for (int step = 1; step <= Steps; step++)
            {
                Thread.Sleep(100);
                if (pipe != null)
                    pipe.WriteLine("STEP=" + step);
            }

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Normenex\PDF\V1"))
            {
                key.SetValue("Installed", "1");
                key.SetValue("InstallPath", installPath);
            }

            if (pipe != null)
            {
                pipe.WriteLine("FINISH");
                pipe.Dispose();
            }

            int exitCode = 1;
            string ini = Path.Combine(folder, "setup.ini");
            if (File.Exists(ini))
            {
                foreach (string line in File.ReadAllLines(ini))
                {
                    if (line.StartsWith("exitcode="))
                        exitCode = int.Parse(line.Substring("exitcode=".Length));
                }
            }

            return exitCode;
        }
    }
}

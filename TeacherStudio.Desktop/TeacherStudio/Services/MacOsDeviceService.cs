/*
 * Gets a machine identifier by running ioreg through sh, filtering its output with awk, and
 * returning the raw standard output after the process exits. Because awk prints the whole matching
 * line, the result looks like "IOPlatformUUID" = "…" with the key, quotes, spacing and a trailing
 * newline, not the bare UUID; when nothing matches, the result is an empty string.
 */
using System;
using System.Diagnostics;
using System.Text;
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Services
{
    public class MacOsDeviceService : IDeviceService
    {
        public string GetMachineId()
        {
            var p = new ProcessStartInfo();
            p.FileName = "sh";
            p.Arguments = "-c \"ioreg -rd1 -c IOPlatformExpertDevice | awk '/IOPlatformUUID/'\"";
            p.UseShellExecute = false;
            p.CreateNoWindow = true;
            p.RedirectStandardOutput = true;
            p.RedirectStandardError = true;
            p.RedirectStandardInput = true;
            p.UserName = Environment.UserName;
            var output = new StringBuilder();
            using (Process process = Process.Start(p))
            {
                process.WaitForExit();
                output.Append(process.StandardOutput.ReadToEnd());
            }

            return output.ToString();
        }
    }
}

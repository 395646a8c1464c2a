// Stand-ins for the Windows calls that Mono lacks, compiled only off Windows. They are declared in
// the project's own namespace, so its code finds them before the framework's classes of the same
// names; each does here what the Windows call does there.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace RojnamchaDesktop
{
    class WindowsIdentity
    {
        [DllImport("libc")]
        static extern uint geteuid();

        internal SecurityIdentifier User { get; private set; }

        // A Unix user's SID is S-1-22-1-<uid>.
        internal static WindowsIdentity GetCurrent()
        {
            return new WindowsIdentity { User = new SecurityIdentifier("S-1-22-1-" + geteuid()) };
        }
    }

    static class Directory
    {
        [DllImport("libc", SetLastError = true)]
        static extern int chmod(string path, uint mode);

        internal static bool Exists(string path)
        {
            return System.IO.Directory.Exists(path);
        }

        internal static DirectoryInfo CreateDirectory(string path)
        {
            return System.IO.Directory.CreateDirectory(path);
        }

        internal static DirectoryInfo CreateDirectory(string path, DirectorySecurity access)
        {
            return System.IO.Directory.CreateDirectory(path, access);
        }

        // The rules that the code builds leave the folder to the current user and the system
        // alone; here that is mode 700.
        internal static void SetAccessControl(string path, DirectorySecurity access)
        {
            if (chmod(path, Convert.ToUInt32("700", 8)) != 0)
                throw new IOException("chmod " + path + ": error " + Marshal.GetLastWin32Error());
        }
    }

    static class Process
    {
        // Windows starts an .exe by itself; here mono starts it. Mono would turn the backslashes of
        // WorkingDirectory into slashes, so that folder is made the current one for the start.
        internal static System.Diagnostics.Process Start(ProcessStartInfo info)
        {
            info.Arguments = "\"" + Path.GetFullPath(info.FileName) + "\" " + info.Arguments;
            info.FileName = "mono";
            var current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = info.WorkingDirectory;
            info.WorkingDirectory = "";
            try
            {
                return System.Diagnostics.Process.Start(info);
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
        }
    }
}

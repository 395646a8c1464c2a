/*
 * Installs the launcher executable from an embedded resource into the app folder, either silently
 * or through a small setup window. Install first prepares the private data and temp folders. It
 * then writes the resource to a uniquely named staging file beside the target and swaps that file
 * into place, so a partial write never becomes the launcher. The window calls the same Install,
 * and once it succeeds its button starts the installed executable instead. Main returns 0 on
 * success and 1 on any exception, and shows the message only when not quiet.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RojnamchaDesktop
{
    class Installer
    {
        internal static void Install()
        {
            // This repeats Main's folder setup; creating and re-securing folders that already
            // exist is harmless, so a second run costs nothing.
            Paths.PrepareTemp();
            Directory.CreateDirectory(Paths.App);
            Paths.PreparePrivateFolder(Paths.Backup);
            Paths.PreparePrivateFolder(Paths.Browser);
            // A random name (32 hex digits in "N" format) avoids clashing with leftovers, and
            // CreateNew below fails rather than overwrite a file.
            var next = Path.Combine(Paths.App, Guid.NewGuid().ToString("N") + ".install");
            try
            {
                using (var payload = Assembly.GetExecutingAssembly().GetManifestResourceStream("Rojnamcha.Payload"))
                using (var output = new FileStream(next, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                    // The check runs after output was opened, so an empty staging file already
                    // exists; the finally block removes it.
                    if (payload == null) throw new IOException("Setup mein app file nahin mili.");
                    payload.CopyTo(output);
                    // Flush(true) pushes the bytes to disk before the staging file is swapped in.
                    output.Flush(true);
                }
                // Replace keeps no backup (null) and ignores metadata errors; it fails while the
                // launcher is in use, which the window's error text addresses.
                if (File.Exists(Paths.Launcher)) File.Replace(next, Paths.Launcher, null, true);
                else File.Move(next, Paths.Launcher);
            }
            finally
            {
                // After a successful replace or move the staging name is gone, so this only clears
                // leftovers from a failed run.
                if (File.Exists(next)) File.Delete(next);
            }
        }

        [STAThread]
        static int Main(string[] arguments)
        {
            // Quiet mode needs exactly one argument equal to "/quiet"; any other argument list
            // opens the window.
            bool quiet = arguments.Length == 1 && arguments[0] == "/quiet";
            try
            {
                Paths.PrepareTemp();
                if (quiet) { Install(); return 0; }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new InstallerWindow());
                return 0;
            }
            catch (Exception error)
            {
                // In quiet mode a failure is reported only through exit code 1.
                if (!quiet) MessageBox.Show(error.Message, "Rojnamcha Setup", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
        }
    }

    class InstallerWindow : Form
    {
        internal InstallerWindow()
        {
            Style.Form(this, "Rojnamcha Setup", 315);
            Style.Label(this, "Rojnamcha", 26, 22, 470, 45, 24, true);
            Style.Label(this, "Windows par Rojnamcha install karein", 27, 82, 475, 38, 15, true);
            var note = Style.Label(this, "App, browser profile aur khaaton ki backup copy isi folder mein rahengi.", 27, 125, 470, 55, 10, false);
            Style.Label(this, Paths.Root, 27, 185, 470, 45, 10, true);
            var install = Style.Button(this, "Install karein", 27, 252, 170, true);
            var close = Style.Button(this, "Band karein", 210, 252, 128, false);
            close.Click += delegate { Close(); };
            // The click handler captures this flag, which switches the install button from
            // installing to launching.
            bool finished = false;
            install.Click += delegate
            {
                try
                {
                    // A click after success starts the installed launcher from the app root and
                    // closes setup.
                    if (finished) { Paths.Start(Paths.Launcher, "", Paths.Root); Close(); return; }
                    Installer.Install();
                    finished = true;
                    note.Text = "Install ho gaya. Rojnamcha kholein aur apne khaate mein sign in karein.";
                    install.Text = "Rojnamcha kholein";
                }
                catch (Exception error)
                {
                    MessageBox.Show(this, "Rojnamcha band karke phir koshish karein.\n\n" + error.Message,
                        "Rojnamcha Setup", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
        }
    }
}

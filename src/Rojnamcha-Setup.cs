/*
 * Holds the fixed install paths and the helpers setup shares. These cover folders restricted to
 * the current user and LocalSystem, moving TEMP and TMP into the data folder, random tokens,
 * SHA-256 hex hashing and process launching. It also holds the colors and control factories that
 * build the setup window. PrepareTemp should run before anything writes temporary files: it fails
 * early when drive D is missing and secures Data before Temp. Start passes the same temp folder to
 * child processes explicitly.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace RojnamchaDesktop
{
    static class Paths
    {
        /// <summary>
        /// Every other path derives from this constant, so changing it moves the app, data, backup,
        /// browser and temp folders together.
        /// </summary>
        internal const string Root = "D:\\Velnovo Films Software\\Universal Software\\Rojnamcha";
        internal static readonly string App = Path.Combine(Root, "App");
        internal static readonly string Data = Path.Combine(Root, "Data");
        internal static readonly string Browser = Path.Combine(Data, "Browser");
        internal static readonly string Backup = Path.Combine(Data, "Khaate");
        internal static readonly string Temp = Path.Combine(Data, "Temp");
        internal static readonly string Launcher = Path.Combine(App, "Rojnamcha.exe");

        internal static void PreparePrivateFolder(string path)
        {
            var access = new DirectorySecurity();
            // Protecting the rules and dropping inherited ones (false) leaves only the two rules
            // added below in effect.
            access.SetAccessRuleProtection(true, false);
            var user = WindowsIdentity.GetCurrent().User;
            // The current user and LocalSystem get full control; container and object inheritance
            // carry the rules to every subfolder and file created inside.
            foreach (var identity in new SecurityIdentifier[]
            { user, new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null) })
            {
                access.AddAccessRule(new FileSystemAccessRule(identity, FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None, AccessControlType.Allow));
            }
            // CreateDirectory applies the rules only when it creates the folder; SetAccessControl
            // reapplies them to a folder that already existed.
            Directory.CreateDirectory(path, access);
            Directory.SetAccessControl(path, access);
        }

        internal static void PrepareTemp()
        {
            // Checked first because every path lives on drive D.
            if (!Directory.Exists("D:\\")) throw new IOException("D drive uplabdh nahin hai.");
            // Data is secured explicitly so the parent folder carries the private rules too, not
            // just Temp.
            PreparePrivateFolder(Data);
            PreparePrivateFolder(Temp);
            // This affects only the current process; Start sets the same values for the processes
            // it launches.
            Environment.SetEnvironmentVariable("TEMP", Temp);
            Environment.SetEnvironmentVariable("TMP", Temp);
        }

        internal static string Token()
        {
            var bytes = new byte[32];
            using (var generator = RandomNumberGenerator.Create()) generator.GetBytes(bytes);
            // 32 bytes encode to 44 base64 characters ending in one '='; trimming it and swapping
            // + and / for - and _ leaves a 43-character URL-safe token.
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        internal static string Hash(string text)
        {
            // BitConverter yields pairs like "AB-CD"; removing dashes and lowering gives 64
            // lowercase hex characters for the UTF-8 bytes.
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
        }

        internal static void Start(string executable, string arguments, string directory)
        {
            // UseShellExecute must be false for the EnvironmentVariables set below to take effect.
            var info = new ProcessStartInfo(executable, arguments) { WorkingDirectory = directory,
                UseShellExecute = false };
            info.EnvironmentVariables["TEMP"] = Temp;
            info.EnvironmentVariables["TMP"] = Temp;
            // The Process object is disposed at once; the child keeps running and setup does not
            // wait for it.
            using (Process.Start(info)) { }
        }
    }

    static class Style
    {
        internal static readonly Color Green = Color.FromArgb(16, 91, 74);
        internal static readonly Color Ink = Color.FromArgb(35, 51, 45);
        internal static readonly Color Paper = Color.FromArgb(250, 249, 245);

        internal static void Form(Form form, string title, int height)
        {
            form.Text = title;
            form.Font = new Font("Segoe UI", 10);
            // The window reuses the running executable's own icon.
            form.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            form.BackColor = Paper;
            form.ClientSize = new Size(530, height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.AutoScaleMode = AutoScaleMode.Dpi;
        }

        internal static Label Label(Form form, string text, int x, int y, int width, int height,
            float size, bool bold)
        {
            // Labels use the given fixed box, so longer text wraps inside it.
            var label = new Label { Text = text, Location = new Point(x, y), Size = new Size(width, height),
                ForeColor = Ink, Font = new Font("Segoe UI", size, bold ? FontStyle.Bold : FontStyle.Regular) };
            form.Controls.Add(label);
            return label;
        }

        internal static Button Button(Form form, string text, int x, int y, int width, bool primary)
        {
            // Buttons are 40 pixels tall: primary ones are filled green with white text, others
            // paper-colored with green text, and all get a green border.
            var button = new Button { Text = text, Location = new Point(x, y), Size = new Size(width, 40),
                FlatStyle = FlatStyle.Flat, BackColor = primary ? Green : Paper,
                ForeColor = primary ? Color.White : Green, Cursor = Cursors.Hand };
            button.FlatAppearance.BorderColor = Green;
            form.Controls.Add(button);
            return button;
        }
    }
}

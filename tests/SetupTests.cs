/*
 * Checks the setup two ways, each in a fresh temp folder: as a separate mono process run with
 * /quiet, judged by its exit code and the files it leaves, and in-process through its window,
 * judged by buttons, labels and the file the started app writes. Paths members are read relative
 * to the current folder, which InWindow switches to the fresh one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RojnamchaDesktop;
using Xunit;
using Directory = System.IO.Directory;
using Process = System.Diagnostics.Process;

public class SetupTests
{
    // A fresh folder to run the setup in; with drive D, it holds the folder that stands in for it.
    static string NewFolder(bool withDriveD)
    {
        var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(withDriveD ? Path.Combine(folder, "D:\\") : folder);
        return folder;
    }

    static int RunQuiet(string folder)
    {
        // The setup is the assembly holding Installer; WaitForExit comes before ExitCode is read
        // so the code is final.
        var setup = typeof(Installer).Assembly.Location;
        var info = new ProcessStartInfo("mono", "\"" + setup + "\" /quiet")
            { WorkingDirectory = folder, UseShellExecute = false };
        using (var run = Process.Start(info))
        {
            run.WaitForExit();
            return run.ExitCode;
        }
    }

    // Runs the window in-process, as the setup's Main would, from a fresh folder holding drive D.
    static void InWindow(Action<InstallerWindow> job)
    {
        // The old current folder is restored in finally, so a failing assertion in the job does
        // not leave later tests running here.
        var before = Environment.CurrentDirectory;
        Environment.CurrentDirectory = NewFolder(true);
        try
        {
            var window = new InstallerWindow();
            window.Show();
            job(window);
        }
        finally
        {
            Environment.CurrentDirectory = before;
        }
    }

    static Button Button(Form window, string text)
    {
        // Single fails the test if no button, or more than one, carries that text.
        return window.Controls.OfType<Button>().Single(button => button.Text == text);
    }

    [Fact]
    public void QuietInstallsThenInstallsAgainOverTheLauncher()
    {
        var folder = NewFolder(true);
        Assert.Equal(0, RunQuiet(folder));
        // The second run must also succeed with the launcher already in place.
        Assert.Equal(0, RunQuiet(folder));
        var payload = new MemoryStream();
        using (var resource = typeof(Installer).Assembly.GetManifestResourceStream("Rojnamcha.Payload"))
            resource.CopyTo(payload);
        Assert.Equal(payload.ToArray(), File.ReadAllBytes(Path.Combine(folder, Paths.Launcher)));
        foreach (var data in new[] { Paths.Backup, Paths.Browser, Paths.Temp })
            Assert.True(Directory.Exists(Path.Combine(folder, data)), data);
        // No file matching *.install may remain in the app folder after the install.
        Assert.Empty(Directory.GetFiles(Path.Combine(folder, Paths.App), "*.install"));
    }

    [Fact]
    public void QuietFailsWithoutDriveD()
    {
        var folder = NewFolder(false);
        // Exit code 1, and no Root folder is created.
        Assert.Equal(1, RunQuiet(folder));
        Assert.False(Directory.Exists(Path.Combine(folder, Paths.Root)));
    }

    [Fact]
    public void WindowInstallsThenOpensTheApp()
    {
        InWindow(window =>
        {
            var install = Button(window, "Install karein");
            install.PerformClick();
            Assert.Equal("Rojnamcha kholein", install.Text);
            Assert.Contains(window.Controls.OfType<Label>(), label =>
                label.Text == "Install ho gaya. Rojnamcha kholein aur apne khaate mein sign in karein.");
            install.PerformClick();
            Assert.True(window.IsDisposed);
            var started = Path.Combine(Paths.Root, "Rojnamcha.started");
            // The app runs in its own process, so this polls up to 150 times at 100 ms, about 15
            // seconds, until the file exists and is non-empty; finding it in Paths.Root shows
            // where the app was started.
            for (var wait = 0; wait < 150 && !(File.Exists(started) && new FileInfo(started).Length > 0); wait++)
                Thread.Sleep(100);
            Assert.Equal(Paths.Temp, File.ReadAllText(started));
        });
    }

    [Fact]
    public void WindowClosesWithoutInstalling()
    {
        InWindow(window =>
        {
            Button(window, "Band karein").PerformClick();
            Assert.True(window.IsDisposed);
            Assert.False(Directory.Exists(Paths.Root));
        });
    }
}

using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

public class LauncherTests
{
    internal const string General = "GeneralSettings.setSortOrder 0\nGeneralSettings.setBuddytagColor 0 0 0\nGeneralSettings.setSquadtagColor 0 255 0\n";

    // The test's output folder, where the build put pr_sp.exe and the stand-in BF2.exe.
    static readonly string Built = System.AppDomain.CurrentDomain.BaseDirectory;

    // A game folder with the stand-in BF2.exe, and a Documents folder with one profile that has a
    // General.con and one that has none.
    static string NewGame()
    {
        string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(root + "/game/mods/pr_sp");
        File.Copy(Built + "/BF2.exe", root + "/game/BF2.exe");
        Directory.CreateDirectory(root + "/home/Battlefield 2/Profiles/0001");
        Directory.CreateDirectory(root + "/home/Battlefield 2/Profiles/0002");
        File.WriteAllText(root + "/home/Battlefield 2/Profiles/0001/General.con", General);
        return root;
    }

    // Starts pr_sp.exe from launcherDir with mono, as a user does, and returns what the stand-in
    // game recorded: its command line and its working folder, or null when it was not started.
    // With a display, the xdotool steps play the user at the launcher's windows while it runs.
    static string[] Launch(string root, string launcherDir, string registry, string args, string display = null, params string[] steps)
    {
        Directory.CreateDirectory(launcherDir);
        File.Copy(Built + "/pr_sp.exe", launcherDir + "/pr_sp.exe", true);
        File.Delete(root + "/game/BF2.exe.run");
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + launcherDir + "/pr_sp.exe\" " + args);
        start.UseShellExecute = false;
        start.EnvironmentVariables["HOME"] = root + "/home";
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        if (registry != null)
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
        if (display != null)
            start.EnvironmentVariables["DISPLAY"] = display;
        using (Process process = Process.Start(start))
        {
            Xdotool(display, steps);
            Assert.True(process.WaitForExit(60000));
        }
        return File.Exists(root + "/game/BF2.exe.run") ? File.ReadAllLines(root + "/game/BF2.exe.run") : null;
    }

    // Plays the user at the launcher's windows with xdotool, one step after another; a search
    // with --sync waits for its window.
    static void Xdotool(string display, params string[] steps)
    {
        foreach (string step in steps)
        {
            ProcessStartInfo start = new ProcessStartInfo("xdotool", step);
            start.UseShellExecute = false;
            start.EnvironmentVariables["DISPLAY"] = display;
            using (Process process = Process.Start(start))
            {
                bool exited = process.WaitForExit(30000);
                if (!exited)
                    process.Kill();
                Assert.True(exited, "xdotool " + step);
            }
            System.Threading.Thread.Sleep(500);
        }
    }

    [Fact]
    public void LaunchFromModFolderStartsGameAndKeepsProfiles()
    {
        string root = NewGame();
        string[] run = Launch(root, root + "/game/mods/testmod", null, "+playerName tester");

        Assert.Equal(new[] { "+modPath mods/testmod +menu 1 +playerName tester", root + "/game" }, run);
        Assert.Contains("PR command line args sent to BF2: +modPath mods/testmod +menu 1 +playerName tester", File.ReadAllText(root + "/game/mods/testmod/pr_sp.log"));
        Assert.Equal(General, File.ReadAllText(root + "/home/Battlefield 2/Profiles/0001/General.con"));
        Assert.Contains("GeneralSettings.setBuddytagColor 0 0 0", File.ReadAllText(root + "/home/Battlefield 2/Profiles/0002/General.con"));
    }

    [Fact]
    public void ModArgumentPicksModAndDefaultIsNotRepeated()
    {
        string root = NewGame();
        string launcherDir = root + "/game/mods/testmod";

        Assert.Equal("+modPath mods/pr_sp +menu 1", Launch(root, launcherDir, null, "+modPath mods/pr_sp +menu 1")[0]);
        Assert.StartsWith("+modPath mods/other +menu 1 ", Launch(root, launcherDir, null, "+modPath mods/other")[0]);
    }

    [Fact]
    public void GameFolderFromRegistry()
    {
        string root = NewGame();
        // Mono reads MONO_REGISTRY_PATH once, at the first registry call of the process.
        System.Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", root + "/registry");
        // Closing the key writes it out; Mono would otherwise write it only when this process ends.
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Black Sand Studios\\Project Reality"))
            key.SetValue("InstallDir", root + "/game");

        string[] run = Launch(root, root + "/launcher", root + "/registry", "");

        Assert.Equal(new[] { "+modPath mods/pr_sp +menu 1", root + "/game" }, run);
        // A launcher in the game folder itself takes the default mod.
        Assert.Equal(run, Launch(root, root + "/game", root + "/registry", ""));
    }

    [Fact]
    public void GameFolderAskedForAndStored()
    {
        string root = NewGame();
        string registry = root + "/registry";
        ProcessStartInfo start = new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp");
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        using (Process xvfb = Process.Start(start))
        {
            try
            {
                // Xvfb picks a free display and writes its number once it takes clients.
                string display = ":" + xvfb.StandardOutput.ReadLine();

                // The message is answered with OK, then the file dialog is cancelled: the game is
                // not started and nothing is stored, so the next start asks again.
                Assert.Null(Launch(root, root + "/launcher", registry, "", display,
                    "search --sync --onlyvisible --name ^OK$", "key Return", "search --sync --onlyvisible --name ^Open$", "key Escape"));
                string[] run = Launch(root, root + "/launcher", registry, "", display,
                    "search --sync --onlyvisible --name ^OK$", "key Return", "search --sync --onlyvisible --name ^Open$", "type " + root + "/game/BF2.exe", "key Return");
                Assert.Equal(new[] { "+modPath mods/pr_sp +menu 1", root + "/game" }, run);
            }
            finally
            {
                xvfb.Kill();
            }
        }
        // The chosen folder was stored: a start with no display finds the game without asking.
        Assert.Equal(new[] { "+modPath mods/pr_sp +menu 1", root + "/game" }, Launch(root, root + "/launcher", registry, ""));
    }
}

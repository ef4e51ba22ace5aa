/*
 * Tests how FileMover edits a player's General.con and Controls.con and how it swaps the game's
 * splash screen in and out. Each test works in a fresh random folder under the temp path or the
 * test Documents folder, so no test sees another's files. The profile tests check the exact text
 * that comes back. The splash tests first call the copy and move steps, then the return steps in
 * reverse order, and look at which contents end up in which file.
 */
using System;
using System.IO;
using Xunit;

// Documents is HOME under Mono; tests.runsettings points it at a folder for the tests.
public class FileMoverTests
{
    static readonly string Documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

    static string NewFolder(string parent)
    {
        // A random name gives each call its own folder, and CreateDirectory also makes any missing
        // parents, such as Battlefield 2/Profiles under Documents.
        string folder = Path.Combine(parent, Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        return folder;
    }

    [Fact]
    public void GeneralSwapIsUndoneExactly()
    {
        string folder = NewFolder(Path.GetTempPath());
        string original = LauncherTests.General;
        File.WriteAllText(folder + "/General.con", original);
        FileMover FM = new FileMover("mods/pr_sp", folder);

        string swapped = FM.ParseGeneralFiles(new FileInfo(folder + "/General.con"));
        // Only the buddy tag colour changes, from 0 0 0 to 156 28 253; the sort order and squad
        // tag lines pass through as they are.
        Assert.Equal(original.Replace("setBuddytagColor 0 0 0", "setBuddytagColor 156 28 253"), swapped);

        File.WriteAllText(folder + "/General.con", swapped);
        // ReturnGeneralFiles reads the file, so the swapped text must be written back first; the
        // result must equal the original text exactly.
        Assert.Equal(original, FM.ReturnGeneralFiles(new FileInfo(folder + "/General.con")));
    }

    [Fact]
    public void ProfileWithoutGeneralGetsDefault()
    {
        // The new folder has no General.con, so the default text is returned.
        string text = new FileMover("mods/pr_sp", Documents).GetGeneralFiles(new DirectoryInfo(NewFolder(Path.GetTempPath())));

        Assert.StartsWith("GeneralSettings.setSortOrder 0\n", text);
        Assert.Contains("\nGeneralSettings.setBuddytagColor 156 28 253\n", text);
    }

    [Fact]
    public void ControlsDropMouseThrottleAndAddWheel()
    {
        string profile = NewFolder(Documents + "/Battlefield 2/Profiles");
        string infantry = "ControlMap.create InfantryPlayerInputControlMap\nControlMap.addKeysToAxisMapping c_PIThrottle IDFKeyboard IDKey_W IDKey_S 1\n\n";
        string defaultGame = "ControlMap.create defaultGameControlMap\nControlMap.addKeyToTriggerMapping c_GIMenu IDFKeyboard IDKey_Escape 10000 0\n\n";
        string defaultPlayer = "ControlMap.create defaultPlayerInputControlMap\nControlMap.addKeyToTriggerMapping c_PIUse IDFKeyboard IDKey_E 0 0\n";
        File.WriteAllText(profile + "/Controls.con", infantry
            + "ControlMap.create LandPlayerInputControlMap\n"
            + "ControlMap.addAxisToAxisMapping c_PIThrottle IDFMouse IDAxis_1 0 0\n"
            + "ControlMap.addKeysToAxisMapping c_PIThrottle IDFKeyboard IDKey_W IDKey_S 1\n"
            + "ControlMap.addKeysToAxisMapping c_PIYaw IDFKeyboard IDKey_D IDKey_A 0\n\n"
            + defaultGame + defaultPlayer);

        // Only the Land block changes: its mouse throttle line is gone and its W/S throttle value
        // goes from 1 to 0, while the Infantry block keeps 1. The two wheel trigger lines are
        // added at the very end.
        Assert.Equal(infantry
            + "ControlMap.create LandPlayerInputControlMap\n"
            + "ControlMap.addKeysToAxisMapping c_PIThrottle IDFKeyboard IDKey_W IDKey_S 0\n"
            + "ControlMap.addKeysToAxisMapping c_PIYaw IDFKeyboard IDKey_D IDKey_A 0\n\n"
            + defaultGame + defaultPlayer
            + "ControlMap.addAxisToTriggerMapping c_PINextItem -1 IDFMouse IDAxis_2 0\n"
            + "ControlMap.addAxisToTriggerMapping -1 c_PIPrevItem IDFMouse IDAxis_2 0\n",
            new FileMover("mods/pr_sp", Documents).GetConFiles(new DirectoryInfo(profile)));
    }

    [Fact]
    public void ControlsWithoutLandBlockGetDefault()
    {
        string folder = NewFolder(Path.GetTempPath());
        File.WriteAllText(folder + "/Controls.con", "ControlMap.create defaultPlayerInputControlMap\n");

        string text = new FileMover("mods/pr_sp", folder).ParseConFiles(new FileInfo(folder + "/Controls.con"));

        Assert.StartsWith("ControlMap.create InfantryPlayerInputControlMap\n", text);
        // The default text ends with the same wheel line that is added to an existing file.
        Assert.EndsWith("\nControlMap.addAxisToTriggerMapping -1 c_PIPrevItem IDFMouse IDAxis_2 0\n", text);
    }

    // A game folder with its splash and the mod's, and the FileMover the launcher makes for it.
    static FileMover SplashGame(out string game)
    {
        game = NewFolder(Path.GetTempPath());
        Directory.CreateDirectory(game + "/mods/pr_sp");
        // The two files hold different text, so the asserts can tell which copy ended up where.
        File.WriteAllText(game + "/00000000.256", "original");
        File.WriteAllText(game + "/mods/pr_sp/00000000.256", "mod");
        return new FileMover("mods/pr_sp", game);
    }

    [Fact]
    public void SplashSwapAndReturn()
    {
        string game;
        FileMover FM = SplashGame(out game);

        FM.CopySplashScreen();
        FM.MoveNewSplashScreen();
        Assert.Equal("mod", File.ReadAllText(game + "/00000000.256"));
        // The game's own splash is kept beside it with ".original" added to its name.
        Assert.Equal("original", File.ReadAllText(game + "/00000000.256.original"));

        FM.ReturnNewSplashScreen();
        // The return steps run in reverse order, which brings back the original and removes the
        // backup.
        FM.ReturnSplashScreen();
        Assert.Equal("original", File.ReadAllText(game + "/00000000.256"));
        Assert.False(File.Exists(game + "/00000000.256.original"));
    }

    [Fact]
    public void SplashBackupAlreadyThereIsKept()
    {
        string game;
        FileMover FM = SplashGame(out game);
        // When a backup is already there, neither file is overwritten.
        File.WriteAllText(game + "/00000000.256.original", "backup");

        FM.CopySplashScreen();
        FM.MoveNewSplashScreen();

        Assert.Equal("original", File.ReadAllText(game + "/00000000.256"));
        Assert.Equal("backup", File.ReadAllText(game + "/00000000.256.original"));
    }

    [Fact]
    public void LogoCacheFolderIsDeleted()
    {
        // The folder holds a nested file, so it can only be gone if it is deleted with its
        // contents.
        string cache = Documents + "/Battlefield 2/LogoCache/www.clanlogos.example";
        Directory.CreateDirectory(cache + "/logos");
        File.WriteAllText(cache + "/logos/clan.dds", "logo");

        new FileMover("mods/pr_sp", Documents).DeleteWelraFenFilesFolder();

        Assert.False(Directory.Exists(cache));
    }
}

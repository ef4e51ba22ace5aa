/*
 * Launches the game with a mod and protects each profile's General.con file while the game runs.
 * First it finds the game folder in one of three ways: from the launcher's own location below a
 * mods folder, from a registry value, or by asking the user for the executable. It then builds the
 * game's command line with "+modPath" and "+menu 1" at the front. FileMover supplies the
 * General.con text that is written into each profile before launch and the text written back after
 * the game exits. The profile list is read once and used for both passes. All progress and errors
 * are gathered in a StringWriter, which is saved as pr_sp.log in the mod folder at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Win32;

class Launcher
{

    /// <summary>
    /// The whole launch runs inside the constructor, so creating the object does all the work and
    /// returns only after the game has exited and the log is written.
    /// </summary>
    public Launcher(string[] args)
    {
        Run(args);
    }

    /// <summary>
    /// Windows Forms dialogs such as OpenFileDialog need a single-threaded apartment thread.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        new Launcher(args);
    }

    public void Run(string[] args)
    {
        #region Variable Declarations
        // This is the folder of the running launcher executable, taken from the full path of its
        // first module.
        string AppLocation = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        string BF2Location = null;

        // When the launcher sits inside a mods folder, the game folder is everything before
        // "\mods" or "/mods".
        if (AppLocation.Contains("mods/") || AppLocation.Contains("mods\\"))
            BF2Location = AppLocation.Split(new string[]{ "\\mods", "/mods" }, StringSplitOptions.None)[0];
        else
        {
            // With a null default, this yields null when the key or the value is missing, and that
            // leads to the file dialog below.
            BF2Location = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Black Sand Studios\\Project Reality", "InstallDir", null);
            if (BF2Location == null)
            {
                System.Windows.Forms.MessageBox.Show("pr_sp.exe cannot find your BF2.exe installation, please locate it with the Open File Dialog that pops up. Please press OK.");
                System.Windows.Forms.OpenFileDialog open = new System.Windows.Forms.OpenFileDialog();
                open.Filter = "BF2 file(BF2.exe)|*.exe";
                // Without a chosen file there is no game to start and nothing is stored, so the
                // next start asks again.
                if (open.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                // TrimEnd removes any trailing characters from the file name's character set, not
                // the exact name. Trimming stops at the last backslash because a file name holds
                // none. For example, "C:\Games\BF2.exe" becomes "C:\Games\", and the next trim
                // gives "C:\Games".
                char[] charsToTrimName = open.SafeFileName.ToCharArray();
                char[] charsToTrimSlash = { '\\' };
                BF2Location = open.FileName;
                BF2Location = BF2Location.TrimEnd(charsToTrimName);
                BF2Location = BF2Location.TrimEnd(charsToTrimSlash);
                // Stores the folder so the dialog is asked once. Writing under HKEY_LOCAL_MACHINE
                // needs administrator rights; without them nothing is stored and the game still
                // starts from the chosen folder.
                try
                {
                    Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Black Sand Studios\\Project Reality", "InstallDir", BF2Location);
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
        string modPath;
        string CommandLineArgs;
        DirectoryInfo profilesDir;
        DirectoryInfo[] profileDirs;
        FileMover FM = null;
        string generalText;
        StreamWriter sw = null;
        System.IO.FileAttributes attribute = default(System.IO.FileAttributes);
        System.Diagnostics.Process process = null;
        #endregion

        modPath = "";
        CommandLineArgs = "";
        // Log text is collected here and only written to pr_sp.log at the very end.
        StringWriter SW = new StringWriter();
        SW.WriteLine(BF2Location);
        if (args != null)
        {
            // The arguments are joined back into one string. The last argument containing "mods/"
            // becomes the mod path, so "+modPath mods/pr" passed as two tokens gives "mods/pr".
            foreach (string arg in args)
            {
                CommandLineArgs += " " + arg;
                if (arg.Contains("mods/"))
                {
                    modPath = arg;
                }
            }
            CommandLineArgs = CommandLineArgs.Trim();
        }

        //If mods/pr are not set then modify based on launcher location or set default pr_sp
        if (modPath.Equals(""))
        {
            // Builds the mod path from the launcher folder below the game folder. The 6 skips the
            // game folder's separator plus "mods" and its separator, so "C:\Game\mods\pr_sp"
            // becomes "mods/pr_sp". A launcher in the game folder itself gets the default.
            if (AppLocation != null && BF2Location != null && AppLocation.Contains(BF2Location) && AppLocation.Length > BF2Location.Length + 6)
                modPath = "mods/" + AppLocation.Remove(0, BF2Location.Length + 6);
            else
                modPath = "mods/pr_sp";
        }
        // The default arguments are removed so they are not repeated when the prefix is added
        // below. For example, "+modPath mods/pr_sp +menu 1 +x" becomes "+x", which is then rebuilt
        // as "+modPath mods/pr_sp +menu 1 +x".
        if (CommandLineArgs.Contains("+modPath mods/pr_sp +menu 1"))
        {
            CommandLineArgs = CommandLineArgs.Replace("+modPath mods/pr_sp +menu 1", " ");
            CommandLineArgs = CommandLineArgs.Trim();
        }
        else if (CommandLineArgs.Equals("+modPath mods/pr_sp"))
        {
            CommandLineArgs = CommandLineArgs.Replace("+modPath mods/pr_sp", " ");
            CommandLineArgs = CommandLineArgs.Trim();
        }

        // Every command line starts with "+modPath <modPath> +menu 1", and any remaining user
        // arguments follow it.
        if (CommandLineArgs.Equals(""))
        {
            CommandLineArgs = "+modPath " + modPath + " +menu 1";
        }
        else
        {
            CommandLineArgs = "+modPath " + modPath + " +menu 1 " + CommandLineArgs;
            CommandLineArgs = CommandLineArgs.Trim();
        }
        SW.WriteLine("PR command line args sent to BF2: {0}", CommandLineArgs);
        SW.WriteLine();
        try
        {
            // If construction throws, the error is only logged and execution continues.
            FM = new FileMover(modPath, BF2Location);
        }
        catch (Exception ee)
        {
            SW.WriteLine("Error in creating FileMover: --> {0}", ee.ToString());
        }
        SW.WriteLine();

        //The copying of general.con will not be overwritten on the user profile and will be 
        //protected during the run of SP
        profilesDir = new DirectoryInfo(FM.MyDocumentsPath() + "/Battlefield 2/Profiles");
        profileDirs = profilesDir.GetDirectories();
        foreach (DirectoryInfo profileDir in profileDirs)
        {
            // The replacement text is fetched before the existing General.con is deleted.
            generalText = FM.GetGeneralFiles(profileDir);
            // The original attributes are saved so that they can be put back after the file is
            // rewritten. Normal is used when the profile has no General.con.
            attribute = System.IO.FileAttributes.Normal;
            if (File.Exists(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con"))
            {
                attribute = File.GetAttributes(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con");
                // The attributes are cleared first because File.Delete throws on a read-only file.
                if (File.GetAttributes(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con") != System.IO.FileAttributes.Normal)
                {
                    File.SetAttributes(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con", System.IO.FileAttributes.Normal);
                }
            }

            if (File.Exists(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con"))
            {
                File.Delete(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con");
            }
            try
            {
                // A failed write is logged together with FileMover's logs, and the loop moves on
                // to the next profile.
                sw = File.CreateText(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con");
                sw.Write(generalText);
                sw.Close();
            }
            catch (Exception e)
            {
                SW.WriteLine(FM.GetLogs());
                SW.WriteLine("Error --> {0}", e.ToString());
                sw.Close();
            }

            // This throws when General.con could not be recreated. When the profile had no
            // General.con, the new file gets Normal.
            File.SetAttributes(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con", attribute);
        }
        
        SW.WriteLine("Launching BF2");
        try
        {
            #region Run BF2 with the mod parameters
            // The working directory is set to the game folder so that paths relative to the
            // executable resolve. WaitForExit blocks the launcher until the started process ends.
            process = new System.Diagnostics.Process();
            process.StartInfo.WorkingDirectory = FM.MyBF2path();
            process.StartInfo.FileName = FM.MyBF2path() + "\\BF2.exe";
            process.StartInfo.Arguments = CommandLineArgs;
            process.EnableRaisingEvents = true;
            process.Start();
            process.WaitForExit();
            // After the started process exits, each process named "BF2" that is running at that
            // moment is waited on in turn. Processes that start later are not waited for.
            System.Diagnostics.Process[] all = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process pr in all)
            {
                if (pr.ProcessName.Equals("BF2"))
                {
                    process = pr;
                    process.WaitForExit();
                }
            }
            #endregion
        }
        catch (Exception E)
        {
            SW.WriteLine("Error in running BF2 : --> {0}", E.ToString());
            process.Close();
        }
        finally
        {
            SW.WriteLine("BF2 Exiting");
            process.Close();
        }
        SW.WriteLine();

        //The Copying of General.con will only do this if the player changes options in Singleplayer
        foreach (DirectoryInfo profileDir in profileDirs)
        {
            // This pass uses the profile list read before launch, so profiles created while the
            // game ran are not touched. The text written back comes from
            // FileMover.ReplaceGeneralFiles.
            generalText = FM.ReplaceGeneralFiles(profileDir);

            // This pass expects General.con to exist, because the first pass created it.
            // File.GetAttributes throws for a missing file.
            attribute = File.GetAttributes(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con");
            if (File.GetAttributes(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con") != System.IO.FileAttributes.Normal)
            {
                File.SetAttributes(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con", System.IO.FileAttributes.Normal);
            }
            if (File.Exists(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con"))
            {
                File.Delete(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con");
            }
            try
            {
                sw = File.CreateText(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con");
                sw.Write(generalText);
                sw.Close();
            }
            catch (Exception e)
            {
                SW.WriteLine(FM.GetLogs());
                SW.WriteLine("Error --> {0}", e.ToString());
                sw.Close();
            }

            // The attributes saved from the file before this rewrite are put back, so a read-only
            // flag survives the restore.
            File.SetAttributes(FM.MyDocumentsPath() + "/Battlefield 2/Profiles/" + profileDir.Name + "/General.con", attribute);
        }

        // The log is replaced on each run and sits in the mod folder below the game folder.
        if (File.Exists(FM.MyBF2path() + "/" + modPath + "/pr_sp.log"))
        {
            File.Delete(FM.MyBF2path() + "/" + modPath + "/pr_sp.log");
        }
        try
        {
            sw = File.CreateText(FM.MyBF2path() + "/" + modPath + "/pr_sp.log");
            // All text collected in the StringWriter during the run is written out in one piece.
            sw.Write(SW.ToString());
            sw.Close();
        }
        catch (Exception)
        {
            sw.Close();
        }
    }

}

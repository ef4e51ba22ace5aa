/*
 * Builds edited copies of a player profile's Controls.con and General.con text, and swaps a
 * splash-screen file in the install folder with a backup and a mod's replacement. Control text is
 * rebuilt by reading the file in one pass. That pass drops a mouse throttle mapping and rewrites a
 * keyboard throttle line in the land section, then makes sure the default player section has
 * mouse-wheel item mappings. General text is switched back and forth between two buddy-tag color
 * lines by ParseGeneralFiles and ReturnGeneralFiles. These methods return the edited text as
 * strings and leave the profile files as they are. When ParseConFiles or ParseGeneralFiles cannot
 * use a file they return built-in default text and leave a message in logs. The splash methods
 * share activeFile and backupFile, so CopySplashScreen must run before ReturnSplashScreen, with
 * MoveNewSplashScreen and ReturnNewSplashScreen in between.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Implements IDisposable but keeps no reader or writer open between calls; every stream is created
/// and closed inside a single method.
/// </summary>
class FileMover : IDisposable
{
    #region INITIALIZATION

    /// <summary>
    /// Personal special folder of the current user; profile paths are built by appending the
    /// Profiles subfolder and a profile folder name to it.
    /// </summary>
    private String myDocumentsPath;
    /// <summary>
    /// Install folder passed to the constructor; every splash-screen path is this value, a forward
    /// slash and a relative part.
    /// </summary>
    private String myBF2path;
    /// <summary>
    /// Last status or error text, read through GetLogs. Most methods overwrite it, but
    /// ParseGeneralFiles appends to it, so its errors pile up after whatever message came before.
    /// </summary>
    private String logs;


    /// <summary>
    /// Header prefixes that mark where ParseConFiles starts editing: the land section first, then
    /// the default player section. Matching uses Contains, so the header only has to appear
    /// somewhere in the line.
    /// </summary>
    private String conSearchSection;
    private String conSearchSection2;
    /// <summary>
    /// Throttle lines edited inside the land section. Any line containing removeHackLine is
    /// dropped, and any line containing removeHackLine2 is replaced by replaceLine.
    /// </summary>
    private String removeHackLine;
    private String removeHackLine2;
    private String replaceHackLine;
    /// <summary>
    /// Stands in for removeHackLine2 and differs from it only in the last token, 0 instead of 1.
    /// </summary>
    private String replaceLine;

    /// <summary>
    /// The two buddy-tag color lines the general-file methods swap. ParseGeneralFiles turns
    /// genBuddyLine into genReplaceLine, and ReturnGeneralFiles turns it back.
    /// </summary>
    private String genReplaceLine;
    private String genBuddyLine;
    /// <summary>
    /// Fragment of the mouse-wheel item mappings. If no line in the default player section contains
    /// it, ParseConFiles appends both wheel mappings.
    /// </summary>
    private String searchLine;

    /// <summary>
    /// Folder removed recursively by DeleteWelraFenFilesFolder; its path is fixed under the
    /// LogoCache folder inside the Personal folder.
    /// </summary>
    private DirectoryInfo deleteDir;

    /// <summary>
    /// Backup copy of the splash file with the .original suffix; CopySplashScreen sets it and
    /// ReturnSplashScreen needs it.
    /// </summary>
    private FileInfo backupFile;

    /// <summary>
    /// The mod's splash file inside modPath under the install folder; it is only copied from, never
    /// moved or deleted.
    /// </summary>
    private FileInfo replacementFile;

    /// <summary>
    /// Whatever file stands at the install folder's 00000000.256 path. CopySplashScreen deletes it,
    /// while MoveNewSplashScreen and ReturnSplashScreen rebind it to the file they copy there.
    /// </summary>
    private FileInfo activeFile;

    /// <summary>
    /// Path strings of replacementFile and activeFile as first built in the constructor; later
    /// reassignments of those FileInfo fields leave these strings as they were.
    /// </summary>
    private String oldLoc;
    private String originalLoc;

    /// <summary>
    /// Only stores paths and constant strings and touches nothing on disk, so a missing folder
    /// shows up later, in the method that uses it. modPath is relative to bf2Path: bf2Path C:\Game
    /// with modPath mods\m gives C:\Game/mods\m/00000000.256 for the replacement file, and Windows
    /// accepts the mixed separators.
    /// </summary>
    public FileMover(String modPath, String bf2Path)
    {
        myBF2path = bf2Path;


        myDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        deleteDir = new DirectoryInfo(myDocumentsPath + "/Battlefield 2/LogoCache/www.clanlogos.example");
        // At this point the file may or may not exist; the splash methods check or replace it
        // later.
        activeFile = new FileInfo(MyBF2path() + "/00000000.256");
        originalLoc = activeFile.ToString();

        replacementFile = new FileInfo(MyBF2path() + "/" + modPath + "/00000000.256");
        oldLoc = replacementFile.ToString();

        // The exact text matters, spaces included: the parse methods compare with Contains and
        // Equals, so a different space count or a different final value leaves a line unmatched.
        conSearchSection = "ControlMap.create LandPlayerInputControlMap";
        conSearchSection2 = "ControlMap.create defaultPlayerInputControlMap";
        removeHackLine = "ControlMap.addAxisToAxisMapping c_PIThrottle IDFMouse";
        removeHackLine2 = "ControlMap.addKeysToAxisMapping c_PIThrottle IDFKeyboard IDKey_W IDKey_S 1";
        replaceLine = "ControlMap.addKeysToAxisMapping c_PIThrottle IDFKeyboard IDKey_W IDKey_S 0";

        genReplaceLine = "GeneralSettings.setBuddytagColor 156 28 253";
        genBuddyLine = "GeneralSettings.setBuddytagColor 0 0 0";        
        searchLine = "IDFMouse IDAxis_2 0";

    }

    /// <summary>
    /// Called from Dispose(true). Its body is empty, and the class holds no open readers or writers
    /// between calls.
    /// </summary>
    private void ReleaseResources()
    {
    }
    #endregion

    #region PROPERTIES

    /// <summary>
    /// Getter and setter are written as method overloads instead of a C# property. The setter
    /// overloads are private, so callers outside the class can only read the paths.
    /// </summary>
    public String MyDocumentsPath()
    {
        return myDocumentsPath;
    }

    private void MyDocumentsPath(String val)
    {
        myDocumentsPath = val;
    }

    public String MyBF2path()
    {
        return myBF2path;
    }

    private void MyBF2path(String val)
    {
        myBF2path = val;
    }
    #endregion

    #region CONTROLS METHODS


    /// <summary>
    /// Builds the control text used when a profile's Controls.con is missing or cannot be parsed.
    /// It has seven ControlMap.create sections, each but the last ended by an empty line, which is
    /// the layout ParseConFiles reads. Its land section already has the keyboard throttle ending in
    /// 0 and no mouse throttle, and its default player section already has both wheel mappings, so
    /// it matches what ParseConFiles produces.
    /// </summary>
    private String WriteDefaultControlFile()
    {
        StringWriter strWriter = null;
        String str=null;

        strWriter = new StringWriter();
        strWriter.WriteLine("ControlMap.create InfantryPlayerInputControlMap");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIYaw IDFKeyboard IDKey_D IDKey_A 0");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIThrottle IDFKeyboard IDKey_W IDKey_S 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_PIFire IDFMouse IDButton_0 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIAction IDFKeyboard IDKey_Space 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIAltSprint IDFKeyboard IDKey_W 1000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PISprint IDFKeyboard IDKey_LeftShift 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect1 IDFKeyboard IDKey_1 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect2 IDFKeyboard IDKey_2 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect3 IDFKeyboard IDKey_3 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect4 IDFKeyboard IDKey_4 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect5 IDFKeyboard IDKey_5 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect6 IDFKeyboard IDKey_6 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect7 IDFKeyboard IDKey_7 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect8 IDFKeyboard IDKey_8 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect9 IDFKeyboard IDKey_9 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect1 IDFKeyboard IDKey_F1 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect2 IDFKeyboard IDKey_F2 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect3 IDFKeyboard IDKey_F3 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect4 IDFKeyboard IDKey_F4 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect5 IDFKeyboard IDKey_F5 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect6 IDFKeyboard IDKey_F6 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect7 IDFKeyboard IDKey_F7 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect8 IDFKeyboard IDKey_F8 10000 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_PIAltFire IDFMouse IDButton_1 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIDrop IDFKeyboard IDKey_G 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PILie IDFKeyboard IDKey_Z 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode1 IDFKeyboard IDKey_F9 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode2 IDFKeyboard IDKey_F10 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode3 IDFKeyboard IDKey_F11 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode4 IDFKeyboard IDKey_F12 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIToggleWeapon IDFKeyboard IDKey_F 10000 0");
        // An empty line ends a section; ParseConFiles relies on this same empty line to know where
        // the land and default player sections stop.
        strWriter.WriteLine();
        // Land section in the form ParseConFiles rewrites user files into: throttle on the W and S
        // keys with final value 0 and no mouse throttle mapping.
        strWriter.WriteLine("ControlMap.create LandPlayerInputControlMap");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIYaw IDFKeyboard IDKey_D IDKey_A 0");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIThrottle IDFKeyboard IDKey_W IDKey_S 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_PIFire IDFMouse IDButton_0 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIFire IDFKeyboard IDKey_Space 0 1");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PISprint IDFKeyboard IDKey_LeftShift 0 0");        
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect1 IDFKeyboard IDKey_1 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect2 IDFKeyboard IDKey_2 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect3 IDFKeyboard IDKey_3 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect4 IDFKeyboard IDKey_4 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect5 IDFKeyboard IDKey_5 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect6 IDFKeyboard IDKey_6 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect7 IDFKeyboard IDKey_7 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect8 IDFKeyboard IDKey_8 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect9 IDFKeyboard IDKey_9 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect1 IDFKeyboard IDKey_F1 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect2 IDFKeyboard IDKey_F2 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect3 IDFKeyboard IDKey_F3 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect4 IDFKeyboard IDKey_F4 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect5 IDFKeyboard IDKey_F5 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect6 IDFKeyboard IDKey_F6 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect7 IDFKeyboard IDKey_F7 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect8 IDFKeyboard IDKey_F8 10000 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_PIAltFire IDFMouse IDButton_1 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIAltFire IDFKeyboard IDKey_Numpad0 0 1");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode1 IDFKeyboard IDKey_F9 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode2 IDFKeyboard IDKey_F10 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode3 IDFKeyboard IDKey_F11 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode4 IDFKeyboard IDKey_F12 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIToggleWeapon IDFKeyboard IDKey_F 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIFlareFire IDFKeyboard IDKey_X 0 0");
        strWriter.WriteLine();
        // The air and helicopter sections carry the mouse pitch and roll axes and a
        // mouseSensitivity line; ParseConFiles copies such sections unchanged.
        strWriter.WriteLine("ControlMap.create AirPlayerInputControlMap");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIYaw IDFKeyboard IDKey_D IDKey_A 0");
        strWriter.WriteLine("ControlMap.addAxisToAxisMapping c_PIPitch IDFMouse IDAxis_1 0 0");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIPitch IDFKeyboard IDKey_ArrowUp IDKey_ArrowDown 1");
        strWriter.WriteLine("ControlMap.addAxisToAxisMapping c_PIRoll IDFMouse IDAxis_0 0 0");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIRoll IDFKeyboard IDKey_ArrowRight IDKey_ArrowLeft 1");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIThrottle IDFKeyboard IDKey_W IDKey_S 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_PIFire IDFMouse IDButton_0 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIFire IDFKeyboard IDKey_Space 0 1");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIMouseLook IDFKeyboard IDKey_LeftCtrl 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIAltSprint IDFKeyboard IDKey_W 1000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PISprint IDFKeyboard IDKey_LeftShift 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect1 IDFKeyboard IDKey_1 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect2 IDFKeyboard IDKey_2 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect3 IDFKeyboard IDKey_3 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect4 IDFKeyboard IDKey_4 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect5 IDFKeyboard IDKey_5 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect6 IDFKeyboard IDKey_6 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect7 IDFKeyboard IDKey_7 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect8 IDFKeyboard IDKey_8 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect9 IDFKeyboard IDKey_9 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect1 IDFKeyboard IDKey_F1 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect2 IDFKeyboard IDKey_F2 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect3 IDFKeyboard IDKey_F3 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect4 IDFKeyboard IDKey_F4 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect5 IDFKeyboard IDKey_F5 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect6 IDFKeyboard IDKey_F6 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect7 IDFKeyboard IDKey_F7 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect8 IDFKeyboard IDKey_F8 10000 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_PIAltFire IDFMouse IDButton_1 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIAltFire IDFKeyboard IDKey_Numpad0 0 1");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode1 IDFKeyboard IDKey_F9 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode2 IDFKeyboard IDKey_F10 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode3 IDFKeyboard IDKey_F11 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode4 IDFKeyboard IDKey_F12 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIToggleWeapon IDFKeyboard IDKey_F 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIFlareFire IDFKeyboard IDKey_X 0 0");
        strWriter.WriteLine("ControlMap.mouseSensitivity 1.7");
        strWriter.WriteLine();
        strWriter.WriteLine("ControlMap.create HelicopterPlayerInputControlMap");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIYaw IDFKeyboard IDKey_D IDKey_A 0");
        strWriter.WriteLine("ControlMap.addAxisToAxisMapping c_PIPitch IDFMouse IDAxis_1 0 0");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIPitch IDFKeyboard IDKey_ArrowUp IDKey_ArrowDown 1");
        strWriter.WriteLine("ControlMap.addAxisToAxisMapping c_PIRoll IDFMouse IDAxis_0 0 0");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIRoll IDFKeyboard IDKey_ArrowRight IDKey_ArrowLeft 1");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIThrottle IDFKeyboard IDKey_W IDKey_S 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_PIFire IDFMouse IDButton_0 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIFire IDFKeyboard IDKey_Space 0 1");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIMouseLook IDFKeyboard IDKey_LeftCtrl 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIAltSprint IDFKeyboard IDKey_W 1000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PISprint IDFKeyboard IDKey_LeftShift 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect1 IDFKeyboard IDKey_1 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect2 IDFKeyboard IDKey_2 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect3 IDFKeyboard IDKey_3 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect4 IDFKeyboard IDKey_4 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect5 IDFKeyboard IDKey_5 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect6 IDFKeyboard IDKey_6 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect7 IDFKeyboard IDKey_7 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect8 IDFKeyboard IDKey_8 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect9 IDFKeyboard IDKey_9 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect1 IDFKeyboard IDKey_F1 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect2 IDFKeyboard IDKey_F2 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect3 IDFKeyboard IDKey_F3 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect4 IDFKeyboard IDKey_F4 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect5 IDFKeyboard IDKey_F5 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect6 IDFKeyboard IDKey_F6 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect7 IDFKeyboard IDKey_F7 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect8 IDFKeyboard IDKey_F8 10000 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_PIAltFire IDFMouse IDButton_1 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIAltFire IDFKeyboard IDKey_Numpad0 0 1");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode1 IDFKeyboard IDKey_F9 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode2 IDFKeyboard IDKey_F10 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode3 IDFKeyboard IDKey_F11 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode4 IDFKeyboard IDKey_F12 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIToggleWeapon IDFKeyboard IDKey_F 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIFlareFire IDFKeyboard IDKey_X 0 0");
        strWriter.WriteLine("ControlMap.mouseSensitivity 3");
        strWriter.WriteLine();
        strWriter.WriteLine("ControlMap.create SeaPlayerInputControlMap");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIYaw IDFKeyboard IDKey_D IDKey_A 0");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIPitch IDFKeyboard IDKey_ArrowUp IDKey_ArrowDown 0");
        strWriter.WriteLine("ControlMap.addKeysToAxisMapping c_PIThrottle IDFKeyboard IDKey_W IDKey_S 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_PIFire IDFMouse IDButton_0 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIFire IDFKeyboard IDKey_Space 0 1");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PISprint IDFKeyboard IDKey_LeftShift 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect1 IDFKeyboard IDKey_1 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect2 IDFKeyboard IDKey_2 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect3 IDFKeyboard IDKey_3 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect4 IDFKeyboard IDKey_4 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect5 IDFKeyboard IDKey_5 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect6 IDFKeyboard IDKey_6 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect7 IDFKeyboard IDKey_7 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect8 IDFKeyboard IDKey_8 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIWeaponSelect9 IDFKeyboard IDKey_9 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect1 IDFKeyboard IDKey_F1 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect2 IDFKeyboard IDKey_F2 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect3 IDFKeyboard IDKey_F3 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect4 IDFKeyboard IDKey_F4 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect5 IDFKeyboard IDKey_F5 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect6 IDFKeyboard IDKey_F6 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect7 IDFKeyboard IDKey_F7 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIPositionSelect8 IDFKeyboard IDKey_F8 10000 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_PIAltFire IDFMouse IDButton_1 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIAltFire IDFKeyboard IDKey_Numpad0 0 1");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode1 IDFKeyboard IDKey_F9 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode2 IDFKeyboard IDKey_F10 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode3 IDFKeyboard IDKey_F11 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICameraMode4 IDFKeyboard IDKey_F12 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIToggleWeapon IDFKeyboard IDKey_F 10000 0");
        strWriter.WriteLine();
        strWriter.WriteLine("ControlMap.create defaultGameControlMap");
        strWriter.WriteLine("ControlMap.addAxisToAxisMapping c_GIMouseLookX IDFMouse IDAxis_0 0 0");
        strWriter.WriteLine("ControlMap.addAxisToAxisMapping c_GIMouseLookY IDFMouse IDAxis_1 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMenu IDFKeyboard IDKey_Escape 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIToggleConsole IDFKeyboard IDKey_Grave 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIToggleConsole IDFKeyboard IDKey_End 10000 1");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIEscape IDFKeyboard IDKey_Escape 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIUp IDFKeyboard IDKey_ArrowUp 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIDown IDFKeyboard IDKey_ArrowDown 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GILeft IDFKeyboard IDKey_ArrowLeft 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIRight IDFKeyboard IDKey_ArrowRight 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIPageUp IDFKeyboard IDKey_PageUp 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIPageDown IDFKeyboard IDKey_PageDown 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIRightShift IDFKeyboard IDKey_RightShift 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GILeftShift IDFKeyboard IDKey_LeftShift 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GILeftCtrl IDFKeyboard IDKey_LeftCtrl 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIRightCtrl IDFKeyboard IDKey_RightCtrl 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIRightAlt IDFKeyboard IDKey_RightAlt 0 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_GIOk IDFMouse IDButton_0 0 0");
        strWriter.WriteLine("ControlMap.addButtonToTriggerMapping c_GIAltOk IDFMouse IDButton_1 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIScreenShot IDFKeyboard IDKey_PrintScreen 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GITogglePause IDFKeyboard IDKey_P 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GISayAll IDFKeyboard IDKey_J 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GISayTeam IDFKeyboard IDKey_K 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GISaySquad IDFKeyboard IDKey_L 10000 0");
        strWriter.WriteLine("ControlMap.addAxisToTriggerMapping c_GIMouseWheelUp -1 IDFMouse IDAxis_2 0");
        strWriter.WriteLine("ControlMap.addAxisToTriggerMapping -1 c_GIMouseWheelDown IDFMouse IDAxis_2 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GITab IDFKeyboard IDKey_Tab 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIEnter IDFKeyboard IDKey_Enter 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIDelete IDFKeyboard IDKey_Delete 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIBack IDFKeyboard IDKey_Backspace 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GITacticalComm IDFKeyboard IDKey_T 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIRadioComm IDFKeyboard IDKey_Q 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMapSize IDFKeyboard IDKey_M 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMapZoom IDFKeyboard IDKey_N 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMenuSelect0 IDFKeyboard IDKey_0 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMenuSelect1 IDFKeyboard IDKey_1 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMenuSelect2 IDFKeyboard IDKey_2 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMenuSelect3 IDFKeyboard IDKey_3 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMenuSelect4 IDFKeyboard IDKey_4 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMenuSelect5 IDFKeyboard IDKey_5 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMenuSelect6 IDFKeyboard IDKey_6 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMenuSelect7 IDFKeyboard IDKey_7 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMenuSelect8 IDFKeyboard IDKey_8 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIMenuSelect9 IDFKeyboard IDKey_9 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIYes IDFKeyboard IDKey_PageUp 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GINo IDFKeyboard IDKey_PageDown 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GICreateSquad IDFKeyboard IDKey_Insert 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIToggleFreeCamera IDFKeyboard IDKey_0 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIHotRankUp IDFKeyboard IDKey_Add 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIShowScoreboard IDFKeyboard IDKey_Tab 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIVoipUseLeaderChannel IDFKeyboard IDKey_V 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GI3dMap IDFKeyboard IDKey_LeftAlt 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GISelectAll IDFKeyboard IDKey_A 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIDeselectAll IDFKeyboard IDKey_D 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GILeader IDFKeyboard IDKey_Capital 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GILeader IDFKeyboard IDKey_Home 10000 1");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_GIVoipPushToTalk IDFKeyboard IDKey_B 0 0");
        strWriter.WriteLine();
        // Last section, with no empty line after it. Its final two lines are the same wheel
        // mappings ParseConFiles appends when searchLine is absent.
        strWriter.WriteLine("ControlMap.create defaultPlayerInputControlMap");
        strWriter.WriteLine("ControlMap.addAxisToAxisMapping c_PIMouseLookX IDFMouse IDAxis_0 0 0");
        strWriter.WriteLine("ControlMap.addAxisToAxisMapping c_PIMouseLookY IDFMouse IDAxis_1 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIUse IDFKeyboard IDKey_E 0 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIReload IDFKeyboard IDKey_R 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PIToggleCameraMode IDFKeyboard IDKey_C 10000 0");
        strWriter.WriteLine("ControlMap.addKeyToTriggerMapping c_PICrouch IDFKeyboard IDKey_LeftCtrl 0 0");
        strWriter.WriteLine("ControlMap.addAxisToTriggerMapping c_PINextItem -1 IDFMouse IDAxis_2 0");
        strWriter.WriteLine("ControlMap.addAxisToTriggerMapping -1 c_PIPrevItem IDFMouse IDAxis_2 0");

        // The text stays in memory; nothing here writes to disk.
        str = strWriter.ToString();
        strWriter.Close();
        return str;

    }

    /// <summary>
    /// Builds the fallback General.con text. Its buddy-tag line is already genReplaceLine, so
    /// ParseGeneralFiles would keep it as it is, while ReturnGeneralFiles on this text would switch
    /// it to genBuddyLine.
    /// </summary>
    private String WriteDefaultGeneralFile()
    {
        StringWriter strWriter = null;
        String str = null;

        strWriter = new StringWriter();
        strWriter.WriteLine("GeneralSettings.setSortOrder 0");
        strWriter.WriteLine("GeneralSettings.setSortKey\"\" ");
        strWriter.WriteLine("GeneralSettings.setNumRoundsPlayed 0");
        strWriter.WriteLine("GeneralSettings.setServerFilter \"\"");
        strWriter.WriteLine("GeneralSettings.setHUDTransparency 204");
        strWriter.WriteLine("GeneralSettings.setCrosshairColor 255 255 0 204");
        strWriter.WriteLine("GeneralSettings.setBuddytagColor 156 28 253");
        strWriter.WriteLine("GeneralSettings.setSquadtagColor 0 255 0");
        strWriter.WriteLine("GeneralSettings.setMinimapRotate 0");
        strWriter.WriteLine("GeneralSettings.setMinimapTransparency 204");
        strWriter.WriteLine("GeneralSettings.setViewIntroMovie 1");
        strWriter.WriteLine("GeneralSettings.setOutOfVoting 0");
        strWriter.WriteLine("GeneralSettings.setBFTVSaveDirectory \"\"");
        strWriter.WriteLine("GeneralSettings.setConfirmQuit 0");
        strWriter.WriteLine("GeneralSettings.setMapIconAlphaTransparency 255");
        strWriter.WriteLine("GeneralSettings.setUseAdvancedServerBrowser 0");
        strWriter.WriteLine("GeneralSettings.setUseBots 0");
        strWriter.WriteLine("GeneralSettings.setMaxBots 16");
        strWriter.WriteLine("GeneralSettings.setMaxBotsIncludeHumans 0");
        strWriter.WriteLine("GeneralSettings.setBotSkill 0.5");
        strWriter.WriteLine("GeneralSettings.setLastAwardsCheckDate 1239942881");
        strWriter.WriteLine("GeneralSettings.setAllowPunkBuster 1");
        strWriter.WriteLine("GeneralSettings.setItemSelectionReverseItems 1");
        strWriter.WriteLine("GeneralSettings.setToggleFilters 63616");
        strWriter.WriteLine("GeneralSettings.setAutoReload 1");
        strWriter.WriteLine("GeneralSettings.setAutoReady 0");
        strWriter.WriteLine("GeneralSettings.setConnectionType 5");
        strWriter.WriteLine("GeneralSettings.setLCDDisplayModes 0");

        str = strWriter.ToString();
        strWriter.Close();
        return str;
    }

    /// <summary>
    /// Returns the last status or error text; it is null until some method sets it.
    /// </summary>
    public String GetLogs()
    {
        return logs;
    }

    /// <summary>
    /// Returns edited control text for one profile folder, or the default text. The existence test
    /// builds its path from MyDocumentsPath, not profile.FullName. A folder outside that Profiles
    /// directory therefore takes the default branch even if it holds a Controls.con.
    /// </summary>
    public String GetConFiles(DirectoryInfo profile)
    {
        String output=null;
        FileInfo[] conFiles=null;


        // GetFiles searches only this folder, not its subfolders.
        conFiles = profile.GetFiles("Controls.con");
        // profile.Name is the profile folder's name under Profiles. When it holds no Controls.con
        // the default file is returned.
        if (File.Exists(MyDocumentsPath() + "/Battlefield 2/Profiles/" + profile.Name + "/Controls.con"))
        {

            // If GetFiles returns more than one match, each is parsed and only the last result is
            // kept; if it returns none, output stays null and null is returned.
            foreach (FileInfo file in conFiles)
            {
                output = ParseConFiles(file);
            }
            
        }
        else
        {
                output=WriteDefaultControlFile();
        }

        return output;
    }

    /// <summary>
    /// Reads a control file once, in four phases. It copies up to the land header, edits the land
    /// section, copies up to the default player header, then copies that section and adds wheel
    /// mappings if they are missing. Any exception sends control to the catch, which records the
    /// error and returns the default text. That includes the one thrown when a header is never
    /// found, where ReadLine returns null at end of file and Contains is called on it.
    /// </summary>
    public String ParseConFiles(FileInfo conFile)
    {
        String temp;
        StringWriter strWriter=null;
        StreamReader sReader = null;
        temp = null;
        if (File.Exists(conFile.FullName))
        {
            try
            {
                // OpenText reads the file as UTF-8, and each line is written back with WriteLine,
                // so line endings in the result follow the platform newline rather than the
                // file's.
                sReader = conFile.OpenText();
                strWriter = new StringWriter();
                bool foundSectionA = false;
                bool foundSectionB = false;
                // Phase one copies lines unchanged up to and including the first one containing
                // the land header.
                while (!foundSectionA)
                {
                    temp = sReader.ReadLine();
                    strWriter.WriteLine(temp);
                    if (temp.Contains(conSearchSection))
                        foundSectionA = true;
                }
                // Phase two ends at the first line that is exactly empty; a line holding only
                // spaces counts as content. The empty line itself is written back so the section
                // separator stays in the result.
                while (!foundSectionB)
                {
                    temp = sReader.ReadLine();
                    if (temp.Equals(""))
                    {
                        foundSectionB = true;
                        strWriter.WriteLine();
                    }
                    else if (!temp.Contains(removeHackLine))
                    {


                        // For example, the line ending IDKey_W IDKey_S 1 is written as
                        // replaceLine, ending IDKey_S 0. Lines containing removeHackLine never get
                        // this far and are dropped.
                        if (temp.Contains(removeHackLine2))
                        {
                            strWriter.WriteLine(replaceLine);
                        }
                        else
                        {
                            strWriter.WriteLine(temp);
                        }
                    }
                }
                
                // Both flags are true after phases one and two; without this reset the next two
                // loops would not run.
                foundSectionA = false;
                foundSectionB = false;
                // Phase three copies lines up to and including the default player header, starting
                // with the first line after the land section's separator.
                while (!foundSectionA)
                {
                    temp = sReader.ReadLine();
                    strWriter.WriteLine(temp);
                    if (temp.Contains(conSearchSection2))
                        foundSectionA = true;
                }
                bool foundLine=false;
                // Phase four stops at end of file or at the first empty line, and that stopping
                // line is not written. Reading ends here, so any lines after this section are left
                // out of the returned text.
                while (!foundSectionB)
                {
                    temp = sReader.ReadLine();                 
                    if (temp==null)               
                        foundSectionB = true;                    
                    else if (temp.Equals(""))                    
                        foundSectionB = true;
                    else if (temp.Contains(searchLine))
                    {
                        // Only the flag matters here; the line is written exactly as the else
                        // branch would write it.
                        foundLine = true;
                        strWriter.WriteLine(temp);
                    }
                    else                    
                        strWriter.WriteLine(temp);
                    
                }
                // Adds the next-item and previous-item wheel mappings when no line in the section
                // contained searchLine. A section holding only mouse-look and key mappings, for
                // example, gains these two lines at its end.
                if ( !foundLine )
                {
                    strWriter.WriteLine("ControlMap.addAxisToTriggerMapping c_PINextItem -1 IDFMouse IDAxis_2 0");
                    strWriter.WriteLine("ControlMap.addAxisToTriggerMapping -1 c_PIPrevItem IDFMouse IDAxis_2 0");
                }
              


                sReader.Close();
                temp = strWriter.ToString();
                strWriter.Close();
                return temp;
            }
            catch (Exception e)
            {
                // There is no finally block, so streams are closed here on failure. logs is
                // overwritten, not appended to as in ParseGeneralFiles.
                if (sReader != null)
                    sReader.Close();
                if (strWriter != null)
                    strWriter.Close();
                logs = "Error: " + e.ToString();
                return WriteDefaultControlFile();
            }
        }
        else
        {
            // A FileInfo whose file has gone since GetFiles also falls back to the default text,
            // and logs is left unchanged.
            return WriteDefaultControlFile();
        }
    }

    

    #region MAINMENU METHODS

    /// <summary>
    /// Moves the install folder's splash file aside by copying it to a .original backup and
    /// deleting the active one. When a backup already exists, the active file is left alone and
    /// backupFile is just rebound to it, so a second call never overwrites the first backup. If no
    /// active file exists on the first call, CopyTo throws and the exception reaches the caller.
    /// </summary>
    public void CopySplashScreen( )
    {
        if ( ! File.Exists( this.MyBF2path( ) + "/00000000.256.original" ) )
        {
            backupFile = activeFile.CopyTo( MyBF2path() + "/00000000.256.original" );
            logs = backupFile.ToString();
            activeFile.Delete();
        }
        else
        {
            backupFile = new FileInfo( MyBF2path( ) + "/00000000.256.original" );
            logs = "00000000.256.original already exists, keeping state , no change";
        }
    }

    /// <summary>
    /// Restores the backup to the active path and deletes the backup. backupFile must first be set
    /// by CopySplashScreen, and the active path must be free, because FileInfo.CopyTo without an
    /// overwrite flag throws when the target exists. ReturnNewSplashScreen frees it.
    /// </summary>
    public void ReturnSplashScreen()
    {

        activeFile = backupFile.CopyTo(MyBF2path() + "/00000000.256");
        logs = activeFile.ToString();
        backupFile.Delete();

    }

    /// <summary>
    /// Copies the mod's splash file into the active path only when that path is free, normally
    /// right after CopySplashScreen. Otherwise nothing happens and logs keeps its previous text.
    /// </summary>
    public void MoveNewSplashScreen()
    {
        if (!File.Exists(MyBF2path() + "/00000000.256"))
        {
            activeFile = replacementFile.CopyTo(MyBF2path() + "/00000000.256");
            logs = activeFile.ToString();
        }
    }

    /// <summary>
    /// Deletes the file at activeFile, which after MoveNewSplashScreen is the copied mod file; the
    /// mod's own file stays in place. logs receives the mod file's path, not the deleted one's.
    /// </summary>
    public void ReturnNewSplashScreen()
    {
        activeFile.Delete();
        logs = replacementFile.ToString();
    }

    /// <summary>
    /// Deletes the folder and everything in it. DirectoryInfo.Delete throws if the folder does not
    /// exist, and logs is set only after a successful delete.
    /// </summary>
    public void DeleteWelraFenFilesFolder()
    {
        deleteDir.Delete(true);
        logs = "Deleted " + deleteDir.ToString();
    }
    #endregion

  
    #endregion

    #region GENERAL METHODS

    /// <summary>
    /// Same pattern as GetConFiles, for General.con: the existence test uses MyDocumentsPath and
    /// profile.Name, the last parsed match wins, and a missing file yields the default text.
    /// </summary>
    public String GetGeneralFiles(DirectoryInfo profile)
    {
        String output = null;
        FileInfo[] genFiles = null;

        


        genFiles = profile.GetFiles("General.con");
        if (File.Exists(MyDocumentsPath() + "/Battlefield 2/Profiles/" + profile.Name + "/General.con"))
        {

            foreach (FileInfo file in genFiles)
            {
                output = ParseGeneralFiles(file);
            }
            
            
        }
        else
        {
            output = WriteDefaultGeneralFile();
        }

        return output;
    }

    /// <summary>
    /// Copies lines until the first buddy-tag line, which is switched to genReplaceLine or kept if
    /// it already is, then appends the rest through ReadToEnd. For example, a file with
    /// setBuddytagColor 0 0 0 as its seventh line comes back the same except that this line now
    /// ends 156 28 253.
    /// </summary>
    public String ParseGeneralFiles(FileInfo genFile)
    {
        String temp=null;
        StringWriter strWriter=null;
        StreamReader sReader =null;
        if (File.Exists(genFile.FullName))
        {
            try
            {
                sReader = genFile.OpenText();
                strWriter = new StringWriter();
                bool foundLine = false;
                // If neither buddy-tag line exists, ReadLine finally returns null, Contains
                // throws, and the catch returns the default text.
                while (!foundLine)
                {
                    temp = sReader.ReadLine();
                    if (temp.Contains(genBuddyLine))
                    {
                        strWriter.WriteLine(genReplaceLine);
                        foundLine = true;
                    }
                    else if (temp.Contains(genReplaceLine))
                    {
                        strWriter.WriteLine(temp);
                        foundLine = true;
                    }
                    else
                    {
                        strWriter.WriteLine(temp);
                    }

                }
                // ReadToEnd keeps the remaining text exactly, final line break included, so only
                // the first matching line is ever changed.
                strWriter.Write(sReader.ReadToEnd());

                sReader.Close();

                temp = strWriter.ToString();
                strWriter.Close();


                // A result with no GeneralSettings text anywhere is replaced by the default.
                if (!temp.Contains("GeneralSettings"))
                {
                    temp = WriteDefaultGeneralFile();
                }
                return temp;
            }
            catch (Exception e)
            {
                if (sReader != null)
                    sReader.Close();
                if (strWriter != null)
                    strWriter.Close();
                // Appends instead of overwriting, so errors from repeated calls build up in logs.
                logs +="Error: " + e.ToString();
                return WriteDefaultGeneralFile();
            }
        }
        else
        {
            return WriteDefaultGeneralFile();
        }
    }

    /// <summary>
    /// Runs ReturnGeneralFiles on each General.con match in the profile folder and returns the last
    /// result, or null when there is none. Unlike GetGeneralFiles, it does not fall back to the
    /// default text when the file is absent.
    /// </summary>
    public String ReplaceGeneralFiles(DirectoryInfo profile)
    {
        FileInfo[] genFiles = null;
        String returnString = null;

     

        genFiles = profile.GetFiles("General.con");


        foreach (FileInfo genFile in genFiles)
        {
           
            returnString = ReturnGeneralFiles(genFile);
            
                
        }
        return returnString;
    }

    /// <summary>
    /// Reverses ParseGeneralFiles. The first genReplaceLine is written as genBuddyLine, a line
    /// already holding genBuddyLine is kept, and the rest is appended unchanged. Every line read
    /// before the match must contain GeneralSettings; the first one that does not, an empty line
    /// included, makes the method return the default text.
    /// </summary>
    public String ReturnGeneralFiles(FileInfo genFile)
    {
        String temp=null;
        StringWriter strWriter = null;
        StreamReader sReader = null;
        if (File.Exists(genFile.FullName))
        {
            try
            {
                sReader = genFile.OpenText();
                strWriter = new StringWriter();
                bool foundLine = false;
                while (!foundLine)
                {
                    temp = sReader.ReadLine();
                    if (!temp.Contains("GeneralSettings"))
                    {
                        // The reader is closed here because returning from inside try skips the
                        // cleanup in the catch.
                        sReader.Close();
                        return WriteDefaultGeneralFile();
                    }

                    if (temp.Contains(genReplaceLine))
                    {
                        strWriter.WriteLine(genBuddyLine);
                        foundLine = true;
                    }
                    else if (temp.Contains(genBuddyLine))
                    {
                        strWriter.WriteLine(temp);
                        foundLine = true;
                    }
                    else
                    {
                        strWriter.WriteLine(temp);
                    }

                }
                // Only the first matching line is switched back; later lines pass through
                // ReadToEnd unchanged, even copies of genReplaceLine.
                strWriter.Write(sReader.ReadToEnd());

                sReader.Close();
                temp = strWriter.ToString();
                strWriter.Close();

                
                return temp;
            }
            catch (Exception e)
            {
                if (sReader != null)
                    sReader.Close();
                if (strWriter != null)
                    strWriter.Close();

                // Unlike the parse methods, the error text itself becomes the return value and
                // logs is left untouched, so callers have to inspect the string.
                return "Error: " + e.ToString();
            }
        }
        else
        {
            // A missing file also yields a message string instead of file content.
            return String.Format("Error: Missing {0} Profile Files. Please delete and reload your profile from EA.",genFile.FullName);
        }
    }
    #endregion
    #region Dispose
    /// <summary>
    /// Dispose pattern: virtual so a subclass can add its own cleanup. disposing is false only when
    /// called from a finalizer, and this class declares none.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.ReleaseResources();
        }
    }

    /// <summary>
    /// SuppressFinalize after cleanup keeps the runtime from finalizing an object that has already
    /// been disposed.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}

/*
 * Launches whatever an action string names: a packaged app by its user model ID through the COM
 * activation manager, an existing file or folder through the shell, a path holding environment
 * variables, or one of two named built-in actions. The branch is picked by the string's shape,
 * tested in order: a "metroID:" prefix, ":\" anywhere, "%" anywhere, then everything else. A
 * shortcut that fails to start, unless the user cancelled, is retried through its stored target,
 * or through that target moved to the other Program Files or system folder. In the student version
 * successful starts increment counters on the main window's myretrolytics, and some failures are
 * logged.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;

namespace RetroUIStart.Helpers
{
    /// <summary>
    /// Summary description for AppLauncher
    /// </summary>
    public static class AppLauncher
    {
        #region metro apps
        /// <summary>
        /// Bit flags that may be combined for ActivateApplication; LaunchApp passes only None.
        /// </summary>
        public enum ActivateOptions
        {
            None = 0x00000000,  // No flags set
            DesignMode = 0x00000001,  // The application is being activated for design mode, and thus will not be able to
            // to create an immersive window. Window creation must be done by design tools which
            // load the necessary components by communicating with a designer-specified service on
            // the site chain established on the activation manager.  The splash screen normally
            // shown when an application is activated will also not appear.  Most activations
            // will not use this flag.
            NoErrorUI = 0x00000002,  // Do not show an error dialog if the app fails to activate.                                
            NoSplashScreen = 0x00000004,  // Do not show the splash screen when activating the app.
        }

        /// <summary>
        /// COM interface bound by its interface ID; since it derives from IUnknown only, the three
        /// methods must stay in this order to line up with the native method table, and with
        /// default marshaling a failing result surfaces as a COMException.
        /// </summary>
        [ComImport, Guid("2e941141-7f97-4756-ba1d-9decde894a3d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IApplicationActivationManager
        {
            IntPtr ActivateApplication([In] String appUserModelId, [In] String arguments, [In] ActivateOptions options, out UInt32 processId);
            IntPtr ActivateForFile([In] String appUserModelId, [In] IntPtr itemArray, [In] String verb, out UInt32 processId);
            IntPtr ActivateForProtocol([In] String appUserModelId, [In] IntPtr itemArray, out UInt32 processId);
        }

        /// <summary>
        /// COM class bound by its class ID; constructing it with new creates the COM object, and
        /// calls reach it through the interface it implements.
        /// </summary>
        [ComImport, Guid("45BA127D-10A8-46EA-8AB7-56EA9078943C")]//Application Activation Manager
        class ApplicationActivationManager : IApplicationActivationManager
        {
            /// <summary>
            /// InternalCall with the Runtime code type lets the runtime forward each extern method
            /// to the COM object, so these signatures must match the interface above.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public extern IntPtr ActivateApplication([In] String appUserModelId, [In] String arguments, [In] ActivateOptions options, out UInt32 processId);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public extern IntPtr ActivateForFile([In] String appUserModelId, [In] IntPtr itemArray, [In] String verb, out UInt32 processId);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public extern IntPtr ActivateForProtocol([In] String appUserModelId, [In] IntPtr itemArray, out UInt32 processId);
        }
        #endregion

        /// <summary>
        /// Generic Launch App method that can handle all appTypes
        /// </summary>
        /// <param name="action"></param>
        public static void LaunchApp(string action)
        {
            #region Metro
            // Everything after the eight-character prefix is the app user model ID, e.g.
            // "metroID:Pkg!App" passes "Pkg!App".
            if (action.StartsWith(@"metroID:"))
            {
                // Only COMException is caught, so a failed creation or activation is logged and
                // the counter is skipped; the process ID returned in pid is not used.
                try
                {
                    string metroID = action.Substring(8);
                    var appActiveManager = new ApplicationActivationManager();
                    uint pid;
                    appActiveManager.ActivateApplication(metroID, null, ActivateOptions.None, out pid);

                    // The main window must be a MainWindow or null; C1007 rises only after
                    // activation returned without throwing.
                    MainWindow mw = (MainWindow)Application.Current.MainWindow;
                    if (mw != null)
                        if (mw.isStudentVersion)
                            mw.myretrolytics.C1007++;
                }
                catch (COMException e)
                {
                    // Written only when logging is on; the time stamp uses a 12-hour clock with
                    // hundredths, e.g. 03:07:09.42 PM.
                    if (App.Settings.IsLogging) App.LogIt.WriteEntry("Launch Failed: " + action + " " + e.Message, DateTime.Now.ToString("hh:mm:ss.ff tt"));
                }
            }
            #endregion
            #region Traditional
            else if (action.Contains(@":\")) // must be a USB file on Windows boot drive
            {
                // Any action holding ":\" is taken as a path, tried first as an existing file and
                // then as an existing directory; if neither exists, nothing is started or logged.
                if (File.Exists(action))
                {

                    string ext = Path.GetExtension(action);
                    // The lower-cased compare accepts ".LNK" too; GetExtension gives null only for
                    // a null path, which the null test covers.
                    if (ext != null && ext.ToLower() == ".lnk") // process .lnk (shortcut), find path for .exe or other program to execute
                    {
                        // The shortcut's target and working directory are read up front; the
                        // target is needed only if starting the shortcut itself throws.
                        ShellShortcut mySSC = new ShellShortcut(action);
                        string executablePath = mySSC.Path;

                        try
                        {
                            using Process anewproc = new Process
                            {
                                StartInfo =
                                {
                                    UseShellExecute = true,
                                    FileName = action,
                                    WorkingDirectory = mySSC.WorkingDirectory
                                }
                            };
                            // First attempt: the shell opens the .lnk file itself, in the
                            // shortcut's own working directory.
                            anewproc.Start();

                            // Browser detection matches exact-case substrings of the .lnk path, so
                            // only the two listed casings of each name count toward C1005 and
                            // anything else counts toward C1006. The same test repeats after every
                            // retry below and always looks at action, never at the resolved
                            // target.
                            MainWindow mw = (MainWindow)Application.Current.MainWindow;
                            if (mw != null)
                                if (mw.isStudentVersion)
                                    if (action.Contains("iexplore") || action.Contains("Internet Explorer") || action.Contains("safari") || action.Contains("Safari") || action.Contains("chrome") || action.Contains("Chrome") || action.Contains("firefox") || action.Contains("Firefox") || action.Contains("Opera") || action.Contains("opera"))
                                        mw.myretrolytics.C1005++;
                                    else
                                        mw.myretrolytics.C1006++;
                        }
                        catch (Win32Exception ex)
                        {
                            // quit unless it's System Access Denied Exception, meaning User is not an Administrator
                            // might be a x86 on a x64 bit Processor
                            // ERROR_CANCELLED: the user declined the elevation prompt, so nothing is started again.
                            if (ex.NativeErrorCode == 1223)
                                return;
                            // Any other Win32 failure falls back to the shortcut's target: if that
                            // file exists it is started directly, otherwise the path is rewritten
                            // between folder variants below.
                            if (File.Exists(executablePath)) // file exists but quite running it, due to pemissions, so skips the rest of it
                            {
                                try
                                {
                                    using Process anewproc = new Process
                                    {
                                        StartInfo =
                                        {
                                            UseShellExecute = true,
                                            FileName = executablePath,
                                            WorkingDirectory = mySSC.WorkingDirectory
                                        }
                                    };
                                    anewproc.Start();

                                    MainWindow mw = (MainWindow)Application.Current.MainWindow;
                                    if (mw != null)
                                        if (mw.isStudentVersion)
                                            if (action.Contains("iexplore") || action.Contains("Internet Explorer") || action.Contains("safari") || action.Contains("Safari") || action.Contains("chrome") || action.Contains("Chrome") || action.Contains("firefox") || action.Contains("Firefox") || action.Contains("Opera") || action.Contains("opera"))
                                                mw.myretrolytics.C1005++;
                                            else
                                                mw.myretrolytics.C1006++;
                                }
                                catch (Win32Exception e1)
                                {
                                    // Only a failure of this retry is logged; the first exception,
                                    // ex, is not written out.
                                    if (App.Settings.IsLogging) App.LogIt.WriteEntry("Launch Failed: " + executablePath + " " + e1.Message, DateTime.Now.ToString("hh:mm:ss.ff tt"));
                                }
                                finally
                                { }
                            }
                            else
                            {
                                // The target is missing, so the matching file in the other Program
                                // Files folder is tried; this test matches both "Program Files"
                                // and "Program Files (x86)".
                                if (executablePath.Contains(@":\Program Files"))
                                {
                                    if (executablePath.Contains("(x86)"))
                                    {
                                        // E.g. "C:\Program Files (x86)\A\a.exe" becomes
                                        // "C:\Program Files\A\a.exe"; Replace is case-sensitive,
                                        // so another casing leaves the path unchanged and the
                                        // existence check then fails.
                                        executablePath = executablePath.Replace(@"\Program Files (x86)\", @"\Program Files\");
                                        // When the rewritten path is missing too, the method ends
                                        // with nothing started and nothing logged.
                                        if (File.Exists(executablePath)) // file exists but quite running it, due to pemissions, so skips the rest of it
                                        {
                                            // Failures of this retry and of the later
                                            // folder-variant retries are caught and dropped
                                            // without logging.
                                            try
                                            {
                                                using Process anewproc = new Process
                                                {
                                                    StartInfo =
                                                    {
                                                        UseShellExecute = true,
                                                        FileName = executablePath,
                                                        WorkingDirectory = mySSC.WorkingDirectory
                                                    }
                                                };
                                                anewproc.Start();

                                                MainWindow mw = (MainWindow)Application.Current.MainWindow;
                                                if (mw != null)
                                                    if (mw.isStudentVersion)
                                                        if (action.Contains("iexplore") || action.Contains("Internet Explorer") || action.Contains("safari") || action.Contains("Safari") || action.Contains("chrome") || action.Contains("Chrome") || action.Contains("firefox") || action.Contains("Firefox") || action.Contains("Opera") || action.Contains("opera"))
                                                            mw.myretrolytics.C1005++;
                                                        else
                                                            mw.myretrolytics.C1006++;
                                            }
                                            catch (Win32Exception e1)
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // E.g. "C:\Program Files\A\a.exe" becomes "C:\Program
                                        // Files (x86)\A\a.exe".
                                        executablePath = executablePath.Replace(@"\Program Files\", @"\Program Files (x86)\");
                                        if (File.Exists(executablePath)) // file exists but quite running it, due to pemissions, so skips the rest of it
                                        {
                                            try
                                            {
                                                using Process anewproc = new Process
                                                {
                                                    StartInfo =
                                                    {
                                                        UseShellExecute = true,
                                                        FileName = executablePath,
                                                        WorkingDirectory = mySSC.WorkingDirectory
                                                    }
                                                };
                                                anewproc.Start();

                                                MainWindow mw = (MainWindow)Application.Current.MainWindow;
                                                if (mw != null)
                                                    if (mw.isStudentVersion)
                                                        if (action.Contains("iexplore") || action.Contains("Internet Explorer") || action.Contains("safari") || action.Contains("Safari") || action.Contains("chrome") || action.Contains("Chrome") || action.Contains("firefox") || action.Contains("Firefox") || action.Contains("Opera") || action.Contains("opera"))
                                                            mw.myretrolytics.C1005++;
                                                        else
                                                            mw.myretrolytics.C1006++;
                                            }
                                            catch (Win32Exception e1)
                                            {
                                            }
                                        }
                                    }
                                }
                                else if (executablePath.ToLower().Contains(@"\sys"))// check for SysWOW64 Sys64WOW or System32
                                {
                                    // The test is case-sensitive: "C:\Windows\syswow64\a.exe"
                                    // fails it and goes to the system32 branch, where no rewrite
                                    // matches, the unchanged missing path fails File.Exists, and
                                    // nothing runs.
                                    if (executablePath.Contains("WOW64")) // not system32, might be x64 OS looking for a executable in SysWOW64 (32 bit)
                                    {
                                        // E.g. "C:\Windows\SysWOW64\a.exe" becomes
                                        // "C:\Windows\system32\a.exe", the match ignoring case.
                                        executablePath = Regex.Replace(executablePath, @"\\sysWOW64\\", @"\system32\", RegexOptions.IgnoreCase);
                                        if (File.Exists(executablePath)) // file exists but quite running it, due to pemissions, so skips the rest of it
                                        {
                                            try
                                            {
                                                using Process anewproc = new Process
                                                {
                                                    StartInfo =
                                                    {
                                                        UseShellExecute = true,
                                                        FileName = executablePath,
                                                        WorkingDirectory = mySSC.WorkingDirectory
                                                    }
                                                };
                                                anewproc.Start();

                                                MainWindow mw = (MainWindow)Application.Current.MainWindow;
                                                if (mw != null)
                                                    if (mw.isStudentVersion)
                                                        if (action.Contains("iexplore") || action.Contains("Internet Explorer") || action.Contains("safari") || action.Contains("Safari") || action.Contains("chrome") || action.Contains("Chrome") || action.Contains("firefox") || action.Contains("Firefox") || action.Contains("Opera") || action.Contains("opera"))
                                                            mw.myretrolytics.C1005++;
                                                        else
                                                            mw.myretrolytics.C1006++;
                                            }
                                            catch (Win32Exception e1)
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Example: "C:\Windows\System32\x.exe" becomes
                                        // "C:\Windows\sysnative\x.exe", which lets a 32-bit process
                                        // reach the 64-bit system folder; the match ignores case.
                                        executablePath = Regex.Replace(executablePath, @"\\system32\\", @"\sysnative\", RegexOptions.IgnoreCase);
                                        // The sysnative alias is visible only to 32-bit processes
                                        // on 64-bit Windows, so in a 64-bit process this check
                                        // fails and nothing starts.
                                        if (File.Exists(executablePath)) // file exists but quite running it, due to pemissions, so skips the rest of it
                                        {
                                            // This retry runs in the sysnative folder rather than
                                            // in the shortcut's working directory.
                                            try
                                            {
                                                using Process anewproc = new Process
                                                {
                                                    StartInfo =
                                                    {
                                                        UseShellExecute = true,
                                                        FileName=executablePath,
                                                        WorkingDirectory = Environment.ExpandEnvironmentVariables(@"%windir%\sysnative")
                                                    }
                                                };
                                                anewproc.Start();

                                                MainWindow mw = (MainWindow)Application.Current.MainWindow;
                                                if (mw != null)
                                                    if (mw.isStudentVersion)
                                                        if (action.Contains("iexplore") || action.Contains("Internet Explorer") || action.Contains("safari") || action.Contains("Safari") || action.Contains("chrome") || action.Contains("Chrome") || action.Contains("firefox") || action.Contains("Firefox") || action.Contains("Opera") || action.Contains("opera"))
                                                            mw.myretrolytics.C1005++;
                                                        else
                                                            mw.myretrolytics.C1006++;
                                            }
                                            catch (Win32Exception e1)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        // Should be a .lnk or a .exe, .com, .application, possiblity is .bat or .cmd
                        try
                        {
                            // When MainWindow is null, the file is started without counting.
                            MainWindow mw = (MainWindow)Application.Current.MainWindow;
                            if (mw != null)
                            {
                                // In the student version each start is sorted into one of three
                                // counters; otherwise the file is simply opened by the shell.
                                if (mw.isStudentVersion)
                                {
                                    // action is a non-null path here, so extension is never null
                                    // for the lower-cased compare.
                                    string extension = Path.GetExtension(action);
                                    FileInfo f = new FileInfo(action);
                                    // A .url file is not started here: the URL key of its
                                    // InternetShortcut section is read and handed to
                                    // RunURLInterstitial, and C1008 rises; outside the student
                                    // version the same file is opened by the shell instead.
                                    if (extension.ToLower() == ".url")
                                    {
                                        IniFile urlini = new IniFile(action);
                                        string url = urlini.IniReadValue("InternetShortcut", "URL");
                                        mw.myretrolytics.RunURLInterstitial(url);
                                        mw.myretrolytics.C1008++;
                                    }
                                    else if (f.Name.Contains("iexplore") || f.Name.Contains("Internet Explorer") || f.Name.Contains("safari") || f.Name.Contains("Safari") || f.Name.Contains("chrome") || f.Name.Contains("Chrome") || f.Name.Contains("firefox") || f.Name.Contains("Firefox") || f.Name.Contains("opera") || f.Name.Contains("Opera"))
                                    {
                                        using Process anewproc = new Process { StartInfo = { FileName = action, UseShellExecute = true } };
                                        // Reached when the file name alone, not its folder part,
                                        // contains one of the listed browser names; the counter
                                        // rises only after Start returns without throwing.
                                        anewproc.Start();
                                        mw.myretrolytics.C1005++;
                                    }
                                    else
                                    {
                                        using Process anewproc = new Process { StartInfo = { FileName = action, UseShellExecute = true } };
                                        // Any other file, such as an .exe or .bat, counts toward
                                        // C1006.
                                        anewproc.Start();
                                        mw.myretrolytics.C1006++;
                                    }
                                }
                                else
                                {
                                    using Process anewproc = new Process { StartInfo = { FileName = action, UseShellExecute = true } };
                                    anewproc.Start();
                                }
                            }
                            else
                            {
                                using Process anewproc = new Process { StartInfo = { FileName = action, UseShellExecute = true } };
                                anewproc.Start();
                            }
                        }
                        catch (Win32Exception ex)
                        {
                            // quit unless it's System Access Denied Exception, meaning User is not an Administrator
                            if (App.Settings.IsLogging) App.LogIt.WriteEntry("Launch Failed: " + action + " " + ex.Message, DateTime.Now.ToString("hh:mm:ss.ff tt"));
                        }
                    }
                }
                else if (Directory.Exists(action)) //must be a folder that exists on our machine
                {
                    // Folders are opened by the shell; failures are dropped and no counter
                    // changes.
                    try
                    {
                        using Process anewproc = new Process { StartInfo = { FileName = action, UseShellExecute = true } };
                        anewproc.Start();
                    }
                    catch (Win32Exception ex)
                    {
                        // quit unless it's System Access Denied Exception, meaning User is not an Administrator
                    }
                }
            }
            else if (action.Contains("%"))
            {
                // Reached only when action has no ":\" but has "%"; variables are expanded first,
                // e.g. "%windir%\x.exe" gives "C:\Windows\x.exe" when windir is C:\Windows, and
                // unknown variables stay as written.
                string filename = Environment.ExpandEnvironmentVariables(action);
                // An expansion that names neither a file nor a folder ends the call with nothing
                // started.
                if (File.Exists(filename) || Directory.Exists(filename))
                {
                    try
                    {
                        using Process anewproc = new Process { StartInfo = { FileName = filename, UseShellExecute = true } };
                        anewproc.Start();
                        // Every start in this branch counts toward C1006; there is no browser or
                        // .url test here.
                        MainWindow mw = (MainWindow)Application.Current.MainWindow;
                        if (mw != null)
                            if (mw.isStudentVersion)
                                mw.myretrolytics.C1006++;
                    }
                    catch (Win32Exception ex)
                    {
                        // quit unless it's System Access Denied Exception, meaning User is not an Administrator
                    }
                }
            }
            #endregion
            #region "{GUID}" or special other buttons
            else
            {   // if contains Internal Action, such as "{GUID}" or "Computer" etc., then find out more about it
                // Strings starting with "{" are accepted and ignored.
                if (action.StartsWith("{"))
                {
                    return;
                }

                // might be a special button like "Computer" for Explorer
                switch (action)
                {
                    // The shell opens the namespace item named by this "::{...}" class-identifier
                    // path.
                    case "Computer":
                        using (Process anewproc = new Process { StartInfo = { FileName = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}", UseShellExecute = true } })
                            anewproc.Start();
                        break;
                    // The only named action that starts no process; it calls InsertBlankButton on
                    // App.rvm.
                    case "AddBlank":
                        App.rvm.InsertBlankButton();
                        break;
                    // Any other string is ignored without logging.
                    default:
                        break;
                }
            }
            #endregion
        }
    }
}

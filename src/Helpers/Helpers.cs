/*
 * Resolves icons, tile colours and display names for shell items and packaged apps, and keeps a
 * small append-only log file. IconHelper picks an image for a drive code or a path by its
 * extension. It falls back from the shortcut target to the shortcut's icon file and then to the
 * shortcut itself, using bundled resource PNGs for fixed kinds. MetroAppHelper answers each query
 * from the App.MetroApps cache when the id matches a cached Path, and otherwise opens the
 * package's AppxManifest.xml through PackageManager. Display names containing "ms-resource" or
 * "retroui-resource" are resolved through an embedded lookup XML. PrunePinnedMetroApps refreshes
 * AppsFound from the registry before judging which pins to remove.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using RetroUIStart.Models;
using RetroUIStart.MetroAppCache;
using Windows.ApplicationModel;
using Windows.Management.Deployment;
using Windows.Storage;
using FileAttributes = System.IO.FileAttributes;

// ReSharper disable once CheckNamespace
namespace RetroUIStart.Helpers {
  /// <summary>
  /// Turns drive codes, paths and System.Drawing icons into WPF ImageSources; every branch returns
  /// either an image or null and never throws for a missing file.
  /// </summary>
  public static class IconHelper {
    [DllImport("gdi32.dll", SetLastError = true)]
    private static extern bool DeleteObject(IntPtr hObject);

    /// <summary>
    /// Codes 0 to 5 each pick a bundled image; code 4 and every value outside 0 to 5 give
    /// unknown.png.
    /// </summary>
    public static ImageSource GetIcon(int drivetype) {
      switch (drivetype) {
      case 0:
        return new BitmapImage(new Uri(@"Resources\localdisk.png", UriKind.RelativeOrAbsolute));
      case 1:
        return new BitmapImage(new Uri(@"Resources\networkdrive.png", UriKind.RelativeOrAbsolute));
      case 2:
        return new BitmapImage(new Uri(@"Resources\cddvddrive.png", UriKind.RelativeOrAbsolute));
      case 3:
        return new BitmapImage(new Uri(@"Resources\removable.png", UriKind.RelativeOrAbsolute));
      case 4:
        return new BitmapImage(new Uri(@"Resources\unknown.png", UriKind.RelativeOrAbsolute));
      case 5:
        return new BitmapImage(new Uri(@"Resources\computer.png", UriKind.RelativeOrAbsolute));
      default:
        return new BitmapImage(new Uri(@"Resources\unknown.png", UriKind.RelativeOrAbsolute));
      }
    }

    /// <summary>
    /// Chooses by extension compared in lower case, so ".LNK" and ".lnk" take the same branch; null
    /// or empty input gives null.
    /// </summary>
    public static ImageSource GetIcon(string filename, int iconsize) {
      if (string.IsNullOrEmpty(filename))
        return null;
      // Only the exact string "Computer" matches here; "computer" falls through to the file
      // checks.
      if (filename == "Computer")
        return new BitmapImage(new Uri(@"Resources\computer.png", UriKind.RelativeOrAbsolute));

      // GetExtension returns an empty string for a name without an extension, so the later null
      // checks only matter for a null path, which is already excluded above.
      var extension = System.IO.Path.GetExtension(filename);
      if (extension != null && extension.ToLower() == ".lnk") {
        // Variables are expanded only when a '%' is present, so the FileInfo below sees the real
        // path.
        if (filename.Contains("%"))
          filename = Environment.ExpandEnvironmentVariables(filename);
        var fiLnk = new FileInfo(filename);
        // HasFlag with the combined value is true only when both Hidden and System are set; a
        // shortcut that is only hidden still gets an icon.
        if (fiLnk.Attributes.HasFlag(FileAttributes.Hidden | FileAttributes.System))
          return null;
        var sl = new ShellShortcut(filename);
        var iconpath = sl.IconPath;
        var targetpath = sl.Path;
        // For a target containing a brace, the icon file decides. An existing .exe whose name has
        // an underscore uses the shortcut's own icon, any other existing .exe goes through the
        // converter, and any other existing file uses the shortcut's icon. A missing icon file
        // falls back to the .lnk file itself.
        if (targetpath.Contains("{")) {
          if (File.Exists(iconpath)) {
            var iconExtension = System.IO.Path.GetExtension(iconpath);
            if (iconExtension != null && iconExtension.ToLower() == ".exe") {
              var iconFilename = System.IO.Path.GetFileNameWithoutExtension(iconpath);
              if (iconFilename != null && iconFilename.Contains("_")) {
                var icon = sl.Icon;
                if (icon == null)
                  return null;
                var imgSource = icon.ToImageSource();
                // The icon is disposed right after conversion, which is possible because
                // ToImageSource does not keep a reference to it.
                icon.Dispose();
                return imgSource;
              }
              return new FileToImageIconConverter(iconpath, iconsize).Icon;
            }
            var icon2 = sl.Icon;
            if (icon2 == null)
              return null;
            var imgSource2 = icon2.ToImageSource();
            icon2.Dispose();
            return imgSource2;
          }
          return new FileToImageIconConverter(fiLnk.FullName, iconsize).Icon;
        }
        // This check runs only for targets without a brace and is case-sensitive, so
        // "Explorer.exe" does not match it.
        if (targetpath.Contains("explorer.exe"))
          return new BitmapImage(new Uri(@"Resources\fileman.png", UriKind.RelativeOrAbsolute));
        // Order of preference: the existing target, then the shortcut's icon file, then the icon
        // of the .lnk itself.
        if (File.Exists(targetpath)) {
          return new FileToImageIconConverter(targetpath, iconsize).Icon;
        } else {
          if (!File.Exists(iconpath)) {
            return new FileToImageIconConverter(fiLnk.FullName, iconsize).Icon;
          } else {
            var icon = sl.Icon;
            if (icon == null)
              return null;
            var imgSource = icon.ToImageSource();
            icon.Dispose();
            return imgSource;
          }
        }
      } else {
        // A RetroUI/RetroUIIconFile entry wins over InternetShortcut/IconFile and is the only one
        // expanded for variables. If it is set but missing, the .url file's own icon is used and
        // IconFile is not tried.
        if (extension != null && extension.ToLower() == ".url") {
          var inifile = new IniFile(filename);
          var iconfile = inifile.IniReadValue("RetroUI", "RetroUIIconFile");
          var iconfile2 = inifile.IniReadValue("InternetShortcut", "IconFile");
          if (!string.IsNullOrEmpty(iconfile)) {
            if (iconfile.Contains("%")) {
              var _iconfile = Environment.ExpandEnvironmentVariables(iconfile);
              if (File.Exists(_iconfile)) {
                return new FileToImageIconConverter(_iconfile, iconsize).Icon;
              } else {
                return new FileToImageIconConverter(filename, iconsize).Icon;
              }
            } else {
              if (File.Exists(iconfile)) {
                return new FileToImageIconConverter(iconfile, iconsize).Icon;
              } else {
                return new FileToImageIconConverter(filename, iconsize).Icon;
              }
            }
          } else if (!string.IsNullOrEmpty(iconfile2)) {
            if (File.Exists(iconfile2)) {
              return new FileToImageIconConverter(iconfile2, iconsize).Icon;
            } else {
              return new FileToImageIconConverter(filename, iconsize).Icon;
            }
          } else {
            return new FileToImageIconConverter(filename, iconsize).Icon;
          }
        } else {
          // The first case-sensitive match wins in the order Documents, Music, Pictures, Podcasts,
          // Videos. For example "Music Videos.library-ms" gives music.png, and a name with none of
          // these gives library.png.
          if (extension != null && extension.ToLower() == ".library-ms") {
            if (filename.Contains("Documents"))
              return new BitmapImage(new Uri(@"Resources\docs.png", UriKind.RelativeOrAbsolute));
            if (filename.Contains("Music"))
              return new BitmapImage(new Uri(@"Resources\music.png", UriKind.RelativeOrAbsolute));
            if (filename.Contains("Pictures"))
              return new BitmapImage(new Uri(@"Resources\pics.png", UriKind.RelativeOrAbsolute));
            if (filename.Contains("Podcasts"))
              return new BitmapImage(new Uri(@"Resources\podcasts.png", UriKind.RelativeOrAbsolute));
            if (filename.Contains("Videos"))
              return new BitmapImage(new Uri(@"Resources\videos.png", UriKind.RelativeOrAbsolute));
            else
              return new BitmapImage(new Uri(@"Resources\library.png", UriKind.RelativeOrAbsolute));
          } else {
            // Names starting with a brace are not file paths here and get no icon.
            if (filename.StartsWith("{"))
              return null;
            try {
              // The existence check comes first because GetAttributes throws for a missing path.
              if (File.Exists(filename) || Directory.Exists(filename)) {
                var attr = File.GetAttributes(filename);
                // Directories get the bundled folder image unless they are both hidden and system.
                if ((attr & FileAttributes.Directory) == FileAttributes.Directory) {
                  var di = new DirectoryInfo(filename);
                  if (!di.Attributes.HasFlag(FileAttributes.Hidden | FileAttributes.System))
                    return new BitmapImage(new Uri(@"Resources\folder.png", UriKind.RelativeOrAbsolute));
                  return null;
                } else {
                  var fi = new FileInfo(filename);
                  // Drive-qualified paths such as "C:\\x.txt" go through the converter unless they
                  // are hidden and system.
                  if (filename.Contains(":\\")) {
                    if (!fi.Attributes.HasFlag(FileAttributes.Hidden | FileAttributes.System)) {
                      return new FileToImageIconConverter(fi.FullName, iconsize).Icon;
                    } else
                      return null;
                  } else {
                    // For a path without a drive but with '%', the expanded form must exist, or
                    // null is returned.
                    if (filename.Contains("%")) {
                      var _filename = Environment.ExpandEnvironmentVariables(filename);
                      if (File.Exists(_filename) || Directory.Exists(_filename)) {
                        if (!fi.Attributes.HasFlag(FileAttributes.Hidden | FileAttributes.System)) {
                          return new FileToImageIconConverter(fi.FullName, iconsize).Icon;
                        } else
                          return null;
                      } else
                        return null;
                    }
                  }
                  // The remaining paths use the shell-associated icon; the using declaration
                  // disposes it once the WPF copy exists.
                  using var associatedIcon = System.Drawing.Icon.ExtractAssociatedIcon(filename);
                  return associatedIcon.ToImageSource();
                }
              }
              // Paths that are neither an existing file nor an existing directory give no icon.
              return null;
            }
            catch (ArgumentException) {
              // The path is not one that the file checks or the associated icon accept, so there is
              // no icon.
              return null;
            }
          }
        }
      }
    }

    /// <summary>
    /// Converts through a GDI HBITMAP. DeleteObject frees that handle as soon as the WPF source is
    /// built, so each call would otherwise leak one GDI object. A null icon gives null.
    /// </summary>
    public static ImageSource ToImageSource(this Icon icon) {
      if (icon != null) {
        var bitmap = icon.ToBitmap();
        var hBitmap = bitmap.GetHbitmap();
        var wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        DeleteObject(hBitmap);
        return wpfBitmap;
      }
      return null;
    }
  }

  /// <summary>
  /// Orders items by FriendlyName, ignoring case under the current culture. It is reachable only
  /// through the IComparer interface, and a null item throws on the property access.
  /// </summary>
  public class INavTreeItemComparison : IComparer<INavTreeItem> {
    int IComparer<INavTreeItem>.Compare(INavTreeItem a, INavTreeItem b) {
      return string.Compare(a.FriendlyName, b.FriendlyName, true, CultureInfo.CurrentCulture);
    }
  }

  /// <summary>
  /// Owns a single log file path; the constructor guarantees the file and its directory exist
  /// before any write.
  /// </summary>
  public class Logger {
    private string fileName;
    public Logger(string file) {
      fileName = file;
      if (!File.Exists(fileName)) {
        var fi = new FileInfo(fileName);
        var di = fi.Directory;
        if (di != null && !di.Exists)
          di.Create();
        // Create returns an open stream; closing it at once releases the handle so WriteEntry can
        // open the file for appending.
        fi.Create().Close();
      }
    }

    /// <summary>
    /// Each call opens, appends one line of the message followed by a space and the time text, and
    /// closes, so no handle stays open between entries.
    /// </summary>
    public void WriteEntry(string strMessage, string strDate) {
      using (var writer = new StreamWriter(new FileStream(fileName, FileMode.Append))) {
        writer.WriteLine("{0} {1}", strMessage, strDate);
      }
    }
  }

  /// <summary>
  /// Answers questions about packaged apps by id, where the part before '!' is the package family
  /// name and the part after the last '!' is the application Id.
  /// </summary>
  public static class MetroAppHelper {
    /// <summary>
    /// Maps each AppUserModelId to the registry package key name it was found under; it stays null
    /// until UpdateAppsFound reaches the ActivatableClasses key.
    /// </summary>
    public static Dictionary<string, string> AppsFound;
    public static void PrunePinnedMetroApps() {
      // UpdateAppsFound returns early without touching AppsFound when a parent key is missing, so
      // a dictionary from an earlier call can be the one used below.
      UpdateAppsFound();
      // No registered apps were ever read, so no pin can be judged.
      if (AppsFound == null)
        return;

      // ToList takes a copy, so RemovePinnedButton can change PinButtons without breaking this
      // loop.
      foreach (PinnedButton pin in App.rvm.Mydata.PinButtons.ToList()) {
        if (pin.Action.StartsWith("metroID:")) {
          // Eight characters is the length of "metroID:"; for example "metroID:Pkg_x!App" leaves
          // "Pkg_x!App".
          string appID = pin.Action.Substring(8);
          if (!AppsFound.ContainsKey(appID))
            App.rvm.RemovePinnedButton(pin.Action);
        }
      }
    }

    /// <summary>
    /// Returns the cached IconPath when available. Otherwise it returns a logo path from the
    /// manifest, an empty string when logo lookup failed, or null when there is no package,
    /// Properties or Logo.
    /// </summary>
    public static string GetMetroAppPicturePath(string metroAppId) {
      foreach (var metroApp in App.MetroApps.MetroApps)
        if (metroApp.Path == metroAppId)
          return metroApp.IconPath;

      var mpm = new PackageManager();
      // An empty user SID asks for packages of the current user; only the first match is used.
      var package = mpm.FindPackagesForUser("", metroAppId.Split(new[] { '!' }).First()).FirstOrDefault();
      if (package != null) {
        {
          // Result blocks on each async call, so this method runs synchronously and waits on
          // storage access.
          var packageInstallFile = package.InstalledLocation.GetFileAsync("AppxManifest.xml").AsTask().Result;
          using var manifestStream = packageInstallFile.OpenStreamForReadAsync().Result;
          var manifest = XElement.Load(manifestStream);
          var xmlNamespace = manifest.GetDefaultNamespace();
          var properties = manifest.Element(xmlNamespace + "Properties");

          if (properties != null) {
            var logoElement = properties.Element(xmlNamespace + "Logo");
            if (logoElement != null) {
              // The manifest Logo value is relative to the install folder and may name a file that
              // only exists in scaled variants.
              var logo = package.InstalledLocation.Path + "\\" + logoElement.Value;

              {
                var displayNameElement = properties.Element(xmlNamespace + "DisplayName");
                if (displayNameElement != null) {
                  var displayName = displayNameElement.Value;
                  try {
                    // Placeholder names are replaced by the text of the lookup element named
                    // "RetroUI_" plus the family name, HTML-decoded.
                    if (displayName.Contains("ms-resource")) {
                      var friendlyNameCache = XElement.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("RetroUIStart.Resources.Win8AppLookup.xml"));
                      var namespaceForWin8FriendlyNames = friendlyNameCache.GetDefaultNamespace();
                      var packageName = friendlyNameCache.Element(namespaceForWin8FriendlyNames + "RetroUI_" + package.Id.FamilyName);
                      if (packageName != null)
                        displayName = HttpUtility.HtmlDecode(packageName.Value);
                    }

                    // The name may come from the lookup above. For "retroui-resource" names the
                    // logo switches to the Logo attribute of the VisualElements under the matching
                    // Application, and the last match wins.
                    if (displayName.Contains("retroui-resource")) {
                      var applications = manifest.Element(xmlNamespace + "Applications");
                      if (applications != null) {
                        var visualElements = from application in applications.Elements(xmlNamespace + "Application")
                                             where application.Attribute("Id").Value == metroAppId.Split(new[] { '!' }).Last()
                                             select application.Element(xmlNamespace + "VisualElements") into visualElement
                                             where visualElement != null
                                             select visualElement;

                        foreach (var visualElement in visualElements)
                          logo = package.InstalledLocation.Path + "\\" + visualElement.Attribute("Logo").Value;
                      }
                    }
                  }
                  catch (Exception) {
                    // A failure here keeps the Properties logo path and only logs.
                    if (App.Settings.IsLogging) App.LogIt.WriteEntry("MetroApp Icon Failed", DateTime.Now.ToString("hh:mm:ss.ff tt"));
                  }
                }
              }
              // Trace for a missing "C:\\Pkg\\Assets\\Logo.png": stripping the install path leaves
              // "\\Assets\\Logo.png". Splitting gives "", "Assets" and "Logo.png", so the loop
              // enters only "Assets", and the last element is the file name.
              if (!File.Exists(logo)) {
                logo = logo.Replace(package.InstalledLocation.Path, "");
                var logoStringArr = logo.Split(new[] { '\\' });
                var folder = package.InstalledLocation;
                var inEnUs = false;
                try {
                  for (var z = 1; z < logoStringArr.Length - 1; z++) {
                    try {
                      folder = folder.GetFolderAsync(logoStringArr[z]).AsTask().Result;
                    }
                    catch {
                      // A missing folder restarts the walk inside "en-us" once. z is reset to 0, so
                      // the loop's increment resumes at element 1; a folder missing there too ends
                      // the walk in the outer catch.
                      if (inEnUs)
                        throw;
                      inEnUs = true;
                      folder = package.InstalledLocation.GetFolderAsync("en-us").AsTask().Result;
                      z = 0;
                    }
                  }
                  var files = folder.GetFilesAsync().AsTask().Result;
                  // Drops the last four characters to remove an extension such as ".png", so
                  // "Logo.png" becomes "Logo" and "Logo.scale-100.png" can match; a name shorter
                  // than four characters throws and is logged below.
                  var query = logoStringArr.Last().Remove(logoStringArr.Last().Length - 4);
                  var file = files.Where(image => image.Name.Contains(query)).FirstOrDefault();
                  if (file != null)
                    logo = file.Path;
                  else {
                    // Without a name match, a scale-100 or en-US subfolder holding the query plus
                    // ".png" is tried, in that order.
                    if (File.Exists(folder.Path + "\\scale-100\\" + query + ".png"))
                      logo = folder.Path + "\\scale-100\\" + query + ".png";
                    else if (File.Exists(folder.Path + "\\en-US\\" + query + ".png"))
                      logo = folder.Path + "\\en-US\\" + query + ".png";
                    else {
                      if (App.Settings.IsLogging) App.LogIt.WriteEntry("MetroApp Icon Failed", DateTime.Now.ToString("hh:mm:ss.ff tt"));
                      // An empty string, not null, signals that the package was found but no logo
                      // file was.
                      logo = "";
                    }
                  }
                }
                catch (Exception) {
                  if (App.Settings.IsLogging) App.LogIt.WriteEntry("MetroApp Icon Failed", DateTime.Now.ToString("hh:mm:ss.ff tt"));
                  logo = "";
                }
              }
              return logo;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the cached colour when available, otherwise a brush built from a manifest
    /// BackgroundColor. Black is used when the package is missing or no colour is found.
    /// </summary>
    public static SolidColorBrush GetMetroAppColor(string metroAppId) {
      foreach (var metroApp in App.MetroApps.MetroApps)
        if (metroApp.Path == metroAppId)
          return metroApp.BkgrndColor;

      var mpm = new PackageManager();
      StorageFile packageInstallFile = null;
      var bkgrnd = "";
      var package = mpm.FindPackagesForUser("", metroAppId.Split(new[] { '!' }).First()).FirstOrDefault();
      // Without the package there is no manifest to read, so the fallback colour is used.
      if (package == null)
        return new SolidColorBrush(Colors.Black);
      packageInstallFile = package.InstalledLocation.GetFileAsync("AppxManifest.xml").AsTask().Result;
      using var manifestStream = packageInstallFile.OpenStreamForReadAsync().Result;
      var manifest = XElement.Load(manifestStream);
      var xmlNamespace = manifest.GetDefaultNamespace();

      if (package != null) {
        var properties = manifest.Element(xmlNamespace + "Properties");
        if (properties != null) {
          var displayNameElement = properties.Element(xmlNamespace + "DisplayName");
          if (displayNameElement != null) {
            var displayName = displayNameElement.Value;
            try {
              if (displayName.Contains("ms-resource")) {
                var friendlyNameCache = XElement.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("RetroUIStart.Resources.Win8AppLookup.xml"));
                var namespaceForWin8FriendlyNames = friendlyNameCache.GetDefaultNamespace();
                var packageName = friendlyNameCache.Element(namespaceForWin8FriendlyNames + "RetroUI_" + package.Id.FamilyName);
                if (packageName != null)
                  displayName = HttpUtility.HtmlDecode(packageName.Value);
              }

              // Takes BackgroundColor from the Application whose Id matches; a missing attribute
              // throws and is logged, leaving bkgrnd empty.
              if (displayName.Contains("retroui-resource")) {
                var applications = manifest.Element(xmlNamespace + "Applications");
                if (applications != null) {
                  var visualElements = from application in applications.Elements(xmlNamespace + "Application")
                                       where application.Attribute("Id").Value == metroAppId.Split(new[] { '!' }).Last()
                                       select application.Element(xmlNamespace + "VisualElements") into visualElement
                                       where visualElement != null
                                       select visualElement;


                  foreach (var visualElement in visualElements)
                    bkgrnd = visualElement.Attribute("BackgroundColor").Value;
                }
              }
            }
            catch (Exception) {
              if (App.Settings.IsLogging) App.LogIt.WriteEntry("MetroApp Background Color Failed", DateTime.Now.ToString("hh:mm:ss.ff tt"));
            }
          }
        }
      }

      // The fallback reads the first Application element regardless of Id, so multi-app packages
      // can get the first app's colour.
      if (bkgrnd == "") {
        try {
          var applications = manifest.Element(xmlNamespace + "Applications");
          if (applications != null) {
            var application = applications.Element(xmlNamespace + "Application");
            if (application != null) {
              var visualElement = application.Element(xmlNamespace + "VisualElements");
              if (visualElement != null)
                bkgrnd = visualElement.Attribute("BackgroundColor").Value;
            }
          }
        }
        catch (Exception) {
          if (App.Settings.IsLogging) App.LogIt.WriteEntry("MetroApp Background Color Failed", DateTime.Now.ToString("hh:mm:ss.ff tt"));
        }
      }

      // Any non-empty text is passed to the hex converter as read from the manifest.
      if (bkgrnd == "")
        return new SolidColorBrush(Colors.Black);
      else
        return DWMColor.GetColorBrushFromHex(bkgrnd);
    }

    /// <summary>
    /// Returns the cached name, or the manifest DisplayName after placeholder lookup. For
    /// "retroui-resource" the name is the lookup attribute named by the application Id. Null means
    /// no package, Properties or DisplayName.
    /// </summary>
    public static string GetMetroAppName(string metroAppId) {
      foreach (var metroApp in App.MetroApps.MetroApps)
        if (metroApp.Path == metroAppId)
          return metroApp.Name;

      var mpm = new PackageManager();
      
      var package = mpm.FindPackagesForUser("", metroAppId.Split(new[] { '!' }).First()).FirstOrDefault();
      if (package != null) {
        var packageInstallFile = package.InstalledLocation.GetFileAsync("AppxManifest.xml").AsTask().Result;
        using var manifestStream = packageInstallFile.OpenStreamForReadAsync().Result;
        var manifest = XElement.Load(manifestStream);
        var xmlNamespace = manifest.GetDefaultNamespace();
        var properties = manifest.Element(xmlNamespace + "Properties");

        if (properties != null) {
          var displayNameElement = properties.Element(xmlNamespace + "DisplayName");
          if (displayNameElement != null) {
            var displayName = displayNameElement.Value;
            try {
              if (displayName.Contains("ms-resource")) {
                var friendlyNameCache = XElement.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("RetroUIStart.Resources.Win8AppLookup.xml"));
                var namespaceForWin8FriendlyNames = friendlyNameCache.GetDefaultNamespace();
                var packageName = friendlyNameCache.Element(namespaceForWin8FriendlyNames + "RetroUI_" + package.Id.FamilyName);
                if (packageName != null)
                  displayName = HttpUtility.HtmlDecode(packageName.Value);
              }
              // The name may have become "retroui-resource" through the lookup above; an unmatched
              // "ms-resource" name is returned unchanged.
              if (displayName.Contains("retroui-resource")) {
                var friendlyNameCache = XElement.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("RetroUIStart.Resources.Win8AppLookup.xml"));
                var namespaceForWin8FriendlyNames = friendlyNameCache.GetDefaultNamespace();
                var friendlyNameElement = friendlyNameCache.Element(namespaceForWin8FriendlyNames + "RetroUI_" + package.Id.FamilyName);
                if (friendlyNameElement != null)
                  displayName = friendlyNameElement.Attribute(metroAppId.Split(new[] { '!' }).Last()).Value;
              }
            } catch {
              // Any failure, such as a missing attribute, falls back to the last dot-separated
              // part of the package name, so "Alpha.Beta" gives "Beta".
              displayName = package.Id.Name.Split(new[] { '.' }).Last();
              if (App.Settings.IsLogging) App.LogIt.WriteEntry("MetroApp Name Failed: " + displayName, DateTime.Now.ToString("hh:mm:ss.ff tt"));
            }

            return displayName;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Reads HKCU\\Software\\Classes\\ActivatableClasses\\Package. Once that parent chain opens,
    /// AppsFound is replaced by a new dictionary, which stays empty if the Package key itself is
    /// absent.
    /// </summary>
    public static void UpdateAppsFound() {
      var hkcu = Registry.CurrentUser;
      using var softwareKey = hkcu.OpenSubKey("Software");
      if (softwareKey == null)
        return;
      using var classesKey = softwareKey.OpenSubKey("Classes");
      if (classesKey == null)
        return;
      using var activatableClassesKey = classesKey.OpenSubKey("ActivatableClasses");
      if (activatableClassesKey == null)
        return;
      using var packageKey = activatableClassesKey.OpenSubKey("Package");
      AppsFound = new Dictionary<string, string>();
      if (packageKey != null) {
        foreach (var pkgName in packageKey.GetSubKeyNames()) {
          // Package keys matched by ContainsIgnoreCase against this name are skipped.
          if (!pkgName.ContainsIgnoreCase("defaultbrowser_nopublisherid")) {
            using var packageClassKey = packageKey.OpenSubKey(pkgName);
            if (packageClassKey != null) {
              using var serverKey = packageClassKey.OpenSubKey("Server");
              if (serverKey != null) {
                RegistryKey OpenAppKey(string appKeyName) {
                  return serverKey.OpenSubKey(appKeyName);
                }

                // The query is lazy, so the ContainsKey filter sees ids added earlier in the same
                // loop; a duplicate AppUserModelId keeps the first package name found.
                var appUserModelIds = serverKey.GetSubKeyNames().Select(OpenAppKey).Where(appKey => appKey.GetValueNames().Contains("AppUserModelId")).Select(appKey => appKey.GetValue("AppUserModelId").ToString()).Where(appUserModelId => !AppsFound.ContainsKey(appUserModelId));
                foreach (var appUserModelId in appUserModelIds)
                  AppsFound.Add(appUserModelId, pkgName);
              }
            }
          }
        }
      }
    }
  }
}

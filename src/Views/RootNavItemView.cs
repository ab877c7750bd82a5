/*
 * Builds the child list of the root navigation entry from the folders and files directly under the
 * per-user and all-users Start Menu Programs directories and, when IsShowMetroApps is set, from
 * packaged apps found in the current user's registry. Folders are gathered and sorted first, then
 * sorted files are put in front of them, then sorted packaged apps are put in front of both,
 * giving apps, files, folders. A name found in both directories yields one entry. Any exception
 * ends the work and returns whatever is already in the result list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Web;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using FileAttributes = System.IO.FileAttributes;
using Windows.ApplicationModel;
using Windows.Management.Deployment;
using Windows.Storage;
using Microsoft.Win32;
using RetroUIStart.Helpers;

namespace RetroUIStart.Views
{
	internal class RootNavItemView : NavItemView
	{
		public RootNavItemView(string mydesc, ImageSource myimgsrc, string myact, int mytype, bool amipinned) : base(mydesc, myimgsrc, myact, mytype, amipinned)
		{

		}

		public override List<NavItemView> GetMyChildren()
		{
			// Maps a name to its index in the list being built; for folders that index matches
			// whatIGot only because lookups happen before the sort, and the table is cleared
			// before the file pass.
			Hashtable added = new Hashtable();

			List<NavItemView> whatIGot = new List<NavItemView>();
			int count = 0;
			try
			{

				var dirs = new[]{
					new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu)+"\\Programs"),
					new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu)+"\\Programs")
				};
				if (!dirs.Any())
				{
					return whatIGot;
				}

				foreach (var dir in dirs)
				{
					if (dir.Exists)
					{
						foreach (var subdir in dir.GetDirectories())
						{
							// The per-user directory is scanned first, so for a folder present in
							// both, the per-user item keeps FullName and the all-users path is
							// stored as SecondaryPath.
							if (added.ContainsKey(subdir.Name))
							{
								var itm = whatIGot[(int)added[subdir.Name]];
								itm.SecondaryPath = subdir.FullName;
							}
							else
							{
								NavItemView navItemView = new NavItemView(subdir.Name, new BitmapImage(new System.Uri("Resources\\Folder.png", UriKind.RelativeOrAbsolute)),
									subdir.FullName, (int)NavItemViewType.Folder, AmIPinned(subdir.FullName)) { MyParent = this };
								whatIGot.Add(navItemView);
								added.Add(subdir.Name, count++);
							}
						}
					}
				}

				whatIGot.Sort();

				var files = new List<NavItemView>();
				added.Clear();
				count = 0;
				foreach (var dir in dirs)
				{
					if (dir.Exists)
					{
						foreach (var fi in dir.GetFiles())
						{
							// Files with either the Hidden or the System attribute are left out.
							if ((fi.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0)
							{
								continue;
							}
							// A file name seen in the per-user directory wins; the same name in
							// the all-users directory is dropped, not merged.
							if (added.ContainsKey(fi.Name))
							{
								continue;
							}
							NavItemView navItemView = new NavItemView(Helpers.FileHelper.TrimExtension(fi.Name), IconHelper.GetIcon(fi.FullName, 32), fi.FullName, (int)NavItemViewType.File, AmIPinned(fi.FullName)) { MyParent = this };
							files.Add(navItemView);
							added.Add(fi.Name, count++);
						}
					}
				}

				files.Sort();

				// Inserting at index 0 puts the sorted files ahead of the sorted folders.
				whatIGot.InsertRange(0, files);

				if (App.Settings.IsShowMetroApps)
				{
					// Reads Software\Classes\ActivatableClasses\Package under the current user;
					// each subkey is a package whose Server subkeys may carry an AppUserModelId
					// value.
					using var software = Registry.CurrentUser.OpenSubKey("Software");
					using var classes = software?.OpenSubKey("Classes");
					using var activatableClasses = classes?.OpenSubKey("ActivatableClasses");
					if (activatableClasses != null)
					{
						using var package = activatableClasses.OpenSubKey("Package");
						var appsFound = new Dictionary<string, string>();
						if (package != null)
						{
							RegistryKey curkey;
							foreach (string appxName in package.GetSubKeyNames())
							{
								if (!MetroHelper.ContainsIgnoreCase(appxName, "defaultbrowser_nopublisherid"))
								{
									using RegistryKey mainkey = package.OpenSubKey(appxName);
									if (mainkey != null)
									{
										using RegistryKey serverkey = mainkey.OpenSubKey("Server");
										if (serverkey != null)
											foreach (var keyent in serverkey.GetSubKeyNames())
											{
												curkey = serverkey.OpenSubKey(keyent);
												if ((curkey != null) && (curkey.GetValueNames().Contains("AppUserModelId")))
												{
													var fullaumid = curkey.GetValue("AppUserModelId").ToString();
													// Keyed by the app user model id, so each id is kept
													// once, paired with the first package name that
													// listed it.
													if (!appsFound.ContainsKey(fullaumid))
													{
														appsFound.Add(fullaumid, appxName);
													}
												}
												curkey?.Close();
											}
									}
								}
							}
						}
						var pm = new PackageManager();
						pm.FindPackagesForUser("");
						XElement XMLapplookup = XElement.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("RetroUIStart.Resources.Win8AppLookup.xml"));
						var xmllookupns = XMLapplookup.GetDefaultNamespace();
						var metroapps = new List<NavItemView>();
						foreach (var fullaumid in appsFound.Keys)
						{
							string background = "";
							// The id has the form family!appid, so the part before '!' selects the
							// package; for "Pkg_abc!App" the lookup uses "Pkg_abc".
							Package app = pm.FindPackagesForUser("", fullaumid.Split('!')[0]).FirstOrDefault();
							// The registry can still list an app whose package is gone; it is skipped.
							if (app == null)
							{
								continue;
							}
							// Blocks on the async storage calls through Result, so this runs
							// synchronously on the calling thread.
							var manifestFile = app.InstalledLocation.GetFileAsync("AppxManifest.xml").AsTask().Result;
							using var manifest = manifestFile.OpenStreamForReadAsync().Result;
							var localxmlroot = XElement.Load(manifest);

							XNamespace localxmlns = localxmlroot.GetDefaultNamespace();

							String iconPath = app.InstalledLocation.Path + "\\" + localxmlroot.Element(localxmlns + "Properties").Element(localxmlns + "Logo").Value;
							String title = localxmlroot.Element(localxmlns + "Properties").Element(localxmlns + "DisplayName").Value;
							{
								try
								{
									// A title that is a resource reference is replaced from the
									// embedded lookup XML element named RetroUI_ plus the family
									// name; if that element or attribute is absent the catch uses
									// the last dotted part of the package name, so "Pkg.Sub.Mail"
									// becomes "Mail".
									if (title.Contains("ms-resource"))
									{
										title = HttpUtility.HtmlDecode(XMLapplookup.Element(xmllookupns + "RetroUI_" + app.Id.FamilyName).Value);
									}
									if (title.Contains("retroui-resource"))
									{
										// Here the lookup element holds one attribute per app id,
										// and the matching Application in the manifest also
										// supplies its own logo and background color.
										title = XMLapplookup.Element(xmllookupns + "RetroUI_" + app.Id.FamilyName).Attribute(fullaumid.Split('!').Last()).Value;
										foreach (var subapp in localxmlroot.Element(localxmlns + "Applications").Elements(localxmlns + "Application"))
										{
											if (subapp.Attribute("Id").Value == fullaumid.Split('!').Last())
											{
												iconPath = app.InstalledLocation.Path + "\\" + subapp.Element(localxmlns + "VisualElements").Attribute("Logo").Value;
												background = subapp.Element(localxmlns + "VisualElements").Attribute("BackgroundColor").Value;
											}
										}
									}
								}
								catch
								{
									title = app.Id.Name.Split('.').Last();
								}
							}

							// Some apps resources need verification to be valid;
							if (!File.Exists(iconPath))
							{
								// Turns the path into one relative to the install folder, e.g.
								// "\Assets\Logo.png", which splits into "", "Assets", "Logo.png";
								// the loop below walks only the middle parts as folders.
								iconPath = iconPath.Replace(app.InstalledLocation.Path, "");
								string[] filenames = iconPath.Split('\\');
								StorageFolder folderScale = app.InstalledLocation;
								bool inEnUs = false;
								try
								{
									for (int cfolder = 1; cfolder < filenames.Length - 1; cfolder++)
									{
										try
										{
											folderScale = folderScale.GetFolderAsync(filenames[cfolder]).AsTask().Result;
										}
										catch
										{
											// Switches to en-us once and restarts the walk at the
											// first folder part; a part missing there too ends the
											// walk in the outer catch.
											if (inEnUs)
											{
												throw;
											}
											inEnUs = true;
											folderScale = app.InstalledLocation.GetFolderAsync("en-us").AsTask().Result;
											// Try to get alt string if other locales absent
											cfolder = 0;
										}
									}
									var images = folderScale.GetFilesAsync().AsTask().Result;
									// Drops the last four characters, assuming a three-letter
									// extension, so "Logo.png" gives "Logo" and the first file
									// whose name contains it, such as a scaled variant, is taken.
									var query = filenames.Last().Remove(filenames.Last().Length - 4);
									var specificImage = images.Where(image => image.Name.Contains(query)).FirstOrDefault();
									if (specificImage != null)
									{
										iconPath = specificImage.Path;
									}
									else if (File.Exists(folderScale.Path + "\\scale-100\\" + query + ".png"))
									{
										iconPath = folderScale.Path + "\\scale-100\\" + query + ".png";
									}
									else if (File.Exists(folderScale.Path + "\\en-US\\" + query + ".png"))
									{
										iconPath = folderScale.Path + "\\en-US\\" + query + ".png";
									}
									else
									{
										// An empty path means no usable icon was found; the tile
										// is then built with a null image.
										iconPath = "";
									}
								}
								catch (Exception) 
								{
									iconPath = "";
								}
							}

							ImageSource icon = iconPath == "" ? null : IconHelper.GetIcon(iconPath, 32);

							// The "metroID:" prefix on the action is also what the pinned check is
							// given, so pinning matches on the same string.
							NavItemView metroTile = new NavItemView(title, icon, "metroID:" + fullaumid, (int)NavItemViewType.File, AmIPinned("metroID:" + fullaumid)) { IconPath = iconPath };

							if (background == "")
							{
								try
								{
									// Falls back to the first Application's BackgroundColor; if
									// any element or attribute is missing the exception is
									// swallowed and the tile keeps no background.
									background = localxmlroot.Element(localxmlns + "Applications").Element(localxmlns + "Application").Element(localxmlns + "VisualElements").Attribute("BackgroundColor").Value;
								}
								catch (Exception)
								{

								}
							}

							if (background != "")
							{
								metroTile.IconBG = DWMColor.GetColorBrushFromHex(background);
							}

							metroapps.Add(metroTile);
						}
						metroapps.Sort();
						// Packaged apps go ahead of the files and folders already in the list.
						whatIGot.InsertRange(0, metroapps);
					}
				}
			}
			catch (Exception)
			{
				// Returns the partial list; items still held in the files or metroapps lists at
				// the time of the failure are not included.
				return whatIGot;
			}

			return whatIGot;
		}
	}
}

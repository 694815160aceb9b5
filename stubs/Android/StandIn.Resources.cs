// Stand-in for the Android platform: the part of the stand-in-only entry the device uses to install
// the app (what the package manager and the resource compiler do on Android). It has no Android
// counterpart and no app code calls it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;

namespace Android.Runtime
{
    /// <summary>
    /// Stand-in only: what the device calls to play the platform's part for the app.
    /// </summary>
    public static partial class StandIn
    {
        /// <summary>
        /// Installs the app: its resources from appDirectory/Resources (values, layouts, menus,
        /// drawables and mipmaps) under the ids of the app's Resource class, its assets from
        /// appDirectory/Assets, its preferences as one file per name under dataDirectory (held in
        /// memory only when dataDirectory is null), and its files and the shared storage there.
        /// </summary>
        public static void LoadApp(Assembly appAssembly, string appDirectory, string dataDirectory)
        {
            var resourceClass = appAssembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested && t.GetNestedTypes().Length > 0)
                ?? throw new ArgumentException(appAssembly.GetName().Name + " has no Resource class", nameof(appAssembly));
            Context.AppResources.Load(resourceClass, Path.Combine(appDirectory, "Resources"));
            Context.AppResources.Assets.Root = Path.Combine(appDirectory, "Assets");
            Context.SetPreferencesFolder(dataDirectory == null ? null : Path.Combine(dataDirectory, "shared_prefs"));
            if (dataDirectory != null)
            {
                // The personal folder is the app's files folder, as on Android (here .NET takes it
                // for the documents folder).
                System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateDirectory(Path.Combine(dataDirectory, "files")).FullName);
                Android.OS.Environment.ExternalStorageDirectory = Path.Combine(dataDirectory, "sdcard");
            }
        }

        /// <summary>
        /// The entry name of an app resource id (e.g. "login_button"), or null when the app has
        /// no resource of that id.
        /// </summary>
        public static string ResourceName(int id) => Context.AppResources.GetEntryName(id);
    }
}

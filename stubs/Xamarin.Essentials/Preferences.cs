// Stand-in for Xamarin.Essentials' Preferences and VersionTracking: the values are kept in files
// in the app's private folder, as Android keeps its shared preferences, so they survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        const string FileName = "preferences.json";

        public static string Get(string key, string defaultValue) => Read(FileName).TryGetValue(key, out var value) ? value : defaultValue;

        public static int Get(string key, int defaultValue) => Read(FileName).TryGetValue(key, out var value) ? int.Parse(value) : defaultValue;

        public static void Set(string key, string value) => Write(FileName, key, value);

        public static void Set(string key, int value) => Write(FileName, key, value.ToString());

        public static void Clear() => File.Delete(PathOf(FileName));

        internal static Dictionary<string, string> Read(string fileName)
        {
            string path = PathOf(fileName);
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        // Setting null removes the key, as Android's preferences do.
        internal static void Write(string fileName, string key, string value)
        {
            var values = Read(fileName);
            if (value == null)
                values.Remove(key);
            else
                values[key] = value;
            File.WriteAllText(PathOf(fileName), JsonSerializer.Serialize(values));
        }

        static string PathOf(string fileName) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);
    }

    public static class VersionTracking
    {
        const string FileName = "versiontracking.json";
        static bool? firstLaunchForCurrentVersion;

        // The version the host project declares, as Android's versionName: "1.0".
        public static string CurrentVersion => Assembly.GetEntryAssembly().GetName().Version.ToString(2);

        // True on the first start of this version, recorded apart from Preferences so that
        // Preferences.Clear does not forget it.
        public static bool IsFirstLaunchForCurrentVersion
        {
            get
            {
                if (firstLaunchForCurrentVersion == null)
                {
                    firstLaunchForCurrentVersion = !Preferences.Read(FileName).ContainsKey(CurrentVersion);
                    Preferences.Write(FileName, CurrentVersion, "launched");
                }
                return firstLaunchForCurrentVersion.Value;
            }
        }
    }
}

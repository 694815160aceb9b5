/*
 * Wraps the one private preferences file named by MyPayApplication.PreferencesFileName for bool,
 * string and int values. Each Read returns the stored value, or the given default when the key is
 * absent. Each Save opens an editor, puts one key and commits it. Every call looks the file up
 * again through GetPreferences, so callers only need a Context.
 */
using Android.Content;

namespace MyPay.AndroidApp.Helper
{
    /// <summary>
    /// Reads and writes single values in the app's preferences file; every write is committed
    /// before the call returns.
    /// </summary>
    public static class SharedPreferencesHelper
    {
        public static bool ReadBooleanValue(Context context, string key, bool defaultValue)
        {
            // defaultValue comes back only when no value is stored under key.
            return GetPreferences(context).GetBoolean(key, defaultValue);
        }

        public static void SaveBooleanValue(Context context, string key, bool value)
        {
            GetPreferences(context).Edit().PutBoolean(key, value).Commit();
        }

        public static string ReadStringValue(Context context, string key, string defaultValue)
        {
            return GetPreferences(context).GetString(key, defaultValue);
        }

        public static void SaveStringValue(Context context, string key, string value)
        {
            GetPreferences(context).Edit().PutString(key, value).Commit();
        }

        public static int ReadIntValue(Context context, string key, int defaultValue)
        {
            return GetPreferences(context).GetInt(key, defaultValue);
        }

        public static void SaveIntValue(Context context, string key, int value)
        {
            GetPreferences(context).Edit().PutInt(key, value).Commit();
        }

        private static ISharedPreferences GetPreferences(Context context)
        {
            // Every Read and Save goes through here, so all of them share one file and one mode.
            return context.GetSharedPreferences(MyPayApplication.PreferencesFileName, FileCreationMode.Private);
        }
    }
}

/*
 * Extension helpers for the Java bridge: Cast unwraps the value held in a JavaObjectWrapper, and
 * PutValue writes a fragment argument into a Bundle under its name.
 */
using Android.OS;
using Java.Lang;

namespace MyPay.AndroidApp.Helper
{
    public static class AndroidExtensions
    {
        public static T Cast<T>(this Object wrapper)
        {
            return (T)((JavaObjectWrapper)wrapper).Object;
        }

        public static void PutValue(this Bundle bundle, FragmentArgument argument)
        {
            var value = argument.ArgumentValue;

            // Only string and bool values are stored; null and any other type leave the bundle
            // unchanged.
            if (value is string)
            {
                bundle.PutString(argument.ArgumentName, value.ToString());
            }
            else if (value is bool)
            {
                bundle.PutBoolean(argument.ArgumentName, (bool)value);
            }
        }
    }
}

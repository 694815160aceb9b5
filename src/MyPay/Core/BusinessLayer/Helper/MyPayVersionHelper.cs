/*
 * Compares dotted version strings part by part as integers to decide whether the latest is newer
 * than the current one.
 */
namespace MyPay.Core.BusinessLayer.Helper
{
    public static class MyPayVersionHelper
    {
        /// <summary>
        /// Reports true only for a strictly newer latest version; equal versions fall through to
        /// false.
        /// </summary>
        public static bool IsUpdateAvailable(string latest, string current)
        {
            var splitLatest = latest.Split('.');
            var splitCurrent = current.Split('.');

            // Versions with different part counts are never compared, so "1.2" against "1.2.0"
            // gives false.
            if (splitLatest != null && splitCurrent != null && splitLatest.Length == splitCurrent.Length)
            {
                for (int i = 0; i < splitCurrent.Length; i++)
                {
                    int currentNum;
                    // Any part that is not an integer ends the comparison with false.
                    if (!int.TryParse(splitCurrent[i], out currentNum))
                    {
                        return false;
                    }
                    int latestNum;
                    if (!int.TryParse(splitLatest[i], out latestNum))
                    {
                        return false;
                    }

                    // The first differing part decides: latest "1.10.0" against current "1.9.3"
                    // returns true at the second part, since 9 < 10.
                    if (currentNum < latestNum) { return true; }
                    if (currentNum > latestNum) { return false; }
                }
            }

            return false;
        }
    }
}

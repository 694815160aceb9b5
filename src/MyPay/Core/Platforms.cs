/*
 * Thin platform helpers: console logging with a fixed "MyPay: " prefix, reading a whole file into
 * a byte array, and wrapping a path in a FileInfo.
 */
using System.IO;

namespace MyPay.Core
{
    public static class Platforms
    {
        private static readonly bool _enableLog = true;

        public static void Log(object message)
        {
            if (_enableLog)
            {
                System.Console.WriteLine("MyPay: " + message);
            }
        }

        public static byte[] GetDataFromFile(string fullFileName)
        {
            return File.ReadAllBytes(fullFileName);
        }

        public static FileInfo GetFileInfoFromFile(string fullFileName)
        {
            return new FileInfo(fullFileName);
        }
    }
}

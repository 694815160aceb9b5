/*
 * Holds a device's model, operating system, user code and id, plus a device code derived from the
 * id and a token. The five-argument constructor copies four values and computes DeviceCode through
 * GetDeviceCode. The empty constructor leaves every property null so each can be set afterwards.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MyPay.Common.Model.MFA
{
    public class Auth
    {
        public string DeviceModel { get; set; }
        public string OperatingSystem { get; set; }
        public string UserCode { get; set; }
        public string DeviceId { get; set; }
        public string DeviceCode { get; set; }

        public Auth()
        {
        }
        
        public Auth(string deviceModel, string operatingSystem, string userCode, string deviceId, string token)
        {
            DeviceModel = deviceModel;
            OperatingSystem = operatingSystem;
            UserCode = userCode;
            DeviceId = deviceId;
            // A null token is swapped for empty text, so the code then depends on deviceId alone.
            DeviceCode = GetDeviceCode(deviceId, token ?? string.Empty);
        }

        /// <summary>
        /// Joins token then deviceId in that order, UTF-8 encodes the result and returns the Base64
        /// text of its 20-byte SHA-1 hash, which is always 28 characters. The same pair always
        /// yields the same code, and swapping the two arguments changes it.
        /// </summary>
        public static string GetDeviceCode(string deviceId, string token)
        {
            var sha1 = new SHA1CryptoServiceProvider();
            byte[] source = Encoding.UTF8.GetBytes(token + deviceId);
            byte[] hash = sha1.ComputeHash(source);
            sha1.Clear();
            return Convert.ToBase64String(hash);
        }
    }
}

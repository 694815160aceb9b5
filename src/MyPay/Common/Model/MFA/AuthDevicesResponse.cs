/*
 * Describes one registered device: model, operating system, a Guid id and a long registration
 * timestamp.
 */
using System;

namespace MyPay.Common.Model.MFA
{
    public class AuthDevicesResponse
    {
        public string DeviceModel { get; set; }
        public string OperatingSystem { get; set; }
        public Guid SecureAuthId { get; set; }
        public long RegisteredDateUnixTimeStamp { get; set; }
    }
}

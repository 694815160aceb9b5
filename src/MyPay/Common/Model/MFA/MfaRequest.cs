/*
 * Flat request shape for multi-factor calls: fourteen string properties covering app, user,
 * device, server key, one-time password, status, browser, address and a code. Every property
 * defaults to null, and nothing here marks any of them as required.
 */
using System;

namespace MyPay.Common.Model.MFA
{
    public class MfaRequest
    {
        public string AppCode { get; set; }
        public string UserCode { get; set; }
        public string DeviceId { get; set; }
        public string DeviceCode { get; set; }
        public string DeviceModel { get; set; }
        public string OperatingSystem { get; set; }
        public string ServerKey { get; set; }
        public string Username { get; set; }
        public string OTP { get; set; }
        public string Status { get; set; }
        public string SecureAuthID { get; set; }
        public string Browser { get; set; }
        public string IPAddress { get; set; }
        public string Code { get; set; }
    }
}

/*
 * Serializable holder for a device's application type, name, handle, integer installation id and
 * platform string.
 */
using System;

namespace MyPay.Common.Model
{
    [Serializable]
    public class PushDeviceRegistration
    {
        public string ApplicationType { get; set; }
        public string DeviceName { get; set; }
        public string Handle { get; set; }
        public int InstallationId { get; set; }
        public string Platform { get; set; }
    }
}

using System;
using System.IO;
using Stubs.Device;
using Xunit;

namespace MyPay.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// The app starts from its launcher on the stand-in device: the terms first, then the
        /// login screen, whose own check answers an empty username; a later start on the same
        /// data goes straight to the login screen.
        /// </summary>
        [Fact]
        public void TheTermsComeFirstThenTheLogin()
        {
            var data = Path.Combine(Path.GetTempPath(), "mypay-device-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var device = new Device(data))
                {
                    Assert.StartsWith("TermOfUseStartActivity", device.Start());
                    Assert.StartsWith("TermOfUseContentActivity", device.Tap("tv_accept"));
                    var login = device.Tap("btnAccept");
                    Assert.StartsWith("LoginActivity", login);
                    Assert.Contains("Button login_button", login);
                    Assert.Contains("toast: Username is required", device.Tap("login_button"));
                }

                using (var device = new Device(data))
                {
                    Assert.StartsWith("LoginActivity", device.Start());
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}

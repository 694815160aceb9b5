/*
 * Tells Samsung devices from other devices, with None at zero.
 */
namespace MyPay.AndroidApp.Helper.Fingerprint
{
    public enum DeviceKind
    {
        None = 0,
        Samsung = 1,
        Other = 2,
    }
}

/*
 * Seven independent boolean flags describing a user's two-factor setup state; nothing here ties
 * any flag to another.
 */
namespace MyPay.Common.Model.MFA
{
    public class AuthSetup
    {
        public bool Requires2FA { get; set; }
        public bool HasRegisteredDevice { get; set; }
        public bool IsSetupRequired { get; set; }
        public bool IsFirstSetup { get; set; }
        public bool HasSetupSecurityQuestions { get; set; }
        public bool HasSetupAuthenticator { get; set; }
        public bool IsEmployee { get; set; }
    }
}

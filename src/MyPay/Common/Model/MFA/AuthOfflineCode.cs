/*
 * Pairs a user name with a time-based token string.
 */
namespace MyPay.Common.Model.MFA
{
    public class AuthOfflineCode
    {
        public string UserName { get; set; }
        public string TimeBasedToken { get; set; }
    }
}

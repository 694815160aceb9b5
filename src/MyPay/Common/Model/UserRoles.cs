/*
 * Numbers the user roles, with None at zero.
 */
namespace MyPay.Common.Model
{
    /// <summary>
    /// User roles.
    /// </summary>
    public enum UserRoles
    {
        None = 0,
        Main = 1,
        Guest = 2,
        RegisteredMainUserWithLoginRequired = 3
    }
}

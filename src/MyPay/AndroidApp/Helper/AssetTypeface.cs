namespace MyPay.AndroidApp.Helper
{
    /// <summary>
    /// Asset typeface types enum
    /// </summary>
    public enum AssetTypeface
    {
        /// <summary>
        /// Myriad pro regular typeface
        /// </summary>
        MyriadRegular,
        /// <summary>
        /// Myriad pro bold typeface
        /// </summary>
        MyriadBold,
    }
}

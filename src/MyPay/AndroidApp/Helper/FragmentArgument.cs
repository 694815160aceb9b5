namespace MyPay.AndroidApp.Helper
{
    /// <summary>
    /// One named argument for a fragment's arguments bundle; see AndroidExtensions.PutValue for
    /// the value types that are written.
    /// </summary>
    public class FragmentArgument
    {
        public string ArgumentName { get; set; }

        public object ArgumentValue { get; set; }
    }
}

namespace MyPay.AndroidApp.Helper
{
    /// <summary>
    /// Action bar drawer changed event handler
    /// </summary>
    /// <param name="s">Action bar drawer</param>
    /// <param name="e">Event arguments</param>
    public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}

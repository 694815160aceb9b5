using System;
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;

namespace MyPay.AndroidApp.Fragments
{
    /// <summary>
    /// Base of the screens HomeActivity shows. Title names the screen in the toolbar and the
    /// drawer; the dialogs, toasts and the keyboard go through the hosting BaseActivity.
    /// </summary>
    public class BaseFragment : Fragment
    {
        public string Title { get; set; }

        public BaseActivity BaseActivity
        {
            get { return Activity as BaseActivity; }
        }

        public MyPayApplication MyPayApplication
        {
            get { return BaseActivity.MyPayApplication; }
        }

        /// <summary>
        /// The toolbar of the hosting HomeActivity, or null under any other activity.
        /// </summary>
        public Toolbar MyPaySupportActionBar
        {
            get { return (Activity as HomeActivity)?.MyPaySupportActionBar; }
        }

        public override void OnStop()
        {
            RemoveMenuOnStop();
            base.OnStop();
        }

        /// <summary>
        /// Called when the screen becomes the current page of a pager; true when it changed.
        /// </summary>
        public virtual bool Update()
        {
            return false;
        }

        /// <summary>
        /// Shows the given menu in the toolbar in place of the one there, or none for null.
        /// </summary>
        protected virtual void SetupMenuForToolbar(int? menuResId)
        {
            if (MyPaySupportActionBar == null)
            {
                return;
            }

            MyPaySupportActionBar.Menu.Clear();
            if (menuResId.HasValue)
            {
                MyPaySupportActionBar.InflateMenu(menuResId.Value);
            }
        }

        protected virtual void RemoveMenuOnStop()
        {
            MyPaySupportActionBar?.Menu.Clear();
        }

        protected void ShowFragmentView(BaseFragment fragment, string menuTitle)
        {
            (Activity as HomeActivity)?.UpdateContentFragment(fragment, menuTitle);
        }

        protected void ShowProgressDialog(string message)
        {
            BaseActivity?.ShowProgressDialog(message);
        }

        protected void HideProgressDialog()
        {
            BaseActivity?.HideProgressDialog();
        }

        protected virtual bool HandleException(Exception ex, string message)
        {
            return BaseActivity?.HandleException(ex, message) ?? true;
        }

        /// <summary>
        /// Hides the progress dialog and lets the error pass without a word.
        /// </summary>
        protected bool HandleExceptionNoAlert(Exception ex, string message)
        {
            HideProgressDialog();
            return true;
        }

        protected void ShowAlertDialog(string message, EventHandler<DialogClickEventArgs> onOk = null)
        {
            BaseActivity.ShowAlertDialog(message, onOk);
        }

        protected void ShowAlertDialogWithTitle(string title, string message, EventHandler<DialogClickEventArgs> onOk)
        {
            BaseActivity.ShowAlertDialogWithTitle(title, message, onOk);
        }

        protected void ShowToastMessage(string message, View view = null)
        {
            BaseActivity.ShowToastMessage(message, view);
        }

        protected void HideKeyboard()
        {
            BaseActivity.HideKeyboard();
        }
    }
}

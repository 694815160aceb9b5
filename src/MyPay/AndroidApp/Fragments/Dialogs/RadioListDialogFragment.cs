/*
 * Builds a single-choice list dialog from a title, an item array and a checked index, taken from
 * the arguments bundle or from saved state. Item clicks and OK both go to the fragment with
 * HomeActivity's current tag, if that fragment implements IDialogInterfaceOnClickListener.
 */
using Android.OS;
using AndroidX.Fragment.App;
using Android.App;
using Android.Content;
using MyPay.Core;

namespace MyPay.AndroidApp.Fragments.Dialogs
{
    public class RadioListDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        string[] _items;
        int _checkedItem;
        string _title;

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            if (Arguments != null)
            {
                GetValuesFromBundle(Arguments);
            }
            else if (savedState != null)
            {
                GetValuesFromBundle(savedState);
            }

            IDialogInterfaceOnClickListener fragment = null;

            if(Activity != null)
            {
                fragment = Activity.SupportFragmentManager.FindFragmentByTag(
                HomeActivity.CurrentFragmentTag) as IDialogInterfaceOnClickListener;
            }

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);        
            builder.SetTitle(_title);
            // A checked index of -1, the default when none is given, starts with no item selected.
            builder.SetSingleChoiceItems(_items, _checkedItem, fragment);
            builder.SetPositiveButton("OK", fragment);            
            // Cancel has no listener and only closes the dialog.
            builder.SetNegativeButton("Cancel", (IDialogInterfaceOnClickListener)null);
            
            return builder.Create();
        }

        private void GetValuesFromBundle(Bundle bundle)
        {
            _title = bundle.GetString("DialogTitle");
            _checkedItem = bundle.GetInt("RadioCheckedItem", -1);
            _items = bundle.GetStringArray("RadioListItems");
        }
    }
}

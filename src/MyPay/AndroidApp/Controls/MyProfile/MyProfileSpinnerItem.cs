/*
 * Shows a choice field as a drop-down of combo option labels. ValueText must run before InitView,
 * because it collects the labels and the index of the current value. InitView binds them to the
 * spinner and selects that index without animation. A user selection is mapped from its label back
 * to the option's stored value and passed to the finish-input callback.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MyPay.Common.Model.HR;
using MyPay.Core;
using System.Collections.Generic;
using System.Linq;

namespace MyPay.AndroidApp.Controls.MyProfile
{
    internal class MyProfileSpinnerItem : MyProfileBaseItem, AdapterView.IOnItemSelectedListener
    {
        private List<string> _itemList;
        private int _checkedItemIndex;
        private bool _initialized;

        private Spinner _itemSpinner;

        public Spinner Spinner
        {
            get { return _itemSpinner; }
        }

        public MyProfileSpinnerItem(Context context, ControlViewModel controlViewModel, OnFinishInput callback)
            : base(context, controlViewModel, callback)
        {
        }

        public override void InitView()
        {
            base.InitView();
            _itemSpinner = FindViewById<Spinner>(Resource.Id.profile_spinner);

            if (string.IsNullOrEmpty(_controlViewModel.Value))
            {
                // With no current value, a blank entry is put first, so every option label moves
                // down one position in the list.
                _itemList.Insert(0, string.Empty);
            }

            var adapter = new ArrayAdapter<string>(_context, Resource.Layout.spinner_item, _itemList);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

            Spinner.Adapter = adapter;

            Spinner.SetPadding(0, Spinner.PaddingTop, 0, Spinner.PaddingBottom);

            // _initialized becomes true only after this call and the listener assignment, so
            // selections reported before then are not sent to the callback.
            Spinner.SetSelection(_checkedItemIndex, false);
            Spinner.OnItemSelectedListener = this;

            _initialized = true;
        }

        protected override void ValueText()
        {
            _itemList = _controlViewModel.Config.ComboOptions.Where(option => true)
                                                             .Select(option => option[1])
                                                             .ToList();

            _checkedItemIndex = _controlViewModel.IndexOfSelectedValue();
        }

        protected override void OnCreateLayout()
        {
            Inflate(_context, Resource.Layout.profile_spinnerLayout, this);
        }

        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            if (_initialized)
            {
                string selectedItem = Spinner.SelectedItem.ToString();
                // The blank entry matches no option, so choosing it sends an empty string;
                // duplicate labels resolve to the first option with that label.
                string newValue = _controlViewModel.Config //selected item
                                                 .ComboOptions
                                                 .Where(innerList => innerList[1] == selectedItem)
                                                 .Select(innerList => innerList[0])
                                                 .FirstOrDefault() ?? string.Empty;

                _finishInputCallback(this, newValue, newValue, _controlViewModel, false);
            }
        }

        public void OnNothingSelected(AdapterView parent)
        {
        }

        protected override View ViewToBeDisabled()
        {
            // The spinner is looked up here so it can be returned before InitView has set the
            // field.
            if (Spinner == null)
            {
                _itemSpinner = FindViewById<Spinner>(Resource.Id.profile_spinner);
            }

            return Spinner;
        }
    }
}

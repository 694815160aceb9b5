/*
 * Shows a choice field as a vertical set of radio buttons, one for each combo option label.
 * ValueText must run before InitView, because it collects the labels (the second entry of each
 * option) and the selected index. InitView then builds one button per label, using the label's
 * index as the button's Id, and checks the button at the selected index. When the user checks a
 * button, its label is mapped back to the option's first entry and sent to the finish-input
 * callback.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MyPay.Common.Model.HR;
using MyPay.Core;
using System.Linq;

namespace MyPay.AndroidApp.Controls.MyProfile
{
    internal class MyProfileRadioGroupItem : MyProfileBaseItem, RadioGroup.IOnCheckedChangeListener
    {
        private string[] _choiceItems;
        private int _checkedItemIndex;
        private bool _initialized;

        private RadioGroup _itemRadioGroup;

        public RadioGroup RadioGroup
        {
            get { return _itemRadioGroup; }
        }

        public MyProfileRadioGroupItem(Context context, ControlViewModel model, OnFinishInput callback)
            : base(context, model, callback)
        {
        }

        public override void InitView()
        {
            base.InitView();
            _itemRadioGroup = FindViewById<RadioGroup>(Resource.Id.profile_item_radioGroup);
            RadioGroup.Visibility = ViewStates.Visible;
            RadioGroup.Orientation = Orientation.Vertical;

            ViewGroup.LayoutParams containerLayoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            for (int i = 0; i < _choiceItems.Count(); i++)
            {
                RadioButton button = new RadioButton(_context);
                button.Text = _choiceItems[i];
                // Using the index as the Id lets FindViewById(_checkedItemIndex) find the
                // preselected button; if no button has that Id, none is checked.
                button.Id = i;
                button.LayoutParameters = containerLayoutParams;
                button.Background = ContextCompat.GetDrawable(_context, Resource.Drawable.profile_radioSelector);
                RadioGroup.AddView(button);
            }

            // The listener is attached before the initial check, but _initialized is still false
            // at that point, so preselecting a button does not report a change.
            RadioGroup.SetOnCheckedChangeListener(this);

            RadioButton checkedButton = RadioGroup.FindViewById<RadioButton>(_checkedItemIndex);
            if (checkedButton != null)
            {
                checkedButton.Checked = true;
            }
            _initialized = true;
        }

        protected override void ValueText()
        {
            _choiceItems = _controlViewModel.Config.ComboOptions.Where(option => true)
                                                                .Select(option => option[1])
                                                                .ToArray();

            _checkedItemIndex = _controlViewModel.IndexOfSelectedValue();
        }

        protected override void OnCreateLayout()
        {
            Inflate(_context, Resource.Layout.profile_radioGroupLayout, this);
        }

        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            if (_initialized)
            {
                RadioButton radioButton = RadioGroup.FindViewById<RadioButton>(checkedId);
                if (radioButton.Checked)
                {
                    string selectedItem = radioButton.Text; //selected item
                    // Labels are matched exactly and the first matching option wins, and no match
                    // gives an empty string. For options [["M","Male"],["F","Female"]], checking
                    // "Female" sends "F".
                    string newValue = _controlViewModel.Config
                                                     .ComboOptions
                                                     .Where(innerList => innerList[1] == selectedItem)
                                                     .Select(innerList => innerList[0])
                                                     .FirstOrDefault() ?? string.Empty;

                    _finishInputCallback(this, newValue, newValue, _controlViewModel, false);
                }
            }
        }

        protected override View ViewToBeDisabled()
        {
            // The group is looked up here when InitView has not yet set the field, so a view can
            // still be returned.
            if (RadioGroup == null)
            {
                _itemRadioGroup = FindViewById<RadioGroup>(Resource.Id.profile_item_radioGroup);
            }

            return RadioGroup;
        }
    }
}

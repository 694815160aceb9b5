/*
 * Shows a yes/no field as a switch in place of the text box. The stored value is parsed as a
 * boolean. Each change of the switch, whether made directly or through OnClickListener flipping
 * it, sends "true" or "false" to the finish-input callback.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using MyPay.Common.Model.HR;
using System;

namespace MyPay.AndroidApp.Controls.MyProfile
{
    internal class MyProfileToggleItem : MyProfileBaseItem, CompoundButton.IOnCheckedChangeListener
    {
        public MyProfileToggleItem(Context context, ControlViewModel model, OnFinishInput callback)
            : base(context, model, callback)
        {
        }

        #region Methods

        public override void InitView()
        {
            base.InitView();
            Switch.Visibility = ViewStates.Visible;
            EditTextValue.Visibility = ViewStates.Gone;

            // A value that is empty or not a boolean leaves result false, so the switch starts
            // off; it is set before the listener is attached, so this causes no callback.
            bool.TryParse(_controlViewModel.Value, out var result);
            Switch.Checked = result;
            Switch.SetOnCheckedChangeListener(this);
        }

        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            _finishInputCallback(this, isChecked.ToString().ToLower(), isChecked.ToString().ToLower(), _controlViewModel, false);
        }

        public override void OnClickListener(MyProfileBaseItem view, OnFinishInput callback)
        {
            Switch.Checked = !Switch.Checked;
        }

        #endregion

        #region Property Trigger

        protected override void OnCreateLayout()
        {
            Inflate(_context, Resource.Layout.profile_inputTextLayout, this);
        }

        protected override View ViewToBeDisabled()
        {
            return Switch;
        }

        #endregion
    }
}

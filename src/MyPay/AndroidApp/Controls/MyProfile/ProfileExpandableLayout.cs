/*
 * Builds the editable profile form inside a root view and keeps track of what the user changes.
 * Each group from EditProfileDataHelper becomes an ExpandableLayout whose children are field items
 * chosen by control type, and nested groups are built recursively. Every field item reports edits
 * through DisplayAndUpdateModel. That method checks free-text values, records changed values in
 * SaveViewModel keyed by data source id, and raises OnDataChange. Fields that fail the check are
 * kept in an error list that OnSaveButtonPressed consults.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model.HR;
using MyPay.Core;
using System;
using System.Collections.Generic;

namespace MyPay.AndroidApp.Controls.MyProfile
{
    internal class ProfileExpandableLayout
    {
        private const int INPUT_TEXT_ITEM = 0;
        private const int COMBOBOX_ITEM = 1;
        private const int CHECKBOX_ITEM = 2;
        private const int RADIO_GROUP_ITEM = 3;
        private const int DATE_PICKER_ITEM = 4;
        private const int TIME_PICKER_ITEM = 5;
        private const int GROUP_ITEM = 6;

        private EditProfileDataHelper _helper;
        private ViewGroup _rootView;
        private ScrollView _scrollView;
        private Context _context;

        /// <summary>
        /// Holds the text fields whose last submitted value failed validation; a field is added
        /// once and removed when a valid value is submitted.
        /// </summary>
        private IList<MyProfileBaseItem> _listErrorField = new List<MyProfileBaseItem>();
        public SaveViewModel SaveViewModel
        {
            get { return _saveViewModel; }
            set { _saveViewModel = value; }
        }
        /// <summary>
        /// Collects one ValueModel per changed data source id; HasChange reads this object, so
        /// assigning SaveViewModel replaces what counts as a change.
        /// </summary>
        private SaveViewModel _saveViewModel = new SaveViewModel();
        public event OnDataChangeEventHandler OnDataChange;

        public class OnProfileDataChangeEvent : EventArgs
        {
            public bool HasChange { get; private set; }
            public OnProfileDataChangeEvent(Func<bool> hasChange)
            {
                // The function is called once here, so HasChange is a snapshot taken when the
                // event is raised.
                HasChange = hasChange();
            }
        }
        public delegate void OnDataChangeEventHandler(object sender, OnProfileDataChangeEvent e);

        public ProfileExpandableLayout(Context context, EditProfileDataHelper helper, ViewGroup rootView, ScrollView scrollView)
        {
            _helper = helper;
            _rootView = rootView;
            _scrollView = scrollView;
            _context = context;
            InitializeLayout();
        }

        private void InitializeLayout()
        {
            if (_helper.GetGroupCount() > 0)
            {
                foreach (ControlViewModel groupModel in _helper.GetAllGroup())
                {
                    CustomControls.ExpandableLayout layout = new CustomControls.ExpandableLayout(_context);
                    View view = CreateExpandableLayout(groupModel);
                    _rootView.AddView(view);
                }
            }
        }

        //recursive function to create view
        private View CreateExpandableLayout(ControlViewModel groupControl, bool isInsideAnotherGroup = false)
        {
            var expandable = new CustomControls.ExpandableLayout(_context, groupControl.Label);
            expandable.ContentLayout.SetPadding(0, 0, 0, 30);

            // A control without children is not wrapped in an ExpandableLayout; the field item is
            // returned directly.
            if (groupControl.Controls != null)
            {
                foreach (ControlViewModel model in groupControl.Controls)
                {
                    View view = GetCorrectChildView(model);
                    expandable.ContentLayout.AddView(view);
                }
            }
            else
            {
                return GetCorrectChildView(groupControl); //if it is not a group
            }

            // Nested groups lose the divider line. After a nested group expands, its parent is
            // reset to full width and wrapped height and laid out again, so it is measured around
            // the new content.
            if (isInsideAnotherGroup)
            {
                expandable.RemoveLine();
                expandable.OnExpandingAnimationEndEvent += GroupOnExpandingAnimationEndEvent;
            }
            return expandable;
        }

        private void GroupOnExpandingAnimationEndEvent(object sender, CustomControls.ExpandableLayout.OnAnimationEndEvent e)
        {
            var expandable = sender as CustomControls.ExpandableLayout;
            if (expandable == null)
            {
                return;
            }

            View view = expandable.Parent as ViewGroup;
            view.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            view.RequestLayout();
        }

        private int GetChildType(ControlViewModel data)
        {
            switch (data.ControlType)
            {
                case "Text Field":
                case "Text Area":
                    return INPUT_TEXT_ITEM;
                case "Combobox":
                    return COMBOBOX_ITEM;
                case "Checkbox":
                    return CHECKBOX_ITEM;
                case "Date Picker":
                    return DATE_PICKER_ITEM;
                case "Radio Group":
                    int checkItemLimit = 3;
                    // Radio groups with up to three options show as radio buttons and longer ones
                    // as a drop-down: 3 options give RADIO_GROUP_ITEM, 4 give COMBOBOX_ITEM. The
                    // ControlType stays "Radio Group" either way.
                    return data.Config.ComboOptions.Count <= checkItemLimit ? RADIO_GROUP_ITEM : COMBOBOX_ITEM;
                case "Time Picker":
                    return TIME_PICKER_ITEM;
                case "Group":
                    return GROUP_ITEM;
                // Matching is exact and case-sensitive; any other type, including "Hyperlink",
                // becomes a text input item.
                default:
                    return INPUT_TEXT_ITEM;
            }
        }

        private View GetCorrectChildView(ControlViewModel data)
        {
            MyProfileBaseItem returnView = null;

            switch (GetChildType(data))
            {
                case INPUT_TEXT_ITEM:
                    // Only text inputs are given OnTextChange, so only they report a change on
                    // each text edit.
                    returnView = new MyProfileInputTextItem(_context, data, DisplayAndUpdateModel, OnTextChange);
                    break;
                case COMBOBOX_ITEM:
                    returnView = new MyProfileSpinnerItem(_context, data, DisplayAndUpdateModel);
                    break;
                case RADIO_GROUP_ITEM:
                    returnView = new MyProfileRadioGroupItem(_context, data, DisplayAndUpdateModel);
                    break;
                case DATE_PICKER_ITEM:
                    returnView = new MyProfileDatePickerItem(_context, data, DisplayAndUpdateModel);
                    break;
                case TIME_PICKER_ITEM:
                    returnView = new MyProfileTimePickerItem(_context, data, DisplayAndUpdateModel);
                    break;
                case CHECKBOX_ITEM:
                    returnView = new MyProfileToggleItem(_context, data, DisplayAndUpdateModel);
                    break;
                case GROUP_ITEM:
                    // Groups return the nested layout and skip InitView; every other value
                    // GetChildType returns has a case above, so returnView is set before InitView.
                    return CreateExpandableLayout(data, true);
            }

            returnView.InitView();
            return returnView;
        }

        private void OnTextChange()
        {
            if (OnDataChange == null)
            {
                return;
            }

            // Text edits report a change as true before any validation or model update.
            var args = new OnProfileDataChangeEvent(() => { return true; });
            OnDataChange?.Invoke(this, args);
        }

        private void DisplayAndUpdateModel(MyProfileBaseItem clickedView, string newValue, string newDisplayValue, ControlViewModel model, bool isFocusEvent)
        {
            // Choice controls store their value as it is, with no validation and no error display.
            if (model.ControlType.Equals("Checkbox", StringComparison.OrdinalIgnoreCase) ||
                model.ControlType.Equals("Combobox", StringComparison.OrdinalIgnoreCase) ||
                model.ControlType.Equals("Radio Group", StringComparison.OrdinalIgnoreCase))
            {
                UpdateViewModel(model, newValue);
            }
            else
            {
                // Only text input items show the message; for other types, such as date or time
                // pickers, a rejected value leaves the display unchanged. The parent is re-laid
                // out with wrap-content height so the error row gets room.
                Action<string> invalidCallback = message =>
                {
                    if (clickedView is MyProfileInputTextItem)
                    {
                        MyProfileInputTextItem inputTextItem = clickedView as MyProfileInputTextItem;
                        inputTextItem.ErrorLayout.Visibility = ViewStates.Visible;
                        inputTextItem.ErrorText.Text = message;

                        var viewGroup = clickedView.Parent as ViewGroup;
                        viewGroup.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                        viewGroup.RequestLayout();

                        if (isFocusEvent)
                        {
                            // Posted so the scroll runs after the layout change above has taken
                            // effect. Top is within the field's own section, so the tops of the
                            // sections around it are added up to the scroll view.
                            _scrollView.Post(new Action(delegate ()
                            {
                                // If the field's Top is 40 and its section's Top is 300, and the
                                // section's parent is the scroll view, the loop adds 40 + 300 and
                                // scrolls to 340.
                                var top = 0;
                                for (var view = (View)clickedView; view != null && view != _scrollView; view = view.Parent as View)
                                {
                                    top += view.Top;
                                }
                                _scrollView.SmoothScrollTo(0, top);
                            }));
                        }

                        if (!_listErrorField.Contains(clickedView))
                        {
                            _listErrorField.Add(clickedView);
                        }
                    }
                };

                // The value is checked against ValueType and Mandatory; any message passed to
                // invalidCallback is what appears under the field.
                var correctValue = newValue.IsCorrectControlValue(model.ValueType, model.Mandatory, invalidCallback);
                if (correctValue)
                {
                    if (clickedView is MyProfileInputTextItem)
                    {
                        ((MyProfileInputTextItem)clickedView).ErrorLayout.Visibility = ViewStates.Gone;

                        if (_listErrorField.Contains(clickedView))
                        {
                            _listErrorField.Remove(clickedView);
                        }
                    }

                    // The text box is rewritten only when the stored value changed; for a text
                    // input this raises TextChanged again, which calls OnTextChange.
                    if (UpdateViewModel(model, newValue))
                    {
                        //Update EditText Text
                        clickedView.EditTextValue.Text = newDisplayValue;
                    }
                }
            }

            if (OnDataChange == null)
            {
                return;
            }
            // Raised after every submission, valid or not, with HasChange evaluated at this point.
            var args = new OnProfileDataChangeEvent(HasChange);
            OnDataChange?.Invoke(this, args);
        }

        private bool UpdateViewModel(ControlViewModel controlViewModel, string newValue)
        {
            // update model
            if (controlViewModel.Value != newValue)
            {
                if (_saveViewModel.formValues == null)
                {
                    _saveViewModel.formValues = new List<ValueModel>();
                }

                var valueModel = default(ValueModel);

                // An existing entry for the same DatasourceId is reused, so repeated edits to one
                // field leave one entry holding the latest value.
                foreach (ValueModel value in _saveViewModel.formValues)
                {
                    if (value.dId == controlViewModel.DatasourceId)
                    {
                        valueModel = value;
                        break;
                    }
                }

                if (valueModel == null)
                {
                    valueModel = new ValueModel();
                    valueModel.dId = controlViewModel.DatasourceId;
                    _saveViewModel.formValues.Add(valueModel);
                }

                valueModel.value = newValue;
                // The model keeps the latest value, so later comparisons are made against it.
                // Editing "A" to "B" adds an entry, and editing back to "A" updates that entry to
                // "A", which still counts as a change.
                controlViewModel.Value = newValue;
                return true;
            }

            return false;
        }

        public bool HasChange()
        {
            if (_saveViewModel.formValues == null)
            {
                return false;
            }
            // Any recorded entry counts, whatever its value.
            return _saveViewModel.formValues.Count > 0;
        }

        public void OnSaveButtonPressed(Action<bool> callback)
        {
            // Save is refused while any text field holds a rejected value; other changes are not
            // checked here.
            if (_listErrorField.Count > 0)
            {
                callback(false);
                return;
            }
            callback(true);
        }
    }
}

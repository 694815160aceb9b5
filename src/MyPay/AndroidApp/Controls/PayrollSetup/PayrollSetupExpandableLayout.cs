/*
 * Builds a read-only payroll setup screen into a given root view, all from the constructor. It
 * adds expandable sections in a fixed order: payroll details, then bank accounts. Country code
 * "NZ" then adds payroll giving and KiwiSaver, "OZ" adds workplace giving and superannuation, and
 * any other code adds nothing more. Payroll detail rows reuse the profile row classes, each
 * disabled. A section with no data shows a single message item instead, and money is formatted as
 * currency with one shared NumberFormatInfo.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using MyPay.AndroidApp.Controls.MyProfile;
using MyPay.AndroidApp.CustomControls;
using MyPay.AndroidApp.Helper;
using MyPay.Common.Model.HR;
using MyPay.Core.BusinessLayer.Helper;
using MyPay.Core.BusinessLayer.Model.PayrollSetup;
using MyPay.Core;
using System.Collections.Generic;
using System;
using System.Globalization;

namespace MyPay.AndroidApp.Controls.PayrollSetup
{
    public class PayrollSetupExpandableLayout
    {
        #region properties

        /// <summary>
        /// These row-kind codes are used only between GetChildType and GetCorrectChildView.
        /// </summary>
        private const int INPUT_TEXT_ITEM = 0;
        private const int COMBOBOX_ITEM = 1;
        private const int CHECKBOX_ITEM = 2;
        private const int RADIO_GROUP_ITEM = 3;
        private const int DATE_PICKER_ITEM = 4;
        private const int TIME_PICKER_ITEM = 5;
        private const int GROUP_ITEM = 6;

        private EditProfileDataHelper _helper;
        private ViewGroup _rootView;
        private Context _context;
        private string _currentCountry;
        private IList<AccountBankDetailsModel> _listAccountBank;
        private IList<GivingDetailsModel> _listGivingDetails;
        private KiwiSaverDetailsModel _kiwiSaverDetails;
        private SuperannuationDetailsModel _superannuationDetails;

        /// <summary>
        /// Every "C" currency format in this class uses this one format.
        /// </summary>
        readonly NumberFormatInfo _moneyFormat = FormatHelper.GetMoneyFormat();

        #endregion

        #region constructors
        public PayrollSetupExpandableLayout(Context context, EditProfileDataHelper helper, ViewGroup rootView, string currentCountry, IList<AccountBankDetailsModel> listAccountBank, IList<GivingDetailsModel> listGivingDetails, KiwiSaverDetailsModel kiwiSaverDetails, SuperannuationDetailsModel superannuationDetails)
        {
            _helper = helper;
            _rootView = rootView;
            _context = context;
            _currentCountry = currentCountry;
            _listAccountBank = listAccountBank;
            _listGivingDetails = listGivingDetails;
            _kiwiSaverDetails = kiwiSaverDetails;
            _superannuationDetails = superannuationDetails;
            // All sections are added to the root view here, so building twice on the same root
            // adds every section twice.
            InitializeLayout();
        }
        #endregion

        private void InitializeLayout()
        {
            //Payroll detail group
            if (_helper.IsNullValue()) _rootView.AddView(CreatePayrollDetailGroup(null));
            else
            {
                IList<ControlViewModel> listItemForPayrollDetail = _helper.GetAllGroup();
                _rootView.AddView(CreatePayrollDetailGroup(listItemForPayrollDetail));
            }

            //Bank account detail group
            _rootView.AddView(CreateBankAccoutDetailGroup());

            // The country match is exact and case-sensitive.
            if (_currentCountry.Equals("NZ"))
            {
                ExpandableLayout payrollGivingDetailLayout = new ExpandableLayout(_context, "PAYROLL GIVING DETAILS");
                // A null or empty giving list gets the message item.
                if (_listGivingDetails.IsNotNullValue() && _listGivingDetails.Count != 0)
                {
                    // The 30-pixel bottom padding is added only when real rows follow.
                    payrollGivingDetailLayout.ContentLayout.SetPadding(0, 0, 0, 30);
                    payrollGivingDetailLayout.ContentLayout.AddView(CreatePayrollGivingDetailGroup());
                }
                else payrollGivingDetailLayout.ContentLayout.AddView(ErrorBaseItem("You have no payroll giving setup."));
                _rootView.AddView(payrollGivingDetailLayout);

                // The KiwiSaver section is always added for "NZ"; it holds its own message when
                // there is no membership.
                _rootView.AddView(CreateKiwisaverDetailGroup());
            }
            else if (_currentCountry.Equals("OZ"))
            {
                ExpandableLayout workPlaceGivingDetailLayout = new ExpandableLayout(_context, "WORKPLACE GIVING DETAILS");
                if (_listGivingDetails.IsNotNullValue() && _listGivingDetails.Count != 0)
                {
                    workPlaceGivingDetailLayout.ContentLayout.SetPadding(0, 0, 0, 30);
                    workPlaceGivingDetailLayout.ContentLayout.AddView(CreatePayrollGivingDetailGroup());
                }
                else workPlaceGivingDetailLayout.ContentLayout.AddView(ErrorBaseItem("You have no workplace giving setup."));
                _rootView.AddView(workPlaceGivingDetailLayout);

                _rootView.AddView(CreateSuperannuationDetailGroup());
            }
        }

        #region group detail view setup

        /// <summary>
        /// Create the bank account detail group
        /// </summary>
        private View CreateBankAccoutDetailGroup()
        {
            ExpandableLayout bankAccountLayout = new ExpandableLayout(_context, "BANK ACCOUNT DETAILS");
            LinearLayout bankAccountGroup = new LinearLayout(_context) { Orientation = Orientation.Vertical };
            if (_listAccountBank.IsNotNullValue() && _listAccountBank.Count != 0)
            {
                int indexView = 0;
                foreach (AccountBankDetailsModel item in _listAccountBank)
                {
                    View itemView = LayoutInflater.FromContext(_context).Inflate(Resource.Layout.payroll_setup_bank_account_item_unselected, null);
                    itemView.FindViewById<TextView>(Resource.Id.txt_PayrollSetupBankAccountNumber).Text = item.BankAccountNumber;
                    // The three parts are joined with no separator: "A", "B" and "C" show as
                    // "ABC".
                    itemView.FindViewById<TextView>(Resource.Id.txt_PayrollSetupBankAccountInfo).Text = item.Particulars + item.Code + item.Reference;
                    // Direct-credit balance accounts show the word "Balance"; other accounts show
                    // DcAmount as currency.
                    if(item.IsDirectCreditBalance) itemView.FindViewById<TextView>(Resource.Id.txt_PayrollSetupBankAccountBalanceInfo).Text = "Balance";
                    else itemView.FindViewById<TextView>(Resource.Id.txt_PayrollSetupBankAccountBalanceInfo).Text = Convert.ToDecimal(item.DcAmount).ToString("C", _moneyFormat);
                    // Only the last row hides its separator. With three accounts, index 2 equals 3
                    // - 1. Invisible keeps the space the separator took.
                    if (indexView == _listAccountBank.Count - 1) itemView.FindViewById<View>(Resource.Id.bankAccountUnselectedSeparator).Visibility = ViewStates.Invisible;
                    bankAccountGroup.AddView(itemView);
                    indexView++;
                }

                bankAccountLayout.ContentLayout.AddView(bankAccountGroup);
            }
            else bankAccountLayout.ContentLayout.AddView(ErrorBaseItem("You have no bank account setup."));

            return bankAccountLayout;
        }

        /// <summary>
        /// Create the payroll giving detail group
        /// </summary>
        private View CreatePayrollGivingDetailGroup()
        {
            LinearLayout payrollGivingDetailGroup = new LinearLayout(_context) { Orientation = Orientation.Vertical };
            // This is called only after the caller has checked that the list is non-null and
            // non-empty.
            foreach (GivingDetailsModel item in _listGivingDetails)
            {
                payrollGivingDetailGroup.AddView(BaseItem(item.Name, Convert.ToDecimal(item.Amount).ToString("C", _moneyFormat)));
            }

            return payrollGivingDetailGroup;
        }

        /// <summary>
        /// Create the kiwisaver detail group
        /// </summary>
        private View CreateKiwisaverDetailGroup()
        {
            ExpandableLayout kiwisaverTitleLayout = new ExpandableLayout(_context, "KIWISAVER DETAILS");
            LinearLayout kiwisaverDetailGroup = new LinearLayout(_context) { Orientation = Orientation.Vertical };
            // Percentages are shown only for a member; a null model or a non-member gets the
            // message.
            if (_kiwiSaverDetails.IsNotNullValue() && _kiwiSaverDetails.IsKiwiSaverMember)
            {
                kiwisaverDetailGroup.AddView(BaseItem("Employee Percentage", _kiwiSaverDetails.EmployeePercentage + "%"));
                kiwisaverDetailGroup.AddView(BaseItem("Employer Percentage", _kiwiSaverDetails.EmployerPercentage + "%"));

                kiwisaverTitleLayout.ContentLayout.AddView(kiwisaverDetailGroup);
            }
            else if (_kiwiSaverDetails.IsNullValue() || !_kiwiSaverDetails.IsKiwiSaverMember) kiwisaverTitleLayout.ContentLayout.AddView(ErrorBaseItem("You are currently not a KiwiSaver member."));

            return kiwisaverTitleLayout;
        }

        /// <summary>
        /// Create the superannuation detail group
        /// </summary>
        private View CreateSuperannuationDetailGroup()
        {
            ExpandableLayout superannuationDetailLayout = new ExpandableLayout(_context, "SUPERANNUATION DETAILS");
            LinearLayout superannuationDetailGroup = new LinearLayout(_context) { Orientation = Orientation.Vertical };
            if (_superannuationDetails.IsNotNullValue())
            {
                superannuationDetailGroup.AddView(BaseItem("Fund Name", _superannuationDetails.FundName));
                superannuationDetailGroup.AddView(BaseItem("Member Number", _superannuationDetails.MemberNumber));
                superannuationDetailGroup.AddView(BaseItem("Plan Number", _superannuationDetails.PlanNumber));
                // This title triggers the special case in BaseItem. A percentage of 10 shows as
                // "Superannuation Guarantee 10%" in the title, and the value column is hidden.
                superannuationDetailGroup.AddView(BaseItem("Superannuation Guarantee", _superannuationDetails.GuaranteedPercentage + "%"));

                superannuationDetailLayout.ContentLayout.AddView(superannuationDetailGroup);
            }
            else superannuationDetailLayout.ContentLayout.AddView(ErrorBaseItem("You have no superannuation setup."));

            return superannuationDetailLayout;
        }

        /// <summary>
        /// Create the payroll detail group
        /// </summary>
        private View CreatePayrollDetailGroup(IList<ControlViewModel> listItemForPayrollDetail)
        {
            ExpandableLayout payrollDetailLayout = new ExpandableLayout(_context, "PAYROLL DETAILS");
            if (listItemForPayrollDetail.IsNotNullValue())
            {
                payrollDetailLayout.ContentLayout.SetPadding(0, 0, 0, 30);
                foreach (ControlViewModel item in listItemForPayrollDetail)
                {
                    // "Group" entries are skipped, so GetCorrectChildView never receives
                    // GROUP_ITEM from here.
                    if (!item.ControlType.Equals("Group"))
                    {
                        // This overwrites Value on the model itself, so the helper's list keeps
                        // the formatted text.
                        item.Value = ConvertValueByValueType(item.Value, item.ValueType);
                        View childView = GetCorrectChildView(item);
                        payrollDetailLayout.ContentLayout.AddView(childView);
                    }
                }
            }
            else payrollDetailLayout.ContentLayout.AddView(ErrorBaseItem("You do not have access to view your payroll details."));

            return payrollDetailLayout;
        }

        /// <summary>
        /// Public method for create name item with value item for group detail
        /// </summary>
        /// <param name="titleItem">displayed name</param>
        /// <param name="valueItem">displayed value</param>
        /// <returns></returns>
        private View BaseItem(string titleItem, string valueItem)
        {
            View itemView = LayoutInflater.FromContext(_context).Inflate(Resource.Layout.payroll_setup_detail_item, null);
            // The special case matches the exact title text.
            if (titleItem.Equals("Superannuation Guarantee"))
            {
                itemView.FindViewById<TextView>(Resource.Id.txt_PayrollSetupTitleDetailItem).Text = titleItem + " " + valueItem;
                itemView.FindViewById<TextView>(Resource.Id.txt_PayrollSetupValueDetailItem).Visibility = ViewStates.Invisible;
            }
            else
            {
                itemView.FindViewById<TextView>(Resource.Id.txt_PayrollSetupTitleDetailItem).Text = titleItem;
                itemView.FindViewById<TextView>(Resource.Id.txt_PayrollSetupValueDetailItem).Text = valueItem;
            }

            return itemView;
        }

        /// <summary>
        /// Public method to create layout for error item
        /// </summary>
        /// <param name="messageError">message error string</param>
        private View ErrorBaseItem(string messageError)
        {
            // The message row is wrapped in its own vertical LinearLayout.
            LinearLayout errorLayout = new LinearLayout(_context) { Orientation = Orientation.Vertical };
            View itemView = LayoutInflater.FromContext(_context).Inflate(Resource.Layout.payroll_setup_error_item, null);
            itemView.FindViewById<TextView>(Resource.Id.txt_PayrollSetupErrorItem).Text = messageError;
            errorLayout.AddView(itemView);

            return errorLayout;
        }

        #endregion

        #region convert value by value type methods

        /// <summary>
        /// Convert value value base on value type
        /// </summary>
        /// <param name="value">value string</param>
        /// <param name="valueType">type fo value</param>
        private string ConvertValueByValueType(string value, string valueType)
        {
            string result = value;
            // Type names must match exactly. Value "12.5" of type "Percentage" becomes "12.5%".
            // "Rate (5dp)" prefixes "$" with no rounding, so "1.23456" becomes "$1.23456". Any
            // other type returns the value unchanged.
            if (valueType.Equals("Percentage")) result = value + "%";
            else if (valueType.Equals("Money")) result = Convert.ToDecimal(value).ToString("C", _moneyFormat);
            else if (valueType.Equals("Rate (5dp)")) result = "$" + value;

            return result;
        }

        #endregion

        #region get correct child view methods

        /// <summary>
        /// Determines which child of type should be created for filling the parent view.
        /// </summary>
        /// <returns>The child type.</returns>
        /// <param name="data">data for choosing correct child by type.</param>
        private int GetChildType(ControlViewModel data)
        {
            // Unrecognised control types fall through to a text input row.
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
                    // A radio group with up to three options shows as radio buttons; four or more
                    // become a combobox. ComboOptions must be non-null here.
                    if (data.Config.ComboOptions.Count <= 3) return RADIO_GROUP_ITEM;
                    else return COMBOBOX_ITEM;
                case "Time Picker":
                    return TIME_PICKER_ITEM;
                case "Group":
                    return GROUP_ITEM;
                default:
                    return INPUT_TEXT_ITEM;
            }
        }

        /// <summary>
        /// Returns correct view for inflating a parenting layout view.
        /// </summary>
        /// <returns>The correct child view.</returns>
        /// <param name="data">The data item for the child view.</param>
        private View GetCorrectChildView(ControlViewModel data)
        {
            // Every row gets a null callback and is disabled, because this screen only displays
            // values.
            MyProfileBaseItem child = null;
            switch (GetChildType(data))
            {
                case INPUT_TEXT_ITEM:
                    child = new MyProfileInputTextItem(_context, data, null, null);
                    child.Enabled = false;
                    break;
                case COMBOBOX_ITEM:
                    child = new MyProfileSpinnerItem(_context, data, null);
                    child.Enabled = false;
                    break;
                case RADIO_GROUP_ITEM:
                    child = new MyProfileRadioGroupItem(_context, data, null);
                    child.Enabled = false;
                    break;
                case DATE_PICKER_ITEM:
                    child = new MyProfileDatePickerItem(_context, data, null);
                    child.Enabled = false;
                    break;
                case TIME_PICKER_ITEM:
                    child = new MyProfileTimePickerItem(_context, data, null);
                    child.Enabled = false;
                    break;
                case CHECKBOX_ITEM:
                    child = new MyProfileToggleItem(_context, data, null);
                    child.Enabled = false;
                    break;
                case GROUP_ITEM:
                    break;
            }

            // InitView runs after Enabled is set. Its own read-only locking still applies when the
            // model or the reportee screen is read-only.
            child.InitView();

            return child;
        }

        #endregion

    }
}

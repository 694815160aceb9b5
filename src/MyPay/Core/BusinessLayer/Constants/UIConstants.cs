/*
 * Central store of user-facing text: a terms-of-use HTML page, alert, prompt, picker, validation
 * and error messages, and a few integer limits, most of them compile-time constants. Some strings
 * are fragments or format patterns that callers must finish, either by appending a value or by
 * passing arguments to string.Format. Three static methods build text at run time. One formats a
 * login request message, and two derive declaration wording from ApiRequest.BaseUrl, the only
 * outside state this class reads. The nested ErrorMessages class keeps field validation errors
 * apart from the UI strings.
 */
using System;
using MyPay.Core.API;

namespace MyPay.Core.BusinessLayer.Constants
{
    public static class UIConstants
    {
        /// <summary>
        /// A complete HTML page ready for a web view: a font element wraps ten numbered paragraphs,
        /// separated by newline, br pair, newline. It is one literal, so editing a paragraph here
        /// does not change the TOU_P constants below, and editing those does not change this.
        /// </summary>
        public const string TermsOfUse = "<!DOCTYPE html>\n<html>\n<body>\n<font size=\"2\" color=\"#596679\" face=\"Roboto-Regular\">\n1. By installing and using the MyPay mobile app you agree to these terms. We may occasionally update them and, if we do, we will make every effort to let you know. Your continued use of the MyPay app after any changes will mean that you agree to the amended terms.\n<br></br>\n2. This app is owned and provided by Selvavan Solutions Limited (Selvavan Payroll).\n<br></br>\n3. You also agree to the Selvavan Group privacy policy as published on our website at <a href =\"https://policy.example/nz/en/legal/privacy-policy\">https://policy.example/nz/en/legal/privacy-policy</a>. We will comply with all applicable privacy laws and regulations and will take care to protect your data.\n<br></br>\n4. We may suspend, modify or withdraw the operation of this app or any of its functionality at any time at our discretion. This may be necessary if any threat is posed to the app or any of the systems which support it, or for maintenance. Where we can, we will give you advanced notice of any modification or suspension.\n<br></br>\n5. You are responsible for your device security settings and you must take every possible care to prevent unauthorised or fraudulent use of your device or this app. We recommend that you regularly change your device passcode and MyPay app login details. You must immediately stop using this app if you become aware that your login credentials have been compromised in any way and inform your Payroll Administrator. Selvavan Payroll does not accept any liability for any information loss or any other occurrence resulting from a breach of device security. Selvavan Payroll cannot warrant the security of any information transmitted or received through this app.\n<br></br>\n6. Selvavan Payroll may collect and use information about your use of this app to improve its functionality. The app may send you push notifications about the content, features, services or other information. You may opt out of receiving these notifications at any time by changing the settings on your device.\n<br></br>\n7. Selvavan Payroll endeavours to ensure that content provided via this app is complete, accurate and up-to-date but does not give any warranty or guarantee that it is. All information displayed on the app is provided by you or your employer. If you consider that any details are incorrect, or if you have any questions, please contact your Payroll Administrator.\n<br></br>\n8. The MyPay app may contain links to third party websites or services that are not controlled or provided by Selvavan Payroll. We have no control over, and do not take any responsibility for, the content, privacy policies, or practices of any third-party websites or services.\n<br></br>\n9. Selvavan Payroll does not accept any liability in connection with the use of the MyPay mobile app, whether in respect of any content or the display of, or failure to display, any content, or otherwise, however it arises. Selvavan Payroll will not be liable for any indirect, consequential or special loss or damage of any nature in connection with the use of this app, whether arising in contract, tort (including negligence) or otherwise.\n<br></br>\n10. If you are an employee of a New Zealand-based customer of Selvavan Payroll, New Zealand law applies to these terms. Alternatively, if you are an employee of an Australian-based customer of Selvavan Payroll, Australian law applies to these terms. These terms set out the complete agreement between us in relation to your use of the MyPay mobile app.\n</font>\n</body>\n</html>";
        /// <summary>
        /// The ten private TOU_P strings repeat the paragraphs of TermsOfUse without its page and
        /// font wrapper; only this class can reach them.
        /// </summary>
        private const string TOU_P1 = "1. By installing and using the MyPay mobile app you agree to these terms. We may occasionally update them and, if we do, we will make every effort to let you know. Your continued use of the MyPay app after any changes will mean that you agree to the amended terms.";
        private const string TOU_P2 = "2. This app is owned and provided by Selvavan Solutions Limited (Selvavan Payroll).";
        private const string TOU_P3 = "3. You also agree to the Selvavan Group privacy policy as published on our website at <a href =\"https://policy.example/nz/en/legal/privacy-policy\">https://policy.example/nz/en/legal/privacy-policy</a>. We will comply with all applicable privacy laws and regulations and will take care to protect your data.";
        private const string TOU_P4 = "4. We may suspend, modify or withdraw the operation of this app or any of its functionality at any time at our discretion. This may be necessary if any threat is posed to the app or any of the systems which support it, or for maintenance. Where we can, we will give you advanced notice of any modification or suspension.";
        private const string TOU_P5 = "5. You are responsible for your device security settings and you must take every possible care to prevent unauthorised or fraudulent use of your device or this app. We recommend that you regularly change your device passcode and MyPay app login details. You must immediately stop using this app if you become aware that your login credentials have been compromised in any way and inform your Payroll Administrator. Selvavan Payroll does not accept any liability for any information loss or any other occurrence resulting from a breach of device security. Selvavan Payroll cannot warrant the security of any information transmitted or received through this app.";
        private const string TOU_P6 = "6. Selvavan Payroll may collect and use information about your use of this app to improve its functionality. The app may send you push notifications about the content, features, services or other information. You may opt out of receiving these notifications at any time by changing the settings on your device.";
        private const string TOU_P7 = "7. Selvavan Payroll endeavours to ensure that content provided via this app is complete, accurate and up-to-date but does not give any warranty or guarantee that it is. All information displayed on the app is provided by you or your employer. If you consider that any details are incorrect, or if you have any questions, please contact your Payroll Administrator.";
        private const string TOU_P8 = "8. The MyPay app may contain links to third party websites or services that are not controlled or provided by Selvavan Payroll. We have no control over, and do not take any responsibility for, the content, privacy policies, or practices of any third-party websites or services.";
        private const string TOU_P9 = "9. Selvavan Payroll does not accept any liability in connection with the use of the MyPay mobile app, whether in respect of any content or the display of, or failure to display, any content, or otherwise, however it arises. Selvavan Payroll will not be liable for any indirect, consequential or special loss or damage of any nature in connection with the use of this app, whether arising in contract, tort (including negligence) or otherwise.";
        private const string TOU_P10 = "10. If you are an employee of a New Zealand-based customer of Selvavan Payroll, New Zealand law applies to these terms. Alternatively, if you are an employee of an Australian-based customer of Selvavan Payroll, Australian law applies to these terms. These terms set out the complete agreement between us in relation to your use of the MyPay mobile app.";
        /// <summary>
        /// Same newline, br pair, newline sequence that separates paragraphs inside TermsOfUse.
        /// </summary>
        private const string BR = "\n<br></br>\n";
        /// <summary>
        /// Built at compile time from the ten paragraphs with BR between each pair, giving nine
        /// separators and none at the start or end. Unlike TermsOfUse it carries no html, body or
        /// font element.
        /// </summary>
        private const string TOU_FULL = TOU_P1 + BR + TOU_P2 + BR + TOU_P3 + BR + TOU_P4 + BR + TOU_P5 + BR + TOU_P6 + BR + TOU_P7 + BR + TOU_P8 + BR + TOU_P9 + BR + TOU_P10;
        public const string PayDayArrivedText = "TODAY IS YOUR";
        public const string LeaveBalancesTitle = "Leave Balances";
        public const string LeaveTypePlaceHolderName = "Select Leave";
        public const string SetUpPINTitle = "Set up PIN";
        public const string ResetPINTitle = "Reset PIN";
        public const string CancelSetPin = "Cancel";
        public const string SetPINNow = "Set PIN now";
        public const string Setting = "Settings";
        public const string ExceedMaxPinAttempts = "You have exceeded the maximum number of PIN attempts";
        public const string ResetPINAlert = "Would you like to reset your PIN now?";
        public const string ResetPinPositiveButton = "RESET PIN";
        public const string ResetPinNegativeButton = "DON'T RESET";
        public const string PINMustBeSetForPushDialog = "In order to receive push notifications, a PIN must first be set up.";
        public const string FirstPinSetupAlert = "Log in is faster and easier with a PIN";
        /// <summary>
        /// The escaped quotes make the app name appear in double quotes in the displayed title.
        /// </summary>
        public const string PushNotificationsPromptTitle = "\"MyPay\" Would Like to Send You Push Notifications";
        public const string PushNotificationsPromptMessage = "Notifications may include alerts, sounds and icon badges. These can be configured in Settings";
        public const string RegisterDevicePromptTitle = "Enable Two-Factor Authentication";
        public const string RegisterDevicePromptMessage = "You are registering this device for two-factor authentication.";
        public const string RegisteringDevice = "Registering device...";
        public const string DeregisteringDevice = "Deregistering device...";
        public const string Authenticating = "Authenticating...";
        public const string DeregisterDevicePromptTitle = "Deregister Device";
        public const string DeregisterDevicePromptMessage = "You are about to deregister MyPay as an authenticator, do you wish to continue? ";
        public const string DeviceAuthenticationFailed = "Device registration failed.";
        public const string InvalidAuthenticationCode = "The authentication code you provided is invalid. Please try again.";
        public const string OKForPushNotifications = "OK";
        public const string DontAllowPushNotifications = "Don't Allow";

        public const string PinSetUpSuccessAlert = "PIN setup is successful. You can change PIN options from the Settings screen.";
        public const string PinChangeSuccessAlert = "You have successfully saved the PIN.";
        public const string LeaveTypeIsUnavailable = "This leave type is unavailable. Please contact your payroll administrator for assistance.";
        
        public const string ImageSaveSuccess = "Image has been saved!";

        //Alert Lines 1
        public const string AlertTitle = "Oops";
        public const string LeaveTypeAlert = "Please select a leave type";
        public const string StartEndAlert = "The start date seems to be after the end date";
        public const string ApproverAlert = "Please select an approver";
        /// <summary>
        /// CommentLengthAlert ends in a space and TextCharacters starts with one, so a limit placed
        /// between them reads as one sentence: 255 gives "Please enter a comment with less than 255
        /// characters.".
        /// </summary>
        public const string CommentLengthAlert = "Please enter a comment with less than ";
        public const string TextCharacters = " characters.";
        /// <summary>
        /// Ends with a space so a balance value can be appended directly; the employee and manager
        /// variants differ only in whose balance they name.
        /// </summary>
        public const string LeaveBalanceAlertForEmployee = "The leave request would exceed your leave balance of ";
        public const string LeaveBalanceAlertForManager = "The leave request would exceed this employee's leave balance of ";
        public const string CancelLeaveRequest = "Cancel";
        public const string OkToCreateLeaveRequest = "Ok";
        public const string EmptyAmountTakenAlert = "Please enter a valid leave amount";
        public const string EmptyLeaveDaysAlert = "Please enter the leave days";
        public const string NegativeAmountTakenAlert = "The leave amount cannot be negative";
        public const string InvalidStartDateAlert = "Please select a valid start date";
        public const string InvalidEndDateAlert = "Please select a valid end date";

        //Picker Titles
        public const string LeaveTypePickerTitle = "Leave Type";
        public const string LeaveStatusPickerTitle = "Leave Status";
        public const string LeaveReasonPickerTitle = "Leave Reason";
        public const string PayTypePickerTitle = "Pay Type";

        public const string FingerprintNotSupported = "This device does not support Fingerprint Authentication";
        /// <summary>
        /// The embedded newline splits this message over two lines when shown.
        /// </summary>
        public const string ScreenLockNotSetup = "Secure lock screen hasn't been set up.\nYou need to set up a screen lock to login with fingerprint";
        public const string NoEnrolledFingerprint = "Go to 'Settings -> Security -> Fingerprint' and register at least one fingerprint";

        public const string MandatoryField = "This field is required.";
        /// <summary>
        /// The range in this text matches Int32.MinValue and Int32.MaxValue exactly.
        /// </summary>
        public const string MaxLengthInteger = "The value of this field should between -2,147,483,648 and 2,147,483,647";
        /// <summary>
        /// These three limits exist only as wording; nothing in this class enforces a digit count.
        /// </summary>
        public const string MaxLengthDecimal = "The maximum length of this field is 8 decimal characters.";
        public const string MaxLengthPercentage = "The maximum length of this field is 6 decimal characters.";
        public const string MaxLengthRate = "The maximum number of characters of this field is 5 decimal characters.";

        /// <summary>
        /// Unlike the messages above, these are integers, so code can compare a length against them
        /// directly.
        /// </summary>
        public const int MaxLengthText = 255;
        public const int MaxLengthEmail = 255;
        public const int MaxLengthHyperlink = 2083;

        public const string LeaveEditProfilePageMessage = "Any unsaved changes will be lost. Would you like to save before continuing?";
        public const string Saving = "Saving ...";
        public const string Processing = "Processing ...";
        public const string SaveSuccessfully = "Saved successfully";
        public const string ProfileNotSave = "There were validation errors when attempting to save your profile.  Please correct them and try again";

        public const string EmailPayslipPasswordOptions = "Your payslip will be password protected.";
        public const string CurrentPasswordOption = "Use Current Password";
        public const string EnterPasswordOption = "Enter Password";

        /// <summary>
        /// {0} takes the image size text through string.Format; the double space after the full
        /// stop is part of the literal.
        /// </summary>
        public const string NotifyImageFileSize = "The image is {0}.  You can reduce the image by scaling it to one of the sizes below.";
        public const string AttachPhoto = "Attach Photo";
        public const string NotifyGreyScaleImage = "The maximum size of photo is 10 MB. The application will auto reduce quality of this photo. Do you want to continue?";
        public const string Since = "SINCE";
        public const string Until = "UNTIL";
        public const string ImageSavedMessage = "Image saved.";
        /// <summary>
        /// {0} sits before "balance" and {1} after "of", so arguments must be passed in that order
        /// for the sentence to read correctly.
        /// </summary>
        public const string NotifySingleNegativeBalanceRequest = "The leave request would exceed this employee's {0} balance of {1}.";
        /// <summary>
        /// {0} follows a blank line and is followed by one newline before the closing advice, so
        /// the inserted list sits in its own block.
        /// </summary>
        public const string NotifyMultipleNegativeBalanceRequests = "Are you sure you want to approve all leave requests? \n\nThe following employee(s) have negative leave balance: \n\n{0}\nYou may withdraw or approve leave requests for an individual instead.";
        public const string ApproveAllConfirmMessage = "Approve all leave requests?";
        public const string Approve = "Approve";
        public const string ApproveAll = "APPROVE ALL";
        public const string NoLeaveRequestInSelectedDate = "There are no Leave Requests in selected date range.";
        public const string ClearAllNotificationConfirmMessage = "Do you want to clear all notifications?";
        public const string ClearAll = "Clear All";

        public const string PermissionReadExternalNotGranted = "Permission to access Pictures folder has not been granted!";
        public const string PermissionWriteExternalNotGranted = "Permission to save images has not been granted!";

        public const string MissProfile = "Please input profile info for search!";
        /// <summary>
        /// The apostrophes are typographic characters rather than ASCII ones, so any text
        /// comparison against this message must use the same characters.
        /// </summary>
        public const string NotFoundProfile = "Reportee’s name isn’t correct. Please try again";

        public const string SubjectShare = "Upcoming Leave";
        public const string TitleShare = "Upcoming Leave";
        public const string BodyShare = "Please note my upcoming leave on the following date(s):";
        public const string BodyApproveShare = "Please note upcoming leave on the following date(s):";

        public const string AssignProxySuccessMessage = "Assigning proxy successful.";
        public const string AssignProxyFailureMessage = "Assigning proxy unsuccessful. Please try again.";
        public const string TextAssigning = "Assigning...";

        public const string LoginRequestTitle = "Login Request";
        public const string LoginRequestSuccess = "Login request has been approved.";
        public const string LoginRequestFailed = "Failed to approve login request.";
        public const string ManageDeviceHeader = "You have registered MyPay on the following device.";
        public const string NoRegisteredDeviceHeader = "You have not registered MyPay on any devices.";
        public const string ManageDeviceFooter = "If you suspect the device has not been authorised by you, please remove it immediately.";
        public const string RegisterThisDeviceText = "Register this device";
        public const string DeregisterThisDeviceText = "Deregister this device";

        /// <summary>
        /// messageBody is joined into the format pattern itself, so it must not contain braces:
        /// "{0}" inside it would also receive the browser, and an unmatched brace makes
        /// string.Format throw FormatException. A body of "Approve?" with browser "b1" gives
        /// "Approve?", a blank line, then "Browser: b1".
        /// </summary>
        public static string LoginRequestMessage(string messageBody, string browser)
        {
            return string.Format(messageBody + "\n\n" + "Browser: {0}", browser);
        }

        #region attach routing and bank account information

        public const string SubjectChangeRequestMail = "Request to change payroll setup information";
        public const string PayrollDetailsGroup = "PAYROLL DETAILS";
        public const string BankAccountDetailsGroup = "BANK ACCOUNT DETAILS";
        public const string PayrollGivingDetailsGroup = "PAYROLL GIVING DETAILS";
        public const string KiwiSaverDetailsGroup = "KIWISAVER DETAILS";
        public const string WorkPlaceGivingDetailsGroup = "WORKPLACE GIVING DETAILS";
        public const string SuperannuationDetailsGroup = "SUPERANNUATION DETAILS";
        public const string LableEmployeePercentage = "Employee Percentage";
        public const string LableEmployerPercentage = "Employer Percentage";
        public const string LableFundName = "Fund Name";
        public const string LableMemberNumber = "Member Number";
        public const string LablePlanNumber = "Plan Number";
        public const string LableGuaranteedPercentage = "Superannuation Guarantee";
        /// <summary>
        /// Australia is coded "OZ", not "AU", so comparisons must use these constants rather than
        /// standard two-letter country codes.
        /// </summary>
        public const string NewZealandCountry = "NZ";
        public const string AustraliaCountry = "OZ";
        public const string PayrollSetupFailureMessage = "Loading payroll setup unsuccessful. Please try again.";
        public const string PayrollDetailsError = "You do not have access to view your payroll details.";
        public const string BankAccountDetailsError = "You have no bank account setup.";
        public const string PayrollGivingDetailsError = "You have no payroll giving setup.";
        public const string WorkplaceGivingDetailsError = "You have no workplace giving setup.";
        public const string KiwiSaverDetailsError = "You are currently not a KiwiSaver member.";

        public const string SuperannuationDetailsError = "You have no superannuation setup.";

        #endregion

        #region timesheets
        /// <summary>
        /// Validation texts for timesheet entry; each is a complete sentence, so none of them needs
        /// appended values.
        /// </summary>
        public const string ErrorSelectPayType = "Please select a pay type.";
        public const string ErrorSelectAmount = "Please enter a valid timesheet amount.";
        public const string ErrorSelectDay = "Please select date within a valid pay run date range.";
        #endregion

        public const int DefaultGaugeViewEntitlementSplitValue = 96;

        /// <summary>
        /// Picks the wording with a case-sensitive substring test on ApiRequest.BaseUrl. Only a URL
        /// containing the lowercase marker gets the first fragment; every other URL, including one
        /// with different casing, gets the second. The result is a sentence fragment meant to be
        /// embedded, as GetGuestLoginFailedText does.
        /// </summary>
        public static string GetDeclarationText()
        {
            return ApiRequest.BaseUrl.Contains("smartpayroll") ? "your Employee Kiosk or any other SmartPayroll" : "Direct Access, Employee Self Service or any other DataPay";
        }

        public static string GetGuestLoginFailedText()
        {
            // Calls GetDeclarationText on every call rather than caching a value, so the wording
            // always reflects the current BaseUrl. The fragment lands between "via " and "
            // applications.".
            return "To use Guest Login for this user, you must first setup your authenticator via " + GetDeclarationText() + " applications.";
        }

        /// <summary>
        /// Field validation errors describe formats (hyphen patterns, decimal places, optional
        /// symbols) in words only; no pattern or check lives here.
        /// </summary>
        public static class ErrorMessages
        {
            public const string InvalidBankAccountNumber = "Account numbers must be in the correct format. Enter in the format xx-xxxx-xxxxxxx-xxx (hyphens optional).";
            public const string InvalidTFNNumber = "TFN Number must be in the correct format. Enter in the format xx-xxx-xxx or xxx-xxx-xxx (hyphens optional).";
            public const string InvalidHyperlink = "Invalid URL format. Please include http:// or https://";
            public const string InvalidPercentage = "Must be a percentage value and can have up to 6 decimal places, % is optional.";
            public const string InvalidIRDNumber = "IRD Number must be in the correct format. Enter in the format xxx-xxx-xxx (hyphens optional).";
            public const string InvalidRate = "Must be a monetary value and can have up to 5 decimal places, $ is optional.";
            public const string InvalidMoneyValue = "Must be a monetary value and can have up to 2 decimal places, $ is optional.";
            /// <summary>
            /// Ends with a trailing space so the limit can be appended, for example MaxLengthText
            /// giving "...of this field is 255".
            /// </summary>
            public const string InvalidMaxLength = "The maximum number of characters of this field is ";
            public const string InvalidInteger = "Must be an integer with characters 0 - 9";
            /// <summary>
            /// The escaped quotes show the sample address in double quotes, and several addresses
            /// are to be separated by semicolons.
            /// </summary>
            public const string InvalidEmailFormat = "This field should be an e-mail address or addresses in the format \"user@domain.topleveldomain\", separated by \";\".";
            public const string InvalidABNNumber = "ABN Number must be in the correct format. Enter in the format xx-xxx-xxx-xxx (hyphens optional).";
            public const string InvalidDecimal = "Must be a decimal value and can have up to 8 decimal places.";
            public const string ErrorScalingImage = "There was a problem during the scaling process. Please choose another image.";
            public const string ErrorProcessingImage = "Error processing image.";
            public const string ErrorSelectingImage = "Error getting image. Please select local images on your device.";
            public const string ErrorBlankPassword = "Password field can not be blank!";
            public const string ErrorRetrieveImage = "Unable to retrieve image.";
        }
    }
}

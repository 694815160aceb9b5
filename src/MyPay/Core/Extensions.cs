/*
 * Extension methods and shared format strings for turning dates, leave requests, notifications and
 * file sizes into display text, for choosing the default country in a country list, and for
 * checking form input. Validation starts at IsValidate, which passes a control's value, value type
 * and mandatory flag to IsCorrectControlValue; that method picks one branch by type name and calls
 * the regex helpers such as IsEmail, IsMoney or IsBankAccountNumber. String-to-date conversion
 * goes through ToDateTime, which only parses what IsDate accepts, and the birthday converters
 * build on it. The DateTime formatters treat DateTime.MinValue as "no date" through
 * IsNullDateTime.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using MyPay.Common.Model;
using MyPay.Common.Model.HR;
using MyPay.Common.Model.LeaveBalance;
using MyPay.Common.Model.LeaveRequest;
using MyPay.Core.BusinessLayer.Constants;

namespace MyPay.Core
{
    public static class Extensions
    {
        /// <summary>
        /// Custom date patterns below that contain "/" are formatted with the current culture
        /// unless a culture is passed, so the "/" is written as that culture's date separator.
        /// </summary>
        public const string DateFormatForSubmit = "dd-MM-yyyy";

        public const string DateTimeSqlFormat = "yyyy-MM-dd";

        public const string DateFormatDefault = "dd/MMM/yyyy";

        public const string DateFormatForNotification = "d/MMM/yyyy";

        public const string TimeFormatDefault = "h:mm tt";

        public const string DateFormat = "ddd, d MMM yy";

        /// <summary>
        /// The {0} is not a date specifier and passes through DateTime.ToString unchanged; callers
        /// then fill it with string.Format, so a date on the 22nd becomes "22nd" followed by month
        /// and year.
        /// </summary>
        public const string DateFormatWithSuffix = "d{0} MMM yyyy";

        public const string DateFormatShare = "dddd, d MMM yy";

        public const string DateFormatBirthday = "dd MMMM yyyy";

        public static LeaveTypeSummary GetSickLeave(this IList<LeaveTypeSummary> leaveTypeSummaries)
        {
            // Returns the first summary whose LeaveTypeId is in the sick leave id set, or null
            // when none matches.
            return leaveTypeSummaries.FirstOrDefault(x => MyPayConstants.SickLeaveTypeIds.Contains(x.LeaveTypeId));
        }

        public static bool HasAnnualLeave(this IList<LeaveTypeSummary> leaveTypeSummaries)
        {
            // A null list counts as having no annual leave instead of throwing.
            if (leaveTypeSummaries == null)
            {
                return false;
            }

            return leaveTypeSummaries.Any(x => MyPayConstants.AnnualLeaveTypeIds.Contains(x.LeaveTypeId));
        }

        public static String GetLeaveAmountDisplayText(this LeaveRequestInfo leaveRequest)
        {
            // Day-based leave shows LeaveDays; any other unit shows AmountTaken. With "#,##0.##",
            // 1.5 days gives "1.5 Days" and 1 hour gives "1 Hour", because an amount of exactly 1
            // removes every "s" from the unit name.
            var amount = (leaveRequest.Unit == "Days") ? leaveRequest.LeaveDays : leaveRequest.AmountTaken;
            return $"{amount.ToString("#,##0.##")} {(amount == 1 ? leaveRequest.Unit.Replace("s", "") : leaveRequest.Unit)}";
        }

        public static String GetLeaveDateDisplayText(this LeaveRequestInfo leaveRequest)
        {
            // A single-day request shows one date, such as "Fri, 1 Mar 24"; a request whose start
            // and end fall on different days appends " - " and the end date. Only the date parts
            // are compared, so times on the same day do not make a range.
            return $"{leaveRequest.StartDate.ToString(DateFormat)}{(!leaveRequest.StartDate.Date.Equals(leaveRequest.EndDate.Date) ? " - " + leaveRequest.EndDate.ToString(DateFormat) : string.Empty)}";
        }

        public static String GetLeaveDateShare(this LeaveRequestInfo leaveRequest)
        {
            // The output always starts with " - ", then the start date with the full weekday name,
            // then " to " and the end date only when the end falls on a different day.
            return $"{" - "}{leaveRequest.StartDate.ToString(DateFormatShare)}{(!leaveRequest.StartDate.Date.Equals(leaveRequest.EndDate.Date) ? " to " + leaveRequest.EndDate.ToString(DateFormatShare) : string.Empty)}";
        }

        public static bool IsNewLeaveRequest(this MyPayLeaveRequest leaveRequest)
        {
            // A request is new when its Id equals the constant reserved for unsaved requests.
            return leaveRequest.Id == MyPayConstants.NewLeaveRequestId;
        }

        /// <summary>
        /// Get the current selected country
        /// </summary>
        /// <param name="listCountry"></param>
        /// <returns></returns>
        public static int GetSelectedCountryIndex(this IList<CountryInfo> listCountry)
        {
            // The list must be a List<CountryInfo> at runtime for the cast to work; FindIndex
            // gives -1 when no country is marked Default, and the first marked one wins when
            // several are.
            return (listCountry as List<CountryInfo>).FindIndex(delegate (CountryInfo countryInfo)
            {
                return countryInfo.Default == true;
            });
        }

        public static CountryInfo GetSelectedCountryItem(this IList<CountryInfo> listCountry)
        {
            // Same runtime List requirement as above; returns null when no country is marked
            // Default.
            return (listCountry as List<CountryInfo>).Find(delegate (CountryInfo countryInfo)
            {
                return countryInfo.Default == true;
            });
        }

        /// <summary>
        /// Set the current selected country
        /// </summary>
        /// <param name="listCountry"></param>
        /// <param name="selectedIndex"></param>
        public static void SetSelectedCountryIndex(this IList<CountryInfo> listCountry, int selectedIndex)
        {
            (listCountry as List<CountryInfo>).Find(delegate (CountryInfo countryInfo)
            {
                return countryInfo.Default == true;
            }).Default = false;

            // The first country marked Default is cleared before the new one is set, so the list
            // keeps a single default. This needs an existing default, since Find returns null
            // otherwise, and a selectedIndex within the list's range.
            listCountry[selectedIndex].Default = true;
        }

        /// <summary>
        /// Get selected country index from country list
        /// </summary>
        /// <param name="listCountry"></param>
        /// <param name="selectedCountryName"></param>
        /// <returns></returns>
        public static int GetSelectedCountryIndex(this IList<CountryInfo> listCountry, string selectedCountryName)
        {
            // Matching on Name is exact and case-sensitive; with no match FirstOrDefault yields
            // null and IndexOf then gives -1 unless the list holds a null entry.
            return listCountry.IndexOf(listCountry.Where(x => x.Name == selectedCountryName).FirstOrDefault());
        }

        public static bool IsValidate(this ControlViewModel controlView, Action<string> errorHandler = null)
        {
            // Errors are reported through errorHandler, which may be null, and the boolean result
            // is what callers act on.
            return IsCorrectControlValue(controlView.Value, controlView.ValueType, controlView.Mandatory, errorHandler);
        }

        public static int IndexOfSelectedValue(this ControlViewModel controlViewModel)
        {
            // Missing config, missing options or an empty value all give 0, so the first option is
            // selected by default.
            if (controlViewModel.Config == null || controlViewModel.Config.ComboOptions == null || string.IsNullOrEmpty(controlViewModel.Value))
            {
                return 0;
            }

            // Each option is matched on its first element, the stored code; a value that matches
            // no option gives -1, unlike the 0 returned above.
            return Array.FindIndex(controlViewModel.Config.ComboOptions.ToArray(), w => w[0] == controlViewModel.Value);
        }

        public static string DisplayText(this ControlViewModel controlViewModel)
        {
            // Only "List" controls map their stored code to a label; all other types show the raw
            // value.
            if (controlViewModel.ValueType != null && controlViewModel.ValueType == "List")
            {
                if (controlViewModel.Config != null && controlViewModel.Config.ComboOptions != null)
                {
                    // Returns the second element of the first option whose code equals the value,
                    // or null when none matches.
                    return controlViewModel.Config.ComboOptions.Where(op => op[0] == controlViewModel.Value).Select(it => it[1]).FirstOrDefault();
                }

                return null;
            }

            return controlViewModel.Value;
        }

        public static bool IsNotNullValue(this object value)
        {
            // Negation of IsNullValue, so the same sentinel values count as null here.
            return !IsNullValue(value);
        }

        public static bool IsNullValue(this object value)
        {
            // Besides a null reference, the sentinels DateTime.MinValue and decimal.MinValue count
            // as null; any other value, including 0m or an empty string, does not.
            if (value == null)
                return true;

            if (value is DateTime)
            {
                return IsNullDateTime((DateTime)value);
            }

            if (value is decimal)
            {
                return (decimal)value == decimal.MinValue;
            }

            return false;
        }

        public static bool IsNullDateTime(this DateTime value)
        {
            // DateTime.MinValue stands for "no date" across the formatting methods in this class.
            return value == DateTime.MinValue;
        }

        #region DateTime

        /// <summary>
        /// dd-MM-yyyy
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ToDateStringForSubmit(this DateTime input)
        {
            // Goes through ToDateString, so DateTime.MinValue yields null instead of a formatted
            // string.
            return input.ToDateString(format: DateFormatForSubmit);
        }

        /// <summary>
        /// yyyy-MM-dd
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ToDateTimeSqlFormat(this DateTime input)
        {
            return input.ToDateString(format: DateTimeSqlFormat);
        }

        /// <summary>
        /// Default format is dd/MMM/yyyy
        /// </summary>
        /// <param name="input"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string ToDateString(this DateTime input, string format = null)
        {
            // Returns null for DateTime.MinValue instead of formatting it.
            if (IsNullDateTime(input))
            {
                return null;
            }

            var dateFormat = format == null ? DateFormatDefault : format;

            // Formats with the current culture, so month names and the "/" separator follow that
            // culture.
            return input.ToString(dateFormat);
        }

        /// <summary>
        /// Default format is h:mm tt
        /// </summary>
        /// <param name="input"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string ToTimeString(this DateTime input, string format = null)
        {
            if (IsNullDateTime(input))
            {
                return null;
            }

            var dateFormat = format == null ? TimeFormatDefault : format;

            // Uses the invariant culture, so "tt" always gives "AM" or "PM", as in "9:05 AM".
            return input.ToString(dateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Convert birthday in format of dd MMMM yyyy, like 30 March 1990
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ToBirthdayString(this DateTime input)
        {
            // Goes through ToDateString, so DateTime.MinValue gives null.
            return input.ToDateString(format: DateFormatBirthday);
        }

        /// <summary>
        /// Convert leave request date in format of ddd, d MMM yy, like Fri, 30 Mar 90
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ToLeaveRequestDateString(this DateTime input)
        {
            // Calls DateTime.ToString directly, unlike the other formatters here, so
            // DateTime.MinValue is formatted rather than turned into null.
            return input.ToString(format: DateFormat);
        }

        public static string ToNotificationDayString(this DateTime input)
        {
            // Goes through ToDateString with a day that has no leading zero, so DateTime.MinValue
            // gives null.
            return input.ToDateString(format: DateFormatForNotification);
        }

        public static string ToFileSizeString(this long fileLength)
        {
            float len = fileLength;
            string[] sizes = { " B", " KB", " MB", " GB" };
            var order = 0;
            // Divides by 1024 while the size is at least 1024, moving one unit up each time. For
            // example, 1536 is divided once to 1.5 with order 1, giving "1.5 KB"; 500 skips the
            // loop and gives "500 B".
            while (len >= 1024 && ++order < sizes.Length)
            {
                len /= 1024;
            }

            // ReSharper disable once PossibleNullReferenceException
            return len.ToString("0.##", CultureInfo.GetCultureInfo("en-NZ")) + sizes[order];
        }

        #endregion

        #region String To Convert

        public static bool ToBool(this string input)
        {
            // Null and empty both mean false.
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            // ReSharper disable once PossibleNullReferenceException
            var value = input.ToLower();

            // Only "false" and "0", in any case, are false; any other non-empty text, such as "no"
            // or "off", is true.
            if ("false" == value || "0" == value)
            {
                return false;
            }

            return true;
        }

        public static DateTime? ToTime(this string input, string format = null)
        {
            // The format argument does not take part in parsing.
            if (input == null) return null;

            try
            {
                // Parsing uses the en-NZ culture, so numeric dates are read day first, and times
                // without an offset are taken as local.
                return DateTime.Parse(input, new CultureInfo("en-NZ", true), DateTimeStyles.AssumeLocal);
            }
            catch (FormatException e)
            {
                // Only a FormatException is caught; its message is written to the console and the
                // method returns null.
                Console.WriteLine(e.Message);
            }

            return null;
        }

        public static DateTime? ToDateTime(this string input)
        {
            // Null input returns null before the IsDate regex, which would throw on null.
            if (input == null)
            {
                return null;
            }

            // Gated by IsDate; input that passes the gate but is no real date, such as 31/02/2024,
            // gives null.
            if (input.IsDate() && DateTime.TryParse(input, new CultureInfo("en-NZ", true), DateTimeStyles.AssumeLocal, out var date))
            {
                return date;
            }

            return null;
        }

        public static string ToBirthdayString(this string input)
        {
            // Null or empty input returns an empty string rather than null.
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            // Conversion goes through ToDateTime, so only text that IsDate accepts becomes a date,
            // for example "5/Mar/24" becomes "05 March 2024".
            var birthday = input.ToDateTime();

            if (birthday.HasValue)
            {
                return birthday?.ToString(DateFormatBirthday);
            }

            // Text that is not a date is returned unchanged, so callers may get back non-date
            // text.
            return input;
        }

        public static string ToBirthdaySubmitString(this string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            var birthday = input.ToDateTime();

            if (birthday.HasValue)
            {
                // A parsed birthday is written with the default "dd/MMM/yyyy" pattern and the
                // current culture.
                return birthday.Value.ToString(DateFormatDefault);
            }

            return input;
        }

        public static int ToInt(this string input)
        {
            // Only text with an optional sign and digits is parsed; null or any other text gives
            // 0.
            if (input != null && input.IsInteger())
            {
                return int.Parse(input);
            }

            return 0;
        }

        #endregion

        #region Validation
        public static bool IsCorrectControlValue(this string input, string type, bool isMandatory = false, Action<string> errorHandler = null)
        {
            // Stays 0 for types that have no length limit.
            var maxLength = 0;

            if (string.IsNullOrEmpty(type))
            {
                // A missing type is treated as plain text.
                type = "Text";
            }

            // Null or empty input passes unless the field is mandatory, and this check comes before
            // any check for the type.
            if (string.IsNullOrEmpty(input))
            {
                if (isMandatory)
                {
                    errorHandler?.Invoke("This field is required.");

                    return false;
                }

                return true;
            }

            // Text within the length limit does not return here; it falls through the remaining
            // type checks, none of which match, and ends at the final return true.
            if (type.Equals("Text", StringComparison.InvariantCultureIgnoreCase))
            {
                maxLength = UIConstants.MaxLengthText;
                if (input.Length > maxLength)
                {
                    errorHandler?.Invoke("The maximum number of characters of this field is " + maxLength);

                    return false;
                }
            }

            // Hyperlinks are checked for length first, then for scheme and host, each with its own
            // message.
            if (type.Equals("Hyperlink", StringComparison.InvariantCultureIgnoreCase))
            {
                maxLength = UIConstants.MaxLengthHyperlink;

                if (input.Length > maxLength)
                {
                    errorHandler?.Invoke("The maximum number of characters of this field is " + maxLength);

                    return false;
                }

                if (input.IsHyperlink())
                {
                    return true;
                }

                errorHandler?.Invoke("Invalid URL format. Please include http:// or https://");

                return false;
            }

            // Length is checked before format, so an overlong address gets the length message even
            // if it is well formed.
            if (type.Equals("Email", StringComparison.InvariantCultureIgnoreCase))
            {
                maxLength = UIConstants.MaxLengthEmail;
                if (input.Length > maxLength)
                {
                    errorHandler?.Invoke("The maximum number of characters of this field is " + maxLength);

                    return false;
                }

                if (input.IsEmail())
                {
                    return true;
                }
                else
                {
                    errorHandler?.Invoke("This field should be an e-mail address or addresses in the format \"user@domain.topleveldomain\", separated by \";\".");

                    return false;
                }
            }

            // The regex and TryParse run in two steps so that digits-only input beyond int range,
            // such as "3000000000", gets the range message instead of the format message.
            if (type.Equals("Integer", StringComparison.InvariantCultureIgnoreCase))
            {
                if (input.IsInteger())
                {
                    var number = 0;
                    if (!int.TryParse(input, out number))
                    {
                        errorHandler?.Invoke("The value of this field should between -2,147,483,648 and 2,147,483,647");

                        return false;
                    }

                    return true;
                }
                else
                {
                    errorHandler?.Invoke("Must be an integer with characters 0 - 9");

                    return false;
                }
            }

            // On failure the message depends on the input: "1.123456789" has nine digits after the
            // first dot and gets the decimal-places message, while "abc" gets the general one.
            if (type.Equals("Decimal", StringComparison.InvariantCultureIgnoreCase))
            {
                if (input.IsDecimal())
                {
                    return true;
                }
                else
                {
                    // Only the text between the first and second dot is counted.
                    if (input.Contains('.') && input.Split('.')[1].Length > 8)
                    {
                        errorHandler?.Invoke("The maximum length of this field is 8 decimal characters.");
                    }
                    else
                    {
                        errorHandler?.Invoke("Must be a decimal value and can have up to 8 decimal places.");
                    }

                    return false;
                }
            }

            // Accepts an optional sign, an optional "$", digits with optional commas and up to two
            // decimals, such as "$1,234.50"; "1.234" fails.
            if (type.Equals("Money", StringComparison.InvariantCultureIgnoreCase))
            {
                if (input.IsMoney())
                {
                    return true;
                }
                else
                {
                    errorHandler?.Invoke("Must be a monetary value and can have up to 2 decimal places, $ is optional.");

                    return false;
                }
            }

            // Like Decimal, the message names the six-place limit only when the text after the
            // first dot is longer than six characters.
            if (type.Equals("Percentage", StringComparison.InvariantCultureIgnoreCase))
            {
                if (input.IsPercentage())
                {
                    return true;
                }
                else
                {
                    if (input.Contains('.') && input.Split('.')[1].Length > 6)
                    {
                        errorHandler?.Invoke("The maximum length of this field is 6 decimal characters.");
                    }
                    else
                    {

                        errorHandler?.Invoke("Must be a percentage value and can have up to 6 decimal places, % is optional.");
                    }

                    return false;

                }
            }

            // The length limit is written inline here instead of taken from UIConstants.
            if (type.Equals("IRD Number", StringComparison.InvariantCultureIgnoreCase))
            {
                maxLength = 255;
                if (input.Length > maxLength)
                {
                    errorHandler?.Invoke("The maximum number of characters of this field is " + maxLength);

                    return false;
                }
                if (input.IsIRDNumber())
                {
                    return true;
                }
                else
                {
                    errorHandler?.Invoke("IRD Number must be in the correct format. Enter in the format xxx-xxx-xxx (hyphens optional).");

                    return false;
                }
            }

            // Accepted formats are those of IsBankAccountNumber; there is no separate length
            // check.
            if (type.Equals("Bank Account Number", StringComparison.InvariantCultureIgnoreCase))
            {
                if (input.IsBankAccountNumber())
                {
                    return true;
                }
                else
                {
                    errorHandler?.Invoke("Account numbers must be in the correct format. Enter in the format xx-xxxx-xxxxxxx-xxx (hyphens optional).");

                    return false;
                }
            }

            // Same pattern as Money but with up to five decimals; the message names the limit only
            // when more than five characters follow the first dot.
            if (type.Equals("Rate (5dp)", StringComparison.InvariantCultureIgnoreCase))
            {
                if (input.IsRate())
                {
                    return true;
                }
                else
                {
                    if (input.Contains('.') && input.Split('.')[1].Length > 5)
                    {
                        errorHandler?.Invoke("The maximum number of characters of this field is 5 decimal characters.");
                    }
                    else
                    {
                        errorHandler?.Invoke("Must be a monetary value and can have up to 5 decimal places, $ is optional.");

                    }

                    return false;
                }
            }

            // Uses the same 2-or-3, 3, 3 digit grouping as the IRD check.
            if (type.Equals("TFN Number", StringComparison.InvariantCultureIgnoreCase))
            {
                if (input.IsTFNNumber())
                {
                    return true;
                }
                else
                {
                    errorHandler?.Invoke("TFN Number must be in the correct format. Enter in the format xx-xxx-xxx or xxx-xxx-xxx (hyphens optional).");

                    return false;
                }
            }

            if (type.Equals("ABN Number", StringComparison.InvariantCultureIgnoreCase))
            {
                if (input.IsABNNumber())
                {
                    return true;
                }
                else
                {
                    errorHandler?.Invoke("ABN Number must be in the correct format. Enter in the format xx-xxx-xxx-xxx (hyphens optional).");

                    return false;
                }
            }

            // Any type name not listed above, and text within its limit, is accepted.
            return true;
        }

        /// <summary>
        /// For example, "5/Mar/24" and "31 Dec 2024" match, while "2024-03-05" does not; the match
        /// is anchored at both ends, and null input makes Regex.IsMatch throw.
        /// </summary>
        public static bool IsDate(this string dateString)
        {
            // Day, month (a number or the short name) and year, each separated by a space, a "+"
            // or a "/".
            return Regex.IsMatch(dateString, @"^(([0-9])|([0-2][0-9])|([3][0-1]))(([ +])|\/|([ +]))(Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec|(([0-9])|([0-1][0-2])|([1][2])))(([ +])|\/|([ +]))(\d{2}$|\d{4}$)");
        }

        public static bool IsBankAccountNumber(this string input)
        {
            // The \2 back-reference makes every later separator repeat the first one, so hyphens
            // are used everywhere or nowhere: "12-3456-7890123-001" and "1234567890123001" pass,
            // "12-34567890123001" fails.
            var result = Regex.IsMatch(input, @"^(\d{2})(\-?)(\d{4})(\2)(\d{7})(\2)(\d{2,3})$");

            if (!result)
            {
                // Tried only when the first pattern fails; it takes 3, 4, 8 and 4 digit groups
                // with the same all-or-none hyphen rule.
                result = Regex.IsMatch(input, @"^(\d{3})(\-?)(\d{4})(\2)(\d{8})(\2)(\d{4})$");
            }

            if (!result)
            {
                // Last fallback: two groups of three digits, each optionally followed by one
                // hyphen, comma, whitespace or "*", then 6 to 9 digits, such as "123-456-123456".
                result = Regex.IsMatch(input, @"^([\d]{3}[-,\s*]?){2}([\d]{6,9})$");
            }

            return result;
        }

        /// <summary>
        /// Any number of digits with an optional leading sign, so the match does not check int
        /// range.
        /// </summary>
        public static bool IsInteger(this string input)
        {
            return Regex.IsMatch(input, @"^(?:\+|\-)?(?:\d+)$");
        }

        /// <summary>
        /// Up to eight decimals after a single dot; a leading digit is required, so ".5" fails.
        /// </summary>
        public static bool IsDecimal(this string input)
        {
            return Regex.IsMatch(input, @"^(?:\+|\-)?(?:\d+)(?:\.\d{1,8})?$");
        }

        /// <summary>
        /// Accepts commas between digit runs anywhere in the whole part, for example "1,23" as well
        /// as "1,234".
        /// </summary>
        public static bool IsRate(this string input)
        {
            return Regex.IsMatch(input, @"^((?:\+|\-)?(?:\$)?(?:\d+|\d+(?:\,\d*)*)(?:\.\d{1,5})?)$"); //decimal 5
        }

        public static bool IsMoney(this string input)
        {
            return Regex.IsMatch(input, @"^((?:\+|\-)?(?:\$)?(?:\d+|\d+(?:\,\d*)*)(?:\.\d{1,2})?)$"); //decimal 2
        }

        public static bool IsPercentage(this string input)
        {
            // Commas and up to six decimals as in the other numeric checks, with an optional
            // trailing "%", such as "12.5%"; a "$" is not accepted here.
            return Regex.IsMatch(input, @"^((?:\+|\-)?(?:\d+|\d+(?:\,\d*)*)(?:\.\d{1,6})?(?:\%)?)$"); //decimal 6
        }

        public static bool IsIRDNumber(this string input)
        {
            // Eight or nine digits grouped 2-or-3, 3, 3, with hyphens everywhere or nowhere:
            // "123-456-789" and "12345678" pass.
            return Regex.IsMatch(input, @"^(\d{2,3})(\-?)(\d{3})(\2)(\d{3})$");
        }

        public static bool IsTFNNumber(this string input)
        {
            // Same pattern as IsIRDNumber, so the two checks accept exactly the same input.
            return Regex.IsMatch(input, @"^(\d{2,3})(\-?)(\d{3})(\2)(\d{3})$");
        }

        public static bool IsABNNumber(this string input)
        {
            // Eleven digits grouped 2, 3, 3, 3 with the same all-or-none hyphen rule, such as
            // "12-345-678-901".
            return Regex.IsMatch(input, @"^(\d{2})(\-?)(\d{3})(\2)(\d{3})(\2)(\d{3})$");
        }

        public static bool IsEmail(this string input)
        {
            // Matches one address: a local part of letters, digits, "_", "-" or ".", then either a
            // bracketed numeric host or dotted labels, ending in letters or 1 to 3 digits with an
            // optional "]".
            return Regex.IsMatch(input, @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]+|[0-9]{1,3})(\]?)$");
        }

        public static bool IsHyperlink(this string input)
        {
            // The input must start with http:// or https:// and a dotted host; what follows the
            // host is not checked.
            return Regex.IsMatch(input, @"^(?i:https?):\/\/(([\-\w]+\.)+\w{2,3}(\/[%\-\w]+(\.\w{2,})?)*(([\w\-\.\?\\\/+@&#;`~=%!]*)(\.\w{2,})?)*\/?)");
        }

        public static bool IsFileName(this string input)
        {
            // Day, month and year separated only by "/", with the same day, month and year rules
            // as IsDate.
            return Regex.IsMatch(input, @"^(([0-9])|([0-2][0-9])|([3][0-1]))\/(Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec|(([0-9])|([0-1][0-2])|([1][2])))\/(\d{2}$|\d{4}$)");
        }

        public static string ToDateNotificationString(this Notification notification)
        {
            // Compares calendar dates in local time, so any notification from the current day
            // shows "Today".
            if (DateTime.Now.Date == notification.NotificationDate.Date)
            {
                return "Today";
            }

            return notification.NotificationDate.ToNotificationDayString();
        }

        public static string ToPayrollSummaryDateTimeString(this DateTime dateTime)
        {
            string suffix = GetDaySuffix(dateTime.Day, lowerCase: true);
            // The date is formatted first, leaving {0} after the day, and the suffix is then
            // filled in: the 22nd gives "From 22nd" followed by month and year.
            return "From " + string.Format(dateTime.ToString(DateFormatWithSuffix), suffix);
        }

        public static string ToPayDayDateTimeString(this DateTime dateTime)
        {
            string suffix = GetDaySuffix(dateTime.Day);
            // ToUpper applies to the whole formatted date, so month names come out in capitals
            // too, for example "PAY DAY 3RD" followed by the month and year.
            return "PAY DAY " + string.Format(dateTime.ToString(DateFormatWithSuffix), suffix)?.ToUpper();    
        }

        public static string ToPEDateTimeString(this DateTime dateTime)
        {
            string suffix = GetDaySuffix(dateTime.Day, lowerCase: true);
            // Same result as the payroll summary text without the "From " prefix.
            return string.Format(dateTime.ToString(DateFormatWithSuffix), suffix);
        }

        public static string GetDaySuffix(this int day, bool lowerCase = false)
        {
            switch (day)
            {
                // 11, 12 and 13 fall to the default and get "th", as do all days not listed; for
                // example 21 gives "st" and 12 gives "th".
                case 1:
                case 21:
                case 31: return lowerCase ? "st" : "ST";
                case 2:
                case 22: return lowerCase ? "nd" : "ND";
                case 3:
                case 23: return lowerCase ? "rd" : "RD";
                default: return lowerCase ? "th" : "TH";
            }
        }

        #endregion

        public static T ToEnum<T>(this string enumString)
        {
            // Enum.Parse is case-sensitive here and throws for a null string or a name the enum
            // does not define.
            return (T)Enum.Parse(typeof(T), enumString);
        }

        /// <summary>
        /// Null Safety Enumerables
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="e"></param>
        /// <returns></returns>
        public static IEnumerable<T> NullSafe<T>(this IEnumerable<T> e)
        {
            // Lets callers enumerate or run LINQ on a sequence that may be null without checking
            // it first.
            return e ?? Enumerable.Empty<T>();
        }
    }
}

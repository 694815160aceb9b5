/*
 * Shows a country's public holidays in a list and lets the user switch country through a popup
 * anchored on a country chip in the activity's toolbar. Creating the view starts a chain of calls:
 * GetCountryData fetches the countries, GetCountryDataSuccess builds the popup and requests
 * holidays for the selected country, and GetListPublicHolidaySuccess installs
 * PublicHolidayItemAdapter and closes the progress dialog. Choosing a popup item repeats the
 * holiday request for that country. The adapter picks a layout per row: separators and the closest
 * holiday get freshly inflated views, while every other row reuses a view holder and is colored by
 * the category GetItemViewType returns.
 */
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using MyPay.AndroidApp.Helper;
using MyPay.Core;
using MyPay.Core.API;
using System;
using System.Collections.Generic;
using Android.Runtime;
using MyPay.Common.Model.LeaveRequest;
using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace MyPay.AndroidApp.Fragments
{

    /// <summary>
    /// One OnMenuItemClick serves both menu listener interfaces it implements, and chip taps arrive
    /// through OnClick.
    /// </summary>
    public class PublicHolidayFragment : BaseFragment, Toolbar.IOnMenuItemClickListener, PopupMenu.IOnMenuItemClickListener, View.IOnClickListener
    {
        private ListView _listview;
        private View _rootView;
        private PopupMenu _popupMenu;
        /// <summary>
        /// Country list from GetCountries; a chosen popup item is matched back against it to find
        /// the country code.
        /// </summary>
        private IList<CountryInfo> _countries;
        /// <summary>
        /// The chip is looked up in the hosting activity, not in this fragment's view, and stays
        /// null until GetCountryData runs.
        /// </summary>
        private TextView _tvCountry;

        public PublicHolidayFragment(): base()
        {
            Title = "Public Holiday";
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without a parent, so the container's layout parameters are not applied to
            // the root view.
            _rootView = inflater.Inflate(Resource.Layout.public_holiday_listing_fragment, null);
            _listview = _rootView.FindViewById<ListView>(Resource.Id.listview);
            // Loading starts on every view creation; the rest of the chain runs in the success
            // callbacks.
            GetCountryData();
            return _rootView;
        }

        private void GetListPublicHolidaySuccess(IList<PublicHolidayInfo> publicHolidays)
        {
            // Get upcoming and past public holidays
            var phHelper = new PublicHolidayHelper();
            // Both the adapter rows and the scroll position come from the helper, so the list it
            // holds after this assignment is what the rows index.
            phHelper.PublicHolidays = publicHolidays;

            _listview.Adapter = new PublicHolidayItemAdapter(Activity as BaseActivity, phHelper.PublicHolidays);
            _listview.Divider = null;
            // Scrolls so the row at the helper's NearestUpcomingEventIndex is at the top when the
            // list opens.
            _listview.SetSelection(phHelper.NearestUpcomingEventIndex);

            // The dialog opened in GetCountryData or OnCountrySelection is closed here on success;
            // failures go to HandleException instead.
            HideProgressDialog();
        }

        private void GetCountryData()
        {
            ShowProgressDialog("Loading data...");
            try
            {
                // Forces a full collection and waits for finalizers before loading; any exception
                // is only written to the console, so loading still continues.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error: " + e);
            }
            // Must run before GetCountries, because the success callback anchors the popup to this
            // chip.
            _tvCountry = Activity.FindViewById<TextView>(Resource.Id.toolbar_country);
            PublicHolidays.GetCountries(GetCountryDataSuccess, HandleException);
        }

        private void GetCountryDataSuccess(IList<CountryInfo> countries)
        {
            _countries = countries;

            // A new popup is built on each country load, anchored to the chip so it opens from it.
            _popupMenu = new PopupMenu(Activity, _tvCountry);
            // The popup holds the toolbar_country menu's items as well as the country names;
            // OnMenuItemClick skips the action_country item.
            _popupMenu.MenuInflater.Inflate(Resource.Menu.toolbar_country, _popupMenu.Menu);
            _popupMenu.SetOnMenuItemClickListener(this);
            foreach (var country in countries)
            {
                // Items added by title only get item id 0, so they pass the action_country check
                // and are told apart by their text.
                _popupMenu.Menu.Add(country.Name);
            }

            // The first load uses whichever entry GetSelectedCountryItem picks from the list and
            // reads its Code.
            GetPublicHolidayData(countries.GetSelectedCountryItem().Code);
        }

        private void GetPublicHolidayData(string countryCode)
        {
            // Each call restyles the chip and registers this fragment as its click listener again,
            // which OnDestroy clears.
            _tvCountry.Background = ContextCompat.GetDrawable(Activity, Resource.Drawable.black_round_bg);
            _tvCountry.SetOnClickListener(this);
            // The chip shows the first two characters of the code, so the code must have at least
            // two characters or Substring throws.
            _tvCountry.Text = countryCode.Substring(0, 2);

            // Holidays are requested relative to today; the result goes to
            // GetListPublicHolidaySuccess, which replaces the adapter.
            PublicHolidays.GetPublicHolidays(DateTime.Today, countryCode, GetListPublicHolidaySuccess, HandleException);
        }

        /// <summary>
        /// Returns true for every item so the click counts as handled, including the action_country
        /// item, which starts nothing here.
        /// </summary>
        public bool OnMenuItemClick(Android.Views.IMenuItem item)
        {
            if (item.ItemId != Resource.Id.action_country)
                OnCountrySelection(item);

            return true;
        }

        private void OnCountrySelection(Android.Views.IMenuItem item)
        {
            // The index comes from matching the item's string form against the cached countries.
            var countryIndex = _countries.GetSelectedCountryIndex(item.ToString());
            // The dialog is opened here because GetPublicHolidayData opens none;
            // GetListPublicHolidaySuccess closes it.
            ShowProgressDialog("Loading data...");
            GetPublicHolidayData(_countries[countryIndex].Code);
        }

        private void ShowPopupCountry()
        {
            // Does nothing until the country list has loaded and the popup exists.
            _popupMenu?.Show();
        }

        public override void OnStop()
        {
            // The chip belongs to the activity's toolbar, so hiding it here keeps it from staying
            // on screen after this fragment stops.
            if(_tvCountry != null) _tvCountry.Visibility = ViewStates.Gone;
            base.OnStop();
        }

        public override void OnDestroy()
        {
            // The chip outlives this fragment, so it lets go of this fragment as its listener.
            _tvCountry?.SetOnClickListener(null);
            base.OnDestroy();
        }

        public void OnClick(View v)
        {
            // The id check keeps a click from any view other than the country chip from opening
            // the popup.
            if (v.Id == Resource.Id.toolbar_country)
                ShowPopupCountry();
        }

    }

    /// <summary>
    /// Binds holiday rows to list views, choosing a layout for each row from flags on its
    /// PublicHolidayInfo.
    /// </summary>
    public class PublicHolidayItemAdapter : Android.Widget.BaseAdapter
    {
        /// <summary>
        /// Indexed directly by list position, including the separator rows mixed in among the
        /// holidays.
        /// </summary>
        private IList<PublicHolidayInfo> _publicHolidays;
        BaseActivity _baseActivity;

        #region [Constants]

        /// <summary>
        /// These values double as view-type ids, so they must stay within 0 to ViewTypeCount minus
        /// one; ItemTypeCurrent marks the closest event, whose row GetView builds separately.
        /// </summary>
        const int ItemTypePassed = 0;
        const int ItemTypeCurrent = 1;
        const int ItemTypeCurrentYear = 2;
        const int ItemTypeFutureYear = 3;
        const int ItemTypeRegional = 4;

        #endregion
        public PublicHolidayItemAdapter(BaseActivity activity, IList<PublicHolidayInfo> list)
        {
            _publicHolidays = list;
            _baseActivity = activity;
        }

        public override int Count => _publicHolidays.Count;

        /// <summary>
        /// Rows are bound from the list by position, not through GetItem.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // Ids are positions, so an id matches a holiday only while the list is unchanged.
            return position;
        }

        /// <summary>
        /// The separator view made last; each separator row gets a view of its own, as a view can
        /// show in one row only.
        /// </summary>
        private View _separateItem;
        /// <summary>
        /// Text view inside _separateItem that shows the separator's FormattedDate.
        /// </summary>
        private TextView _tvNextYear;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = _publicHolidays[position];
            PublicHolidayViewHolder viewHolder;

            // Separate item
            if (item.SeparateItem)
            {
                // Inflated anew and returned without a tag, so the ListView may hand it back later
                // as convertView; the tag check further down keeps it from being reused for a
                // holiday row.
                _separateItem = LayoutInflater.From(_baseActivity).Inflate(Resource.Layout.public_holiday_separate_item, null);
                _tvNextYear = _separateItem.FindViewById<TextView>(Resource.Id.tv_next_year);
                _tvNextYear.Text = item.FormattedDate;
                return _separateItem;
            }

            // Special view holder for the closest event
            if (item.IsClosestEvent)
            {
                // The four branches choose a layout by two tests, whether the date is today and
                // whether the holiday is transferred, and each inflates a fresh view, ignoring
                // convertView.
                var date = item.Date; 

                // Today and transferred: today layout with the holiday image shown.
                if (date.Date == DateTime.Today && item.Transferred)
                {
                    // If the date is today, show different layout
                    convertView = LayoutInflater.From(_baseActivity).Inflate(Resource.Layout.public_holiday_today_item, null);
                    var tvName = convertView.FindViewById<TextView>(Resource.Id.tv_today_holiday_title);
                    tvName.Text = item.Name;
                    var tvDate = convertView.FindViewById<TextView>(Resource.Id.tv_today_holiday_date);
                    tvDate.Text = item.FormattedDate;
                    var ivHoliday = convertView.FindViewById<ImageView>(Resource.Id.iv_today_holiday);
                    ivHoliday.Visibility = ViewStates.Visible;
                }
                else if (date.Date == DateTime.Today)
                {
                    // Today but not transferred: the same layout with the image hidden.
                    convertView = LayoutInflater.From(_baseActivity).Inflate(Resource.Layout.public_holiday_today_item, null);
                    var tvName = convertView.FindViewById<TextView>(Resource.Id.tv_today_holiday_title);
                    tvName.Text = item.Name;
                    var tvDate = convertView.FindViewById<TextView>(Resource.Id.tv_today_holiday_date);
                    tvDate.Text = item.FormattedDate;
                    var ivHoliday = convertView.FindViewById<ImageView>(Resource.Id.iv_today_holiday);
                    ivHoliday.Visibility = ViewStates.Gone;
                }
                else if (item.Transferred == false)
                {
                    // Not today and not transferred: the standard holder layout with its day
                    // counter, and the image hidden.
                    convertView = LayoutInflater.From(_baseActivity).Inflate(Resource.Layout.public_holiday_item_holder, null);

                    var timeCounter = convertView.FindViewById<TextView>(Resource.Id.tv_time_counter);
                    timeCounter.Text = item.DayCounter;

                    var textViewHoliday = convertView.FindViewById<TextView>(Resource.Id.holiday_title);
                    textViewHoliday.Text = item.Name;

                    var textViewDate = convertView.FindViewById<TextView>(Resource.Id.holiday_date);
                    textViewDate.Text = item.FormattedDate;

                    // image holiday
                    var ivHoliday = convertView.FindViewById<ImageView>(Resource.Id.iv_holiday);
                    ivHoliday.Visibility = ViewStates.Gone;
                }
                else
                {
                    // Not today but transferred: as the branch above, except the image is visible.
                    convertView = LayoutInflater.From(_baseActivity).Inflate(Resource.Layout.public_holiday_item_holder, null);

                    var timeCounter = convertView.FindViewById<TextView>(Resource.Id.tv_time_counter);
                    timeCounter.Text = item.DayCounter;

                    var textViewHoliday = convertView.FindViewById<TextView>(Resource.Id.holiday_title);
                    textViewHoliday.Text = item.Name;

                    var textViewDate = convertView.FindViewById<TextView>(Resource.Id.holiday_date);
                    textViewDate.Text = item.FormattedDate;

                    // image holiday
                    var ivHoliday = convertView.FindViewById<ImageView>(Resource.Id.iv_holiday);
                    ivHoliday.Visibility = ViewStates.Visible;
                }
                return convertView;
            }

            // A recycled view is reused only when it carries a PublicHolidayViewHolder tag; views
            // from the separator and closest-event branches have none, so they lead to a fresh
            // inflate.
            if (convertView == null || (convertView.Tag is PublicHolidayViewHolder) == false)
            {

                viewHolder = new PublicHolidayViewHolder();
                // Inflating against the parent without attaching gives the row the ListView's
                // layout parameters.
                convertView = LayoutInflater.From(_baseActivity).Inflate(Resource.Layout.public_holiday_item, parent, false);

                viewHolder.LlDayCounter = convertView.FindViewById<LinearLayout>(Resource.Id.ll_day_counter);
                viewHolder.TvDayCounter = convertView.FindViewById<TextView>(Resource.Id.tv_time_counter);
                viewHolder.TvSince = convertView.FindViewById<TextView>(Resource.Id.tv_since);
                viewHolder.TvHolidayTitle = convertView.FindViewById<TextView>(Resource.Id.holiday_title);
                viewHolder.TvHolidayDate = convertView.FindViewById<TextView>(Resource.Id.holiday_date);
                viewHolder.IvTransfer = convertView.FindViewById<ImageView>(Resource.Id.iv_holiday);
                convertView.Tag = viewHolder;


            }
            else
            {
                viewHolder = convertView.Tag as PublicHolidayViewHolder;
            }

            // set colors for each UI element depending on PH category
            switch (GetItemViewType(position))
            {
                // past
                case ItemTypePassed:
                    // Past rows are gray and labelled SINCE; the other categories share UNTIL and
                    // differ only in color. ItemTypeCurrent needs no case because closest-event
                    // rows return earlier.
                    SetDateColor(viewHolder.LlDayCounter.Background, Resource.Color.holiday_list_gray);
                    viewHolder.TvSince.Text = "SINCE";
                    break;
                // regional
                case ItemTypeRegional:
                    // Example: a regional holiday in the current year is orange, since
                    // GetItemViewType tests Regional before IsInCurrentYear.
                    SetDateColor(viewHolder.LlDayCounter.Background, Resource.Color.holiday_list_orange);
                    viewHolder.TvSince.Text = "UNTIL";
                    break;
                // current year
                case ItemTypeCurrentYear:
                    SetDateColor(viewHolder.LlDayCounter.Background, Resource.Color.holiday_list_bluedark);
                    viewHolder.TvSince.Text = "UNTIL";
                    break;
                // future year
                case ItemTypeFutureYear:
                    SetDateColor(viewHolder.LlDayCounter.Background, Resource.Color.holiday_list_blue);
                    viewHolder.TvSince.Text = "UNTIL";
                    break;
            }

            if (item.Transferred)
            {
                viewHolder.IvTransfer.Visibility = ViewStates.Visible;
            }
            else
            {
                // Invisible rather than Gone keeps the image's space in the row layout.
                viewHolder.IvTransfer.Visibility = ViewStates.Invisible;
            }

            // Text is set on every bind, overwriting whatever a recycled row showed.
            viewHolder.TvDayCounter.Text = item.DayCounter;
            viewHolder.TvHolidayTitle.Text = item.Name;
            viewHolder.TvHolidayDate.Text = item.FormattedDate;
            return convertView;
        }

        #region [View Holder]

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in the Java-side View.Tag.
        /// </summary>
        private class PublicHolidayViewHolder : Java.Lang.Object
        {
            public LinearLayout LlDayCounter { get; set; }
            public TextView TvSince { get; set; }
            public TextView TvDayCounter { get; set; }
            public TextView TvHolidayTitle { get; set; }
            public TextView TvHolidayDate { get; set; }
            public ImageView IvTransfer { get; set; }
        }

        /// <summary>
        /// Must be greater than every value GetItemViewType returns; the five constants run from 0
        /// to 4.
        /// </summary>
        public override int ViewTypeCount => 5;

        public override int GetItemViewType(int position)
        {
            var item = _publicHolidays[position];

            // Checks run in order, so an earlier flag wins: a passed holiday is gray even if it is
            // also regional. An item with none of the flags falls through to ItemTypePassed.
            if (item.IsPassed)
            {
                return ItemTypePassed;
            }
            else if (item.IsClosestEvent)
            {
                return ItemTypeCurrent;
            }
            else if (item.Regional)
            {
                return ItemTypeRegional;
            }
            else if (item.IsInCurrentYear)
            {
                return ItemTypeCurrentYear;
            }
            else if (item.IsInFutureYear)
            {
                return ItemTypeFutureYear;
            }

            return ItemTypePassed;
        }

        // set the color of the scope
        private void SetDateColor(Drawable drawable, int color)
        {
            // Mutating first gives this drawable its own state, so recoloring one row's background
            // does not change other views that share the same drawable resource.
            drawable.Mutate();
            // Only shape, gradient and plain color drawables are recolored, and any other
            // background keeps its color; the color argument is a resource id resolved through the
            // activity.
            if (drawable is ShapeDrawable shapeDrawable)
            {
                shapeDrawable.Paint.Color = new Color(ContextCompat.GetColor(_baseActivity, color));
            }
            else if (drawable is GradientDrawable gradientDrawable)
            {
                gradientDrawable.SetColor(new Color(ContextCompat.GetColor(_baseActivity, color)));
            }
            else if (drawable is ColorDrawable colorDrawable)
            {
                colorDrawable.Color = new Color(ContextCompat.GetColor(_baseActivity, color));
            }
        }

        #endregion
    }
}

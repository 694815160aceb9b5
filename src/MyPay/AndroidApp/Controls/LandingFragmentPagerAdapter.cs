using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using MyPay.AndroidApp.Fragments;
using MyPay.AndroidApp.Helper;

namespace MyPay.AndroidApp.Controls
{
    /// <summary>
    /// The home pager's pages, added one by one before SetupViewPager hands them to the pager.
    /// When a page becomes current the host is told the previous and new positions, the dots
    /// get the page's background, the toolbar shows the page's title and, on the public holiday
    /// page only, the country chip, and the page updates itself.
    /// </summary>
    public class LandingFragmentPagerAdapter : FragmentStatePagerAdapter, ViewPager.IOnPageChangeListener
    {
        private readonly List<BaseFragment> _pages = new List<BaseFragment>();
        private readonly ViewPager _viewPager;
        private readonly Action<int, int> _onPageSelected;
        private readonly Action<bool> _onIndicatorBackgroundChanged;
        private readonly BaseActivity _activity;
        private int _currentPosition;

        public LandingFragmentPagerAdapter(FragmentManager fm, ViewPager viewPager, Action<int, int> onPageSelected, Action<bool> onIndicatorBackgroundChanged, BaseActivity activity) : base(fm)
        {
            _viewPager = viewPager;
            _onPageSelected = onPageSelected;
            _onIndicatorBackgroundChanged = onIndicatorBackgroundChanged;
            _activity = activity;
        }

        public override int Count => _pages.Count;

        public override Fragment GetItem(int position)
        {
            return _pages[position];
        }

        /// <summary>
        /// Adds a page of type T after the others, with the given arguments.
        /// </summary>
        public void AddNewPage<T>(params FragmentArgument[] arguments) where T : BaseFragment, new()
        {
            var page = new T();
            if (arguments.Length > 0)
            {
                page.Arguments = new Bundle();
                foreach (var argument in arguments)
                {
                    page.Arguments.PutValue(argument);
                }
            }

            _pages.Add(page);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Gives the pages to the pager, all kept alive, and starts following page changes.
        /// </summary>
        public void SetupViewPager()
        {
            _viewPager.OffscreenPageLimit = _pages.Count;
            _viewPager.Adapter = this;
            _viewPager.AddOnPageChangeListener(this);
        }

        /// <summary>
        /// Shows the page at position, or the last page when there are fewer. The page is handled
        /// as selected even when it is current already, as the first page is after setup.
        /// </summary>
        public void SetCurrentItem(int position)
        {
            var previous = _viewPager.CurrentItem;
            _viewPager.SetCurrentItem(position, false);
            if (_viewPager.CurrentItem == previous)
            {
                OnPageSelected(previous);
            }
        }

        public void OnPageSelected(int position)
        {
            _onPageSelected(_currentPosition, position);
            _currentPosition = position;

            var page = _pages[position];
            _onIndicatorBackgroundChanged(!(page is SummaryFragment || page is LeaveSummaryFragment));
            _activity.Title = page.Title;

            var countryChip = _activity.FindViewById(Resource.Id.toolbar_country);
            if (countryChip != null)
            {
                countryChip.Visibility = page is PublicHolidayFragment ? ViewStates.Visible : ViewStates.Gone;
            }

            // Right after setup the page's view may not be made yet, so the update waits for the
            // pager's pending work and is skipped for a page without a view.
            _viewPager.Post(() =>
            {
                if (page.View != null)
                {
                    page.Update();
                }
            });
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageScrollStateChanged(int state)
        {
        }
    }
}

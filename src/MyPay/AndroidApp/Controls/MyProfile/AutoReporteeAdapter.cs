/*
 * Serves as an ArrayAdapter for auto-complete suggestions over a list of strings. It keeps the
 * full list and a current match list. Count, GetItem and GetView read only the match list. The
 * nested filter finds case-insensitive substring matches in the full list, and PublishResults
 * swaps in the matches and refreshes the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MyPay.Core;

namespace MyPay.AndroidApp.Controls.MyProfile
{
    public class AutoReporteeAdapter : ArrayAdapter, IFilterable
    {
        #region Properties

        private LayoutInflater _inflater;
        private Filter _filter;
        /// <summary>
        /// The full list that filtering always searches; it is never replaced after construction.
        /// </summary>
        private List<string> _allEmployeeReportee;
        /// <summary>
        /// The list currently shown; Count and GetItem index into it.
        /// </summary>
        private List<string> _matchEmployeeReportee;

        #endregion
        #region Constructs

        public AutoReporteeAdapter(Activity context, int txtViewResourceId, List<string> listEmployeeReportee) : base(context, txtViewResourceId, listEmployeeReportee)
        {
            _inflater = context.LayoutInflater;
            // The filter keeps this adapter so it can read the full list and replace the match
            // list.
            _filter = new SuggestionsFilter(this);
            _allEmployeeReportee = listEmployeeReportee;
            // Both fields start as the same list instance, so every item shows until a filter
            // result is published.
            _matchEmployeeReportee = listEmployeeReportee;
        }

        #endregion
        #region Functions

        public override int Count
        {
            // This is the match count, not the count of the list handed to the base ArrayAdapter.
            get { return _matchEmployeeReportee.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return _matchEmployeeReportee[position];
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // A recycled view is reused as is; otherwise the platform's one-line text layout is
            // inflated with no parent.
            if (view.IsNullValue()) view = _inflater.Inflate(global::Android.Resource.Layout.SimpleListItem1, null);

            // set view text to selected item
            view.FindViewById<TextView>(global::Android.Resource.Id.Text1).Text = GetItem(position).ToString();
            // Padding is in pixels and is set again on every call, recycled views included.
            view.SetPadding(20, 30, 20, 30);
            return view;
        }

        public override Filter Filter
        {
            get { return _filter; }
        }

        class SuggestionsFilter : Filter
        {
            readonly AutoReporteeAdapter _adapter;

            public SuggestionsFilter(AutoReporteeAdapter adapter)
            {
                _adapter = adapter;
            }

            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                FilterResults results = new FilterResults();
                // A null constraint leaves the results without values, so PublishResults keeps the
                // current match list.
                if (constraint.IsNotNullValue())
                {
                    var searchFor = constraint.ToString();
                    // Only the constraint is trimmed. For example, " an " becomes "an" and matches
                    // "Dan". A blank constraint matches every item.
                    var matchList = from i in _adapter._allEmployeeReportee
                                    where i.ToLower().Contains(searchFor.Trim().ToLower())
                                    select i;

                    results.Values = matchList.ToArray();
                    // The lazy query runs once for the array and again for this count.
                    results.Count = matchList.ToList().Count;
                }

                return results;
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                // The match list that Count and GetItem read is swapped here, on the UI thread,
                // right before the refresh; a null constraint brings no values and keeps it.
                if (results.Values.IsNotNullValue())
                {
                    _adapter._matchEmployeeReportee = ((string[])results.Values).ToList();
                }
                // The list refreshes even when no new values were published.
                _adapter.NotifyDataSetChanged();
            }
        }

        #endregion
    }
}

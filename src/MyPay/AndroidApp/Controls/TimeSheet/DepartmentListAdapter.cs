/*
 * Lists departments, each with a radio button for a single choice, and filters the list by display
 * name. Two lists are kept: the original, which filtering never changes, and the shown list, which
 * Count and GetView read. Both start as the same reference. SuggestionsFilter builds matches off
 * the UI thread, and PublishResults swaps them in as the shown list. The choice is stored as a
 * department Id, both here and in TimeSheetDetailFragment.IdDepartmentSelect, so it stays correct
 * when filtering changes positions.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using MyPay.Core;
using MyPay.Core.BusinessLayer.Model.TimeSheet;
using System.Linq;
using Android.Widget;
using Java.Lang;
using Android.Views.InputMethods;
using MyPay.AndroidApp.Helper;
using System;
using MyPay.AndroidApp.Fragments;

namespace MyPay.AndroidApp.Controls.TimeSheet
{
    public class DepartmentListAdapter : BaseAdapter, IFilterable
    {
        public delegate void UpdateOnRadioButtonChange(bool allUnchecked);
        public event UpdateOnRadioButtonChange RadioButtonChanged = null;
        /// <summary>
        /// A department Id, compared against ChildrenModel.Id, not a list position.
        /// </summary>
        public int SelectedDepartmentId { get; set; }
        private Context _context;
        private IList<ChildrenModel> _listDepartmentShow;
        private IList<ChildrenModel> _listOriginalDepartment;


        public DepartmentListAdapter(Context context, IList<ChildrenModel> listDepartment)
        {
            _listDepartmentShow = listDepartment;
            _listOriginalDepartment = listDepartment;
            _context = context;
            Filter = new SuggestionsFilter(this);
        }

        /// <summary>
        /// A null shown list counts as empty.
        /// </summary>
        public override int Count => _listDepartmentShow.IsNotNullValue() == false ? 0 : _listDepartmentShow.Count;

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }
        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A fresh view is inflated on every call, so the radio state and the click handler are
            // rebuilt from SelectedDepartmentId each time.
            convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.layout_row_department_list_timesheet, parent, false);
            TextView tvDisplayNameDepartment = convertView.FindViewById<TextView>(Resource.Id.tvDisplayNameDepartment);
            TextView tvNameDepartment = convertView.FindViewById<TextView>(Resource.Id.tvNameDepartment);
            RadioButton rbSelectDepartment = convertView.FindViewById<RadioButton>(Resource.Id.rbSelectDepartment);
            ChildrenModel childrenModel = _listDepartmentShow[position];
            tvDisplayNameDepartment.Text = childrenModel.DisplayName;
            tvNameDepartment.Text = childrenModel.Name;
            rbSelectDepartment.Checked = childrenModel.Id == SelectedDepartmentId;
            rbSelectDepartment.Tag = childrenModel.Id;

            // Radio buttons in separate rows are not grouped, so the NotifyDataSetChanged at the
            // end of this handler is what clears the previously checked row.
            rbSelectDepartment.Click += delegate
            {
                // Closes the soft keyboard attached to this row's window before the choice is
                // applied.
                InputMethodManager inputMethodManager = (InputMethodManager)_context.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(convertView.WindowToken, HideSoftInputFlags.None);
                SelectedDepartmentId = (int)rbSelectDepartment.Tag;
                TimeSheetDetailFragment.IdDepartmentSelect = childrenModel.Id;
                // The argument passed here is always true.
                RadioButtonChanged?.Invoke(true);
                NotifyDataSetChanged();
            };
            return convertView;
        }

        /// <summary>
        /// Created once in the constructor, holding a reference back to this adapter.
        /// </summary>
        public Filter Filter { get; private set; }

        public class SuggestionsFilter : Filter
        {
            private DepartmentListAdapter _departmentAdapter;

            public SuggestionsFilter(DepartmentListAdapter adapter)
            {
                _departmentAdapter = adapter;
            }

            protected override FilterResults PerformFiltering(ICharSequence constraint)
            {
                FilterResults results = new FilterResults();

                try
                {
                    // Any non-empty constraint filters the list; an empty one restores the whole
                    // original list.
                    if (!string.IsNullOrEmpty(constraint.ToString()) || constraint.Length() > 0)
                    {

                        string searchFor = constraint.ToString();

                        IEnumerable<ChildrenModel> filteredList =
                            _departmentAdapter._listOriginalDepartment.Where(i => i.DisplayName.ToLower().Contains(searchFor.Trim().ToLower()));

                        if (filteredList.IsNotNullValue())
                        {
                            // The shown list is not touched on the filter's worker thread;
                            // PublishResults puts these values in its place.
                            results.Values = filteredList.Select<ChildrenModel, Java.Lang.Object>(x => new JavaObjectWrapper(x)).ToArray();
                            // Count is set only on this branch; the empty-constraint branch leaves
                            // it at its default.
                            results.Count = filteredList.ToList().Count;
                        }
                        constraint.Dispose();
                    }
                    else
                    {
                        // Filtering always starts from the original list, so clearing the search
                        // text brings back every department.
                        results.Values = _departmentAdapter._listOriginalDepartment.Select<ChildrenModel, Java.Lang.Object>(x => new JavaObjectWrapper(x)).ToArray();
                    }
                }
                catch (System.Exception e)
                {
                    // Errors are only logged, and the results built so far are still returned.
                    System.Console.WriteLine("Error: " + e.Message);
                }


                return results;

            }

            protected override void PublishResults(ICharSequence constraint, FilterResults results)
            {

                try
                {
                    // The shown list is swapped on the UI thread, right before the refresh, so Count
                    // and GetView never read a list that changes under them.
                    if (results.Values.IsNotNullValue())
                    {
                        // Unwraps each JavaObjectWrapper back to its ChildrenModel into a new
                        // list; the original list is left unchanged.
                        _departmentAdapter._listDepartmentShow = ((Java.Lang.Object[])results.Values).Select(x => (ChildrenModel)((JavaObjectWrapper)x).Object).ToList();
                    }
                    // The refresh runs even when Values is null, in which case the previous shown
                    // list stays.
                    _departmentAdapter.NotifyDataSetChanged();

                    if (!string.IsNullOrEmpty(constraint.ToString()) || constraint.Length() > 0)
                    {
                        constraint.Dispose();
                    }

                    if (results.IsNotNullValue() || results.Count > 0)
                    {
                        results.Dispose();
                    }
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine("Error: " + e.Message);
                }

            }
        }
    }
}

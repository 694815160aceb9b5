/*
 * A collapsible section: tapping the header text hides or shows a content area, animates its
 * height and swaps the arrow icon on the header's right side. Every constructor inflates the same
 * layout, and the content starts hidden. Expanding measures the content with no size limits to
 * learn its natural height, then a ValueAnimator grows the layout height from 0 to that value.
 * Collapsing animates from the current height to 0 and hides the content once the animation ends.
 * At the end of each animation, subscribers to OnExpandingAnimationEndEvent learn whether the
 * section is now open or closed, read from the content's visibility at that moment.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Android.Animation;
using Android.Graphics.Drawables;

namespace MyPay.AndroidApp.CustomControls
{
    public class ExpandableLayout : LinearLayout, View.IOnClickListener
    {
        public delegate void OnExpandingAnimationEnd(object sender, OnAnimationEndEvent e);

        private Context _context;
        public LinearLayout ContentLayout { get; set; }
        public TextView HeaderTextView;

        public event OnExpandingAnimationEnd OnExpandingAnimationEndEvent;

        public ExpandableLayout(Context context) : base(context)
        {
            _context = context;
            InitializeLayout();
        }

        public ExpandableLayout(Context context, string header) : base(context)
        {
            _context = context;
            InitializeLayout(header);
        }

        public ExpandableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
            InitializeLayout();
        }

        public ExpandableLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            _context = context;
            InitializeLayout();
        }

        public ExpandableLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            _context = context;
            InitializeLayout();
        }

        /// <summary>
        /// The header is upper-cased when one is given; with null, the header keeps whatever text
        /// the layout defines.
        /// </summary>
        private void InitializeLayout(string header = null)
        {
            Inflate(_context, Resource.Layout.expandable_layout, this);
            HeaderTextView = FindViewById<TextView>(Resource.Id.headertextview);
            if (null != header)
            {
                HeaderTextView.Text = header.ToUpper();
            }
            ContentLayout = FindViewById<LinearLayout>(Resource.Id.contentlayout);
            // Starting as Gone is what makes OnClick treat the first tap as an expand.
            ContentLayout.Visibility = ViewStates.Gone;
            HeaderTextView.SetOnClickListener(this);
        }

        public void OnClick(View v)
        {
            // Visibility, not height, is the open/closed flag for the whole control.
            if (ContentLayout.Visibility.Equals(ViewStates.Gone))
            {
                ContentLayout.Visibility = ViewStates.Visible;

                // Measuring with unspecified width and height gives the content's full natural
                // height regardless of the parent's size, so content measuring 240 px animates
                // from 0 to 240.
                int widthSpec = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                int heightSpec = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                ContentLayout.Measure(widthSpec, heightSpec);

                ValueAnimator animator = slideAnimator(0, ContentLayout.MeasuredHeight);
                animator.Start();

                // change drawable of arrow            
                HeaderTextView.SetCompoundDrawablesWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(_context, Resource.Drawable.down_arrow), null);
            }
            else
            {
                // Collapse starts from the height actually on screen rather than from a fresh
                // measurement.
                int finalHeight = ContentLayout.Height;
                ValueAnimator animator = slideAnimator(finalHeight, 0);
                animator.Start();

                // change drawable of arrow
                HeaderTextView.SetCompoundDrawablesWithIntrinsicBounds(null, null, ContextCompat.GetDrawable(_context, Resource.Drawable.right_arrow), null);

                // Hidden only after the collapse finishes, so the shrinking is visible. The end
                // report from slideAnimator is moved after this handler, so it sees the section
                // hidden and reports it as closed.
                animator.AnimationEnd -= Animator_AnimationEnd;
                animator.AnimationEnd += (sender, args) => 
                {
                    ContentLayout.Visibility = ViewStates.Gone;
                };
                animator.AnimationEnd += Animator_AnimationEnd;
            }
        }       

        private ValueAnimator slideAnimator(int start, int end)
        {

            ValueAnimator animator = ValueAnimator.OfInt(start, end);

            // Each frame writes the animated value into the content's layout height and reassigns
            // the params so the view is laid out again; after an expand the height stays fixed at
            // the measured value.
            animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                //Update Height
                int value = (int)animator.AnimatedValue;

                ViewGroup.LayoutParams layoutParams = ContentLayout.LayoutParameters;
                layoutParams.Height = value;
                ContentLayout.LayoutParameters = layoutParams;
            };

            // Attached to every animator, so both expand and collapse report their end.
            animator.AnimationEnd += Animator_AnimationEnd;

            return animator;
        }

        private void Animator_AnimationEnd(object sender, EventArgs e)
        {
            // With no subscribers nothing is reported.
            if (this.OnExpandingAnimationEndEvent == null) return;

            if (ContentLayout.Visibility == ViewStates.Gone)
                OnExpandingAnimationEndEvent?.Invoke(this, new OnAnimationEndEvent(OnAnimationEndEvent.States.Closed));
            else
                OnExpandingAnimationEndEvent?.Invoke(this, new OnAnimationEndEvent(OnAnimationEndEvent.States.Opened));
        }

        /// <summary>
        /// Hides the view with id lineview; nothing here shows it again.
        /// </summary>
        public void RemoveLine()
        {
            FindViewById(Resource.Id.lineview).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Event arguments carrying the state the section reached, set once in the constructor.
        /// </summary>
        public class OnAnimationEndEvent : EventArgs
        {
            public States CurrentState { get; private set; }
            public OnAnimationEndEvent(States state)
            {
                this.CurrentState = state;
            }
            public enum States
            {
                Opened, Closed
            }
        }
    }
}

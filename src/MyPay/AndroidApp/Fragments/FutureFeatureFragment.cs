/*
 * Shows a fixed placeholder screen: the fragment sets its title when constructed and inflates one
 * static layout without attaching it to a container.
 */
using Android.OS;
using Android.Views;

namespace MyPay.AndroidApp.Fragments
{
    public class FutureFeatureFragment : BaseFragment
    {
        public FutureFeatureFragment()
        {
            Title = "Future Feature";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            return inflater.Inflate(Resource.Layout.fragment_future_feature, null);
        }
    }
}

using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Webkit;

namespace MyPay.AndroidApp.CustomControls
{
    /// <summary>
    /// WebView that tells its owner when a page has finished loading.
    /// </summary>
    public class MyPayWebView : WebView
    {
        private Action _onLoadFinish;

        public MyPayWebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetWebViewClient(new LoadFinishWebViewClient(this));
        }

        /// <summary>
        /// The JNI constructor sets no client, because the Java instance already has one.
        /// </summary>
        public MyPayWebView(IntPtr handle, JniHandleOwnership owner) : base(handle, owner)
        {
        }

        /// <summary>
        /// The action runs after every page load that finishes from now on; a load that has
        /// already finished does not run it.
        /// </summary>
        public void OnLoadFinish(Action onLoadFinish)
        {
            _onLoadFinish = onLoadFinish;
        }

        private class LoadFinishWebViewClient : WebViewClient
        {
            private readonly MyPayWebView _webView;

            public LoadFinishWebViewClient(MyPayWebView webView)
            {
                _webView = webView;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                _webView._onLoadFinish?.Invoke();
            }
        }
    }
}

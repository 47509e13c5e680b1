/*
 * Replaces the Android rendering of the shared CustomWebView so that the native web view loads the
 * bundled pdf.js viewer page, pointed at a PDF in the app's private files folder.
 */
using Android.Content;
using Android.Net.Http;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Valrevex.CustomWebView), typeof(Valrevex.Droid.CustomWebViewRenderer))]

namespace Valrevex.Droid
{
    public class CustomWebViewRenderer : WebViewRenderer
    {

        public CustomWebViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            // Runs only when an element is attached; on detach NewElement is null and Control is
            // not touched.
            if (e.NewElement != null)
            {
                var customWebView = Element as CustomWebView;
                Control.Settings.AllowUniversalAccessFromFileURLs = true;
                Control.Settings.AllowFileAccess = true;
                Control.Settings.JavaScriptEnabled = true;
                Control.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                // The PDF path goes into the viewer's file query parameter, so mybooking.pdf must
                // already exist in FilesDir.
                Control.LoadUrl("file:///android_asset/pdfjs/web/viewer.html?file=" + Context.FilesDir.AbsolutePath + "/mybooking.pdf");
            }
        }
    }
}

/*
 * A page that shows the app-wide title in its header and hands a saved PDF to the platform share
 * sheet.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Valrevex
{
    public partial class MyWebPage : ContentPage
    {
        public MyWebPage()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates the label; the title is copied
            // once, so later changes to App.Titlename won't show.
            Lbl_WebViewHeader.Text = App.Titlename;
        }
        /// <summary>
        /// The share sheet's title comes from the page's Title, not the header label's text.
        /// </summary>
        private async void Btn_Dwnld_Clicked(object sender, EventArgs e)
        {
            // Shares mybooking.pdf from the folder App.WriteFileFromByteArray saved it to.
            await Share.RequestAsync(new ShareFileRequest
            {
                Title = this.Title,
                File = new ShareFile(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "mybooking.pdf"))
            }
            );
        }
    }
}

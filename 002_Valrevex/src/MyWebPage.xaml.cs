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
            // Lbl_WebViewHeader is declared in the XAML, so it exists only after
            // InitializeComponent; the title is read once and later App.Titlename changes are not
            // shown.
            Lbl_WebViewHeader.Text = App.Titlename;
        }
        private async void Btn_Dwnld_Clicked(object sender, EventArgs e)
        {
            // Shares a fixed app-data file path; if mybooking.pdf has not been saved yet, the
            // share request has no file to send.
            await Share.RequestAsync(new ShareFileRequest
            {
                Title = this.Title,
                File = new ShareFile("/data/user/0/nic.hp.valrevex/files/mybooking.pdf")
            }
            );
        }
    }
}

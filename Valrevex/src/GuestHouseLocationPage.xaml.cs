/*
 * Shows the accommodations in App.ListAccommodations as a list. Tapping one stores it in current
 * and opens an overlay whose web view embeds a map iframe for its gps_location. The overlay's
 * buttons hide it, dial the stored phone number, or open its location_link through Launcher, so an
 * item must be tapped before those buttons act on a selection.
 */
using System;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Valrevex
{
    public partial class GuestHouseLocationPage : ContentPage
    {
        /// <summary>
        /// Set only by an item tap, and read by the call and navigate handlers.
        /// </summary>
        Accommodation current;

        public GuestHouseLocationPage()
        {
            InitializeComponent();
            DetailedList.ItemsSource = App.ListAccommodations;
            // Sizes the list at 105 units per row, so four accommodations give a height of 420.
            DetailedList.HeightRequest = App.ListAccommodations.Count() * 105;
        }

        // The start's refresh replaces App.ListAccommodations after this page is built.
        protected override void OnAppearing()
        {
            base.OnAppearing();
            DetailedList.ItemsSource = App.ListAccommodations;
        }

        private void Btn_Close_Clicked(object sender, EventArgs e)
        {
            iFrameView.IsVisible = false;
        }

        private void DetailedList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Loading_activity.IsVisible = true;
            // Becomes null when the tapped item is not an Accommodation.
            current = e.Item as Accommodation;
            HtmlWebViewSource Maplink = new HtmlWebViewSource();
            Maplink.Html = "<html>\n" +
                "<head>\n" +
                    "<div>\n" +
                        "<iframe src='" + current.gps_location + "' " +
                        "width='100%' height='100%' style='border:0;' allowfullscreen='' loading='lazy'></iframe>\n" +
                    "</div>\n" +
                "</head>\n" +
            "</html>";
            iFrameWebView.Source = Maplink;
            iFrameView.IsVisible = true;
            Loading_activity.IsVisible = false;
        }

        async private void Btn_Call_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Any failure opening the tel: URI, including one from current being null, is
                // shown as an alert rather than thrown.
                await Launcher.OpenAsync("tel:" + current.RestHousePhoneNo);
            }
            catch (Exception ex)
            {
                // Catch the exception while opening URI.  
                await this.DisplayAlert(App.Titlename, ex.Message, "OK");
            }
        }

        async private void Btn_Navigate_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync(current.location_link);
            }
            catch (Exception ex)
            {
                // Catch the exception while opening URI.  
                await this.DisplayAlert(App.Titlename, ex.Message, "OK");
            }
        }
    }
}

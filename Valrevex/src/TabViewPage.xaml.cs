/*
 * Sets up the app's bottom-tab shell of four pages, with a toolbar logout item enabled only when a
 * mobile number is stored. Logout asks for confirmation, clears stored preferences except the PIN,
 * and swaps in a fresh shell so all tabs rebuild signed out.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Essentials;

namespace Valrevex
{
    public partial class TabViewPage : Xamarin.Forms.TabbedPage
    {
        public TabViewPage()
        {
            // Puts the tabs at the bottom on Android; other platforms ignore this setting.
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
            InitializeComponent();
            Children.Add(new MainPage());
            Children.Add(new CheckOthersPage());
            Children.Add(new GuestHouseLocationPage());
            Children.Add(new MyApplicationsPage());

            // A missing or empty UserMobile value leaves logout disabled.
            if (string.IsNullOrEmpty(Preferences.Get("UserMobile", "")))
            {
                Logout.IsEnabled = false;
                Logout.IconImageSource = "sa";
            }
            else
            {
                Logout.IsEnabled = true;
                Logout.IconImageSource = "Logout_ico.png";
            }

        }
        private async void Logout_Clicked(object sender, EventArgs e)
        {
            bool answer = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Logout from Him-Atithi App", "Click 'Logout' button to logout from this device OR Click 'Cancel' to close this alert without logging out!", "Logout", "Cancel");
            if (answer == true)
            {
                // The PIN is read before Clear and written back after it, so it is the only
                // preference kept.
                string pin = Preferences.Get("PIN", null);
                Preferences.Clear();
                Preferences.Set("PIN", pin);
                Logout.IsEnabled = false;
                Logout.IconImageSource = "sa";
                Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new TabViewPage())
                {
                    BarBackgroundColor = Color.FromHex("#1976D2"),
                    BarTextColor = Color.WhiteSmoke
                };
            }
        }
    }
}

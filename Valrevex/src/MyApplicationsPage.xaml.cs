/*
 * Lets the user see their submitted applications once a mobile number is stored under the
 * "UserMobile" preference; otherwise it shows a login view. That stored number is the state shared
 * by every handler: the constructor picks the visible view, while OnAppearing and a successful OTP
 * check load the list through HitService.GetMyApplications. The login flow runs in order: enter
 * digits, request an OTP (Btn_GenerateOTP), then submit it (Btn_Proceed), which compares it with
 * App.OTPNo. Tapping a list item fetches that application's status and pushes
 * ApplicationStatusPage.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valrevex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyApplicationsPage : ContentPage
    {
        /// <summary>
        /// The login or main view is chosen only here, at construction; later switches happen
        /// directly in Btn_Proceed_Clicked.
        /// </summary>
        public MyApplicationsPage()
        {
            InitializeComponent();
            if (string.IsNullOrEmpty(Preferences.Get("UserMobile", "")))
            {
                MainView.IsVisible = false;
                LoginView.IsVisible = true;
            }
            else
            {
                LoginView.IsVisible = false;
                MainView.IsVisible = true;
            }
        }

        #region -- Override --
        /// <summary>
        /// Reloads the list each time the page appears, so returning from ApplicationStatusPage
        /// refreshes it; with no stored number, nothing is fetched.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                HitService ws = new HitService();

                if (!string.IsNullOrEmpty(Preferences.Get("UserMobile", "")))
                {
                    Loading_activity.IsVisible = true;
                    var Response = await ws.GetMyApplications(Preferences.Get("UserMobile", "0"));
                    if (Response.Any())
                    {
                        // The count comes from the service result, e.g. three applications give
                        // "My Applications, Total: 3".
                        Lbl_Application.Text = $"My Applications, Total: {Response.Count}";
                        Lbl_ApplicationDetails.IsVisible = true;
                        Image_NoData.IsVisible = false;
                        // Highest ApplicationCode first.
                        DetailedList.ItemsSource = Response.OrderByDescending(x => x.ApplicationCode);
                        DetailedList.IsVisible = true;
                    }
                    else
                    {
                        // An empty result hides the list and its header and shows the no-data
                        // image instead.
                        Lbl_Application.Text = $"My Applications";
                        Lbl_ApplicationDetails.IsVisible = false;
                        Image_NoData.IsVisible = true;
                        DetailedList.IsVisible = false;
                    }
                }
                Loading_activity.IsVisible = false;
            }
            catch 
            {

            }
        }
        #endregion

        #region -- TapGestureRecognizer Tapped --
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Uses the stored number together with the tapped item's ApplicationCode to fetch the
        /// status.
        /// </summary>
        private async void DetailedList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Loading_activity.IsVisible = true;
            GetApplications Applications = e.Item as GetApplications;
            HitService ws = new HitService();
            var Response = await ws.GetApplicationStatus(Preferences.Get("UserMobile", ""), Applications.ApplicationCode);
            // Navigation happens only when a status comes back; the spinner is hidden in either
            // case.
            if(Response != null)
            {
                await Navigation.PushAsync(new ApplicationStatusPage(Response, Preferences.Get("UserMobile", "")));
            }
            Loading_activity.IsVisible = false;
           
        }
        #endregion

        #region -- MobileNo TextChanged --
        /// <summary>
        /// long.Parse serves as a numeric check: input such as "98a" throws, the alert is shown and
        /// the field is cleared. Clearing raises TextChanged again with empty text, which the first
        /// check returns from.
        /// </summary>
        private async void MobileNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(MobileNo.Text))
                return;
            try
            {
                long.Parse(MobileNo.Text);
            }
            catch
            {
                await DisplayAlert(App.Titlename, "Invalid Character Entered", "OK");
                MobileNo.Text = null;
            }
        }
        #endregion

        #region -- OTP Button Clik event --
        private async void Btn_GenerateOTP_Clicked(object sender, EventArgs e)
        {
            Loading_activity.IsVisible = true;
            HitService ws = new HitService();

            // The service returns a status code; only 200 advances the form, and any other code
            // leaves the number field editable so the request can be retried.
            var Response = await ws.OTPRequest(MobileNo.Text);
            if (Response == 200)
            {
                MobileNo.IsEnabled = false;
                Btn_GenerateOTP.IsVisible = false;
                // The placeholder shows App.OTPID so the user can match the OTP to this request.
                OTP.Placeholder = $"OTP for ID: {App.OTPID}";
                OTP.IsVisible = true;
                Btn_Proceed.IsVisible = true;
            }

            Loading_activity.IsVisible = false;
        }
        #endregion

        #region -- Proceed Button Clik event --
        private async void Btn_Proceed_Clicked(object sender, EventArgs e)
        {
            Loading_activity.IsVisible = true;

            HitService ws = new HitService();

            if (!string.IsNullOrEmpty(OTP.Text))
            {
                // Exact string comparison, so the entered OTP must match App.OTPNo character for
                // character.
                if (OTP.Text != App.OTPNo)
                {
                    await DisplayAlert("OTP Mismatched", "OTP Provided by you is not a valid OTP for this transaction. Please re-enter a valid OTP and Proceed!", "OK");
                }
                else
                {
                    // Save Login in Preferences
                    Preferences.Set("UserMobile", MobileNo.Text);
                    // This repeats the loading logic from OnAppearing so the list is filled
                    // immediately after login.
                    if (!string.IsNullOrEmpty(Preferences.Get("UserMobile", "")))
                    {
                        Loading_activity.IsVisible = true;
                        var Response = await ws.GetMyApplications(Preferences.Get("UserMobile", "0"));
                        if (Response.Any())
                        {
                            Lbl_Application.Text = $"My Applications, Total: {Response.Count}";
                            Lbl_ApplicationDetails.IsVisible = true;
                            Image_NoData.IsVisible = false;
                            DetailedList.ItemsSource = Response.OrderByDescending(x => x.ApplicationCode);
                            DetailedList.IsVisible = true;
                        }
                        else
                        {
                            Lbl_Application.Text = $"My Applications";
                            Lbl_ApplicationDetails.IsVisible = false;
                            Image_NoData.IsVisible = true;
                            DetailedList.IsVisible = false;
                        }
                    }
                    Loading_activity.IsVisible = false;

                    // Unhide All Option
                    LoginView.IsVisible = false;
                    MainView.IsVisible = true;
                    MobileNo.IsEnabled = true;
                    // Replacing MainPage with a new NavigationPage drops the current navigation
                    // stack and opens FillProfilePage.
                    Application.Current.MainPage = new NavigationPage(new FillProfilePage()) { BarBackgroundColor = Color.FromHex("#1976D2"), BarTextColor = Color.WhiteSmoke };
                }
            }
            else
            {
                await DisplayAlert("OTP not Entered", "Please Check your device's Messaging App and type the OTP received!", "OK");
            }
            // Hides the spinner on every path, including a mismatched or missing OTP.
            Loading_activity.IsVisible = false;
        }
        #endregion
        /// <summary>
        /// Opens FillProfilePage the same way a successful login does.
        /// </summary>
        private void Btn_Details_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new FillProfilePage()) { BarBackgroundColor = Color.FromHex("#1976D2"), BarTextColor = Color.WhiteSmoke };
        }
    }

}

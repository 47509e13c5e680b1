/*
 * Validates the typed mobile number and, if an application ID is also given, fetches that
 * application's status and opens a page showing it. The loading indicator is hidden on every exit
 * path.
 */
using System;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Valrevex
{
    public partial class CheckOthersPage : ContentPage
    {
        public CheckOthersPage()
        {
            InitializeComponent();
        }

		async void Btn_Proceed_Clicked(object sender, EventArgs e)
		{
            Loading_activity.IsVisible = true;

            if (!string.IsNullOrEmpty(Entry_Mobile.Text))
            {
                try
                {
                    // long.Parse throws on non-digits, spaces or out-of-range values, and the
                    // catch below treats all of these as an invalid number.
                    var number = long.Parse(Entry_Mobile.Text);
                    // For example, 5999999999 is rejected and 9876543210 passes. Only a lower
                    // bound is checked, not the digit count.
                    if (number < 6000000000)
                    {
                        Loading_activity.IsVisible = false;
                        await DisplayAlert("Mobile Invalid", "Please Enter a valid Mobile No", "OK");
                        return;
                    }
                }
                catch
                {
                    Loading_activity.IsVisible = false;
                    await DisplayAlert("Mobile Invalid", "Please Enter a valid Mobile No", "OK");
                    return;
                }
            }
            else
            {
                Loading_activity.IsVisible = false;
                await DisplayAlert("Mobile No cannot Blank", "Mobile no cannot be blank", "OK");
                return;
            }

            // An empty application ID skips the lookup with no alert.
            if (!string.IsNullOrEmpty(Entry_ApplicationID.Text))
            {
                var service = new HitService();
                JArray result = await service.GetApplicationStatus(Entry_Mobile.Text, Entry_ApplicationID.Text);
                // A null result leaves the user on this page without a message.
                if (result != null)
                {
                    await this.Navigation.PushAsync(new ApplicationStatusPage(result,Entry_Mobile.Text));
                }
            }
            Loading_activity.IsVisible = false;
        }
    }
}

/*
 * Gates entry to the app behind a four-character PIN kept in Preferences, with a reset path
 * through a one-time code. Typing the fourth character compares the entry with the stored PIN and,
 * on a match, replaces the root page with the tabbed navigation. A tap requests a code for the
 * stored mobile number, and a 200 status reveals the code field and Proceed button. Proceed
 * compares that code with App.OTPNo, then saves a prompted new PIN and reloads this page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Valrevex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmPINPage : ContentPage
	{
		public ConfirmPINPage ()
		{
			InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Focus is requested on the main thread after a 250 ms delay instead of directly in
			// OnAppearing.
			Device.BeginInvokeOnMainThread(async () => {
				await Task.Delay(250);
				Entry_PIN.Focus();
			});
		}

		private async void Entry_PIN_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Only exactly four characters trigger a check, so setting Text to null below
			// re-raises this handler without effect.
			if(!string.IsNullOrEmpty(Entry_PIN.Text) && Entry_PIN.Text.Length == 4)
			{
				// With no stored PIN the default "A" never equals four characters, so every entry
				// is rejected.
				if (Entry_PIN.Text == Preferences.Get("PIN", "A"))
				{
					Application.Current.MainPage = new NavigationPage(new TabViewPage())
					{ BarBackgroundColor = Color.FromHex("#1976D2"), BarTextColor = Color.WhiteSmoke };
				}
				else
				{
					await DisplayAlert("Invalid PIN", "You have entered wrong PIN\nPlease try again!", "OK");
					Entry_PIN.Text = null;
					Entry_PIN.Focus();
				}
			}
		}

		private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			Loading_activity.IsVisible = true;
			MobileNo.Text = Preferences.Get("UserMobile", "0");
			HitService _hit = new HitService();
			int hitstatus = await _hit.OTPRequest(MobileNo.Text);
			// Any other status just hides the spinner and shows the login view without the code
			// controls.
			if (hitstatus == 200)
			{
                MobileNo.IsEnabled = false;
				OTP.Placeholder = "OTP for ID: " + App.OTPID;
				OTP.IsVisible = true;
				Btn_Proceed.IsVisible = true;
            }
			Loading_activity.IsVisible = false;
			LoginView.IsVisible = true;
		}

		private async void Btn_Proceed_Clicked(object sender, EventArgs e)
		{
			if (OTP.Text != App.OTPNo)
			{
				await DisplayAlert("OTP Mismatched", "OTP Provided by you is not a valid OTP for this transaction. Please re-enter a valid OTP and Proceed!", "OK");
			}
			else
			{
				string newpin = await DisplayPromptAsync("Set New PIN", "Please enter a new PIN", "Set PIN", "Cancel", "****", 4, Keyboard.Numeric, null);
				if (string.IsNullOrEmpty(newpin))
				{
					await DisplayAlert("Blank OTP Not allow", "Please Enter an OTP and Proceed!", "OK");
				}
				else
				{
					MobileNo.IsEnabled = true;
					Preferences.Set("PIN", newpin);
					// Rebuilding this page as root makes the user enter the newly saved PIN.
					Application.Current.MainPage = new NavigationPage(new ConfirmPINPage())
					{ BarBackgroundColor = Color.FromHex("#1976D2"), BarTextColor = Color.WhiteSmoke };
				}
			}
		}
	}
}

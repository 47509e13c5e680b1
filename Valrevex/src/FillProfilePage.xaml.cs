/*
 * Fills a profile form from values kept in Xamarin.Essentials Preferences, lets the user attach a
 * photo or PDF, and on save writes the fields back and replaces the app's main page. Both upload
 * buttons store their result in the shared Attached field, which Save later reads. An optional
 * PIN, shown through a switch, must be entered twice and match before anything is saved; its state
 * decides whether the next page is ConfirmPINPage or TabViewPage.
 */
using Plugin.Media;
using System;
using System.Security;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valrevex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FillProfilePage : ContentPage
    {
        public FillProfilePage()
        {
            InitializeComponent();

            // Missing keys fall back to null or empty text. The picker defaults to -1, which means
            // no selection.
            try
            {
                Entry_Mobile.Text = Preferences.Get("UserMobile", default(string));
                Entry_FullName.Text = Preferences.Get("Name", default(string));
                Entry_Desination.Text = Preferences.Get("Designation", default(string));
                Entry_Department.Text = Preferences.Get("Department", default(string));
                Entry_e_MailID.Text = Preferences.Get("eMail", default(string));
                Entry_IdentityNo.Text = Preferences.Get("IdentityNo", default(string));
                Editor_Address.Text = Preferences.Get("Address", default(string));
                Entry_PIN.Text = Preferences.Get("PIN", "");
                // Both PIN boxes get the same stored value, so a saved profile reopens with
                // matching entries.
                Entry_ConfirmPIN.Text = Preferences.Get("PIN", "");
                Picker_IdentyType.SelectedIndex = Preferences.Get("IdentyType", -1);
            }
            catch { }
        }
        string[] Attached;
        string PhotoPath;

        private void Btn_Skip_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new TabViewPage()) { BarBackgroundColor = Color.FromHex("#1976D2"), BarTextColor = Color.WhiteSmoke };
        }

        private async void Btn_Save_Clicked(object sender, EventArgs e)
        {
            // PIN checks run only when the switch is on; otherwise whatever is in the boxes is
            // ignored.
            if(Switch_PIN.IsToggled)
            {
                if(string.IsNullOrEmpty(Entry_PIN.Text) || string.IsNullOrEmpty(Entry_ConfirmPIN.Text))
                {
                    await DisplayAlert(App.Titlename, "Please set security PIN", "OK");
                    return;
                }
                if (Entry_PIN.Text != Entry_ConfirmPIN.Text)
                {
                    await DisplayAlert(App.Titlename, "PIN and Confirm PIN must be same", "OK");
                    return;
                }
            }
            Preferences.Set("Name", Entry_FullName.Text);
            Preferences.Set("Designation", Entry_Desination.Text);
            Preferences.Set("Department", Entry_Department.Text);
            Preferences.Set("eMail", Entry_e_MailID.Text);
            Preferences.Set("IdentyType", Picker_IdentyType.SelectedIndex);
            Preferences.Set("IdentityNo", Entry_IdentityNo.Text);
            Preferences.Set("Address", Editor_Address.Text);
            // If nothing was attached, Attached is null and the indexing throws; the empty catch
            // swallows it, so any earlier stored attachment stays as it was.
            try
            {
                Preferences.Set("IDcard_Base64", Attached[0]);
                Preferences.Set("IDcard_Extension", Attached[1]);
            }
            catch { }

            await DisplayAlert(App.Titlename, "Profile Saved Successfully", "OK");
            // When the switch is off, "A" is stored in place of a PIN.
            if (Switch_PIN.IsToggled)
            {
                Preferences.Set("PIN", Entry_ConfirmPIN.Text);
                Application.Current.MainPage = new NavigationPage(new ConfirmPINPage()) { BarBackgroundColor = Color.FromHex("#1976D2"), BarTextColor = Color.WhiteSmoke };
            }
            else
            {
                Preferences.Set("PIN", "A");
                Application.Current.MainPage = new NavigationPage(new TabViewPage()) { BarBackgroundColor = Color.FromHex("#1976D2"), BarTextColor = Color.WhiteSmoke };
            }
        }

        private void Switch_PIN_Toggled(object sender, ToggledEventArgs e)
        {
            // The PIN frame's visibility always follows the switch.
            if(Switch_PIN.IsToggled)
            {
                Frame_PIN.IsVisible = true;
            }
            else
            {
                Frame_PIN.IsVisible = false;
            }
        }

        private async void Btn_Photo_Clicked(object sender, EventArgs e)
        {
            // Overwrites any earlier PDF result, so only the last upload is saved.
            Attached = await App.UploadPhoto(Img_Photo);
        }

        private async void Btn_PDF_Clicked(object sender, EventArgs e)
        {
            Attached = await App.UploadPDF();
            // The placeholder icon is shown only when the PDF upload returned a result.
            if(Attached!=null)
            {
                Img_Photo.Source = "Uploaded_ico.png";
            }
        }
    }
}

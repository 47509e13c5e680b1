/*
 * Collects applicant details for a booking set up on an earlier screen, attaches optional ID and
 * tour-log documents, and sends everything as one form-encoded POST to SubmitOnlineRequest. The
 * constructor stores the booking arguments in fields and pre-fills the form from Preferences. The
 * upload handlers and the ID switch fill the shared document fields that Button_Clicked reads
 * later. Button_Clicked validates the form, then either submits at once when a mobile number is
 * saved in Preferences, or first requests an OTP, checks the typed code against App.OTPNo and then
 * submits. A 200 response replaces the app's main page with the tab view.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valrevex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewApplicationPage : ContentPage
    {
        /// <summary>
        /// Booking values from the constructor, kept as received and sent encrypted in the submit
        /// form under RestHouseCode, PurposeCode, CheckedInByCode, checkedInName, NoOfRooms and the
        /// two request dates.
        /// </summary>
        string accumudation = "";
        string purpose = "";
        string bookingfor = "";
        string Familyname = "";
        string noofrooms = "";
        string Fromdate = "";
        string Todate = "";
        /// <summary>
        /// Document content as text; the stored ID copy is decoded as Base64 in
        /// Switch_IDProof_Toggled. It is set by the upload handlers or the ID switch and cleared
        /// when the ID switch is off at submit time.
        /// </summary>
        string ID_Photo = "";
        /// <summary>
        /// Holds whatever App.UploadPhoto or App.UploadPDF returned as the second item, or the
        /// stored extension. The OTP path rewrites it to a MIME type before sending.
        /// </summary>
        string ID_Extension = "";
        string TL_Photo = "";
        string TL_Extension = "";
        /// <summary>
        /// Optional constructor argument that defaults to an empty string; it is sent encrypted as
        /// fam_rel_id.
        /// </summary>
        string RelationID = "";
        public NewApplicationPage(string _accumudation, string _purpose, string _bookingfor, string _Familyname, string _noofrooms, string _Fromdate, string _Todate, string relation_ID_ = "")
        {
            InitializeComponent();
            Entry_Mobile.Text = Preferences.Get("UserMobile", null);
            RelationID = relation_ID_;
            // A null family name is normalised to an empty string so the form always carries a
            // string for checkedInName.
            if (string.IsNullOrEmpty(_Familyname))
            {
                Familyname = "";
            }
            else
            {
                Familyname = _Familyname;
            }
            accumudation = _accumudation;
            purpose = _purpose;
            bookingfor = _bookingfor;
            noofrooms = _noofrooms;
            Fromdate = _Fromdate;
            Todate = _Todate;
            // The tour-log question block is shown only when the purpose code is exactly the
            // string "1".
            if(purpose == "1")
            {
                Stack_TL_ASK.IsVisible = true;
            }
            else
            {
                Stack_TL_ASK.IsVisible = false;
            }
            // Each pre-fill line runs in order, so an exception on one line leaves the later
            // fields unfilled instead of crashing the page.
            try
            {
                Entry_Mobile.Text = Preferences.Get("UserMobile", null);
                Entry_Name.Text = Preferences.Get("Name", null);
                Entry_Designation.Text = Preferences.Get("Designation", null);
                Entry_Department.Text = Preferences.Get("Department", null);
                Entry_email.Text = Preferences.Get("eMail", null);
                Entry_IdentityNo.Text = Preferences.Get("IdentityNo", null);
                Editor_Address.Text = Preferences.Get("Address", null);
                // The default of -1 leaves the picker with no selection when no identity type has
                // been saved.
                Picker_IdentyType.SelectedIndex = Preferences.Get("IdentyType", -1);
            }
            catch { }
            // Index 0 is the default and maps to "N" for IfNOC at submit time.
            Picker_NAC.SelectedIndex = 0;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // The spinner is shown first, and each validation failure below hides it again before
            // alerting and returning.
            Loading_activity.IsVisible = true;
            // checking fields
            if (string.IsNullOrEmpty(Entry_Name.Text))
            {
                Loading_activity.IsVisible = false;
                await DisplayAlert(App.Titlename, "Please enter Your Name", "OK");
                Entry_Name.Focus();
                return;
            }
            if (string.IsNullOrEmpty(Entry_Mobile.Text))
            {
                Loading_activity.IsVisible = false;
                await DisplayAlert(App.Titlename, "Please enter Your Mobile", "OK");
                Entry_Mobile.Focus();
                return;
            }
            if (string.IsNullOrEmpty(Editor_Address.Text))
            {
                Loading_activity.IsVisible = false;
                await DisplayAlert(App.Titlename, "Please enter Address", "OK");
                Editor_Address.Focus();
                return;
            }
            // Turning the ID switch off discards any attached ID, so DocType_ID goes out empty.
            // The tour-log attachment is not cleared this way.
            if(Switch_IDProof.IsToggled == false)
            {
                ID_Photo = "";
            }
            // ID_Photo is null when the switch found no stored copy; IsNullOrEmpty covers both
            // that case and the cleared value.
            if (Switch_IDProof.IsToggled == true & string.IsNullOrEmpty(ID_Photo))
            {
                await DisplayAlert("No ID Card Attached!", "You haven't uploaded ID proof. Please upload one and submit booking application", "OK");
                Loading_activity.IsVisible = false;
                return;
            }
            if (Switch_TLProof.IsToggled == true & string.IsNullOrEmpty(TL_Photo))
            {
                await DisplayAlert("No Tour Log Attached!", "You haven't uploaded Tour log sheet/Official Duety Letter. Please upload one and submit booking application", "OK");
                Loading_activity.IsVisible = false;
                return;
            }
            Loading_activity.IsVisible = true;
            HitService Service = new HitService();
            string ApplicantName = "";

            // ApplicantName is initialised empty just above, so it always takes the name typed
            // into the form.
            if (string.IsNullOrEmpty(ApplicantName))
            {
                ApplicantName = Entry_Name.Text;
            }
            Loading_activity.IsVisible = true;
            string OTPNoData = "Enter OTP";
            string NAC = "Y";
            // The same mapping is applied again in the OTP branch: index 0 gives "N" and any other
            // index gives "Y".
            if (Picker_NAC.SelectedIndex == 0)
            {
                NAC = "N";
            }
            else
            {
                NAC = "Y";
            }
            string OTPNoEntry = "";
            // A saved mobile number skips the OTP step. This branch sends an empty OTP and sends
            // the extension fields as stored, without the MIME mapping done in the OTP branch.
            if (Preferences.Get("UserMobile", "") != "")
            {
                // Every value goes through App.Encrypt and then UrlEncode, so any characters the
                // encrypted text contains are escaped in the form body. The two document payloads
                // are only URL-encoded. IDTypeCode is the picker index plus one, so index 0 sends
                // "1" and no selection (-1) sends "0".
                int response = await Service.ServiceRequest(App.BaseAPI + "/SubmitOnlineRequest", new StringContent(
                    "RestHouseCode=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(accumudation)) +
                    "&ApplicantName=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(ApplicantName)) +
                    "&Designation=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Entry_Designation.Text)) +
                    "&DepartmentCode=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Entry_Department.Text)) +
                    "&IDTypeCode=" + System.Web.HttpUtility.UrlEncode(App.Encrypt((Picker_IdentyType.SelectedIndex + 1).ToString())) +
                    "&IDProof=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Entry_IdentityNo.Text)) +
                    "&Address=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Editor_Address.Text)) +
                    "&Mobile=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Entry_Mobile.Text)) +
                    "&EmailID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Entry_email.Text)) +
                    "&RequestDateFrom=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Fromdate)) +
                    "&RequestDateTo=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Todate)) +
                    "&CheckedInByCode=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(bookingfor)) +
                    "&checkedInName=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Familyname)) +
                    "&PurposeCode=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(purpose)) +
                    "&NoOfRooms=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(noofrooms)) +
                    "&IfNOC=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(NAC)) +
                    "&OTP_Ref_Id=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.OTPID)) +
                    "&OTP=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(OTPNoEntry)) +

                    "&DocType_TL=" + System.Web.HttpUtility.UrlEncode(TL_Photo) + "&ContentType_TL=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(TL_Extension)) +

                    "&DocType_ID=" + System.Web.HttpUtility.UrlEncode(ID_Photo) + "&ContentType_ID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(ID_Extension)) +

                    "&ProfileMobileNo=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Preferences.Get("UserMobile", ""))) +
                    "&fam_rel_id=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(RelationID)), Encoding.UTF8, "application/x-www-form-urlencoded"));
                // A failed submit hides the spinner and returns without showing any message.
                if (response == 200)
                {
                    // Replacing MainPage drops this page and the stack beneath it, so the user
                    // lands on a fresh tab view.
                    Application.Current.MainPage = new NavigationPage(new TabViewPage())
                    {
                        BarBackgroundColor = Color.FromHex("#1976D2"),
                        BarTextColor = Color.WhiteSmoke
                    };
                }
                else
                {
                    Loading_activity.IsVisible = false;
                    return;
                }
            }
            else
            {
                // With no saved mobile, an OTP is requested for the number typed on the form. A
                // non-200 result skips the prompt and falls through to hide the spinner at the
                // end.
                int Response = await Service.OTPRequest(Entry_Mobile.Text);

                if (Response == 200)
                {
                    if (Picker_NAC.SelectedIndex == 0)
                    {
                        NAC = "N";
                    }
                    else
                    {
                        NAC = "Y";
                    }
                    // This text is used both in the prompt message and as its placeholder, and the
                    // entry is capped at six characters.
                    OTPNoData = "OTP for OTP ID: " + App.OTPID;
                    Loading_activity.IsVisible = false;
                    OTPNoEntry = await DisplayPromptAsync(App.Titlename, "Please Enter " + OTPNoData + " to submit your application", "Submit", "Cancel", OTPNoData, maxLength: 6);
                    // The code is compared on the device against App.OTPNo. A cancelled prompt
                    // returns null, and any mismatch shows the Invalid OTP alert.
                    if (OTPNoEntry == App.OTPNo)
                    {
                        Loading_activity.IsVisible = true;
                        // Anything containing "pdf" becomes application/pdf, and everything else
                        // becomes image/jpeg: ".pdf" gives application/pdf and ".png" gives
                        // image/jpeg. The fields are overwritten, but a second submit gives the
                        // same result, because "application/pdf" still contains "pdf" and
                        // "image/jpeg" maps to itself.
                        if (!string.IsNullOrEmpty(TL_Extension))
                        {
                            if (TL_Extension.Contains("pdf"))
                            {
                                TL_Extension = "application/pdf";
                            }
                            else
                            {
                                TL_Extension = "image/jpeg";
                            }
                        }
                        if (!string.IsNullOrEmpty(ID_Extension))
                        {
                            if (ID_Extension.Contains("pdf"))
                            {
                                ID_Extension = "application/pdf";
                            }
                            else
                            {
                                ID_Extension = "image/jpeg";
                            }
                        }

                        // The body matches the direct-submit branch, except that OTP now carries
                        // the code the user typed and both ContentType fields carry the mapped
                        // MIME types.
                        int response = await Service.ServiceRequest(App.BaseAPI + "/SubmitOnlineRequest", new StringContent(
                            "RestHouseCode=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(accumudation)) +
                            "&ApplicantName=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(ApplicantName)) +
                            "&Designation=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Entry_Designation.Text)) +
                            "&DepartmentCode=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Entry_Department.Text)) +
                            "&IDTypeCode=" + System.Web.HttpUtility.UrlEncode(App.Encrypt((Picker_IdentyType.SelectedIndex + 1).ToString())) +
                            "&IDProof=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Entry_IdentityNo.Text)) +
                            "&Address=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Editor_Address.Text)) +
                            "&Mobile=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Entry_Mobile.Text)) +
                            "&EmailID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Entry_email.Text)) +
                            "&RequestDateFrom=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Fromdate)) +
                            "&RequestDateTo=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Todate)) +
                            "&CheckedInByCode=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(bookingfor)) +
                            "&checkedInName=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Familyname)) +
                            "&PurposeCode=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(purpose)) +
                            "&NoOfRooms=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(noofrooms)) +
                            "&IfNOC=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(NAC)) +
                            "&OTP_Ref_Id=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(App.OTPID)) +
                            "&OTP=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(OTPNoEntry)) +

                            "&DocType_TL=" + System.Web.HttpUtility.UrlEncode(TL_Photo) + "&ContentType_TL=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(TL_Extension)) +

                            "&DocType_ID=" + System.Web.HttpUtility.UrlEncode(ID_Photo) + "&ContentType_ID=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(ID_Extension)) +

                            "&ProfileMobileNo=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(Preferences.Get("UserMobile", ""))) +
                            "&fam_rel_id=" + System.Web.HttpUtility.UrlEncode(App.Encrypt(RelationID)), Encoding.UTF8, "application/x-www-form-urlencoded"));
                        // On a non-200 response the spinner is hidden by the final line of the
                        // method and no message is shown.
                        if (response == 200)
                        {
                            Application.Current.MainPage = new NavigationPage(new TabViewPage())
                            {
                                BarBackgroundColor = Color.FromHex("#1976D2"),
                                BarTextColor = Color.WhiteSmoke
                            };
                            Loading_activity.IsVisible = false;
                        }
                    }
                    else
                    {
                        Loading_activity.IsVisible = false;
                        await DisplayAlert("Invalid OTP", "Please enter a valid OTP", "OK");
                        return;
                    }
                }
            }
            Loading_activity.IsVisible = false;
        }

        private async void Btn_Photo_Clicked(object sender, EventArgs e)
        {
            // App.UploadPhoto receives the preview image to update. A null result leaves any
            // earlier attachment in place; otherwise item 0 is the content and item 1 the
            // extension.
            string[] x = await App.UploadPhoto(Img_Photo);
            if (x != null)
            {
                ID_Photo = x[0];
                ID_Extension = x[1];
            }
        }

        private async void Btn_PDF_Clicked(object sender, EventArgs e)
        {
            string[] x = await App.UploadPDF();
            if (x != null)
            {
                ID_Photo = x[0];
                ID_Extension = x[1];
                // A PDF has no preview, so a fixed icon image shows that a file is attached.
                Img_Photo.Source = "Uploaded_ico.png";
            }
        }

        /// <summary>
        /// Same as the ID photo handler, but it fills the tour-log fields and previews in
        /// Img_Photo_1.
        /// </summary>
        private async void Btn_Photo_Clicked_1(object sender, EventArgs e)
        {
            string[] x = await App.UploadPhoto(Img_Photo_1);
            if (x != null)
            {
                TL_Photo = x[0];
                TL_Extension = x[1];
            }
        }

        /// <summary>
        /// Same as the ID PDF handler, but it fills the tour-log fields.
        /// </summary>
        private async void Btn_PDF_Clicked_1(object sender, EventArgs e)
        {
            string[] x = await App.UploadPDF();
            if (x != null)
            {
                TL_Photo = x[0];
                TL_Extension = x[1];
                Img_Photo_1.Source = "Uploaded_ico.png";
            }
        }

        /// <summary>
        /// Switching on loads the ID copy saved in Preferences and previews it. An empty stored
        /// value becomes null, which Button_Clicked then reports as no ID attached.
        /// </summary>
        private void Switch_IDProof_Toggled(object sender, ToggledEventArgs e)
        {
            if (Switch_IDProof.IsToggled == true)
            {
                ID_Photo = Preferences.Get("IDcard_Base64", "");
                ID_Extension = Preferences.Get("IDcard_Extension", "");
                if (ID_Photo == "")
                {
                    ID_Photo = null;
                }
                else
                {
                    // Any extension without "pdf" is treated as an image and decoded for the
                    // preview. The stream factory builds a new MemoryStream over the same bytes
                    // each time the image source reads it.
                    if (!ID_Extension.Contains("pdf"))
                    {
                        byte[] Base64Stream = Convert.FromBase64String(ID_Photo);
                        Img_Photo.Source = ImageSource.FromStream(() => new MemoryStream(Base64Stream));
                    }
                    else if (ID_Extension.Contains("pdf"))
                    {
                        // The decoded bytes are not used, but the call throws FormatException if
                        // the stored text is not valid Base64.
                        Convert.FromBase64String(ID_Photo);
                        Img_Photo.Source = "Uploaded_ico.png";
                    }
                }
                Stack_ID_Details.IsVisible = true;
            }
            else
            {
                Stack_ID_Details.IsVisible = false;
            }
        }

        /// <summary>
        /// This toggle only shows or hides the tour-log upload area. Any attached tour-log content
        /// stays in TL_Photo either way.
        /// </summary>
        private void Switch_TLProof_Toggled(object sender, ToggledEventArgs e)
        {
            if (Switch_TLProof.IsToggled == true)
            {
                Stack_TL_Details.IsVisible = true;
            }
            else
            {
                Stack_TL_Details.IsVisible = false;
            }
        }
    }
}

/*
 * Shows one room-booking application, read from the first element of the given array, and sets
 * which action buttons are visible from its rejection flag, purpose and check-in status. The
 * stored mobile number and the displayed application code feed both button handlers: one fetches
 * the NAC status and downloads a PDF, the other cancels the booking after confirmation.
 */
using System;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Valrevex
{
    public partial class ApplicationStatusPage : ContentPage
    {
        /// <summary>
        /// Set in the constructor and used by both click handlers.
        /// </summary>
        private string Mobile;

        public ApplicationStatusPage(JArray jarray, string MobileNo)
        {
            InitializeComponent();
            // Any failure here, such as an empty array or a missing field, is swallowed, so later
            // labels stay blank and the buttons keep their XAML defaults: NAC and Cancel hidden.
            try
            {
                Mobile = MobileNo;
                IfRejected.Text = jarray[0]["IfRejected"].ToString();
                ApplicationCode.Text = jarray[0]["ApplicationCode"].ToString();
                NoOfRooms.Text = jarray[0]["NoOfRooms"].ToString();
                Purpose.Text = jarray[0]["Purpose"].ToString();
                RequestDateFrom.Text = jarray[0]["RequestDateFrom"].ToString();
                RequestDateTo.Text = jarray[0]["RequestDateTo"].ToString();
                ApplicantName.Text = jarray[0]["ApplicantName"].ToString();
                Designation.Text = jarray[0]["Designation"].ToString();
                Location.Text = jarray[0]["Location"].ToString();
                RequestDate.Text = jarray[0]["RequestDate"].ToString();
                BookingDate.Text = jarray[0]["BookingDate"].ToString();

                // Compared case-insensitively, e.g. "Yes" with Purpose "Official Visit" hides
                // Cancel and shows NAC.
                if (IfRejected.Text.ToLower() == "yes")
                {
                    Btn_CancelBooking.IsVisible = false;
                    if (Purpose.Text.ToLower().Contains("offi"))
                    {
                        Btn_NAC.IsVisible = true;
                    }
                }
                else
                {
                    // Only the exact value "N" shows Cancel. If the field is absent, ToString
                    // throws, the catch swallows it, and NAC keeps its XAML default.
                    if (jarray[0]["CheckedInStatus"].ToString() == "N")
                    {
                        Btn_CancelBooking.IsVisible = true;
                    }
                    else
                    {
                        Btn_CancelBooking.IsVisible = false;
                    }
                    Btn_NAC.IsVisible = false;
                }

                // An exact "Y" does not match the "yes" test above, so the else branch has already
                // run; this block then hides all three buttons, overriding it.
                if (!string.IsNullOrEmpty(jarray[0]["IfRejected"].ToString()) && jarray[0]["IfRejected"].ToString() == "Y")
                {
                    Btn_NAC.IsVisible = false;
                    Btn_CancelBooking.IsVisible = false;
                    Btn_CanceledBooking.IsVisible = false;
                }
            }
            catch
            {
            }
        }

        private async void Btn_NAC_Clicked(object sender, EventArgs e)
        {
            Loading_activity.IsVisible = true;
            HitService service = new HitService();
            JArray result = await service.GetNACStatus(Mobile, ApplicationCode.Text);
            // The download starts for any non-null, non-empty result; the contents are not
            // inspected.
            if (result != null && !string.IsNullOrEmpty(result.ToString()))
            {
                // Picks one of two download hosts depending on whether the API base contains a
                // fixed substring.
                if (App.BaseAPI.Contains("10.146"))
                {
                    await App.DownloadPDF("http://203.0.113.117/RoomBooking/GenerateNOC.aspx?ApplicationCode=" + ApplicationCode.Text + "&mobile=" + Mobile);
                }
                else
                {
                    await App.DownloadPDF("http://guestbooking.example/GenerateNOC.aspx?ApplicationCode=" + ApplicationCode.Text + "&mobile=" + Mobile);
                }
            }
            Loading_activity.IsVisible = false;
        }

        private async void Btn_CancelBooking_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert(App.Titlename, "Are you sure you want to Cancel this Booking?", "Yes", "No"))
            {
                Loading_activity.IsVisible = true;
                HitService service = new HitService();
                // Only a 200 status closes the page; any other result leaves it open with the
                // indicator hidden.
                if (await service.CancelBooking(Mobile, ApplicationCode.Text) == 200)
                {
                    await Navigation.PopAsync();
                }
                Loading_activity.IsVisible = false;
            }
        }
    }
}

/*
 * Collects the first part of a booking request and hands it to NewApplicationPage. The
 * radio-button and picker handlers keep the string fields and the end-date entry in step with the
 * controls. The button handler checks that an accommodation, an end date, a name and, when the
 * family section is visible, a relation have been chosen. It then pushes the next page with those
 * values. The purpose choice limits which booking-for options are enabled, and picking a new start
 * date clears the chosen day count.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Valrevex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewApplicationPage2 : ContentPage
    {
        /// <summary>
        /// Room count sent on as text, "1" or "2", set by the room radio handlers.
        /// </summary>
        string NoOfRooms;
        /// <summary>
        /// Code from the selected visit purpose; only "2" enables the family and guest options.
        /// </summary>
        string PurposeCode;
        string CheckInByCode;
        /// <summary>
        /// Booking-for code sent on as text: "1" self, "2" family, "3" guest, set by the three
        /// radio handlers.
        /// </summary>
        string bookingFor;
        public NewApplicationPage2()
        {
            InitializeComponent();
			Picker_Accommodation.ItemsSource = App.ListAccommodations;
            Picker_Accommodation.ItemDisplayBinding = new Binding("RestHouseName");
            // The start date can be from today up to two days ahead, so with a three-day stay the
            // end date can be five days from today.
            Date_fromDate.MinimumDate = DateTime.Now;
            Date_fromDate.MaximumDate = DateTime.Now.AddDays(2);
            // These defaults stand until the matching handlers run.
            bookingFor = "1";
            PurposeCode = "2";
            NoOfRooms = "1";
            Picker_Purpose.ItemsSource = App.ListVisitPurposes;
            Picker_Purpose.ItemDisplayBinding = new Binding("Purpose");
            Picker_Purpose.SelectedIndex = 0;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            
            if (Picker_Accommodation.SelectedIndex == -1)
            {
                await DisplayAlert( App.Titlename, "Please Select Accommodation", "OK");
                Picker_Accommodation.Focus();
                return;
            }
            // Only the day-count handlers fill this entry, and a start-date change clears it, so
            // an empty value means no stay length is chosen for the current start date.
            if (string.IsNullOrEmpty(Entry_ToDate.Text))
            {
                await DisplayAlert( App.Titlename, "Please Select Booking Days", "OK");
                return;
            }
            // Family and guest bookings need a name; for self bookings the entry is hidden and
            // cleared.
            if (!RDO_Self.IsChecked && string.IsNullOrEmpty(Entry_familyName.Text))
            {
                await DisplayAlert( App.Titlename, "Please enter member(s) name", "OK");
                Entry_familyName.Focus();
                return;
            }
            
            String FamilyRelationCode = "";
            if (Stack_Family.IsVisible)
            {
                if (Picker_Relation.SelectedIndex == -1)
                {
                    await DisplayAlert( App.Titlename, "Please Select Family Relation", "OK");
                    Picker_Relation.Focus();
                    return;
                }
                // The relation is looked up by its position in App.ListFamilyRelations, the list
                // the family handler binds to Picker_Relation; for self and guest bookings the
                // code stays empty.
                FamilyRelationCode = App.ListFamilyRelations.ElementAt(Picker_Relation.SelectedIndex).fam_rel_id;
            }
            // The accommodation is looked up by position in App.ListAccommodations, the picker's
            // list from the constructor. Dates are sent as dd-MM-yyyy text, for example "05-03-2024".
            await Navigation.PushAsync(new NewApplicationPage(App.ListAccommodations.ElementAt(Picker_Accommodation.SelectedIndex).RestHouseCode, PurposeCode,bookingFor,Entry_familyName.Text,NoOfRooms, Date_fromDate.Date.ToString("dd-MM-yyyy"), Entry_ToDate.Text,FamilyRelationCode));
        }
        
        /// <summary>
        /// The end date was worked out from the old start date, so it is cleared; for example, a
        /// start of 05-03-2024 with two days gave 07-03-2024, which no longer fits a new start.
        /// </summary>
        private void Date_fromDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            RDO_OneDay.IsChecked = false;
            RDO_TwoDay.IsChecked = false;
            RDO_ThreeDay.IsChecked = false;
            Entry_ToDate.Text = null;
        }

        /// <summary>
        /// Each day handler acts only when its button becomes checked, so the newly checked option
        /// sets the text; for example, 05-03-2024 plus one day gives 06-03-2024.
        /// </summary>
        private void RDO_OneDay_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (RDO_OneDay.IsChecked)
            {
                Entry_ToDate.Text = (Date_fromDate.Date.AddDays(1)).ToString("dd-MM-yyyy");
            }
        }

        private void RDO_TwoDay_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (RDO_TwoDay.IsChecked)
            {
                Entry_ToDate.Text = (Date_fromDate.Date.AddDays(2)).ToString("dd-MM-yyyy");
                // Two-day and three-day stays also show Popup_Alert, which Btn_Continue_Clicked
                // hides again.
                Popup_Alert.IsVisible = true;
            }
        }

        private void RDO_ThreeDay_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (RDO_ThreeDay.IsChecked)
            {
                Entry_ToDate.Text= (Date_fromDate.Date.AddDays(3)).ToString("dd-MM-yyyy");
                Popup_Alert.IsVisible = true;
            }
        }

        private void RDO_One_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (RDO_One.IsChecked)
            {
                NoOfRooms = "1";
            }
        }

        private void RDO_Two_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (RDO_Two.IsChecked)
            {
                NoOfRooms = "2";
            }
        }

        private void RDO_Self_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (RDO_Self.IsChecked)
            {
                bookingFor = "1";
                // Hiding and clearing the name entry and hiding Stack_Family lets the button
                // checks skip the name and relation for self bookings.
                Entry_familyName.Text = null;
                Lbl_familyName.IsVisible = false;
                Entry_familyName.IsVisible = false;
                Stack_Family.IsVisible = false;
            }
        }

        private void RDO_Family_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (RDO_Family.IsChecked)
            {
                bookingFor = "2";
                // Swapping the word lets one label serve both family and guest; Replace leaves the
                // text unchanged if the word is absent.
                Lbl_familyName.Text= Lbl_familyName.Text.Replace("Guest", "Family");
                Lbl_familyName.IsVisible = true;
                // The relation list is bound here, not in the constructor, so Picker_Relation has
                // items only once family has been chosen.
                Picker_Relation.ItemsSource = App.ListFamilyRelations;
                Picker_Relation.ItemDisplayBinding = new Binding("fam_rel_name");
                Stack_Family.IsVisible = true;
                Entry_familyName.IsVisible = true;
            }
        }


        private void RDO_Guest_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (RDO_Guest.IsChecked)
            {
                bookingFor = "3";
                Lbl_familyName.Text = Lbl_familyName.Text.Replace("Family", "Guest");
                Lbl_familyName.IsVisible = true;
                Entry_familyName.IsVisible = true;
                // Guest bookings hide Stack_Family, so no relation is asked for and an empty
                // relation code is sent.
                Stack_Family.IsVisible = false;
            }
        }

        private void Picker_Purpose_SelectedIndexChanged(object sender, EventArgs e)
        {
           if(Picker_Purpose.SelectedIndex!= -1)
            {
                PurposeCode = App.ListVisitPurposes.ElementAt(Picker_Purpose.SelectedIndex).PurposeCode;
                // Any purpose other than "2" forces a self booking and disables family and guest;
                // checking RDO_Self makes its handler hide the name and relation fields.
                if (PurposeCode == "2")
                {
                    RDO_Self.IsEnabled = true;
                    RDO_Family.IsEnabled = true;
                    RDO_Guest.IsEnabled = true;
                }
                
                else
                {
                    RDO_Self.IsEnabled =true;
                    RDO_Self.IsChecked = true;
                    RDO_Family.IsEnabled = false;
                    RDO_Guest.IsEnabled = false;
                }
            }
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Opens the instructions document through the platform launcher.
            await Launcher.OpenAsync(new Uri("http://booking-portal.example/Docs/Instructions_for_Official_Visit.pdf"));
        }

        private void Btn_Continue_Clicked(object sender, EventArgs e)
        {
            Popup_Alert.IsVisible = false;
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            // Btn_Disclaimer_OK_Clicked hides this popup again.
            Popup_Disclaimer.IsVisible = true;
        }

        private void Btn_Disclaimer_OK_Clicked(object sender, EventArgs e)
        {
            Popup_Disclaimer.IsVisible = false;
        }
    }
}

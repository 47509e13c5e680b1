/*
 * Runs booking flows end to end against a new Server in each test: OTP login and listing, a new
 * application checked field by field, status lookup, cancellation, and the NAC for a refused
 * official request. Assertions read the app's screen text and, for submitted data, the server's
 * console output. Outcomes follow BookingOffice's rule of two rooms per rest house: a request is
 * refused when earlier bookings on any of its nights leave too few rooms.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Valrevex.Tests
{
    public class BookingTests
    {
        [Fact]
        public void MyAccountLogsInByOtpAndListsMyApplications()
        {
            using (var server = new Server())
            using (var phone = new Phone(server.Url))
            {
                phone.Do("tab 3");
                // Letters are refused as they are typed, and the entry falls back to its
                // placeholder. Ten digits can still be rejected on Generate OTP, as 5123456789 is.
                Assert.Contains("Invalid Character Entered", phone.Do("type MobileNo 98a"));
                Assert.Contains("Entry MobileNo: (10 Digit Mobile No)", phone.Do("ok"));
                phone.Do("type MobileNo 5123456789");
                Assert.Contains("Please enter 10 digit valid mobile no", phone.Do("tap Generate OTP"));
                phone.Do("ok", "type MobileNo " + Flows.Mobile);
                string otpEntry = phone.Do("tap Generate OTP");
                // The OTP entry's placeholder shows the SMS reference, which BookingOffice numbers
                // from 1001 upwards.
                Assert.Contains("Entry OTP: (OTP for ID: " + server.Sms(Flows.Mobile).Reference + ")", otpEntry);
                phone.Do("type OTP 000000");
                Assert.Contains("Alert: OTP Mismatched", phone.Do("tap Proceed"));
                phone.Do("ok", "type OTP " + server.Sms(Flows.Mobile).Otp);
                Assert.Contains("Entry Entry_Mobile: " + Flows.Mobile + " (read-only)", phone.Do("tap Proceed"));
                phone.Do("tap Skip Update");

                string first = Flows.Apply(phone, 0, 1, "One", "Ravi Kumar");
                string second = Flows.Apply(phone, 2, 1, "One", "Asha Devi");
                string account = phone.Do("tab 3");
                Assert.Contains("My Applications, Total: 2", account);
                // The later application, Asha Devi's, is at row 0, although GetMyApplications
                // yields them in the order they were stored.
                Assert.Matches("\\[0\\] .*Asha Devi(.|\n)*\\[1\\] .*Ravi Kumar", account);
                Assert.Contains("Label ApplicationCode: " + second, phone.Do("row DetailedList 0"));
                phone.Do("back");
                Assert.Contains("(FillProfilePage)", phone.Do("tap Edit Profile"));
            }
            // Each mobile gets its OTP from the service.
            using (var server = new Server())
            using (var phone = new Phone(server.Url))
            {
                string otpEntry = phone.Do("tab 3", "type MobileNo 9000000001", "tap Generate OTP");
                Assert.Contains("Entry OTP: (OTP for ID: " + server.Sms("9000000001").Reference + ")", otpEntry);
            }
        }

        [Fact]
        public void NewApplicationChecksEachFieldAndIsSubmittedAfterAnOtp()
        {
            using (var server = new Server())
            using (var phone = new Phone(server.Url))
            {
                string photo = Path.Combine(phone.Data, "id.jpg");
                // These nine bytes go up as 12 base64 characters. BookingOffice logs that length
                // for DocType_ fields instead of their content.
                File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 });
                phone.Do("tap btn_AddNew", "tap Close");
                Assert.Contains("Please Select Accommodation", phone.Do("tap Save & Continue"));
                phone.Do("ok", "pick Picker_Accommodation 0");
                Assert.Contains("Please Select Booking Days", phone.Do("tap Save & Continue"));
                phone.Do("ok", "pick Picker_Purpose 1", "check Family");
                // Choosing 2 Days shows a warning to confirm. RequestDateTo becomes today plus
                // two, so BookingOffice counts two nights: today and tomorrow.
                Assert.Contains("shall be cancelled if room(s) is not occupied on first day", phone.Do("check 2-Days"));
                phone.Do("tap Ok, Continue");
                Assert.Contains("Please enter member(s) name", phone.Do("tap Save & Continue"));
                phone.Do("ok", "type Entry_familyName Asha, Meena");
                Assert.Contains("Please Select Family Relation", phone.Do("tap Save & Continue"));
                phone.Do("ok", "pick Picker_Relation 1", "check Two");
                Assert.Contains("(NewApplicationPage)", phone.Do("tap Save & Continue"));

                // Submit checks the applicant fields one at a time: name, mobile, address, then
                // the ID proof once its switch is on.
                Assert.Contains("Please enter Your Name", phone.Do("tap Submit Application"));
                phone.Do("ok", "type Entry_Name Ravi Kumar");
                Assert.Contains("Please enter Your Mobile", phone.Do("tap Submit Application"));
                phone.Do("ok", "type Entry_Mobile " + Flows.Mobile);
                Assert.Contains("Please enter Address", phone.Do("tap Submit Application"));
                phone.Do("ok", "type Editor_Address 1 Mall Road, Shimla", "toggle Switch_IDProof");
                Assert.Contains("Alert: No ID Card Attached!", phone.Do("tap Submit Application"));
                phone.Do("ok", "tap Btn_Photo", "Choose From Library");
                Assert.Contains("Image Img_Photo: (picture)", phone.Do(photo));

                // Submit sends an OTP and asks for it by reference. A wrong code is refused, and
                // submit has to be tapped again.
                string otpPrompt = phone.Do("tap Submit Application");
                Assert.Contains("Please Enter OTP for OTP ID: " + server.Sms(Flows.Mobile).Reference, otpPrompt);
                Assert.Contains("Alert: Invalid OTP", phone.Do("000000"));
                phone.Do("ok", "tap Submit Application");
                string submitted = phone.Do(server.Sms(Flows.Mobile).Otp);
                // The ID comes from the success alert. On a new server it is 100000001, because
                // BookingOffice counts up from 100000000.
                string code = Regex.Match(submitted, @"Alert: Application ID: (\d+)").Groups[1].Value;
                Assert.Contains("Your Application has been submitted successfully", submitted);
                Assert.Contains("Tabs: [0 Him Atithi]", phone.Do("ok"));

                // The relations are listed by name: Parents, the second, is the service's id 4.
                Assert.Matches("Application " + code + " stored: RestHouseCode=R1000004, ApplicantName=Ravi Kumar, .*Address=1 Mall Road, Shimla, Mobile=" + Flows.Mobile
                    + ", .*RequestDateFrom=" + DateTime.Today.ToString("dd-MM-yyyy") + ", RequestDateTo=" + DateTime.Today.AddDays(2).ToString("dd-MM-yyyy")
                    + @", CheckedInByCode=2, checkedInName=Asha, Meena, PurposeCode=2, NoOfRooms=2, .*DocType_ID=12 base64 chars, .*fam_rel_id=4", server.Output);
                string status = Flows.Status(phone, code);
                Assert.Contains("Label ApplicantName: Ravi Kumar", status);
                Assert.Contains("Label Location: Landaria Bhawan (Delhi)", status);
                Assert.Contains("Label NoOfRooms: 2", status);
            }
        }

        [Fact]
        public void CheckStatusNeedsAValidMobileAndShowsTheApplication()
        {
            using (var server = new Server())
            using (var phone = new Phone(server.Url))
            {
                Flows.LogIn(phone, server);
                // The status below shows what these arguments chose: Willy's Park and the Official
                // purpose.
                string code = Flows.Apply(phone, 3, 0, "One", "Ravi Kumar");
                phone.Do("tab 1");
                // The mobile is checked first: blank, then too short at five digits.
                Assert.Contains("Mobile no cannot be blank", phone.Do("tap Check Status"));
                phone.Do("ok", "type Entry_Mobile 12345");
                Assert.Contains("Please Enter a valid Mobile No", phone.Do("tap Check Status"));
                phone.Do("ok");

                string status = Flows.Status(phone, code);
                Assert.Contains("Label ApplicantName: Ravi Kumar", status);
                Assert.Contains("Label Designation: Under Secretary", status);
                Assert.Contains("Label Location: Willy’s Park Circuit House(Shimla)", status);
                Assert.Contains("Label Purpose: Official", status);
                Assert.Contains("Label IfRejected: No", status);
                phone.Do("back");
                // An unknown code gives BookingOffice's not-found response on the status screen.
                // Codes start at 100000001, so 100000999 is never reached here.
                Assert.Contains("No application 100000999 found for mobile " + Flows.Mobile, Flows.Status(phone, "100000999"));
            }
        }

        [Fact]
        public void CancelBookingAsksThenFreesTheRooms()
        {
            using (var server = new Server())
            using (var phone = new Phone(server.Url))
            {
                Flows.LogIn(phone, server);
                // Two rooms take both rooms BookingOffice has at this rest house on these dates.
                string code = Flows.Apply(phone, 1, 1, "Two", "Ravi Kumar");
                Flows.Status(phone, code);
                Assert.Contains("Are you sure you want to Cancel this Booking?", phone.Do("tap Cancel Booking"));
                Assert.Contains("Button Btn_CancelBooking: Cancel Booking", phone.Do("cancel"));
                phone.Do("tap Cancel Booking");
                Assert.Contains("Booking of application " + code + " cancelled", phone.Do("ok"));
                Assert.Contains("(CheckOthersPage)", phone.Do("ok"));

                // Cancelling set IfRejected to Y and RoomsAlloted to 0, so the reopened status
                // offers no Cancel button.
                string status = phone.Do("tap Check Status");
                Assert.Contains("Label ApplicationCode: " + code, status);
                Assert.DoesNotContain("Btn_CancelBooking", status);
                phone.Do("back");
                // This now fits: the cancelled booking is skipped because its IfRejected is not
                // No. That leaves 2 - 0 = 2 rooms free against the 2 asked.
                string again = Flows.Apply(phone, 1, 1, "Two", "Asha Devi");
                Assert.Contains("Label IfRejected: No", Flows.Status(phone, again));
            }
        }

        [Fact]
        public void AnOfficialApplicationRefusedForWantOfRoomsGetsItsNac()
        {
            using (var server = new Server())
            using (var phone = new Phone(server.Url))
            {
                Flows.LogIn(phone, server);
                // Two rooms fill this rest house, so each one-room request after it finds 2 - 2 =
                // 0 free and is refused.
                Flows.Apply(phone, 2, 1, "Two", "Asha Devi");
                string official = Flows.Apply(phone, 2, 0, "One", "Ravi Kumar");
                string personal = Flows.Apply(phone, 2, 1, "One", "Meena Sharma");

                string status = Flows.Status(phone, official);
                Assert.Contains("Label IfRejected: Yes", status);
                // A NAC is due only with PurposeCode 1 and IfRejected Yes, which is the official
                // refusal. The PDF is read back from mybooking.pdf in the phone's data folder.
                Assert.Contains("(MyWebPage)", phone.Do("tap Generate NAC"));
                string nac = File.ReadAllText(Path.Combine(phone.Data, "mybooking.pdf"));
                Assert.Contains("Applicant: Ravi Kumar, Under Secretary", nac);
                // OnePagePdf escapes parentheses in the PDF text with backslashes, hence the
                // escaped form here.
                Assert.Contains("Rest house: Landaria Bhawan \\(Chandigarh\\)", nac);

                phone.Do("back", "back");
                status = Flows.Status(phone, personal);
                Assert.Contains("Label IfRejected: Yes", status);
                // The private refusal is not due a NAC, so its status has no NAC button.
                Assert.DoesNotContain("Btn_NAC", status);
            }
        }
    }
}

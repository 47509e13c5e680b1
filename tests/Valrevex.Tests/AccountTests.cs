/*
 * Drives the app's account flows against a new Server in each test: OTP login, PIN and profile
 * setup, PIN unlock, PIN reset by OTP, and logout. Each test feeds scripted steps to Phone.Do and
 * checks the screen text it returns. Tests about restarts keep one data folder and open a second
 * Phone on it, so what persists across a restart is what the assertions check.
 */
using System.IO;
using Xunit;

namespace Valrevex.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Seeds the data folder as if a user had already logged in and set PIN 1234. The file name
        /// and flat string map are the ones the Preferences stub reads and writes. The folder is
        /// returned so it can go straight to Phone.
        /// </summary>
        static string LoggedInWithPin(string data)
        {
            File.WriteAllText(Path.Combine(data, "preferences.json"), "{\"PIN\":\"1234\",\"UserMobile\":\"" + Flows.Mobile + "\"}");
            return data;
        }

        [Fact]
        public void ProfileChecksThePinSavesTheDetailsAndFillsTheBookingForm()
        {
            using (var server = new Server())
            using (var phone = new Phone(server.Url))
            {
                string proof = Path.Combine(phone.Data, "id.pdf");
                File.WriteAllText(proof, "%PDF-1.4 ID card");
                // Logging in by OTP comes first; server.Sms gives back the OTP sent to this
                // mobile.
                phone.Do("tab 3", "type MobileNo " + Flows.Mobile, "tap Generate OTP");
                phone.Do("type OTP " + server.Sms(Flows.Mobile).Otp, "tap Proceed");
                // The profile is refused until a PIN is set. The following steps show that PIN and
                // confirmation must match: 1234 against 1235 fails.
                Assert.Contains("Please set security PIN", phone.Do("tap Update Profile"));
                phone.Do("ok", "type Entry_PIN 1234", "type Entry_ConfirmPIN 1235");
                Assert.Contains("PIN and Confirm PIN must be same", phone.Do("tap Update Profile"));
                phone.Do("ok", "type Entry_ConfirmPIN 1234", "type Entry_FullName Ravi Kumar", "type Entry_Desination Under Secretary", "type Entry_Department Revenue",
                    "type Entry_e_MailID ravi@example.org", "pick Picker_IdentyType 1", "type Entry_IdentityNo ABCDE1234F", "type Editor_Address 1 Mall Road, Shimla", "tap Upload PDF");
                // A PDF proof shows an icon rather than a preview; the .jpg in BookingTests shows
                // as a picture.
                Assert.Contains("Image Img_Photo: Uploaded_ico.png", phone.Do(proof));
                Assert.Contains("Profile Saved Successfully", phone.Do("tap Update Profile"));
                // Saving ends on the PIN page, so the PIN must be typed before the tabs can be
                // reached again.
                Assert.Contains("(ConfirmPINPage)", phone.Do("ok"));

                phone.Do("type Entry_PIN 1234", "tab 3");
                string profile = phone.Do("tap Edit Profile");
                Assert.Contains("Entry Entry_FullName: Ravi Kumar", profile);
                Assert.Contains("Picker Picker_IdentyType: PAN", profile);
                Assert.Contains("Editor Editor_Address: 1 Mall Road, Shimla", profile);
                phone.Do("type Entry_FullName Someone Else");
                Assert.Contains("(MainPage)", phone.Do("tap Skip Update"));

                // The booking form below still holds Ravi Kumar, not the edit typed before Skip
                // Update. So skipping saved nothing, and the form is prefilled from the saved
                // profile.
                phone.Do("tap btn_AddNew", "tap Close", "pick Picker_Accommodation 0", "check 1-Day");
                string form = phone.Do("tap Save & Continue");
                Assert.Contains("Entry Entry_Name: Ravi Kumar", form);
                Assert.Contains("Entry Entry_Designation: Under Secretary", form);
                Assert.Contains("Entry Entry_Department: Revenue", form);
                Assert.Contains("Entry Entry_email: ravi@example.org", form);
                Assert.Contains("Entry Entry_IdentityNo: ABCDE1234F", form);
                Assert.Contains("Image Img_Photo: Uploaded_ico.png", phone.Do("toggle Switch_IDProof"));

                phone.Do("back", "back", "tab 3", "tap Edit Profile", "toggle Switch_PIN", "tap Update Profile");
                Assert.Contains("(MainPage)", phone.Do("ok"));
            }
        }

        [Fact]
        public void PinLockOpensTheTabsAndForgotPinSetsANewOne()
        {
            using (var server = new Server())
            {
                // The seeded folder opens the app on the PIN page. A wrong PIN alerts and clears
                // the entry; the right one opens the tabs.
                string data = LoggedInWithPin(Directory.CreateTempSubdirectory("valrevex").FullName);
                using (var phone = new Phone(server.Url, data))
                {
                    Assert.Contains("(ConfirmPINPage)", phone.Screen);
                    Assert.Contains("Alert: Invalid PIN", phone.Do("type Entry_PIN 1111"));
                    Assert.Contains("Entry Entry_PIN: (****)", phone.Do("ok"));
                    Assert.Contains("Tabs: [0 Him Atithi]", phone.Do("type Entry_PIN 1234"));
                    phone.Quit();
                }
                // A second Phone on the same folder starts on the PIN page again. Forget PIN
                // offers the saved mobile, needs its OTP, then prompts for a new PIN that the PIN
                // page accepts.
                using (var phone = new Phone(server.Url, data))
                {
                    Assert.Contains("Entry MobileNo: " + Flows.Mobile, phone.Do("tap Forget PIN"));
                    phone.Do("type OTP 000000");
                    Assert.Contains("Alert: OTP Mismatched", phone.Do("tap Proceed"));
                    phone.Do("ok", "type OTP " + server.Sms(Flows.Mobile).Otp);
                    Assert.Contains("Prompt: Set New PIN", phone.Do("tap Proceed"));
                    Assert.Contains("(ConfirmPINPage)", phone.Do("4321"));
                    Assert.Contains("Tabs: [0 Him Atithi]", phone.Do("type Entry_PIN 4321"));
                }
            }
        }

        [Fact]
        public void LogoutAsksClearsTheLoginAndKeepsThePin()
        {
            using (var server = new Server())
            {
                string data = LoggedInWithPin(Directory.CreateTempSubdirectory("valrevex").FullName);
                using (var phone = new Phone(server.Url, data))
                {
                    // Logout asks first: cancel leaves it enabled. Ok disables it and brings back
                    // the OTP login on the account tab.
                    Assert.Contains("Toolbar: Logout\n", phone.Do("type Entry_PIN 1234"));
                    phone.Do("tap Logout");
                    Assert.Contains("Toolbar: Logout\n", phone.Do("cancel"));
                    phone.Do("tap Logout");
                    Assert.Contains("Toolbar: Logout (disabled)", phone.Do("ok"));
                    Assert.Contains("Button Btn_GenerateOTP: Generate OTP", phone.Do("tab 3"));
                    phone.Quit();
                }
                // Restarting on the same folder still asks for the PIN, so logout cleared the
                // login but kept the PIN.
                using (var phone = new Phone(server.Url, data))
                    Assert.Contains("(ConfirmPINPage)", phone.Screen);
            }
        }
    }
}

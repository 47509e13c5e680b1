using System.Text.RegularExpressions;
using Xunit;

namespace Valrevex.Tests
{
    /// <summary>
    /// The steps that several jobs begin with, typed as a user would.
    /// </summary>
    public static class Flows
    {
        public const string Mobile = "9876543210";

        // My Account's OTP login, then Skip on the profile page, back to the tabs.
        public static void LogIn(Phone phone, Server server)
        {
            phone.Do("tab 3", "type MobileNo " + Mobile, "tap Generate OTP");
            Assert.Contains("(FillProfilePage)", phone.Do("type OTP " + server.Sms(Mobile).Otp, "tap Proceed"));
            phone.Do("tap Skip Update");
        }

        // A one-day application from Home while logged in; gives its Application ID.
        public static string Apply(Phone phone, int restHouse, int purpose, string rooms, string name)
        {
            phone.Do("tab 0", "tap btn_AddNew", "tap Close", "pick Picker_Accommodation " + restHouse, "pick Picker_Purpose " + purpose, "check " + rooms, "check 1-Day", "tap Save & Continue");
            phone.Do("type Entry_Name " + name, "type Entry_Designation Under Secretary", "type Editor_Address 1 Mall Road, Shimla", "tap Submit Application");
            string code = Regex.Match(phone.Screen, @"Alert: Application ID: (\d+)").Groups[1].Value;
            Assert.NotEmpty(code);
            phone.Do("ok");
            return code;
        }

        // The status page of an application, from the Applications tab.
        public static string Status(Phone phone, string code)
        {
            phone.Do("tab 1", "type Entry_Mobile " + Mobile, "type Entry_ApplicationID " + code);
            return phone.Do("tap Check Status");
        }
    }
}

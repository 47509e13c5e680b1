/*
 * Checks what the phone does when it starts: seeding its lists and opening the tabs when no
 * service answers, asking for a PIN when preferences hold one, storing the service's API rows and
 * picker lists in its SQLite database, and reacting to an optional or mandatory update. The update
 * tests set the version announced by the Server through its command-line arguments. Each test
 * starts its own Server and Phone, and restarts reuse the earlier Phone's data folder.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Valrevex.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunchSeedsTheTablesAndOpensTheTabsAndASavedPinOpensThePinPage()
        {
            string data;
            // No service answers here, so the lists stay the seeded ones.
            using (var phone = new Phone("http://127.0.0.1:" + Server.FreePort()))
            {
                data = phone.Data;
                Assert.Contains("Tabs: [0 Him Atithi] | 1 Applications | 2 Guest House | 3 My Account", phone.Screen);
                Assert.Contains("[5] Circuit House Willys Park Food Rates dt. 14.01.2020", phone.Screen);
                // Each ok dismisses one alert, so the tab commands that follow are not answered by
                // an alert that is still open.
                while (phone.Screen.Contains("Alert:"))
                    phone.Do("ok");
                Assert.Contains("[3] Willy’s Park Circuit House(Shimla)", phone.Do("tab 2"));
                phone.Do("tab 1", "tab 3");
                Assert.Contains("Button Btn_GenerateOTP: Generate OTP", phone.Screen);
                phone.Quit();
            }
            // A PIN saved in preferences.json in the same folder makes the next start open the PIN
            // page instead of the tabs.
            File.WriteAllText(Path.Combine(data, "preferences.json"), "{\"PIN\":\"1234\"}");
            using (var phone = new Phone("http://127.0.0.1:" + Server.FreePort(), data))
                Assert.Contains("Label Lbl_Application: Enter Your 4 Digit PIN", phone.Screen);
        }

        [Fact]
        public void HomeRefreshTakesTheServiceVersionRowsAndLists()
        {
            using (var server = new Server())
            using (var phone = new Phone(server.Url))
            {
                Assert.DoesNotContain("Alert:", phone.Screen);
                // The phone's database file is read directly while the phone is still running.
                using (var database = new SQLite.SQLiteConnection(Path.Combine(phone.Data, "valreVex_fenvonor.sqlite")))
                {
                    var rows = database.Query<APIMaster>("select * from APIMaster order by api_name");
                    // The rows are ordered by api_name, so exactly these four names in this order
                    // must be present.
                    Assert.Equal(new[] { "GetFamilyRelation", "GetGADNotifications", "GetRestHouse", "GetVisitPurpose" }, rows.Select(row => row.api_name));
                    Assert.All(rows, row => Assert.Equal("1.0", row.app_version));
                }
                // The purposes are not seeded: only the service gives them.
                string booking = phone.Do("tap btn_AddNew");
                Assert.Contains("Picker Picker_Purpose: Official [0 Official, 1 Private]", booking);
                Assert.Contains("[0 Landaria Bhawan (Delhi), 1 Landaria Sadan (Delhi), 2 Landaria Bhawan (Chandigarh), 3 Willy’s Park Circuit House(Shimla)]", booking);
                // Choosing Private (index 1) is what lets the Family check show the relation
                // picker.
                phone.Do("pick Picker_Purpose 1");
                Assert.Contains("Picker Picker_Relation: (Select Relation) [0 Daughter, 1 Parents, 2 Son, 3 Spouse]", phone.Do("check Family"));
                // The phone is stopped before a second Phone starts on the same data folder, so
                // two processes never use it at once.
                phone.Quit();

                // The next start's refresh keeps the rows it already had.
                using (new Phone(server.Url, phone.Data))
                using (var database = new SQLite.SQLiteConnection(Path.Combine(phone.Data, "valreVex_fenvonor.sqlite")))
                    Assert.Equal(4, database.Query<APIMaster>("select * from APIMaster").Count);
            }
        }

        /// <summary>
        /// The last option is left without a value; the tests add O for an optional update and M
        /// for a mandatory one.
        /// </summary>
        const string NewVersion = "--app-version 1.1 --app-update-remarks \"Faster booking\" --app-download-link https://store.example/valrevex --app-update-type ";

        [Fact]
        public void AnOptionalUpdateAsksAndUpdateNowOpensTheLink()
        {
            using (var server = new Server(NewVersion + "O"))
            using (var phone = new Phone(server.Url))
            {
                Assert.Contains("Alert: New Version Available", phone.Screen);
                Assert.Contains("There is a newer version v(1.1) of this app available", phone.Screen);
                Assert.Contains("What's New: Faster booking", phone.Screen);
                // Cancel dismisses the alert without sending the download link to the launcher.
                Assert.DoesNotContain("Launcher:", phone.Do("cancel"));
                // Home asks again each time it appears.
                phone.Do("tab 1", "tab 0");
                // OK on the alert shown again opens the download link.
                Assert.Contains("Launcher: https://store.example/valrevex", phone.Do("ok"));
            }
            // Versions are compared part by part.
            using (var server = new Server("--app-version 1.0.1"))
            using (var phone = new Phone(server.Url))
                Assert.Contains("There is a newer version v(1.0.1) of this app available", phone.Screen);
        }

        [Fact]
        public void AMandatoryUpdateOpensUpdateNowPage()
        {
            using (var server = new Server(NewVersion + "M"))
            using (var phone = new Phone(server.Url))
            {
                // A mandatory update replaces the tabs with a page of its own instead of an alert.
                Assert.Contains("(UpdateNowPage)", phone.Screen);
                Assert.Contains("There is a newer version v(1.1) of this app available", phone.Screen);
                Assert.Contains("Launcher: https://store.example/valrevex", phone.Do("tap Update Now"));
            }
        }
    }
}

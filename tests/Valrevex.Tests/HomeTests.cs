/*
 * Drives the phone program through its Home and Guest House tabs against a freshly started Server,
 * checking the screen text the phone prints after each command. The first test opens a notice row,
 * checks that the PDF is written into the phone's data folder and shared, then stops the server
 * and checks that another notice row goes to the launcher with its link instead. The second test
 * checks the listed rest houses, then the map preview of one house and its Call, Navigate and
 * Close actions.
 */
using System.IO;
using Xunit;

namespace Valrevex.Tests
{
    public class HomeTests
    {
        [Fact]
        public void ANoticeOpensAsPdfAndIsSharedAndWithoutTheServiceItsLinkOpens()
        {
            // Not in a using block, because the server has to be stopped partway through the test.
            var server = new Server();
            using (var phone = new Phone(server.Url))
            {
                string viewer = phone.Do("row DetailedList 0");
                // The header is the title view's label, set from App.Titlename.
                Assert.Contains("== Him Atithi (MyWebPage) ==", viewer);
                Assert.Contains("PDF viewer: " + Path.Combine(phone.Data, "mybooking.pdf"), viewer);
                // The saved file holds the notice title as PDF text, so reading the raw file is
                // enough to confirm it was written from the download.
                Assert.Contains("(Instructions Regarding Reservation of Rooms dt. 19.03.2021) Tj", File.ReadAllText(Path.Combine(phone.Data, "mybooking.pdf")));
                Assert.Contains("Share: : " + Path.Combine(phone.Data, "mybooking.pdf"), phone.Do("tap Btn_Dwnld"));

                phone.Do("back");
                // Disposing kills the server process, so the next row cannot be fetched and the
                // phone opens its link through the launcher.
                server.Dispose();
                Assert.Contains("Launcher: http://rooms-portal.example/Docs/Food_Rate_Willy_Park.pdf", phone.Do("row DetailedList 5"));
            }
        }

        [Fact]
        public void GuestHousesListTheServiceRestHousesAndPreviewTheirMaps()
        {
            using (var server = new Server())
            using (var phone = new Phone(server.Url))
            {
                string list = phone.Do("tab 2");
                Assert.Contains("[0] Landaria Bhawan (Delhi) 27 Sikandra Road, New Delhi Phone No: 01123000004", list);
                Assert.Contains("[3] Willy’s Park Circuit House(Shimla) The Mall, Shimla Phone No: 01772000007", list);
                // Row 1 opens that house's map as an iframe, and the Call and Navigate taps that
                // follow act on the same house.
                Assert.Contains("<iframe src='https://maps.example/embed?q=Landaria+Sadan+Delhi'", phone.Do("row DetailedList 1"));
                Assert.Contains("Launcher: tel:01123000005", phone.Do("tap Call"));
                Assert.Contains("Launcher: https://maps.example/dir/?destination=Landaria+Sadan+Delhi", phone.Do("tap Navigate"));
                Assert.DoesNotContain("WebView iFrameWebView", phone.Do("tap Close Preview"));
            }
        }
    }
}

// Stand-in for the booking office behind the web service: its rest houses, notices and lists, the
// OTPs it sends by SMS (a line on this console), and the applications it stores and decides.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Valrevex.Server
{
    public class BookingOffice
    {
        const int RoomsPerRestHouse = 2;

        // Code, name, address, phone, map address for the preview, navigation link.
        static readonly string[][] RestHouses =
        {
            new[] { "R1000004", "Landaria Bhawan (Delhi)", "27 Sikandra Road, New Delhi", "01123000004", "https://maps.example/embed?q=Landaria+Bhawan+Delhi", "https://maps.example/dir/?destination=Landaria+Bhawan+Delhi" },
            new[] { "R1000005", "Landaria Sadan (Delhi)", "1 Kautilya Marg, Chanakyapuri, New Delhi", "01123000005", "https://maps.example/embed?q=Landaria+Sadan+Delhi", "https://maps.example/dir/?destination=Landaria+Sadan+Delhi" },
            new[] { "R1000006", "Landaria Bhawan (Chandigarh)", "Sector 28-B, Chandigarh", "01722000006", "https://maps.example/embed?q=Landaria+Bhawan+Chandigarh", "https://maps.example/dir/?destination=Landaria+Bhawan+Chandigarh" },
            new[] { "R1000007", "Willy’s Park Circuit House(Shimla)", "The Mall, Shimla", "01772000007", "https://maps.example/embed?q=Willys+Park+Shimla", "https://maps.example/dir/?destination=Willys+Park+Shimla" }
        };

        static readonly string[][] Notices =
        {
            new[] { "6", "Instructions Regarding Reservation of Rooms dt. 19.03.2021", "http://rooms-portal.example/Docs/Instructions_for_room_reservation.pdf" },
            new[] { "5", "GAD Rooms Reservation through online mode only dt. 25.02.2021", "http://rooms-portal.example/Docs/GAD_Booking_through_online_mode_only.pdf" },
            new[] { "4", "Circuit House Willys Park, Shimla Room Tariff dt. 21.03.2020", "http://rooms-portal.example/Docs/Willys_Park_CH.pdf" },
            new[] { "3", "Landaria Bhawan/Sadan New Delhi & Landaria Bhawan Chandigarh Room Tariff dt. 03.02.2020", "http://rooms-portal.example/Docs/HB_DELHI_CHD.pdf" },
            new[] { "2", "Landaria Bhawan/Sadan New Delhi & H.B. Chandigarh and Revised Food Rates dt. 03.02.2020 ", "http://rooms-portal.example/Docs/Food_Rates.pdf" },
            new[] { "1", "Circuit House Willys Park Food Rates dt. 14.01.2020", "http://rooms-portal.example/Docs/Food_Rate_Willy_Park.pdf" }
        };

        static readonly string[] Purposes = { "Official", "Private" };
        static readonly string[] Relations = { "Spouse", "Daughter", "Son", "Parents" };

        readonly string updatedOn = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
        readonly string appVersion, appUpdateType, appUpdateRemarks, appDownloadLink;
        readonly Random random = new Random();
        readonly List<Dictionary<string, string>> applications = new List<Dictionary<string, string>>();
        int lastOtpReference = 1000;
        int lastApplicationCode = 100000000;

        public BookingOffice(string appVersion, string appUpdateType, string appUpdateRemarks, string appDownloadLink)
        {
            this.appVersion = appVersion;
            this.appUpdateType = appUpdateType;
            this.appUpdateRemarks = appUpdateRemarks;
            this.appDownloadLink = appDownloadLink;
        }

        // The reply of a web method, or null for a method the service does not have.
        public object Answer(string method, Dictionary<string, string> fields)
        {
            lock (applications)
            {
                switch (method)
                {
                    case "SendOTP": return SendOtp(fields["Mobile"]);
                    case "GetVersionUpdate":
                        return new[] { "GetRestHouse", "GetGADNotifications", "GetVisitPurpose", "GetFamilyRelation" }.Select(name => new Dictionary<string, string>
                        {
                            ["api_name"] = name, ["updated_on"] = updatedOn, ["app_version"] = appVersion,
                            ["app_update_remarks"] = appUpdateRemarks, ["app_update_type"] = appUpdateType, ["app_download_link"] = appDownloadLink
                        });
                    case "GetRestHouse":
                        return RestHouses.Select(house => new Dictionary<string, string>
                        {
                            ["RestHouseCode"] = house[0], ["RestHouseName"] = house[1], ["RestHouseAddress"] = house[2],
                            ["RestHousePhoneNo"] = house[3], ["gps_location"] = house[4], ["location_link"] = house[5]
                        });
                    case "GetVisitPurpose": return Purposes.Select((purpose, i) => new { PurposeCode = (i + 1).ToString(), Purpose = purpose });
                    case "GetFamilyRelation": return Relations.Select((relation, i) => new { fam_rel_id = (i + 1).ToString(), fam_rel_name = relation });
                    case "GetGADNotifications": return Notices.Select(notice => new { SNO = notice[0], Notification_Text = notice[1], Notification_Link = notice[2] });
                    case "SubmitOnlineRequest": return new[] { new { AppId = Submit(fields) } };
                    case "GetMyApplications": return applications.Where(application => application["Mobile"] == fields["Mobile"] || application["ProfileMobileNo"] == fields["Mobile"]).Select(Status);
                    case "GetApplicationStatus": return Find(fields, out var found) ? new[] { Status(found) } : Unknown(fields);
                    case "GetNACStatus": return !Find(fields, out found) ? Unknown(fields) : NacDue(found) ? new[] { Status(found) } : (object)new { response = "No NAC is due for application " + fields["ApplicationCode"] };
                    case "CancelBooking": return Cancel(fields);
                    default: return null;
                }
            }
        }

        object SendOtp(string mobile)
        {
            string otp = random.Next(100000, 1000000).ToString();
            string reference = (++lastOtpReference).ToString();
            Console.WriteLine("SMS to " + mobile + ": OTP " + otp + " for ID: " + reference);
            return new { otp_ref_id = reference, otp_str = otp };
        }

        // Stores the application and decides it: rooms are allotted when the rest house has enough
        // free rooms on every night asked for, else it is refused for want of rooms.
        string Submit(Dictionary<string, string> fields)
        {
            var application = new Dictionary<string, string>(fields);
            application["ApplicationCode"] = (++lastApplicationCode).ToString();
            application["RequestDate"] = DateTime.Now.ToString("dd-MM-yyyy");
            bool free = Nights(application).All(night => RoomsPerRestHouse - applications
                .Where(other => other["RestHouseCode"] == application["RestHouseCode"] && other["IfRejected"] == "No" && Nights(other).Contains(night))
                .Sum(other => int.Parse(other["RoomsAlloted"])) >= int.Parse(application["NoOfRooms"]));
            application["IfRejected"] = free ? "No" : "Yes";
            application["RoomsAlloted"] = free ? application["NoOfRooms"] : "0";
            application["BookingDate"] = free ? application["RequestDate"] : "";
            applications.Add(application);
            Console.WriteLine("Application " + application["ApplicationCode"] + " stored: " + string.Join(", ", application
                .Select(pair => pair.Key + "=" + (pair.Key.StartsWith("DocType_") ? pair.Value.Length + " base64 chars" : pair.Value))));
            return application["ApplicationCode"];
        }

        static IEnumerable<DateTime> Nights(Dictionary<string, string> application)
        {
            DateTime from = DateTime.ParseExact(application["RequestDateFrom"], "dd-MM-yyyy", CultureInfo.InvariantCulture);
            DateTime to = DateTime.ParseExact(application["RequestDateTo"], "dd-MM-yyyy", CultureInfo.InvariantCulture);
            for (DateTime night = from; night < to; night = night.AddDays(1))
                yield return night;
        }

        object Cancel(Dictionary<string, string> fields)
        {
            if (!Find(fields, out var application) || application["IfRejected"] != "No")
                return new { response = "No booking to cancel for application " + fields["ApplicationCode"], AppId = "-1" };
            // "Y" marks a cancelled booking: its status offers neither Cancel nor NAC, and its rooms are free again.
            application["IfRejected"] = "Y";
            application["RoomsAlloted"] = "0";
            return new { response = "Booking of application " + application["ApplicationCode"] + " cancelled", AppId = application["ApplicationCode"] };
        }

        bool Find(Dictionary<string, string> fields, out Dictionary<string, string> application)
        {
            application = applications.FirstOrDefault(candidate => candidate["ApplicationCode"] == fields["ApplicationCode"]
                && (candidate["Mobile"] == fields["Mobile"] || candidate["ProfileMobileNo"] == fields["Mobile"]));
            return application != null;
        }

        static object Unknown(Dictionary<string, string> fields) => new { response = "No application " + fields["ApplicationCode"] + " found for mobile " + fields["Mobile"] };

        static bool NacDue(Dictionary<string, string> application) => application["PurposeCode"] == "1" && application["IfRejected"] == "Yes";

        static Dictionary<string, string> Status(Dictionary<string, string> application) => new Dictionary<string, string>
        {
            ["ApplicationCode"] = application["ApplicationCode"],
            ["Location"] = RestHouses.First(house => house[0] == application["RestHouseCode"])[1],
            ["ApplicantName"] = application["ApplicantName"],
            ["Designation"] = application["Designation"],
            ["Purpose"] = Purposes[int.Parse(application["PurposeCode"]) - 1],
            ["RequestDateFrom"] = application["RequestDateFrom"],
            ["RequestDateTo"] = application["RequestDateTo"],
            ["NoOfRooms"] = application["NoOfRooms"],
            ["RequestDate"] = application["RequestDate"],
            ["BookingDate"] = application["BookingDate"],
            ["RoomsAlloted"] = application["RoomsAlloted"],
            ["IfRejected"] = application["IfRejected"],
            ["CheckedInStatus"] = "N"
        };

        // The NAC of an official application refused for want of rooms, as the lines of its PDF.
        public string[] Nac(string code, string mobile)
        {
            lock (applications)
            {
                var fields = new Dictionary<string, string> { ["ApplicationCode"] = code, ["Mobile"] = mobile };
                if (!Find(fields, out var application) || !NacDue(application))
                    return null;
                return new[]
                {
                    "No Availability Certificate", "Application ID: " + code, "Applicant: " + application["ApplicantName"] + ", " + application["Designation"],
                    "Rest house: " + Status(application)["Location"], "Dates: " + application["RequestDateFrom"] + " to " + application["RequestDateTo"],
                    "No room was available on these dates."
                };
            }
        }

        // The notice whose link ends with this file, as the lines of its PDF.
        public string[] Notice(string file)
        {
            var notice = Notices.FirstOrDefault(candidate => candidate[2].EndsWith("/Docs/" + file));
            return notice == null ? null : new[] { notice[1] };
        }
    }
}

/*
 * Manages notices in the local SQLite GetNotification table, each with a serial number, text and
 * document link, and caches them on App.ListGetNotification. The constructor gets the platform
 * connection and creates the table. The seed method writes six fixed notices, and the fill method
 * reads them back highest serial first.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

namespace Valrevex
{
    public class GetNotificationDatabase
    {
        private SQLiteConnection conn;
        public GetNotificationDatabase()
        {
            conn = DependencyService.Get<ISQLite>().GetConnection();
            conn.CreateTable<GetNotification>();
        }
        public IEnumerable<GetNotification> FillGetNotification()
        {

            // Grouping by SNO keeps one row per serial number, and DESC ordering puts the highest
            // first, so the seeded notices come back as 6, 5, 4, 3, 2, 1.
            App.ListGetNotification = conn.Query<GetNotification>("Select * from GetNotification group by SNO order by SNO DESC");
            return App.ListGetNotification.ToList();
        }


        public IEnumerable<GetNotification> GetGetNotification(string Querryhere, string[] aray)
        {
            // The aray entries bind in order to the ? markers in Querryhere; the result is a new
            // list, not the cached one.
            return conn.Query<GetNotification>(Querryhere, aray).ToList();
        }
        public string AddGetNotification(GetNotification service)
        {
            conn.Insert(service);
            return "success"; 
        }
        public string DeleteGetNotification()
        {
            conn.Query<GetNotification>("delete from GetNotification");
            return "success";
        }

        public string DeleteGetNotificationByID(int SNO_)
        {
            // The serial is concatenated into the SQL, so passing 4 deletes only the notice with
            // SNO 4.
            conn.Query<GetNotification>("delete from GetNotification where SNO = " + SNO_ + "");
            return "success";
        }

        public string Custom(string query)
        {
            conn.Query<GetNotification>(query);
            return "success";
        }

        public string CustomForUpdate(string query, string[] aray)
        {
            try
            {
                conn.Query<GetNotification>(query, aray);
                return "success";
            }
            catch
            {
                return "failed";
            }
        }

        public string InsertGetNotification()
        {
            try
            {
                // Rows are listed from serial 6 down to 1; any exception during the insert is
                // returned as "failed" instead of being thrown.
                conn.Query<GetNotification>("insert into GetNotification (SNO,Notification_Text,Notification_Link) values ('6','Instructions Regarding Reservation of Rooms dt. 19.03.2021','http://rooms-portal.example/Docs/Instructions_for_room_reservation.pdf'),('5','GAD Rooms Reservation through online mode only dt. 25.02.2021','http://rooms-portal.example/Docs/GAD_Booking_through_online_mode_only.pdf'),('4','Circuit House Willys Park, Shimla Room Tariff dt. 21.03.2020','http://rooms-portal.example/Docs/Willys_Park_CH.pdf'),('3','Landaria Bhawan/Sadan New Delhi & Landaria Bhawan Chandigarh Room Tariff dt. 03.02.2020','http://rooms-portal.example/Docs/HB_DELHI_CHD.pdf'),('2','Landaria Bhawan/Sadan New Delhi & H.B. Chandigarh and Revised Food Rates dt. 03.02.2020 ','http://rooms-portal.example/Docs/Food_Rates.pdf'),('1','Circuit House Willys Park Food Rates dt. 14.01.2020','http://rooms-portal.example/Docs/Food_Rate_Willy_Park.pdf')");
                return "success";
            }
            catch
            {
                return "failed";
            }
        }
    }
}

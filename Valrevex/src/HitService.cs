/*
 * Sends each of the app's server calls and turns the replies into numbers, lists or JSON for the
 * screens. Each request method first checks network access, then posts to an endpoint under
 * App.BaseAPI (or, in ServiceRequest, a URL the caller gives). It cuts the JSON out of the wrapped
 * reply with GetUntilOrEmpty or GetUntilOrEmptyOTP and parses it with Newtonsoft.Json. Most
 * failures are shown with DisplayAlert on Application.Current.MainPage and come back as a status
 * number, null, or an empty or cached list rather than an exception. The lookup methods rebuild
 * local tables and then refresh static lists on App. GetVersionUpdate merges api_name rows into
 * the APIMaster table using the previous App.List_APIMaster, and OTPRequest leaves its results in
 * App.OTPID and App.OTPNo.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Valrevex
{
    /// <summary>
    /// The class has no fields, so calls share state only through the static App members they read
    /// and write. Each request method builds its own HttpClient and disposes it in a using block.
    /// </summary>
    public class HitService
    {
        //Hit for Create Application

        public async Task<int> ServiceRequest(string url,StringContent content)
        {

            // Posts caller-built content to url and reports the outcome as a number. It returns
            // 200 when the first array element has a non-empty AppId, and 500 when AppId is empty
            // or the reply can't be read. It returns 300 for no network, a non-success status, or
            // any transport or setup error. Every outcome also raises an alert, so callers only
            // branch on the number.
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    // url must be absolute: new Uri throws on a relative or malformed string, and
                    // the general catch below turns that into 300. BaseAddress is also the post
                    // target, so the whole endpoint comes from url.
                    using (var client = new HttpClient
                    {
                        BaseAddress = new Uri(url),
                    })
                    {
                      
                        // PostAsync completes for any HTTP status and throws only for network
                        // failures and timeouts, so the status check below is what catches server
                        // error codes.
                        var response = await client.PostAsync(client.BaseAddress, content);
                        if (!response.IsSuccessStatusCode)
                        {
                            // DisplayAlert's task completes when the user taps the button, so the
                            // method returns only after the alert is dismissed.
                            await Application.Current.MainPage.DisplayAlert(App.Titlename,
                                    $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");

                            // 300 is shared with network failures, so a caller can't tell a server
                            // error status from a lost connection by the number alone.
                            return 300;

                        }

                        var result = await response.Content.ReadAsStringAsync();
                        // For a body such as <string ...>[{"AppId":"A1"}]</string>,
                        // GetUntilOrEmpty keeps everything from the '[' on, giving
                        // [{"AppId":"A1"}]</string>, and the Replace drops the closing tag. A body
                        // without ">[" becomes an empty string, so JArray.Parse fails into the
                        // catch below.
                        result = GetUntilOrEmpty(result, ">[").Replace("</string>", "");

                        try
                        {
                            JArray jsonArray = JArray.Parse(result);
                            // An empty array makes jsonArray[0] throw, and a missing AppId key
                            // gives a null token whose ToString throws. Both land in the catch and
                            // return 500.
                            if (!string.IsNullOrEmpty(jsonArray[0]["AppId"].ToString()))
                            {
                                await Application.Current.MainPage.DisplayAlert("Application ID: " + jsonArray[0]["AppId"].ToString(),
                                    "Your Application has been submitted successfully", "OK");
                                // The AppId is shown only in the alert title; the caller gets just
                                // the number and would have to call again to learn the ID.
                                return 200;
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Application ID: NA",
                                    "Failed to generate application ID please try again", "OK");
                                // An AppId that is present but empty is the one case here that
                                // returns 500 without an exception.
                                return 500;

                            }

                        }
                        catch (Exception exp)
                        {
                            // Shows the parse error's own message and returns 500, not the 300
                            // used for transport failures.
                            await Application.Current.MainPage.DisplayAlert("Application ID: Exception", exp.Message, "OK");
                            return 500;
                        }

                    }
                }
                catch (OperationCanceledException oce)
                {

                    // HttpClient reports its timeout as a TaskCanceledException, which derives
                    // from OperationCanceledException, so a timed-out post ends in this branch.
                    await Application.Current.MainPage
                            .DisplayAlert("Request Timeout", "Could not connect to server. Please try again later", "OK");

                    return 300;
                }
                catch (TimeoutException tex)
                {
                    await Application.Current.MainPage
                            .DisplayAlert("Request Timeout", "Could not connect to server. Please try again later", "OK");

                    return 300;
                }
                catch (System.Net.Sockets.SocketException exp)
                {
                    //Some Internet connection issue have occoured
                    await Application.Current.MainPage
                                    .DisplayAlert("Socket Closed", "Could not connect to server. Please try again later", "OK");
                    return 300;

                }
                catch (Exception ex)
                {
                    // Any other failure, including a malformed url, ends here with its message
                    // shown.
                    await Application.Current.MainPage
                                    .DisplayAlert("Exception", ex.Message, "OK");
                    return 300;

                }
            }
            else
            {
                // Connectivity is checked once, before anything is sent. A connection lost during
                // the request surfaces through the catches above instead.
                await Application.Current.MainPage
                    .DisplayAlert("No Internet", "It seems that you are offline. Please try again!", "OK");

                return 300;
            }
        }


        /// <summary>
        /// Checks the mobile number locally, then asks the SendOTP endpoint for a code and stores
        /// the returned reference and code in App.OTPID and App.OTPNo. Returns 200 on success. It
        /// returns 300 for invalid input, no network, a non-success status or a transport error,
        /// and 500 when the reply can't be read.
        /// </summary>
        public async Task<int> OTPRequest(string mobileno)
        {

            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {

                    // The input checks sit inside the outer try but return before any network use.
                    // Each rejection shows the same prompt and returns 300.
                    if (String.IsNullOrEmpty(mobileno))
                    {
                        await Application.Current.MainPage.DisplayAlert(App.Titlename, "Please enter 10 digit valid mobile no", "OK");
                        return 300;
                    }
                    else
                    {
                        try
                        {

                            // Convert.ToInt64 throws on non-digit text or a value past
                            // Int64.MaxValue, sending those to the catch below. Only a lower bound
                            // is applied: "9876543210" passes and "5999999999" is rejected.
                            if (Convert.ToInt64(mobileno) < 6000000000)
                            {
                                await Application.Current.MainPage.DisplayAlert(App.Titlename, "Please enter 10 digit valid mobile no", "OK");
                                return 300;
                            }

                        }
                        catch
                        {
                            await Application.Current.MainPage.DisplayAlert(App.Titlename, "Please enter 10 digit valid mobile no", "OK");
                            return 300;
                        }
                    }

                    // A fresh client per call, disposed by the using block. The endpoint path is
                    // appended to App.BaseAPI as plain text, so BaseAPI has to hold an absolute
                    // URL.
                    using (var client = new HttpClient
                    {
                        BaseAddress = new Uri(App.BaseAPI + "/SendOTP"),
                    })
                    {
                        // The number is encrypted with App.Encrypt and then URL-encoded, in that
                        // order, so whatever characters the encrypted text holds can't break the
                        // key=value form body.
                        string lcstr = "Mobile=" + HttpUtility.UrlEncode(App.Encrypt(mobileno));
                        var content = new StringContent(lcstr, Encoding.UTF8, "application/x-www-form-urlencoded");
                        // The body is sent as application/x-www-form-urlencoded in UTF-8, matching
                        // the other endpoints in this class.
                        var response = await client.PostAsync(client.BaseAddress, content);
                        if (!response.IsSuccessStatusCode)
                        {
                            await Application.Current.MainPage.DisplayAlert(App.Titlename,
                                    $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");

                            return 300;

                        }

                        var result = await response.Content.ReadAsStringAsync();

                        // This reply is a single JSON object, so the object marker is used. A body
                        // like <string ...>{"otp_ref_id":"R1","otp_str":"X"}</string> becomes the
                        // bare object once the closing tag is removed.
                        result = GetUntilOrEmptyOTP(result, ">{").Replace("</string>", "");


                        try
                        {
                            JObject jsonObject = JObject.Parse(result);

                            App.OTPID = jsonObject["otp_ref_id"].ToString();

                            // App.OTPID is written before this read. A reply that has otp_ref_id
                            // but no otp_str therefore leaves a new OTPID beside the old OTPNo and
                            // returns 500.
                            App.OTPNo = jsonObject["otp_str"].ToString();

                            // Success leaves both values on App for later screens; nothing is
                            // returned besides the status.
                            return 200;
                        }
                        catch (Exception ex)
                        {
                            await Application.Current.MainPage.DisplayAlert("Application ID: Exception", ex.Message, "OK");
                            return 500;
                        }


                    }
                }
                catch (OperationCanceledException oce)
                {

                    // Timeouts, socket errors and other exceptions all return 300 here, as in
                    // ServiceRequest; only an unreadable reply returns 500.
                    await Application.Current.MainPage
                            .DisplayAlert("Request Timeout", "Could not connect to server. Please try again later", "OK");

                    return 300;
                }
                catch (TimeoutException tex)
                {
                    await Application.Current.MainPage
                            .DisplayAlert("Request Timeout", "Could not connect to server. Please try again later", "OK");

                    return 300;
                }
                catch (System.Net.Sockets.SocketException exp)
                {
                    //Some Internet connection issue have occoured
                    await Application.Current.MainPage
                                    .DisplayAlert("Socket Closed", "Could not connect to server. Please try again later", "OK");
                    return 300;

                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage
                                    .DisplayAlert("Exception", ex.Message, "OK");
                    return 300;

                }
            }
            else
            {
                await Application.Current.MainPage
                    .DisplayAlert("No Internet", "It seems that you are offline. Please try again!", "OK");

                // Offline: nothing is sent, and 300 comes back after the alert.
                return 300;
            }
        }

        //Hit for Application Status with Mobile and Application ID
        public async Task<JArray> GetApplicationStatus(string Mobile_,string ApplicationCode_)
        {

            // Posts the encrypted ApplicationCode and Mobile to GetApplicationStatus and returns
            // the reply as a JArray when it is one. Every other outcome returns null after an
            // alert. A reply that is a JSON object is treated as a message, and its response field
            // is shown under the application code.
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    using (var client = new HttpClient
                    {
    
                        BaseAddress = new Uri(App.BaseAPI+"/GetApplicationStatus"),

                    })
                    {

                        // Each value is encrypted and URL-encoded on its own before the two pairs
                        // are joined with '&'.
                        string lcstr = "ApplicationCode=" + HttpUtility.UrlEncode(App.Encrypt(ApplicationCode_)) + "&Mobile=" + HttpUtility.UrlEncode(App.Encrypt(Mobile_));

                        var content = new StringContent(lcstr, Encoding.UTF8, "application/x-www-form-urlencoded");

                        var response = await client.PostAsync(client.BaseAddress, content);

                        if (!response.IsSuccessStatusCode)
                        {
                            await Application.Current.MainPage.DisplayAlert(App.Titlename,
                                    $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");

                            // Null, not an empty array, signals failure, so callers must check for
                            // null before reading the result.
                            return null;
                        }

                        var result = await response.Content.ReadAsStringAsync();

                        // The array form is tried first. If the body holds ">[", the text from '['
                        // on is used; otherwise the object form from '{' on is used. A body with
                        // neither marker leaves result empty, and both parses below fail into the
                        // exception alert.
                        if (!string.IsNullOrEmpty(GetUntilOrEmpty(result, ">[").Replace("</string>", "")))
                        {
                            result = GetUntilOrEmpty(result, ">[").Replace("</string>", "");
                        }
                        else
                        {
                            result = GetUntilOrEmptyOTP(result, ">{").Replace("</string>", "");

                        }

                        try
                        {
                            // The parsed array is returned as is; callers read its fields
                            // themselves.
                            return JArray.Parse(result);
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                // This fallback parse tells a server message object apart from
                                // unreadable text. If the object has a response field, that text
                                // is shown. If it lacks one, the null token's ToString throws and
                                // the original array-parse error is shown instead.
                                JObject jsonObject = JObject.Parse(result);

                                await Application.Current.MainPage.DisplayAlert("Application ID: "+ApplicationCode_, jsonObject["response"].ToString(), "OK");

                                return null;
                            }
                            catch
                            {
                                await Application.Current.MainPage.DisplayAlert("Application ID: Exception", ex.Message, "OK");

                                return null;
                            }

                        }


                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage
                                    .DisplayAlert("Exception", ex.Message, "OK");
                    // Network and setup errors are all reported with their raw message and give
                    // null.
                    return null;

                }
            }
            else
            {
                await Application.Current.MainPage
                    .DisplayAlert("No Internet", "It seems that you are offline. Please try again!", "OK");

                return null;
            }

        }

        //==============================================================================================
        //Hit for My Applications with Mobile

        public async Task<List<GetApplications>> GetMyApplications(string Mobile_)
        {


            // Fetches the applications for a mobile number and maps each array item into a
            // GetApplications object. Only items whose IfRejected value is non-empty are kept. An
            // ApplicationCode already in the list is skipped, so the first item for each code
            // wins. Every path returns a list, never null, and an unparseable reply returns an
            // empty one without an alert.
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    using (var client = new HttpClient
                    {
                        BaseAddress = new Uri(App.BaseAPI+"/GetMyApplications"),

                    })
                    {
                        string lc_str = "Mobile=" + HttpUtility.UrlEncode(App.Encrypt(Mobile_));

                        var content = new StringContent(lc_str, Encoding.UTF8, "application/x-www-form-urlencoded");

                        var response = await client.PostAsync(client.BaseAddress, content);

                        if (!response.IsSuccessStatusCode)
                        {
                            await Application.Current.MainPage.DisplayAlert(App.Titlename,
                                    $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");

                            return new List<GetApplications>();
                        }

                        var result = await response.Content.ReadAsStringAsync();
                        // Array extraction as in ServiceRequest: a body without ">[" yields an
                        // empty string, and the parse below fails into the silent catch.
                        result = GetUntilOrEmpty(result, ">[").Replace("</string>", "");

                        try
                        {
                            JArray jsonArray = JArray.Parse(result);

                            List<GetApplications> List_APPS = new List<GetApplications>();

                            foreach (var item in jsonArray)
                            {

                                GetApplications getApplications = new GetApplications();


                                // If IfRejected or any field read below is missing, its null
                                // token's ToString throws. That aborts the whole loop and returns
                                // an empty list, rather than just dropping that item.
                                if (!string.IsNullOrEmpty(item["IfRejected"].ToString()))
                                {

                                    getApplications.Location = item["Location"].ToString();

                                    getApplications.ApplicationCode = item["ApplicationCode"].ToString();


                                    getApplications.ApplicantName = item["ApplicantName"].ToString();

                                    getApplications.Designation = item["Designation"].ToString();

                                    getApplications.Purpose = item["Purpose"].ToString();

                                    getApplications.RequestDateFrom = item["RequestDateFrom"].ToString();

                                    getApplications.RequestDateTo = item["RequestDateTo"].ToString();

                                    getApplications.NoOfRooms = item["NoOfRooms"].ToString();

                                    getApplications.RequestDate = item["RequestDate"].ToString();

                                    getApplications.BookingDate = item["BookingDate"].ToString();

                                    getApplications.RoomsAlloted = item["RoomsAlloted"].ToString();


                                    // FindIndex scans the list for every kept item. For items with
                                    // codes A, A, B the result is A, B, carrying the first A's
                                    // fields.
                                    if (List_APPS.FindIndex(x => x.ApplicationCode == getApplications.ApplicationCode) == -1)
                                    {
                                        List_APPS.Add(getApplications);
                                    }

                                }


                            }

                            // The order of the returned list follows the server array, minus the
                            // filtered and duplicate items.
                            return List_APPS;

                        }
                        catch (Exception exp)
                        {
                            // Parse and mapping errors return an empty list with no alert, unlike
                            // the transport failures below, so an empty list can mean either no
                            // applications or a bad reply.
                            return new List<GetApplications>();

                        }


                    }
                }
                catch (OperationCanceledException oce)
                {

                    await Application.Current.MainPage
                            .DisplayAlert("Request Timeout", "Could not connect to server. Please try again later", "OK");

                    return new List<GetApplications>();
                }
                catch (TimeoutException tex)
                {
                    await Application.Current.MainPage
                            .DisplayAlert("Request Timeout", "Could not connect to server. Please try again later", "OK");

                    return new List<GetApplications>();
                }
                catch (System.Net.Sockets.SocketException exp)
                {
                    //Some Internet connection issue have occoured
                    await Application.Current.MainPage
                                    .DisplayAlert("Socket Closed", "Could not connect to server. Please try again later", "OK");
                    return new List<GetApplications>();

                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage
                                    .DisplayAlert("Exception", ex.Message, "OK");
                    return new List<GetApplications>();

                }
            }
            else
            {
                await Application.Current.MainPage
                    .DisplayAlert("No Internet", "It seems that you are offline. Please try again!", "OK");

                return new List<GetApplications>();
            }
        }

        //==============================================================================================
        //Hit for Accommodation

        public async Task<List<Accommodation>> GetRestHouse()
        {

            // Refreshes the local rest house table from the server, but always answers from that
            // table. Every path, including no network and errors, reloads App.ListAccommodations
            // from accommodationDatabase and returns it. Offline, nothing is shown and the cached
            // rows come back.
            AccommodationDatabase accommodationDatabase =
                            new AccommodationDatabase();

            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    using (var client = new HttpClient
                    {
                        BaseAddress = new Uri(App.BaseAPI + "/GetRestHouse"),

                    })
                    {
                        // The body carries the Mobile field with no number in it, still passed
                        // through App.Encrypt and URL encoding like the per-user calls.
                        var content = new StringContent("Mobile=" + HttpUtility.UrlEncode(App.Encrypt("")),
                            Encoding.UTF8, "application/x-www-form-urlencoded");

                        var response = await client.PostAsync(client.BaseAddress, content);

                        if (!response.IsSuccessStatusCode)
                        {
                            await Application.Current.MainPage.DisplayAlert(App.Titlename,
                                    $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");

                            // On a server error the cached table is returned as is, so callers
                            // still get the last stored rest houses.
                            App.ListAccommodations = accommodationDatabase.FillAccommodation().ToList();

                            return App.ListAccommodations;
                        }

                        var result = await response.Content.ReadAsStringAsync();
                        result = GetUntilOrEmpty(result, ">[").Replace("</string>", "");

                        try
                        {
                            JArray jsonArray = JArray.Parse(result);




                            // The table is cleared only when the server sent at least one item. An
                            // empty array keeps the cached rows instead of wiping the offline
                            // data.
                            if (jsonArray.HasValues)
                            {
                                // Delete runs before the inserts. If reading an item throws
                                // partway through, the catch below reloads a table that holds only
                                // the rows added so far.
                                accommodationDatabase.DeleteAccommodation();



                                foreach (var item in jsonArray)
                                {

                                    Accommodation accommodation = new Accommodation();

                                    // Each field read throws if its key is missing, which ends the
                                    // loop through the catch below.
                                    accommodation.RestHouseCode = item["RestHouseCode"].ToString();


                                    accommodation.RestHouseName = item["RestHouseName"].ToString();

                                    accommodation.gps_location = item["gps_location"].ToString();

                                    accommodation.location_link = item["location_link"].ToString();

                                    accommodation.RestHouseAddress = item["RestHouseAddress"].ToString();

                                    accommodation.RestHousePhoneNo = item["RestHousePhoneNo"].ToString();


                                    accommodationDatabase.AddAccommodation(accommodation);


                                }
                            }

                            // UpdateDataDone is called with the endpoint's name after any
                            // successful parse, including an empty array, and before the list is
                            // reloaded.
                            APIMasterDatabase aPIMasterDatabase = new APIMasterDatabase();
                            aPIMasterDatabase.UpdateDataDone("GetRestHouse");

                            // The static list is rebuilt from the table, not from the reply, so it
                            // reflects exactly what was stored.
                            App.ListAccommodations = accommodationDatabase.FillAccommodation().ToList();

                            return App.ListAccommodations;

                        }
                        catch (Exception exp)
                        {

                            await Application.Current.MainPage.DisplayAlert("Exception Rest House List", exp.Message, "OK");

                            App.ListAccommodations = accommodationDatabase.FillAccommodation().ToList();

                            return App.ListAccommodations;

                        }


                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage
                                    .DisplayAlert("Exception Rest House List", ex.Message, "OK");

                    App.ListAccommodations = accommodationDatabase.FillAccommodation().ToList();
                    return App.ListAccommodations;
                }
            }
            else
            {
                App.ListAccommodations = accommodationDatabase.FillAccommodation().ToList();
                return App.ListAccommodations;
            }
        }


        public async Task<List<Accommodation>> GetVisitPurpose()
        {
            // Refreshes the visit purpose table and App.ListVisitPurposes the same way
            // GetRestHouse does for rest houses. The table is cleared and refilled only on a
            // non-empty array, GetVisitPurpose is marked done, and the static list is reloaded
            // from the table on every path.
            VisitPurposeDatabase visitPurposeDatabase = new VisitPurposeDatabase();

            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    using (var client = new HttpClient
                    {
                        BaseAddress = new Uri(App.BaseAPI + "/GetVisitPurpose"),

                    })
                    {
                        var content = new StringContent("Mobile=" + HttpUtility.UrlEncode(App.Encrypt("")),
                            Encoding.UTF8, "application/x-www-form-urlencoded");

                        var response = await client.PostAsync(client.BaseAddress, content);

                        if (!response.IsSuccessStatusCode)
                        {
                            await Application.Current.MainPage.DisplayAlert(App.Titlename,
                                    $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");

                            App.ListVisitPurposes = visitPurposeDatabase.FillVisitPurpose().ToList();

                            return App.ListAccommodations;
                        }

                        var result = await response.Content.ReadAsStringAsync();
                        result = GetUntilOrEmpty(result, ">[").Replace("</string>", "");

                        try
                        {
                            JArray jsonArray = JArray.Parse(result);




                            // As with rest houses, an empty array leaves the cached purposes in
                            // place.
                            if (jsonArray.HasValues)
                            {
                                // Cleared before the inserts; a missing PurposeCode or Purpose
                                // stops the loop with the earlier rows kept.
                                visitPurposeDatabase.DeleteVisitPurpose();



                                foreach (var item in jsonArray)
                                {

                                    VisitPurpose visitPurpose = new VisitPurpose();

                                    visitPurpose.PurposeCode = item["PurposeCode"].ToString();


                                    visitPurpose.Purpose = item["Purpose"].ToString();

                                    visitPurposeDatabase.AddVisitPurpose(visitPurpose);


                                }
                            }

                            APIMasterDatabase aPIMasterDatabase = new APIMasterDatabase();
                            // Marked done under the key "GetVisitPurpose" once the reply parses,
                            // whether or not it had items.
                            aPIMasterDatabase.UpdateDataDone("GetVisitPurpose");

                            App.ListVisitPurposes = visitPurposeDatabase.FillVisitPurpose().ToList();

                            return App.ListAccommodations;

                        }
                        catch (Exception exp)
                        {

                            await Application.Current.MainPage.DisplayAlert("Exception Rest House List", exp.Message, "OK");

                            App.ListVisitPurposes = visitPurposeDatabase.FillVisitPurpose().ToList();

                            return App.ListAccommodations;

                        }


                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage
                                    .DisplayAlert("Exception Rest House List", ex.Message, "OK");

                    App.ListVisitPurposes = visitPurposeDatabase.FillVisitPurpose().ToList();
                    return App.ListAccommodations;
                }
            }
            else
            {
                // Offline, the purposes are reloaded from the local table with no alert.
                App.ListVisitPurposes = visitPurposeDatabase.FillVisitPurpose().ToList();
                return App.ListAccommodations;
            }
        }

        public async Task<List<FamilyRelation>> GetFamilyRelation()
        {
            // Same refresh pattern for family relations. The FamilyRelation table is rebuilt only
            // from a non-empty array, and GetFamilyRelation is marked done.
            // App.ListFamilyRelations is then reloaded from the table and returned on every path,
            // so offline callers still get the cached relations.
            FamilyRelationDatabase familyRelationDatabase = new FamilyRelationDatabase();

            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    using (var client = new HttpClient
                    {
                        BaseAddress = new Uri(App.BaseAPI + "/GetFamilyRelation"),

                    })
                    {
                        var content = new StringContent("Mobile=" + HttpUtility.UrlEncode(App.Encrypt("")),
                            Encoding.UTF8, "application/x-www-form-urlencoded");

                        var response = await client.PostAsync(client.BaseAddress, content);

                        if (!response.IsSuccessStatusCode)
                        {
                            await Application.Current.MainPage.DisplayAlert(App.Titlename,
                                    $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");

                            App.ListFamilyRelations = familyRelationDatabase.FillFamilyRelation().ToList();

                            return App.ListFamilyRelations;
                        }

                        var result = await response.Content.ReadAsStringAsync();
                        result = GetUntilOrEmpty(result, ">[").Replace("</string>", "");

                        try
                        {
                            JArray jsonArray = JArray.Parse(result);




                            // An empty array keeps the stored relations; only a reply with items
                            // replaces them.
                            if (jsonArray.HasValues)
                            {
                                familyRelationDatabase.DeleteFamilyRelation();



                                foreach (var item in jsonArray)
                                {

                                    FamilyRelation familyRelation = new FamilyRelation();

                                    familyRelation.fam_rel_id = item["fam_rel_id"].ToString();


                                    familyRelation.fam_rel_name = item["fam_rel_name"].ToString();

                                    // Rows are inserted one by one, so a missing fam_rel_id or
                                    // fam_rel_name leaves the rows before it in the table.
                                    familyRelationDatabase.AddFamilyRelation(familyRelation);


                                }
                            }

                            APIMasterDatabase aPIMasterDatabase = new APIMasterDatabase();
                            // Recorded under "GetFamilyRelation" after a successful parse and
                            // before the list reload.
                            aPIMasterDatabase.UpdateDataDone("GetFamilyRelation");

                            App.ListFamilyRelations =  familyRelationDatabase.FillFamilyRelation().ToList();
                            return App.ListFamilyRelations;

                        }
                        catch (Exception exp)
                        {

                            await Application.Current.MainPage.DisplayAlert("Exception Rest House List", exp.Message, "OK");

                            App.ListFamilyRelations = familyRelationDatabase.FillFamilyRelation().ToList();
                            return App.ListFamilyRelations;

                        }


                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage
                                    .DisplayAlert("Exception Rest House List", ex.Message, "OK");

                    App.ListFamilyRelations = familyRelationDatabase.FillFamilyRelation().ToList();

                    return App.ListFamilyRelations;
                }
            }
            else
            {
                App.ListFamilyRelations = familyRelationDatabase.FillFamilyRelation().ToList();

                return App.ListFamilyRelations;
            }
        }

        public async Task<int> GetVersionUpdate()
        {
            // Downloads the per-API update rows for this platform, merges them into the APIMaster
            // table, then reloads App.List_APIMaster from it. Returns 200 on success, 501 on a
            // non-success status, and 500 on a parse or request error. It returns 101 when
            // offline, the only case with no alert. App.List_APIMaster is read during the merge
            // before it is replaced; if it is null or lacks an api_name, that row is treated as
            // new.
            APIMasterDatabase aPIMasterDatabase = new APIMasterDatabase();

            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    using (var client = new HttpClient
                    {
                        BaseAddress = new Uri(App.BaseAPI+"/GetVersionUpdate"),

                    })
                    {
                        // Platforms other than Android, iOS and UWP leave platform empty, and that
                        // value is still encrypted and sent.
                        string platform = "";

                        if (DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            platform = "android";

                        }else if (DeviceInfo.Platform == DevicePlatform.iOS)
                        {
                            platform = "apple";
                        }
                        else if(DeviceInfo.Platform == DevicePlatform.UWP)
                        {
                            platform = "windows";
                        }

                        var content = new StringContent("app_platform=" + HttpUtility.UrlEncode(App.Encrypt(platform)),
                            Encoding.UTF8, "application/x-www-form-urlencoded");

                        var response = await client.PostAsync(client.BaseAddress, content);

                        if (!response.IsSuccessStatusCode)
                        {

                            await Application.Current.MainPage.DisplayAlert(App.Titlename,
                                    $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");

                            // 501 marks a non-success HTTP status, apart from the 500 used for
                            // exceptions.
                            return 501;

                        }

                        var result = await response.Content.ReadAsStringAsync();

                        result = GetUntilOrEmpty(result, ">[").Replace("</string>", "");


                        try
                        {
                            JArray jsonArray = JArray.Parse(result);

                            // With an empty array nothing is deleted, and App.List_APIMaster is
                            // reloaded from the untouched table.
                            if (jsonArray.HasValues)
                            {

                                // The table is emptied before the loop, so every row below is
                                // added again. The previous flags survive only through the
                                // in-memory App.List_APIMaster, which is not reloaded until after
                                // the loop.
                                aPIMasterDatabase.DeleteAPIMaster();


                                // foreach casts each element to JObject, so a non-object element
                                // throws InvalidCastException into the catch that returns 500.
                                foreach (JObject root in jsonArray)
                                {
                                    APIMaster myDetails = new APIMaster();

                                    // These reads sit outside the inner try. A missing key here
                                    // returns 500 for the whole update, with the table already
                                    // cleared and only the earlier rows added back.
                                    myDetails.app_version = root["app_version"].ToString();

                                    myDetails.app_update_remarks = root["app_update_remarks"].ToString();

                                    myDetails.app_update_type = root["app_update_type"].ToString();

                                    myDetails.app_download_link = root["app_download_link"].ToString();

                                    myDetails.api_name = root["api_name"].ToString();

                                    myDetails.updated_on = root["updated_on"].ToString();

                                    try
                                    {

                                        try
                                        {
                                            // ElementAt(0) throws when no stored row has this
                                            // api_name, and a null App.List_APIMaster makes
                                            // FindAll throw. Both send the row to the first-seen
                                            // branch in the catch below.
                                            string updated_on = App.List_APIMaster.FindAll(x => x.api_name == myDetails.api_name).ElementAt(index: 0).updated_on;

                                            // The table was emptied above: a known row goes back with its flag,
                                            // and a changed date flags it below.
                                            myDetails.UpdateY_N = App.List_APIMaster.FindAll(x => x.api_name == myDetails.api_name).ElementAt(index: 0).UpdateY_N;
                                            // The insert comes before UpdateAPIMaster, so the row
                                            // is present when the update for its api_name runs.
                                            aPIMasterDatabase.AddAPIMaster(myDetails);

                                            // A changed stamp sets the flag afresh. A stored row
                                            // with flag N and stamp S1 that now arrives with stamp
                                            // S2 becomes Y. A new stamp containing "1900" gives N
                                            // whatever the old flag was. An unchanged stamp keeps
                                            // the flag copied above.
                                            if (updated_on != myDetails.updated_on)
                                            {
                                                myDetails.updated_on = root["updated_on"].ToString();

                                                if (myDetails.updated_on.Contains("1900"))
                                                {

                                                    myDetails.UpdateY_N = "N";
                                                }
                                                else
                                                {
                                                    myDetails.UpdateY_N = "Y";
                                                }

                                                // The update values are passed in the order
                                                // updated_on, UpdateY_N, api_name.
                                                aPIMasterDatabase.UpdateAPIMaster(new string[] { myDetails.updated_on, myDetails.UpdateY_N, myDetails.api_name });

                                            }

                                        }
                                        catch
                                        {

                                            // First-seen API: the flag is Y unless the server
                                            // stamp contains "1900", and the row is inserted here.
                                            myDetails.api_name = root["api_name"].ToString();

                                            myDetails.updated_on = root["updated_on"].ToString();

                                            if (myDetails.updated_on.Contains("1900"))
                                            {

                                                myDetails.UpdateY_N = "N";
                                            }
                                            else
                                            {
                                                myDetails.UpdateY_N = "Y";
                                            }

                                            aPIMasterDatabase.AddAPIMaster(myDetails);

                                        }

                                    }
                                    catch
                                    {
                                        // If the first-seen branch itself throws, the row is still
                                        // stored with whatever UpdateY_N it has reached.
                                        aPIMasterDatabase.AddAPIMaster(myDetails);
                                    }

                                }

                            }



                            // The static list is replaced only after every row is merged, so the
                            // lookups inside the loop see the previous values throughout.
                            App.List_APIMaster = aPIMasterDatabase.FillAPIMaster().ToList();

                            return 200;

                        }
                        catch (Exception exp)
                        {

                            await Application.Current.MainPage.DisplayAlert("Exception VersionAPI",
                                exp.Message , "OK");

                            // A mapping or parse failure returns 500, but rows already written
                            // during the merge stay in the table.
                            return 500;
                        }


                    }
                }
                catch (Exception ex)
                {

                    await Application.Current.MainPage.DisplayAlert("Exception VersionAPI",
                        ex.Message, "OK");

                    return 500;
                }
            }
            else
            {
                // Offline, 101 is returned with no alert, unlike most methods in this class.
                return 101;
            }
        }


        public async Task<int> GetGADNotifications()
        {
            // Fetches notification rows, inserts each into the GetNotification table, then marks
            // GetGADNotifications done. Returns 200 on success, 0 on a non-success status, 500 on
            // a parse or request error, and 101 when offline after an alert.
            GetNotificationDatabase getNotificationDatabase = new GetNotificationDatabase();

            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    using (var client = new HttpClient
                    {
                        BaseAddress = new Uri(App.BaseAPI + "/GetGADNotifications"),

                    })
                    {
                        var content = new StringContent("Mobile=" + HttpUtility.UrlEncode(App.Encrypt("")),
                            Encoding.UTF8, "application/x-www-form-urlencoded");

                        var response = await client.PostAsync(client.BaseAddress, content);

                        if (!response.IsSuccessStatusCode)
                        {
                            await Application.Current.MainPage.DisplayAlert(App.Titlename,
                                    $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");

                            return 0;
                        }

                        var result = await response.Content.ReadAsStringAsync();

                        result = GetUntilOrEmpty(result, ">[").Replace("</string>", "");

                        try
                        {
                            JArray jsonArray = JArray.Parse(result);

                            // Unlike the lookup refreshes, the table isn't cleared first, so each
                            // successful call adds the received rows on top of those already
                            // stored.
                            if (jsonArray.HasValues)
                            {

                                // A missing SNO, Notification_Link or Notification_Text stops the
                                // loop with the earlier rows kept and returns 500.
                                foreach (JToken root in jsonArray)
                                {


                                    GetNotification myDetails = new GetNotification();

                                    myDetails.SNO = root["SNO"].ToString();

                                    myDetails.Notification_Link = root["Notification_Link"].ToString();

                                    myDetails.Notification_Text = root["Notification_Text"].ToString();

                                    getNotificationDatabase.AddGetNotification(myDetails);

                                }

                            }

                            APIMasterDatabase aPIMasterDatabase = new APIMasterDatabase();
                            // Marked done after any successful parse, including an empty array.
                            aPIMasterDatabase.UpdateDataDone("GetGADNotifications");

                            getNotificationDatabase.FillGetNotification();

                            return 200;

                        }
                        catch (Exception exp)
                        {

                            await Application.Current.MainPage.DisplayAlert("Exception Notification",
                                exp.Message, "OK");

                            return 500;
                        }


                    }
                }
                catch (Exception ex)
                {

                    await Application.Current.MainPage.DisplayAlert("Exception Notification",
                        ex.Message, "OK");

                    return 500;
                }
            }
            else
            {
                await Application.Current.MainPage
                .DisplayAlert("No Internet", "It seems that you are offline. Please try again!", "OK");
                // 101 for offline here comes after an alert, unlike GetVersionUpdate.
                return 101;
            }
        }

        //Hit for Application Status with Mobile and Application ID
        public async Task<JArray> GetNACStatus(string Mobile_, string ApplicationCode_)
        {

            // Same exchange as GetApplicationStatus, against the GetNACStatus endpoint, returning
            // the reply array or null. It differs in choosing the object form through a thrown
            // exception, and in returning null without an alert when neither marker is found.
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    using (var client = new HttpClient
                    {

                        BaseAddress = new Uri(App.BaseAPI + "/GetNACStatus"),

                    })
                    {

                        // Same encrypted ApplicationCode and Mobile form body as the application
                        // status call.
                        string lcstr = "ApplicationCode=" + HttpUtility.UrlEncode(App.Encrypt(ApplicationCode_)) + "&Mobile=" + HttpUtility.UrlEncode(App.Encrypt(Mobile_));

                        var content = new StringContent(lcstr, Encoding.UTF8, "application/x-www-form-urlencoded");

                        var response = await client.PostAsync(client.BaseAddress, content);

                        if (!response.IsSuccessStatusCode)
                        {
                            await Application.Current.MainPage.DisplayAlert(App.Titlename,
                                    $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");

                            return null;
                        }

                        var result = await response.Content.ReadAsStringAsync();

                        try
                        {
                            // An answer with no array, such as a message object, is read by the catch.
                            if (GetUntilOrEmpty(result, ">[") == "")
                                throw new FormatException();
                            result = GetUntilOrEmpty(result, ">[").Replace("</string>", "");
                        }
                        catch
                        {
                            // Used when the body has no ">["; with no ">{" either, result becomes
                            // empty.
                            result = GetUntilOrEmptyOTP(result, ">{").Replace("</string>", "");

                        }

                        try
                        {

                            // An empty result returns null quietly, where GetApplicationStatus
                            // would show the parse error.
                            if(!string.IsNullOrEmpty(result))
                            {
                                return JArray.Parse(result);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                // A parsed object is shown as a message under the application
                                // code. An object without response falls through to the original
                                // parse error.
                                JObject jsonObject = JObject.Parse(result);

                                await Application.Current.MainPage.DisplayAlert("Application ID: " + ApplicationCode_, jsonObject["response"].ToString(), "OK");

                                return null;
                            }
                            catch
                            {
                                await Application.Current.MainPage.DisplayAlert("Application ID: Exception", ex.Message, "OK");

                                return null;
                            }

                        }


                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage
                                    .DisplayAlert("Exception", ex.Message, "OK");
                    return null;

                }
            }
            else
            {
                await Application.Current.MainPage
                    .DisplayAlert("No Internet", "It seems that you are offline. Please try again!", "OK");

                return null;
            }

        }


        public async Task<int> CancelBooking(string Mobile_, string ApplicationCode_)
        {

            // Asks the server to cancel one application. Returns 200 when the answer has an AppId
            // other than "-1", and 300 for "-1" or an empty object. It returns 500 for a
            // non-success status, an unreadable reply, a request error or no network. The server's
            // response text is shown whenever the object has content.
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                try
                {
                    using (var client = new HttpClient
                    {

                        BaseAddress = new Uri(App.BaseAPI + "/CancelBooking"),

                    })
                    {

                        // Sends the same encrypted ApplicationCode and Mobile pair as the status
                        // calls.
                        string lcstr = "ApplicationCode=" + HttpUtility.UrlEncode(App.Encrypt(ApplicationCode_)) + "&Mobile=" + HttpUtility.UrlEncode(App.Encrypt(Mobile_));

                        var content = new StringContent(lcstr, Encoding.UTF8, "application/x-www-form-urlencoded");

                        var response = await client.PostAsync(client.BaseAddress, content);

                        if (!response.IsSuccessStatusCode)
                        {
                            await Application.Current.MainPage.DisplayAlert(App.Titlename,
                                    $"{response.StatusCode}-Unable to connect server\nPlease try again!", "Ok");

                            return 500;
                        }

                        var result = await response.Content.ReadAsStringAsync();

                        
                        // Only the object form is expected. A body without ">{" gives an empty
                        // string, and the parse fails into the 500 catch.
                        result = GetUntilOrEmptyOTP(result, ">{").Replace("</string>", "");

                        try
                        {

                            JObject jsonObject = JObject.Parse(result);

                            // HasValues is false for {}, which returns 300 without any alert.
                            if (jsonObject.HasValues)
                            {
                                // response is read before AppId, so an object without response
                                // throws to the 500 catch before its own message appears. One with
                                // response but no AppId shows the message, then returns 500.
                                await Application.Current.MainPage.DisplayAlert(App.Titlename, jsonObject["response"].ToString(), "Ok");

                                // AppId is compared as text: "-1" gives 300, and any other value,
                                // including an empty string, gives 200.
                                if (jsonObject["AppId"].ToString() != "-1")
                                {
                                    
                                    return 200;

                                }
                                else
                                {
                                    return 300;
                                }
                                
                            }
                            else
                            {
                                return 300;
                            }

                           
                        }
                        catch (Exception ex)
                        {
                            await Application.Current.MainPage.DisplayAlert("Exception Cancel Booking", ex.Message, "OK");

                            return 500;
                        }


                    }
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage
                                    .DisplayAlert("Exception Cancel Booking", ex.Message, "OK");
                    return 500;

                }
            }
            else
            {
                await Application.Current.MainPage
                    .DisplayAlert("No Internet", "It seems that you are offline. Please try again!", "OK");

                // Offline is reported as 500 here, the same number as a server or parse failure.
                return 500;
            }

        }

        //Others
        public static string GetUntilOrEmpty(string text, string stopAt = ">[")
        {
            // Returns the text starting one character after where stopAt begins, which for the
            // two-character markers used here is the JSON bracket and everything after it. Null,
            // empty or whitespace input gives an empty string. So does a missing marker (IndexOf
            // -1) or one at position 0, since only charLocation > 0 is accepted. Example:
            // "<string>[1]</string>" finds ">[" at 7 and returns "[1]</string>".
            if (!String.IsNullOrWhiteSpace(text))
            {
                // Ordinal comparison matches the marker character for character, independent of
                // the current culture.
                int charLocation = text.IndexOf(stopAt, StringComparison.Ordinal);

                if (charLocation > 0)
                {
                    // The +1 skips one character whatever stopAt's length, so a longer marker
                    // would leave the rest of itself in the result.
                    return text.Substring(charLocation + 1);
                }
            }

            return String.Empty;
        }


        public static string GetUntilOrEmptyOTP(string text, string stopAt = ">{")
        {
            // Same search as GetUntilOrEmpty, with the object marker as default. For
            // "<string>{...}</string>" it returns "{...}</string>", and callers strip the tag
            // afterwards.
            if (!String.IsNullOrWhiteSpace(text))
            {
                int charLocation = text.IndexOf(stopAt, StringComparison.Ordinal);

                if (charLocation > 0)
                {
                    return text.Substring(charLocation + 1);
                }
            }

            // An empty return makes the callers' Replace a no-op and their JSON parse fail, which
            // is how a missing marker reaches their catch blocks.
            return String.Empty;
        }

    }
}

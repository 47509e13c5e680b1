/*
 * Sets up the app at startup and provides shared static helpers. The constructor seeds and loads
 * local database tables into static lists, builds a shuffled list of slider images with captions,
 * and picks the first page depending on whether a PIN preference is stored. The helpers check name
 * input, encrypt strings with DES into Base64, and let the user capture or pick a photo or PDF,
 * returning its Base64 content with a three-character extension. DownloadPDF saves a PDF locally
 * on Android or hands the URL to the system launcher otherwise.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valrevex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Titlename and BaseAPI are assigned in the constructor. Titlename also serves as the
        /// alert title in UploadPDF and DownloadPDF.
        /// </summary>
        public static string Titlename, BaseAPI, OTPID, OTPNo;
        /// <summary>
        /// Filled and shuffled in the constructor, with one entry per slider photo.
        /// </summary>
        public static System.Collections.Generic.List<SliderClass> ListSlider;
        public static System.Collections.Generic.List<Accommodation> ListAccommodations;
        public static List<GetNotification> ListGetNotification;
        public static List<APIMaster> List_APIMaster;
        public static List<VisitPurpose> ListVisitPurposes;
        public static List<FamilyRelation> ListFamilyRelations;

        public App()
        {
            InitializeComponent();
            // Set before anything else so later alerts that use Titlename have a title.
            Titlename = "Him Atithi";
            BaseAPI = "https://guesthouse-services.example/services/appservices.asmx";
            AccommodationDatabase db = new AccommodationDatabase();
            GetNotificationDatabase dbNotification = new GetNotificationDatabase();
            APIMasterDatabase dbAPIMaster = new APIMasterDatabase();
            FamilyRelationDatabase FamilyRelationDatabase = new FamilyRelationDatabase();


            // delete old databases
            if (VersionTracking.IsFirstLaunchForCurrentVersion)
            {
                // Runs once per installed app version, so an Accommodation table from an earlier
                // version is dropped. A new database object is then constructed for the fill and
                // insert calls that follow.
                db.Custom("drop table Accommodation");
                db = new AccommodationDatabase();
            }



            // Each table follows the same pattern: fill first, and if nothing comes back, insert
            // the seed rows and fill again. This avoids duplicate seed rows on later launches.
            dbAPIMaster.FillAPIMaster();
            dbNotification.FillGetNotification();
            FamilyRelationDatabase.FillFamilyRelation();

            // These checks read static lists that this constructor does not assign itself. The
            // Fill calls above must leave them non-null, or Any throws.
            if (!ListFamilyRelations.Any())
            {
                FamilyRelationDatabase.InsertFamilyRelation();
                FamilyRelationDatabase.FillFamilyRelation();
            }
            if (!ListGetNotification.Any())
            {
                dbNotification.InsertGetNotification();
                dbNotification.FillGetNotification();
            }

            // ToList makes a materialized copy, so the emptiness check and the static field both
            // work on one fixed list.
            ListAccommodations = db.FillAccommodation().ToList();

            if (!ListAccommodations.Any())
            {
                db.InsertAccommodation();
                ListAccommodations = db.FillAccommodation().ToList();
            }
            ListSlider = new System.Collections.Generic.List<SliderClass>();
            // SliderPhotos and SlideToShow are parallel arrays: caption i belongs to photo i.
            // SlideToShow must be at least as long as SliderPhotos, or the loop below throws
            // IndexOutOfRangeException.
            SliderPhotos = new string[] { "hbc1.jpg", "hbc2.jpg", "hbc3.jpg", "hbc4.jpg", "hbc5.jpg", "hbd0.jpg", "hbd2.jpg", "hbd3.jpg", "hbd4.jpg", "hbd5.jpg", "hbd6.jpg", "pet1.jpg", "pet3.jpg", "pet4.jpg", "pet21.jpg", "wp1.jpg", "wp2.jpg" };
            string[] SlideToShow = new string[] { "Himachal Bhawan - Chandigarh", "Himachal Bhawan - Chandigarh", "Himachal Bhawan - Chandigarh", "Himachal Bhawan - Chandigarh", "Himachal Bhawan - Chandigarh", "Himachal Bhawan - Delhi", "Himachal Bhawan - Delhi", "Himachal Bhawan - Delhi", "Himachal Bhawan - Delhi", "Himachal Bhawan - Delhi", "Himachal Bhawan - Delhi", "Peterhoff - Shimla", "Peterhoff - Shimla", "Peterhoff - Shimla", "Peterhoff - Shimla", "Willy Park - Shimla", "Willy Park - Shimla" };
            for (int i = 0; i < SliderPhotos.Length; i++)
            {
                SliderClass s = new SliderClass();
                s.ImageName = SliderPhotos[i];
                s.TextToShow = SlideToShow[i];
                ListSlider.Add(s);
            }
            // Shuffling after pairing keeps each caption with its photo while changing the display
            // order.
            ListSlider = Randomize(ListSlider);
            // "A" is the default returned when no PIN is stored, so a missing PIN leads to
            // TabViewPage. Any stored value sends the user to ConfirmPINPage first.
            if (Preferences.Get("PIN", "A") == "A")
            {
                MainPage = new Xamarin.Forms.NavigationPage(new TabViewPage())
                {
                    BarBackgroundColor = Xamarin.Forms.Color.FromHex("#1976D2"),
                    BarTextColor = Xamarin.Forms.Color.WhiteSmoke
                };
            }
            else
            {
                MainPage = new Xamarin.Forms.NavigationPage(new ConfirmPINPage())
                {
                    BarBackgroundColor = Xamarin.Forms.Color.FromHex("#1976D2"),
                    BarTextColor = Xamarin.Forms.Color.WhiteSmoke
                };
            }
        }
        /// <summary>
        /// Draws a random remaining element each round and appends it to a new list, giving a
        /// uniform shuffle. For example, with 3 items the first pick is from indexes 0 to 2, the
        /// next from 0 to 1, and the last is forced. The input list is emptied as a side effect,
        /// and the caller must use the returned list.
        /// </summary>
        public static List<T> Randomize<T>(List<T> list)
        {
            List<T> randomizedList = new List<T>();
            Random rnd = new Random();
            while (list.Count > 0)
            {
                int index = rnd.Next(0, list.Count); //pick a random item from the master list
                randomizedList.Add(list[index]); //place it at the end of the randomized list
                list.RemoveAt(index);
            }
            return randomizedList;
        }
        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        #region Validations
        /// <summary>
        /// Returns true when the text passes, or when it is null or empty, because both
        /// IsNullOrEmpty and IsNullOrWhiteSpace are then true and the checks are skipped. On
        /// failure it shows an alert naming the field from ReturnMessage and returns false.
        /// </summary>
        public static async Task<bool> ValidateName(string str, string ReturnMessage)
        {
            try
            {
                if (!string.IsNullOrEmpty(str) || !string.IsNullOrWhiteSpace(str))
                {
                    // \p{Cs} matches UTF-16 surrogate code units. Emoji outside the Basic
                    // Multilingual Plane are stored as surrogate pairs, which is what this test
                    // catches.
                    var regex = new Regex(@"\p{Cs}");
                    if (regex.IsMatch(str))
                    {
                        await Current.MainPage.DisplayAlert("School Safety", "Emoji symbols found in " + ReturnMessage, "OK");
                        return false;
                    }
                    else if (!str.Replace(" ", string.Empty).All(Char.IsLetter))
                    {
                        await Current.MainPage.DisplayAlert("School Safety", "Invalid characters found in " + ReturnMessage, "OK");
                        return false;
                    }
                }

            }
            catch (Exception)
            {
                await Current.MainPage.DisplayAlert("School Safety", "Please provide input in " + ReturnMessage, "OK");
                return false;
            }


            return true;
        }
        /// <summary>
        /// Empty or null input is replaced by a single space, so the result is never the encryption
        /// of nothing. The key and IV are the UTF-8 bytes of two fixed strings, and DES needs 8
        /// bytes for each. The ciphertext is returned as Base64. Any exception, such as a wrong key
        /// length, yields an empty string rather than throwing.
        /// </summary>
        public static string Encrypt(string textToEncrypt)
        {
            try
            {
                if (string.IsNullOrEmpty(textToEncrypt))
                    textToEncrypt = " ";

                string ToReturn = "";
                string publickey = "CHANGEME";
                string secretkey = "CHANGEIV";
                byte[] secretkeyByte = { };
                secretkeyByte = System.Text.Encoding.UTF8.GetBytes(secretkey);
                byte[] publickeybyte = { };
                publickeybyte = System.Text.Encoding.UTF8.GetBytes(publickey);
                byte[] inputbyteArray = System.Text.Encoding.UTF8.GetBytes(textToEncrypt);
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                {
                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(publickeybyte, secretkeyByte), CryptoStreamMode.Write);
                    cs.Write(inputbyteArray, 0, inputbyteArray.Length);
                    cs.FlushFinalBlock();
                    ToReturn = Convert.ToBase64String(ms.ToArray());
                }
                return ToReturn;
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion
        #region Image from camera
        /// <summary>
        /// Sizes the array to the file length and fills it one byte at a time. FileMode.Open throws
        /// if the path does not exist, and callers must handle that.
        /// </summary>
        public static byte[] ConvertImageToByteArray(string imagePath)
        {
            byte[] imageData = null;
            using (var fs = new System.IO.BinaryReader(new System.IO.FileStream(imagePath, System.IO.FileMode.Open, System.IO.FileAccess.Read)))
            {
                imageData = new byte[fs.BaseStream.Length];
                for (int i = 0; i < fs.BaseStream.Length; i++)
                {
                    imageData[i] = fs.ReadByte();
                }
            }

            return imageData;
        }
        /// <summary>
        /// Compares the chosen action with the exact button labels. Cancel, dismissal or any other
        /// result falls through to return null. On success it returns the Base64 file content and
        /// the last three characters of the path (for example "x.jpg" gives "jpg") and shows the
        /// picture in the given Image.
        /// </summary>
        public static async Task<string[]> UploadPhoto(Image image)
        {
            var action = await Current.MainPage.DisplayActionSheet(
                    "Upload Image",
                    "Cancel",
                    null,
                    "📂 Choose From Library",
                    "📷 Take Photo");



            if (action == "📷 Take Photo")
            {
                MediaFile file = null;

                try
                {
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                        return null;
                    }



                    // CustomPhotoSize 20 with PhotoSize.Custom scales the photo to 20 percent, and
                    // MaxWidthHeight caps the longer side at 800 pixels. The timestamped name
                    // keeps successive captures distinct.
                    file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Name = $"Camera{DateTime.Now:yyyyMMddHHmmss}.jpg",
                        SaveToAlbum = false,
                        CompressionQuality = 70,
                        CustomPhotoSize = 20,
                        PhotoSize = PhotoSize.Custom,
                        MaxWidthHeight = 800,
                        DefaultCamera = CameraDevice.Rear
                    });
                    if (file == null)
                        return null;

                    // The bytes are read from the path before the image source is set, so the
                    // returned data does not depend on the stream lambda below.
                    string base64String = Convert.ToBase64String(ConvertImageToByteArray(file.Path));
                    string Extension = file.Path.Substring(file.Path.Length - 3);
                    // The lambda runs only when the control loads the image, after this method may
                    // already have returned. It opens the stream, then disposes the MediaFile.
                    image.Source = ImageSource.FromStream(() =>
                    {
                        var stream = file.GetStream();
                        file.Dispose();
                        return stream;
                    });
                    return new string[] { base64String, Extension };
                }
                catch (Exception ex)
                {
                    await Current.MainPage.DisplayAlert("School Safety", ex.Message, "OK");
                    return null;
                }
            }
            else if (action == "📂 Choose From Library")
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await Current.MainPage.DisplayAlert("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return null;
                }

                // Unlike the camera branch, this branch has no try/catch, so exceptions from
                // picking or reading the file propagate to the caller.
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                {
                    CompressionQuality = 70,
                    CustomPhotoSize = 20,
                    PhotoSize = PhotoSize.Custom,
                    MaxWidthHeight = 800
                });

                if (file == null)
                    return null;

                string base64String = Convert.ToBase64String(ConvertImageToByteArray(file.Path));
                string Extension = file.Path.Substring(file.Path.Length - 3);
                image.Source = ImageSource.FromStream(() =>
                {
                    var stream = file.GetStream();
                    file.Dispose();
                    return stream;
                });
                return new string[] { base64String, Extension };
            }


            return null;
        }

        public static async Task<string[]> UploadPDF()
        {
            try
            {
                // Maps each platform to its own PDF identifier: a UTI on iOS, a MIME type on
                // Android, and an extension on UWP and macOS.
                var customFileType =
                  new FilePickerFileType
                  (new Dictionary<DevicePlatform, IEnumerable<string>>
                   {
                            { DevicePlatform.iOS, new[] { "com.adobe.pdf" } },
                            { DevicePlatform.Android, new[] { "application/pdf" } },
                            { DevicePlatform.UWP, new[] { ".pdf" } },
                            { DevicePlatform.macOS, new[] { "pdf" } },
                   });

                var result = await FilePicker.PickAsync(new PickOptions
                {
                    PickerTitle = "Pick a PDF",
                    FileTypes = customFileType,
                });

                // A null result means the user cancelled the picker, and null is returned.
                if (result != null)
                {
                    string base64String = Convert.ToBase64String(ConvertImageToByteArray(result.FullPath));
                    string Extension = result.FullPath.Substring(result.FullPath.Length - 3);
                    return new string[] { base64String, Extension };
                }
                return null;
            }
            catch (Exception ex)
            {
                await Current.MainPage.DisplayAlert(Titlename, ex.Message, "OK");
                return null;
            }
        }

        /// <summary>
        /// Does nothing but show an alert when there is no internet access. On Android it downloads
        /// the bytes, saves them as mybooking.pdf, and opens MyWebPage. An empty or 1-byte
        /// response, another platform, or any exception hands the URL to the system launcher
        /// instead.
        /// </summary>
        public static async Task DownloadPDF(string url)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    if (Device.RuntimePlatform == "Android")
                    {
                        byte[] bytess;
                        using (HttpClient client = new HttpClient())
                            bytess = await client.GetByteArrayAsync(url);

                        if (bytess.Length > 1)
                        {
                            // The fixed file name means each download overwrites the previous one.
                            // The returned path is ignored.
                            await WriteFileFromByteArray("mybooking.pdf", bytess);
                            await Application.Current.MainPage.Navigation.PushAsync(new MyWebPage());
                        }
                        else
                            await Launcher.OpenAsync(url);
                    }
                    else
                        await Launcher.OpenAsync(url);
                }
                catch
                {

                    await Launcher.OpenAsync(url);
                }
            }
            else
            {
                await Current.MainPage.DisplayAlert(Titlename, $"It seems that you are  offline. Please check your internet connection.",
                               "OK");
            }

        }
        /// <summary>
        /// Contains no await, so it runs synchronously and completes before the returned task.
        /// WriteAllBytes creates the file in the user documents folder or overwrites an existing
        /// one.
        /// </summary>
        public static async Task<string> WriteFileFromByteArray(string fileName, byte[] bytes)
        {
            string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), fileName);
            System.IO.File.WriteAllBytes(path, bytes);
            return path;
        }
        #endregion
        /// <summary>
        /// Instance field rather than static, set in the constructor and read only there to build
        /// ListSlider.
        /// </summary>
        public string[] SliderPhotos;

    }
}

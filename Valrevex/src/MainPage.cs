/*
 * Shows a home screen whose carousel cycles through App.ListSlider every ten seconds and whose
 * list shows App.ListGetNotification, opening a tapped notification's PDF. On construction it
 * fetches the version rows into App.List_APIMaster. If the first row with a version is newer than
 * the installed app, it forces or offers an update. It then refreshes the data sets whose rows
 * carry UpdateY_N "Y". OnAppearing repeats the version check from the second appearance on, and
 * three of those refreshes on every appearance, with the appeared flag deciding which path checks
 * the version.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valrevex
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// False until the first OnAppearing runs, so that call can skip the version check the
        /// constructor already makes.
        /// </summary>
        private bool appeared;

        public MainPage()
        {
            InitializeComponent();
            MainCarouselView.ItemsSource = App.ListSlider;

            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                // The count is the divisor, so App.ListSlider must hold at least one slide when
                // the timer fires; with three slides, position 2 becomes (2 + 1) % 3 = 0 and the
                // carousel wraps back to the first.
                MainCarouselView.Position = (MainCarouselView.Position + 1) % App.ListSlider.ToList().Count;
                // The timer repeats while this page's tabs are the app's main page, and stops once
                // they are replaced, such as after logout or a submitted application.
                return Parent?.Parent == Application.Current.MainPage;
            });
            DetailedList.ItemsSource = App.ListGetNotification;
            Device.BeginInvokeOnMainThread(async () =>
        {
            HitService service = new HitService();
            // Both the version check and the UpdateY_N checks below read App.List_APIMaster, so
            // this call is awaited before any of them.
            await service.GetVersionUpdate();

            try
            {
                // The version check runs here after GetVersionUpdate has refreshed List_APIMaster.
                // OnAppearing repeats it on every later appearance.
                int index = App.List_APIMaster.FindIndex(x => x.app_version != null && x.app_version != "");

                if (index != -1)
                {
                    // Versions are compared part by part, so "1.10" is higher than "1.9" and "1.0.1"
                    // higher than "1.0".
                    if (Version.Parse(App.List_APIMaster.ElementAt(index).app_version) > Version.Parse(VersionTracking.CurrentVersion))
                    {
                        // Type "M" forces the update: replacing the main page also ends the
                        // carousel timer, and the return skips the refreshes below; any other type
                        // only asks.
                        if (App.List_APIMaster.ElementAt(index).app_update_type == "M")
                        {
                            Application.Current.MainPage = new NavigationPage(new UpdateNowPage(index)) { BarBackgroundColor = Color.FromHex("#1976D2"), BarTextColor = Color.WhiteSmoke };
                            return;
                        }
                        else
                        {
                            var answer = await DisplayAlert("New Version Available", "There is a newer version v(" + App.List_APIMaster.ElementAt(index).app_version + ") of this app available\n\nWhat's New: " + App.List_APIMaster.ElementAt(index).app_update_remarks, "Update Now", "Cancel");
                            if (answer == true)
                            {
                                // Whichever button is chosen here, the flow goes on to the
                                // refreshes below.
                                await Launcher.OpenAsync(App.List_APIMaster.ElementAt(index).app_download_link);
                            }
                        }
                    }
                }
            }
            catch { }


            // Each refresh takes the first row whose api_name contains the call's name, a
            // substring match, and calls the service only when that row's UpdateY_N is "Y"; the
            // indicator shows just for that call.
            try
            {
                if (App.List_APIMaster.FindAll(x => x.api_name.Contains("GetRestHouse")).ElementAt(0).UpdateY_N == "Y")
                {
                    Loading_activity.IsVisible = true;
                    await service.GetRestHouse();
                    Loading_activity.IsVisible = false;
                }
            }
            catch { }
            try
            {
                if (App.List_APIMaster.FindAll(x => x.api_name.Contains("GetGADNotifications")).ElementAt(0).UpdateY_N == "Y")
                { 
                    Loading_activity.IsVisible = true;
                    await service.GetGADNotifications();
                    Loading_activity.IsVisible = false;
                }
            }
            catch { }

            try
            {
                if (App.List_APIMaster.FindAll(x => x.api_name.Contains("GetVisitPurpose")).ElementAt(0).UpdateY_N == "Y")
                {
                    Loading_activity.IsVisible = true;
                    await service.GetVisitPurpose();
                    Loading_activity.IsVisible = false;
                }
            }
            catch { await service.GetVisitPurpose(); }
            try
            {
                if (App.List_APIMaster.FindAll(x => x.api_name.Contains("GetFamilyRelation")).ElementAt(0).UpdateY_N == "Y")
                {
                    Loading_activity.IsVisible = true;
                    await service.GetFamilyRelation();
                    Loading_activity.IsVisible = false;
                }
            }
            catch { await service.GetFamilyRelation(); }
        });
        }

        /// <summary>
        /// Unlike the constructor, this path does not call GetVersionUpdate first, so it reads the
        /// rows List_APIMaster holds at that moment, and it does not refresh family relations.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // The first appearance leaves the version check to the constructor's, which runs
                // on the service's fresh version rows, so the update is asked once.
                int index = appeared ? App.List_APIMaster.FindIndex(x => x.app_version != null && x.app_version != "") : -1;
                appeared = true;

                // One try wraps the whole method, so a version string Version.Parse rejects, such
                // as a bare "1", ends the method before the refreshes, whereas the constructor's
                // separate try lets them run.
                if (index != -1)
                {
                    if (Version.Parse(App.List_APIMaster.ElementAt(index).app_version) > Version.Parse(VersionTracking.CurrentVersion))
                    {
                        if (App.List_APIMaster.ElementAt(index).app_update_type == "M")
                        {
                            Application.Current.MainPage = new NavigationPage(new UpdateNowPage(index)) { BarBackgroundColor = Color.FromHex("#1976D2"), BarTextColor = Color.WhiteSmoke };
                            return;
                        }
                        else
                        {
                            var answer = await DisplayAlert("New Version Available", "There is a newer version v(" + App.List_APIMaster.ElementAt(index).app_version + ") of this app available\n\nWhat's New: " + App.List_APIMaster.ElementAt(index).app_update_remarks, "Update Now", "Cancel");
                            if (answer == true)
                            {
                                await Launcher.OpenAsync(App.List_APIMaster.ElementAt(index).app_download_link);
                                // Accepting the update here also skips the refreshes; choosing
                                // Cancel lets them run.
                                return;
                            }
                        } 
                    }
                }

                // On the first appearance the index is -1, so the version check is skipped, but
                // these refreshes still run against the current rows.
                try
                {
                    if (App.List_APIMaster.FindAll(x => x.api_name.Contains("GetRestHouse")).ElementAt(0).UpdateY_N == "Y")
                    {
                        HitService service = new HitService();
                        Loading_activity.IsVisible = true;
                        await service.GetRestHouse();
                        Loading_activity.IsVisible = false;
                    }
                }
                catch { }
                try
                {
                    if (App.List_APIMaster.FindAll(x => x.api_name.Contains("GetGADNotifications")).ElementAt(0).UpdateY_N == "Y")
                    {
                        HitService service = new HitService();
                        Loading_activity.IsVisible = true;
                        await service.GetGADNotifications();
                        Loading_activity.IsVisible = false;
                    }
                }
                catch { }

                try
                {
                    if (App.List_APIMaster.FindAll(x => x.api_name.Contains("GetVisitPurpose")).ElementAt(0).UpdateY_N == "Y")
                    {
                        HitService service = new HitService();
                        Loading_activity.IsVisible = true;
                        await service.GetVisitPurpose();
                        Loading_activity.IsVisible = false;
                    }
                }
                catch
                {
                    // A failed lookup still fetches visit purposes, matching the constructor.
                    HitService service = new HitService();
                    await service.GetVisitPurpose();
                }
            }
            catch { }
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The push is not awaited, so the handler returns before the new page is shown.
            Navigation.PushAsync(new NewApplicationPage2());
        }

        private async void DetailedList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Items come from App.ListGetNotification, set in the constructor, so each is expected
            // to be a GetNotification carrying the link to download.
            GetNotification tappedItem = e.Item as GetNotification;
            Loading_activity.IsVisible = true;
            // The indicator stays visible for the whole download and is hidden once
            // App.DownloadPDF completes.
            await App.DownloadPDF(tappedItem.Notification_Link);
            Loading_activity.IsVisible = false;
        }


    }
}

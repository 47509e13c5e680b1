// Stand-in for the Android phone: starts App as MainActivity does, on one main loop, with the
// settings VALREVEX_SERVER (the booking service's address) and VALREVEX_DATA (the app's private
// folder), then shows the current page as text and takes typed commands (see Screen.cs).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Valrevex.Droid
{
    static class Program
    {
        static void Main()
        {
            string server = (Environment.GetEnvironmentVariable("VALREVEX_SERVER") ?? "http://127.0.0.1:5080").TrimEnd('/');
            string data = Environment.GetEnvironmentVariable("VALREVEX_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".valrevex");
            Directory.CreateDirectory(data);
            // The app's private folder, where Android's Personal and MyDocuments folders are: the
            // database, the preferences and mybooking.pdf land there. .NET on Linux takes
            // Personal from XDG_DOCUMENTS_DIR.
            Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(data));
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.GetFullPath(data));
            // The phone's network reaches the service's document hosts; here the stand-in server answers for them.
            HttpClient.DefaultProxy = new WebProxy(server);

            var loop = new MainLoop();
            SynchronizationContext.SetSynchronizationContext(loop);
            Device.PlatformServices = new PlatformServices(loop);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            var screen = new Screen(loop, Console.Out);
            loop.Post(_ =>
            {
                new App();
                App.BaseAPI = server + "/services/appservices.asmx";
            }, null);
            screen.Run(Console.In);
        }
    }
}

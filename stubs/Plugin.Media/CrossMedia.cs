// Stand-in for Xam.Plugin.Media's CrossMedia: the phone's camera and gallery are not here, so
// taking or picking a photo asks for a picture file's path on the current page.
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaPrompt();
    }

    class MediaPrompt : IMedia
    {
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken)) => AskForFile("Take Photo");

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken)) => AskForFile("Choose From Library");

        // Cancel or an empty answer gives null, as a dismissed camera or gallery does.
        static async Task<MediaFile> AskForFile(string title)
        {
            string path = await Application.Current.MainPage.DisplayPromptAsync(title, "Path of the picture file");
            return string.IsNullOrWhiteSpace(path) ? null : new MediaFile(path.Trim());
        }
    }
}

// Stand-in for Xamarin.Essentials' Launcher, Share and FilePicker: the phone's browser, dialer,
// maps and share sheet are not here, so each prints one line on the host's screen, and the file
// picker asks for a file's path on the current page.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("Launcher: " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri.OriginalString);
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine("Share: " + request.Title + ": " + request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareFileRequest : ShareRequestBase
    {
        public ShareFile File { get; set; }
    }

    public class FileBase
    {
        public FileBase(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath)
        {
        }
    }

    public static class FilePicker
    {
        // Cancel or an empty answer gives null, as a dismissed picker does.
        public static async Task<FileResult> PickAsync(PickOptions options = null)
        {
            string path = await Application.Current.MainPage.DisplayPromptAsync(options?.PickerTitle ?? "Pick a file", "Path of the file");
            return string.IsNullOrWhiteSpace(path) ? null : new FileResult(path.Trim());
        }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FilePickerFileType
    {
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes)
        {
        }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }
}

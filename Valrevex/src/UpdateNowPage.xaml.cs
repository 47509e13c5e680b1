/*
 * Shows a page announcing a newer app version, described from the App.List_APIMaster entry at the
 * given position, and opens that entry's download link when the update button is clicked.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valrevex
{
	public partial class UpdateNowPage : ContentPage
	{
        /// <summary>
        /// Kept so the click handler reads the same list entry the label was built from.
        /// </summary>
        int indexer;
		public UpdateNowPage(int index)
		{
			InitializeComponent();
            indexer = index;

            // ElementAt throws if the index is outside the list.
            Lbl_Update.Text = "There is a newer version " + "v("+App.List_APIMaster.ElementAt(index).app_version+")"+ " of this app available" 
                + "\n\nWhat's New: " + App.List_APIMaster.ElementAt(index).app_update_remarks;

        }
        
        private void UpdateBtn_Clicked(object sender, EventArgs e)
        {
            Launcher.OpenAsync(App.List_APIMaster.ElementAt(indexer).app_download_link);
        }
    }
}

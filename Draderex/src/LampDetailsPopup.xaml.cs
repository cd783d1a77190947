/*
 * Shows a popup of lamp details. The constructor fills the title labels from localized resources
 * and the value labels from its arguments, splitting SName into a name and a trailing MAC part.
 * The back button is swallowed, so the close handler dismisses the popup.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Draderex
{
    public partial class LampDetailsPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public LampDetailsPopup(string SName, string strFwVer, string strMeshVer, string strMeshBoot, string strAddressMaster, string strGroudID)
        {
            InitializeComponent();

            lblTitle.Text = AppResources.txtDetails.ToUpper();
            btnClose.Text = AppResources.txtClose;

            lblTitleFwVer.Text = AppResources.txtTitleFwVer;
            lblTitleMAC.Text = AppResources.txtTitleMAC;
            lblTitleSName.Text = AppResources.txtTitleSName;
            lblTitleMeshVer.Text = AppResources.txtTitleMeshVer;
            lblTitleMeshBoot.Text = AppResources.txtTitleMeshBoot;
            lblTitleAddressMaster.Text = AppResources.txtTitleAddressMaster;
            lblTitleGroupID.Text = AppResources.txtTitleGroupID;

            lblFwVer.Text = strFwVer;
            lblMeshVer.Text = strMeshVer;
            lblMeshBoot.Text = strMeshBoot;
            lblAddressMaster.Text = strAddressMaster;
            lblGroupID.Text = strGroudID;

            var MAC = new char[17];
            // SName must hold at least 17 characters, or CopyTo throws. For a 25-character SName,
            // characters 8 through 24 become the MAC.
            SName.CopyTo(SName.Length - 17, MAC, 0, 17);
            lblMAC.Text = new string(MAC);
            // The remaining leading part (8 characters in that example) is the name, with trailing
            // padding spaces removed.
            lblSName.Text = SName.Substring(0, SName.Length - 17).TrimEnd(' ');

        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the popup stays open.
            return true;
        }


        async void OnClose(object sender, EventArgs e)
        {
            // Removes the popup from the popup stack, with animation.
            await Navigation.PopPopupAsync(true);
        }
        
    }
}

/*
 * Backs a page for inviting one friend to a game. Both constructors build a FriendInviteViewModel
 * from the friend's id, photo and name and make it the binding context. The board-size buttons
 * mark one size and have the view model rewrite its rules for it. Leaving the page cancels the
 * request.
 */
using Microsoft.Maui.Controls;
using XOApp.ViewModels;

namespace XOApp.PlayWithFriendViews {
    public partial class InviteFriendPopupPage : ContentPage {
        #region Properties

        /// <summary>
        /// Set by either constructor to the same instance used as BindingContext, so the handlers
        /// and the bindings share one state.
        /// </summary>
        public FriendInviteViewModel Vm { get; set; }

        #endregion

        #region Constructors
        public InviteFriendPopupPage(FriendViewModel vm) {
            InitializeComponent();
            BindingContext = Vm = new FriendInviteViewModel(vm.Id, vm.PhotoUri,vm.Name);
        }

        public InviteFriendPopupPage(long friendId, string photouri, string name) {
            InitializeComponent();
            BindingContext = Vm = new FriendInviteViewModel(friendId, photouri, name);
        }
        #endregion

        #region Gestures
        /// <summary>
        /// Every size handler first clears the button labels so that only the chosen size shows the
        /// check marks, then passes the matching size text to RewriteRules.
        /// </summary>
        private void ThreeXThreeBtnText_Clicked(object sender, System.EventArgs e) {
            this.Vm.CleanButtons();
            this.Vm.ThreeXThreeBtnText = "✅ 3x3 ✅";
            this.Vm.RewriteRules("3x3");
        }

        private void FiveXFiveBtnText_Clicked(object sender, System.EventArgs e) {
            this.Vm.CleanButtons();
            this.Vm.FiveXFiveBtnText = "✅ 5x5 ✅";
            this.Vm.RewriteRules("5x5");
        }

        private void TenXTenBtnText_Clicked(object sender, System.EventArgs e) {
            this.Vm.CleanButtons();
            this.Vm.TenXTenBtnText = "✅ 10x10 ✅";
            this.Vm.RewriteRules("10x10");
        }

        private void FifteenXFifteenBtnText_Clicked(object sender, System.EventArgs e) {
            this.Vm.CleanButtons();
            this.Vm.FifteenXFifteenBtnText = "✅ 15x15 ✅";
            this.Vm.RewriteRules("15x15");
        }

        private void SendRequestButton_Clicked(object sender, System.EventArgs e) {
            this.Vm.SendInviteRequest();
        }

        private async void BackButton_Clicked(object sender, System.EventArgs e) {
            // Cancels with true before closing the modal; OnDisappearing cancels with false, so
            // leaving by other routes also cancels.
            this.Vm.CancelRequest(true);
            await App.TryToPopModalPage();
        }

        protected override void OnDisappearing() {
            this.Vm.CancelRequest(false);
            base.OnDisappearing();
        }
        #endregion
    }
}

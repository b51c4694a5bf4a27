/*
 * Header for a table opponent: it binds its own AccountViewModel, SetUserId makes that model start
 * updating for the opponent, and OpenOpponentAccountView reuses the same model.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Xaml;
using XOApp.ViewModels;

namespace XOApp.CompositViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TableOpponentTitleView : ContentView
    {
        public readonly AccountViewModel vm;

        public TableOpponentTitleView()
        {
            InitializeComponent();
            BindingContext = vm = new AccountViewModel();
        }
        public void SetUserId(long opponentId)
        {
            vm.SetUserIdAndStartUpdating(opponentId);
        }
        public async void OpenOpponentAccountView()
        {
            // The Account page gets this view's model instance, not an id, so it can show the data
            // the model already loaded.
            await App.TryToPushPage(new Account(vm));
        }
    }
}

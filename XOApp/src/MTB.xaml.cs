using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using XOApp.Utilities;
using XOApp.ViewModels;
using XOUser;
using XOApp.Resources.Strings;
namespace XOApp;

public partial class MTB : TabbedPage
{
    readonly MTBViewModel vm;
    readonly MainPage mp;
    readonly Account ap;

    public MTB()
    {
        InitializeComponent();

        BindingContext = vm = new MTBViewModel();
        mp = new MainPage();
        ap = new Account();
        EditDoneButton.BindingContext = ap._vm;
        ap._vm.Editing = false;
        
        Children.Add(mp);
        Children.Add(ap);

        AssignMineAccountPage();
    }


    async void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            await App.TryToShowActiveGamesPage();
        }
        catch {}
    }

    async void AssignMineAccountPage()
    {
        while (!ap._vm.UserId.HasValue)
        {
            if (vm.Client.Id == 0)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
                continue;
            }

            ap._vm.SetUserId(vm.Client.Id);
            await ap._vm.Update();
        }

#if ANDROID
	    HelperMethods.ScheduleNotification();
#endif
    }

    protected override void OnCurrentPageChanged()
    {
        base.OnCurrentPageChanged();

        if (vm == null)
            return;

        switch (CurrentPage)
        {
            case Account:
                EditDoneButton.BindingContext = ap._vm;
                vm.IsActiveGamesButtonVisible = false;
                ap._vm.IsEditAccountButtonVisible = true;
                break;
            case MainPage:
                ap._vm.IsEditAccountButtonVisible = false;
                vm.IsActiveGamesButtonVisible = true;
				break;
        }
    }

    void EditDoneButton_Clicked(object? sender, EventArgs e)
    {
	    ap.EditDoneButton_Clicked();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

    }
}

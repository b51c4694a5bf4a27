/*
 * Adds no members or behavior of its own to BaseViewModel.
 */
namespace XOApp.ViewModels;

public class PanContainerViewModel : BaseViewModel
{
    public PanContainerViewModel()
    {

    }
}

/*
 * Adds nothing to BaseViewModel; its constructor is empty.
 */
using System.Net.Http.Json;
using System.Net.Http;

namespace XOApp.ViewModels;

public class PremiumSkinsViewModel : BaseViewModel
{
    public PremiumSkinsViewModel()
    {

    }
}

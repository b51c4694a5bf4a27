/*
 * Bindable row for one ranked player, with change notification through SetProperty. Its fields
 * start with the translated loading text and the photo URI for an empty file name until real data
 * is assigned.
 */
using System.Runtime.CompilerServices;

namespace XOApp.ViewModels;

public class TopPlayerViewModel : BaseViewModel
{
    private string _name = XOApp.Resources.Strings.AppResources.Loading;
    private string _photoUri = App.GetPhotoUriFromFileName("");
    private string _number = string.Empty;
    private string _achievement;
    private string _achievementEmoji = string.Empty;
    private long _userId;

    public string AchievementEmoji
    {
        get => _achievementEmoji;
        set => SetProperty(ref _achievementEmoji, value);
    }

    public string Number
    {
        get => _number;
        set => SetProperty(ref _number, value);
    }

    public long UserId
    {
        get => _userId;
        set => SetProperty(ref _userId, value);
    }

    /// <summary>
    /// The new modifier hides a Name member inherited from BaseViewModel, so code and bindings
    /// typed as this class see this property.
    /// </summary>
    public new string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public string Achievement
    {
        get => _achievement;
        set => SetProperty(ref _achievement, value);
    }

    public string PhotoUri
    {
        get => _photoUri;
        set => SetProperty(ref _photoUri, value);
    }
}

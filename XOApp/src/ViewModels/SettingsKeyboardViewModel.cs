/*
 * Builds the labels for the board-size buttons from the saved "gameboard" preference. It decorates
 * the button that matches the saved size, or the any-board button when nothing is saved.
 * ReWriteTexts runs at construction and must be called again after the preference changes for the
 * labels to follow.
 */
using Contracts.Enums;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Maui.Storage;
using System.Net.Http;
using System.Net.Http.Json;
using XOApp.Resources.Strings;

namespace XOApp.ViewModels;

public class SettingsKeyboardViewModel : BaseViewModel
{
    private string _threeBtnText;
    private string _fiveBtnText;
    private string _tenBtnText;
    private string _fifBtnText;
    private string _anyButtonText;

    public string ThreeBtnText
    {
        get { return _threeBtnText; }
        set { SetProperty(ref _threeBtnText, value); }
    }

    public string FiveBtnText
    {
        get { return _fiveBtnText; }
        set { SetProperty(ref _fiveBtnText, value); }
    }

    public string TenBtnText
    {
        get { return _tenBtnText; }
        set { SetProperty(ref _tenBtnText, value); }
    }

    public string FifBtnText
    {
        get { return _fifBtnText; }
        set { SetProperty(ref _fifBtnText, value); }
    }

    public string AnyBtnText
    {
        get { return _anyButtonText; }
        set { SetProperty(ref _anyButtonText, value); }
    }

    public SettingsKeyboardViewModel()
    {
        ReWriteTexts();
    }

    public void ReWriteTexts()
    {
        // Values are compared exactly, so a stored value that is neither one of the four sizes nor
        // blank leaves every button plain. For example, "10x10" decorates only TenBtnText, and an
        // empty or whitespace value decorates only AnyBtnText.
        var prefValue = Preferences.Get("gameboard", "");
        if (prefValue == "3x3")
        {
            ThreeBtnText = "❇️3x3❇️";
        }
        else
        {
            ThreeBtnText = "3x3";
        }

        if (prefValue == "5x5")
        {
            FiveBtnText = "❇️5x5❇️";
        }
        else
        {
            FiveBtnText = "5x5";
        }

        if (prefValue == "10x10")
        {
            TenBtnText = "❇️10x10❇️";
        }
        else
        {
            TenBtnText = "10x10";
        }

        if (prefValue == "15x15")
        {
            FifBtnText = "🔥 15x15 🔥";
        }
        else
        {
            FifBtnText = "15x15";
        }

        if (string.IsNullOrWhiteSpace(prefValue))
        {
            AnyBtnText = "♻️ " + AppResources.AnyBoard + " ♻️";
        }
        else
        {
            AnyBtnText = AppResources.AnyBoard;
        }
    }
}

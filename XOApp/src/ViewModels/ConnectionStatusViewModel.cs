/*
 * Keeps a status indicator in step with the hub connection, made of a box style from the app's
 * styles dictionary, a localized label, and the number of active games as text. The constructor
 * first applies the current hub state and then subscribes to the four connection events and the
 * active-games event. Each connection handler ignores which event fired and re-reads
 * HubServer.HubConnectionState, so the indicator shows the state read when the handler runs.
 */
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using Microsoft.AspNetCore.SignalR.Client;
using StringResources = XOApp.Resources.Strings;
using XOApp.Resources.Strings;

namespace XOApp.ViewModels
{
    class ConnectionStatusViewModel : BaseViewModel
    {
        private Style _connectionStatusStyle;
        public Style ConnectionStatusStyle
        {
            get => _connectionStatusStyle;
            set => SetProperty(ref _connectionStatusStyle, value);
        }

        private string _connectionStatusString;
        public string ConnectionStatusString
        {
            get => _connectionStatusString;
            set => SetProperty(ref _connectionStatusString, value);
        }

        private string _activeGamesCount;
        public string ActiveGamesCount
        {
            get => _activeGamesCount;
            set => SetProperty(ref _activeGamesCount, value);
        }

        public ConnectionStatusViewModel()
        {
            SwitchStatusIndicator(HubServer.HubConnectionState);
            HubServer.OnHubConnected += HubServer_OnHubConnected;
            HubServer.OnHubReconnected += HubServer_OnHubReconnected;
            HubServer.OnHubReconnecting += HubServer_OnHubReconnecting;
            HubServer.OnHubClosed += HubServer_OnHubClosed;
            HubServer.ActiveGamesUpdated += HubServer_ActiveGamesUpdated;
        }

        private void HubServer_ActiveGamesUpdated(List<GameInfo> obj)
        {
            // Only the count of the pushed list is kept, and an empty list shows 0.
            ActiveGamesCount = obj.Count.ToString();
        }

        private void HubServer_OnHubClosed()
        {
            SwitchStatusIndicator(HubServer.HubConnectionState);
        }

        private void HubServer_OnHubReconnecting()
        {
            SwitchStatusIndicator(HubServer.HubConnectionState);
        }

        private void HubServer_OnHubReconnected()
        {
            SwitchStatusIndicator(HubServer.HubConnectionState);
        }

        private void HubServer_OnHubConnected()
        {
            SwitchStatusIndicator(HubServer.HubConnectionState);
        }

        /// <summary>
        /// Maps each known state to a style key and a label; called once for the initial state and
        /// from every connection handler.
        /// </summary>
        void SwitchStatusIndicator(HubConnectionState status)
        {
            switch (status)
            {
                case HubConnectionState.Connected:
                    // Picks the merged dictionary whose Source path contains the styles file name.
                    // First throws when none matches, and every dictionary checked before the
                    // match needs a non-null Source for the predicate.
                    ConnectionStatusStyle = Application.Current.Resources.MergedDictionaries.First(d => d.Source.OriginalString.Contains("Styles.xaml"))["SuccessBoxView"] as Style;
                    ConnectionStatusString = AppResources.Connected;
                    break;
                case HubConnectionState.Disconnected:
                    ConnectionStatusStyle = Application.Current.Resources.MergedDictionaries.First(d => d.Source.OriginalString.Contains("Styles.xaml"))["ErrorBoxView"] as Style;
                    ConnectionStatusString = AppResources.Disconnected;
                    break;
                // Connecting and Reconnecting share the warning style and differ only in label.
                case HubConnectionState.Connecting:
                    ConnectionStatusStyle = Application.Current.Resources.MergedDictionaries.First(d => d.Source.OriginalString.Contains("Styles.xaml"))["WarningBoxView"] as Style;
                    ConnectionStatusString = AppResources.Connecting;
                    break;
                case HubConnectionState.Reconnecting:
                    ConnectionStatusStyle = Application.Current.Resources.MergedDictionaries.First(d => d.Source.OriginalString.Contains("Styles.xaml"))["WarningBoxView"] as Style;
                    ConnectionStatusString = AppResources.Reconnecting;
                    break;
                // Any other state leaves the previous style and label in place.
                default:
                    break;
            }
        }


    }

}

/*
 * Gathers app-wide side effects behind static methods: a maintenance check and an error-log upload
 * over HTTP, a one-time store review prompt, short sound effects and a repeating local reminder.
 * The sound methods share lazily created audio players held in static fields and a dictionary, so
 * each sound file is opened once and its player is reused on later calls. Failures are caught in
 * every method; ScheduleNotification is the one that reports them, by passing the exception to
 * SendLog. Several methods are async void, so callers cannot await them or observe when they
 * finish.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Compatibility;
    using Microsoft.Maui.Controls.Xaml;
using System.Net.Http;
using System.Net.Http.Json;
using DataTransferObjects;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;
using XOApp.Resources.Strings;

namespace XOApp.Utilities
{
    using Plugin.LocalNotification;
    using Plugin.Maui.Audio;
    using Plugin.StoreReview;

    public static class HelperMethods
    {
        /// <summary>
        /// Cached players for the three fixed sounds; each stays null until its Play method first
        /// opens the file and creates a player.
        /// </summary>
        public static IAudioPlayer ClickPlayer;
        public static IAudioPlayer SmashPlayer;
        public static IAudioPlayer CoinPlayer;
        public static string MaintenanceAddress = "https://status.example/Maintenance.txt";
        public static string LogAddress = "https://api.example/api/account/PostLog";
        public static async Task<bool> IsUnderMaintenance()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var result = await client.GetStringAsync(MaintenanceAddress);
                    // Only a body of exactly "1" means maintenance; any other text, including "1"
                    // with a trailing newline, and any network or HTTP error, gives false.
                    return result == "1";
                }
            }
            catch
            {
                return false;
            }
        }

        public static async void SendLog(string message, string stackTrace, object additionalInfo = null)
        {
            try
            {
                // A null additionalInfo is sent as an empty string rather than the JSON text null.
                string json = additionalInfo == null ? "" :  JsonSerializer.Serialize(additionalInfo);
                var log = new UserLogDto
                {
                    Message = message,
                    StackTrace = stackTrace,
                    AdditionalInfo = json,
                };

                using (var client = new HttpClient())
                {
                    await client.PostAsJsonAsync(LogAddress, log);
                }
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        public static async void PromptToRate()
        {
            try
            {
                if (Preferences.Get("reviewprompted", false))
                {
                    return;
                }

                // The flag is stored before the request is made, so the prompt is attempted at
                // most once even if the review request then fails.
                Preferences.Set("reviewprompted", true);

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await CrossStoreReview.Current.RequestReview(false);
                });
            }
            catch 
            {}
        }

        public static async Task PlayClick()
        {
            try
            {
                // The first call opens the packaged file and creates the player; if opening fails,
                // the field stays null and the next call tries again.
                if (ClickPlayer == null)
                {
                    var audioManager = AudioManager.Current;
                    var audioStream =
                        await FileSystem.OpenAppPackageFileAsync("Sounds/click.mp3");
                     ClickPlayer = audioManager.CreatePlayer(audioStream);
                }

                ClickPlayer.Play();
                
            }
            catch(Exception e)
            { }
        }

        public static async Task PlaySmash()
        {
            try
            {
                if (SmashPlayer == null)
                {
                    var audioManager = AudioManager.Current;

                    var audioStream = await FileSystem.OpenAppPackageFileAsync("Sounds/smash.mp3");
                    SmashPlayer = audioManager.CreatePlayer(audioStream);
                }

                SmashPlayer.Play();
            }
            catch
            {
            }
        }

        public static async Task PlayCoin()
        {
            try
            {
                if (CoinPlayer == null)
                {
                    var audioManager = AudioManager.Current;

                    var audioStream = await FileSystem.OpenAppPackageFileAsync("Sounds/coin.mp3");
                    CoinPlayer = audioManager.CreatePlayer(audioStream);
                }

                CoinPlayer.Play();
            }
            catch
            {
            }
        }

        static Dictionary<string, IAudioPlayer> AudioPlayers = new();
        /// <summary>
        /// One player is kept per file name, as for the sounds above, so a sound still playing is
        /// stopped and played again.
        /// </summary>
        public static async void PlayAudio(string fileName)
        {
            try
            {
                if (!AudioPlayers.TryGetValue(fileName, out var player))
                {
                    var audioManager = AudioManager.Current;
                    var audioStream = await FileSystem.OpenAppPackageFileAsync("Sounds/" + fileName);
                    // The new player is cached before Play is called, so later calls reuse it; the
                    // cache key is the bare file name, while the path gets the Sounds folder
                    // prefix.
                    AudioPlayers[fileName] = player = audioManager.CreatePlayer(audioStream);
                }
                if (player.IsPlaying)
                {
                    player.Stop();
                }

                player.Play();
                
            }
            catch (Exception e)
            {
                
            }
        }

        public static async void ScheduleNotification()
        {
            // Local notifications are not scheduled on Windows.
            if(DeviceInfo.Platform == DevicePlatform.WinUI)
                return;
                
            try {
                var now = DateTime.Now;
                // Seconds are dropped and 12 hours are added, so a call at 09:41:37 schedules the
                // first reminder for 21:41:00 the same day, then repeats every 24 hours.
                var scheduleAt = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddHours(12);

                if (!await LocalNotificationCenter.Current.AreNotificationsEnabled())
                {
                    await LocalNotificationCenter.Current.RequestNotificationPermission();
                }

                var request = new NotificationRequest
                {
                    NotificationId = 1,
                    Title = AppResources.NotificationTitle,
                    Description = AppResources.NotificationDescription,
                    ReturningData = $"Tic-Tac-Toe",
                    Android =
                    {
                        IconSmallName = {
                            ResourceName = "icn"
                        }
                    },
                    Schedule =
                    {
                        RepeatType = NotificationRepeat.TimeInterval,
                        NotifyRepeatInterval = TimeSpan.FromDays(1),
                        NotifyTime = scheduleAt
                    },
                };

                await LocalNotificationCenter.Current.Show(request);
            }
            catch (Exception e)
            {
                // Failures are reported through SendLog, which runs fire-and-forget, so this
                // method does not throw.
                SendLog(e.Message, e.StackTrace);
            }

        }
    }
}

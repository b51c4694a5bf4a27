/*
 * Turns server enums and notification data into translated display text, and wraps two platform
 * calls as extensions: speaking text without letting errors escape, and setting a button's enabled
 * state on the main thread. The string methods read only resource values and their argument, and
 * share no state.
 */
using System.Threading.Tasks;
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;
using XOApp.Resources.Strings;

namespace XOApp.Utilities
{
    using XOApp;
    using Contracts;
    using System;
    using System.Net.Http;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using XOApp.Resources.Strings;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Dispatching;
    using Microsoft.Maui.Graphics;

    public static class Extensions
    {
        /// <summary>
        /// Friend events append the extra text to the translated message, and CallExpired and
        /// AccountRestricted give their own; any other type returns the extra text, or an empty string
        /// when it is blank.
        /// </summary>
        public static string ToSnackBarString(this SnackBarInfo info)
        {
            switch (info.Type)
            {
                case SnackNotificationType.FriendRequestAccepted:
                    // String concatenation treats a null AdditionalInfo as empty, so a missing
                    // value gives the translated message followed by empty parentheses.
                    return AppResources.AcceptedFriendRequest + " (" + info.AdditionalInfo + ")";
                case SnackNotificationType.FriendRequestReceived:
                    return AppResources.WantsToAddAsFriend + " " +  info.AdditionalInfo;
                case SnackNotificationType.CallExpired:
                    // The null-coalescing guard keeps a missing resource from producing null, and
                    // these two types ignore AdditionalInfo entirely.
                    return AppResources.CallToPlayRequestExpired ?? "";
                case SnackNotificationType.AccountRestricted:
                    return AppResources.AccountRestricted ?? "";
            }

            if (!string.IsNullOrWhiteSpace(info.AdditionalInfo))
            {
                return info.AdditionalInfo;
            }
            return string.Empty;
        }

        public static async Task TrySpeakText(this string text)
        {
            // Any failure from the speech engine is swallowed, so awaiting this never throws and
            // the caller gets no signal that nothing was spoken.
            try
            {
                await TextToSpeech.Default.SpeakAsync(text);
            }
            catch
            { } 
        }

        public static string MoveNotMadeReasonToStringAndTranslate(this MoveNotMadeReason reason)
        {
            switch (reason)
            {
                case MoveNotMadeReason.GameDoesntExist:
                    return AppResources.GameNotFoundReason;
                case MoveNotMadeReason.NotYourTurn:
                    return AppResources.NotYourTurnReason;
                case MoveNotMadeReason.CantMoveHere:
                    return AppResources.CantMoveHereReason;
                // Any reason without a case here gives an empty string rather than throwing.
                default:
                    return "";
            }
        }

        public static async Task ChangeButtonAvailability(this Button btn, bool enabled )
        {
            // The property is set through the main thread, so this can be awaited from a
            // background task; the returned task completes once the assignment has run.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                btn.IsEnabled = enabled;
            });
        }



    }
}

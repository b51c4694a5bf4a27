/*
 * Loads a user's friend list, offers an offline name filter and a server-side search, and applies
 * live friend updates pushed from the hub. MainVms holds the full loaded list, while Vms, the list
 * the page shows, is either that same collection or a new filtered one. Loading, both searches and
 * the update handler all wait on one single-slot semaphore, so they run one at a time and none
 * sees MainVms half rebuilt. Live updates are subscribed only for the signed-in client's own list
 * and only after a successful load, and they are removed at the start of each reload and when the
 * page disappears.
 */
using Contracts.Enums;
using DataTransferObjects.HubResponses;
using System.Collections.ObjectModel;
using XOUser.Extensions;
using StringResources = XOApp.Resources.Strings;
using XOUser.Responses;

namespace XOApp.ViewModels
{
    public class FriendsListPageViewModel  : BaseViewModel
    {
        public ObservableCollection<FriendViewModel> _vms;
        public ObservableCollection<FriendViewModel> Vms
        {
            get => _vms;
            set => SetProperty(ref _vms, value);
        }

        /// <summary>
        /// Vms is assigned this same instance, so hub updates applied here show at once unless a
        /// search has replaced Vms.
        /// </summary>
        public ObservableCollection<FriendViewModel> MainVms = new ();
        /// <summary>
        /// One slot: none of the guarded methods calls another guarded one while holding it, and
        /// each holder releases it in finally.
        /// </summary>
        SemaphoreSlim ss;
        long _userId;

        public Command<string> SearchCommand { get; set; }
        public Command Refresh { get; set; }

        public bool IsPlayWithFriendModalSelect { get; set; }
        private bool _isEventsSubscribed;

        bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public FriendsListPageViewModel(long userId, bool isPlayWithFriendModalSelect)
        {
            Vms = new ObservableCollection<FriendViewModel>();
            _userId = userId;
            Refresh = new Command(AppearedLoadReload);
            SearchCommand = new Command<string>(async (string q) => await SearchGlobal(q));
            ss = new SemaphoreSlim(1,1);
            IsPlayWithFriendModalSelect = isPlayWithFriendModalSelect;
        }

        public async Task SearchGlobal(string query)
        {
            await ss.WaitAsync();
            try
            {
                // A blank query restores the full list without a server call.
                if (String.IsNullOrWhiteSpace(query))
                {
                    Vms = MainVms;
                    return;
                }

                var result = await Client.GlobalSearch(query);
                if (result is FriendsResponse searchResult)
                {
                    // An empty result keeps the current list and only shows a snackbar.
                    if (!searchResult.FriendList.Any())
                    {
                        await App.ShowSnackbar("No one user found", "Ok");
                        return;
                    }

                    ObservableCollection<FriendViewModel> vms = new();

                    foreach (var friendInfo in searchResult.FriendList)
                    {
                        // Users already in MainVms reuse their existing view model, so online
                        // changes applied by the hub handler also show in the search results.
                        var existVm = MainVms.FirstOrDefault(ef => ef.Id == friendInfo.Id);
                        if (existVm is not null)
                        {
                            vms.Add(existVm);
                        }
                        else
                        {
                            vms.Add(FriendInfoToViewModel(friendInfo));
                        }
                    }
                    Vms = vms;
                }

                if (result is NotSuccessResponse notSuccessResponse)
                {
                    await App.ShowSnackbar(notSuccessResponse.Reason, "Ok");
                }
            }
            catch
            {
            }
            finally
            {
                ss.Release();
            }
        }

        public async void SearchOffline(string query)
        {
            await ss.WaitAsync();
            try
            {
                if (String.IsNullOrWhiteSpace(query))
                {
                    Vms = MainVms;
                    return;
                }
                // Case-insensitive substring match on Name, so an matches Anna; any exception is
                // swallowed and the semaphore is still released.
                var list = MainVms.Where(vm => vm.Name.ToLower().Contains(query.ToLower())).ToList();
                Vms = new ObservableCollection<FriendViewModel>(list);
            }
            catch
            {
            }
            finally
            {
                ss.Release();
            }
        }

        public async void AppearedLoadReload()
        {
            await ss.WaitAsync();
            try
            {
                // Detached first, so updates raised during the load are dropped instead of waiting
                // on the semaphore to change the list being rebuilt.
                UnsubscribeEvents();
                
                var result = await Client.GetFriends(_userId);

                if (result is FriendsResponse friendsResponse)
                {
                    // Sorted by update type value, then online friends first, then by name.
                    friendsResponse.FriendList = friendsResponse.FriendList.OrderBy(f => f.UpdateType).ThenByDescending(f => f.IsOnline).ThenBy(f => f.Name).ToList();

                    MainVms.Clear();
                    foreach (var friendInfo in friendsResponse.FriendList)
                    {
                        MainVms.Add(FriendInfoToViewModel(friendInfo));
                    }
                    Vms = MainVms;
                }

                // A failed load returns before subscribing, so live updates stay off until a later
                // reload succeeds; finally still releases the semaphore and clears IsRefreshing.
                if (result is NotSuccessResponse notSuccessResponse)
                {
                    await App.ShowSnackbar(notSuccessResponse.Reason, "Ok");
                    return;
                }

                SubscribeEvents();
            }
            catch
            {
            }
            finally
            {
                ss.Release();
                IsRefreshing = false;
            }
        }

        public void SubscribeEvents()
        {
            if (_isEventsSubscribed)
            {
                return;   
            }
            // Other users' lists do not subscribe and stay as loaded, and the flag stays false.
            if (_userId == Client.Id)
            {
                HubServer.FriendUpdateReceived += HubServer_FriendUpdateReceived;
                _isEventsSubscribed = true;
            }
        }

        public void UnsubscribeEvents()
        {
            if (!_isEventsSubscribed)
            {
                return;
            }
            if (_userId == Client.Id)
            {
                HubServer.FriendUpdateReceived -= HubServer_FriendUpdateReceived;
                _isEventsSubscribed = false;
            }
        }

        public void Dissapeared()
        {
            UnsubscribeEvents();
        }

        private async void HubServer_FriendUpdateReceived(FriendInfo friendInfo)
        {
            await ss.WaitAsync();
            try
            {
                var vm = FriendInfoToViewModel(friendInfo);

                var existVm = MainVms.FirstOrDefault(v => v.Id == vm.Id);

                // A removal drops the entry if it is present; an unknown id is ignored.
                if (vm.UpdateType == FriendUpdateType.Removed)
                {
                    if (existVm != null)
                    {
                        MainVms.Remove(existVm);
                    }
                    return;
                }

                // Online or offline changes only update the existing entry's presence fields and
                // keep its place; unknown ids are ignored.
                if (vm.UpdateType == FriendUpdateType.CameOnline || vm.UpdateType == FriendUpdateType.CameOffline)
                {
                    if (existVm != null)
                    {
                        existVm.IsOnline = vm.IsOnline;
                        existVm.LastSeen = vm.LastSeen;
                    }
                    return;
                }

                // Any other update replaces the entry or adds a new one at the top, so an incoming
                // friend request moves that friend to the first row.
                if (existVm != null)
                {
                    MainVms.Remove(existVm);
                }
                
                MainVms.Insert(0, vm);
            }
            catch
            {
            }
            finally
            {
                ss.Release();
            }

        }

        FriendViewModel FriendInfoToViewModel(FriendInfo friendInfo)
        {
            // The request flags come from the update type, so only a received-request update marks
            // an incoming request and only a sent-request update marks an outgoing one.
            return new FriendViewModel
            {
                Id = friendInfo.Id,
                LastSeen = friendInfo.LastSeen,
                IsOnline = friendInfo.IsOnline,
                PhotoUri = App.GetPhotoUriFromFileName(friendInfo.PhotoFileName),
                Name = friendInfo.Name,
                UpdateType = friendInfo.UpdateType,
                IsIncomingRequest = friendInfo.UpdateType == FriendUpdateType.FriendRequestRecieved,
                IsOutcomingRequest = friendInfo.UpdateType == FriendUpdateType.FriendRequestSent
            };
        }
    }
}

/*
 * Base view model for Prism-navigated Xamarin.Forms pages that turns Prism lifecycle callbacks
 * into virtual hooks that derived pages override. Initialization and retry build a SynchHandler
 * from the synchronization hooks and run it through Load, which shows a loader and reports errors.
 * Back navigation and closing the last popup run at most one reload, depending on a shared dirty
 * flag. That flag is set by MarkAsDirty and by watchers. Watchers are registered through the Watch
 * methods, which need an event aggregator passed to the constructor; they subscribe lazily to
 * model and calendar events and are released in Destroy. Popups pushed through
 * PopupNavigationService are tracked so that foreground state and post-dialog reloads can be
 * decided.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.ModelsDTO.Attributes;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using Meldaza.Services;
using Meldaza.ViewModels;
using UXDivers.Grial;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// Implements IPopupNavigation itself, so popup operations made through PopupNavigationService
    /// pass through the explicit implementations below and keep _popupPages in step with what this
    /// page has opened.
    /// </summary>
    public abstract class ViewModelBase : BlockingBase, INavigationAware, INavigatedAware, IDestructible, IInitialize, IInitializeAsync, IPopupNavigation
    {
        /// <summary>
        /// Key read as a bool from the navigation parameters in BeginInitialize to set
        /// IsReadOnlyWorkflow.
        /// </summary>
        public const string IsReadOnlyWorkflowParameter = "ReadOnly";
        public const string SyncRequireReloadParameter = "SyncReload";

        /// <summary>
        /// Popups pushed through this view model and not yet popped or removed; any entry makes
        /// IsViewModelAtForeground false.
        /// </summary>
        private readonly List<PopupPage> _popupPages;
        /// <summary>
        /// Kept only so Destroy can unsubscribe; stays null when no event aggregator was given.
        /// </summary>
        private readonly SubscriptionToken _cultureChangeSubscription;

        private string _title;
        private bool _isRefreshing;
        private ICommand _refreshCommand;
        private PageState _pageState;
        private INavigationParameters _parameters;
        /// <summary>
        /// Created by the first Watch call, which also subscribes the event handlers; Destroy sets
        /// it back to null after unsubscribing.
        /// </summary>
        private List<IWatcher> _watchers;
        /// <summary>
        /// Deferred-reload flag, set by MarkAsDirty and by watchers when a change cannot be shown
        /// right away. It is read and cleared by ReevaluateReload on back navigation, or by
        /// VerifyAndPerformReturnFromDialogActions once no tracked popup remains.
        /// </summary>
        private bool _dirtyReloadNeeded;
        private bool _isReadOnlyWorkflow;
        /// <summary>
        /// Set only in Destroy and never cleared, so a destroyed view model never counts as
        /// foreground.
        /// </summary>
        private bool _isDistroid;
        /// <summary>
        /// True from OnNavigatedFrom until the next OnNavigatedTo.
        /// </summary>
        private bool _isBackground;

        /// <summary>
        /// The event aggregator is optional, but without it no culture-change hook runs and every
        /// Watch method throws.
        /// </summary>
        protected ViewModelBase(INavigationService navigationService, IEventAggregator eventAggregator = null)
        {
            if (navigationService == null)
            {
                throw new ArgumentNullException(nameof(navigationService));
            }

            // A service that is already a wrapper is reused, so it is never wrapped twice.
            if (navigationService is NavigationServiceWrapper navigationWrapper)
            {
                NavigationService = navigationWrapper;
            }
            else
            {
                NavigationService = new NavigationServiceWrapper(navigationService);
            }

            EventAggregator = eventAggregator;
            RetryCommand = new Command(OnRetry);

            _popupPages = new List<PopupPage>();
            if (eventAggregator != null)
            {
                // The payload is ignored; each CultureChangedEvent simply calls OnClutureChanged.
                _cultureChangeSubscription = eventAggregator
                    .GetEvent<CultureChangedEvent>()
                    .Subscribe(payload => OnClutureChanged());
            }
        }

        public PageState PageState
        {
            get => _pageState;
            set => SetProperty(ref _pageState, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public ICommand RetryCommand { get; }

        public ICommand RefreshCommand
        {
            get => _refreshCommand;
            set => SetProperty(ref _refreshCommand, value);
        }

        public bool IsReadOnlyWorkflow
        {
            get => _isReadOnlyWorkflow;
            set => SetProperty(ref _isReadOnlyWorkflow, value, nameof(IsNotReadOnlyWorkflow));
        }

        public bool IsNotReadOnlyWorkflow => !IsReadOnlyWorkflow;

        /// <summary>
        /// Example: the page is shown and has one popup open, so the popup count is 1 and this is
        /// false; watchers then set the dirty flag instead of reloading at once.
        /// </summary>
        public bool IsViewModelAtForeground => !_isDistroid && !_isBackground && _popupPages.Count == 0;

        protected INavigationService NavigationService { get; private set; }

        /// <summary>
        /// Returns this view model, so pushes, pops and removals go through the tracking
        /// implementations at the end of the class.
        /// </summary>
        protected IPopupNavigation PopupNavigationService => this;

        protected IEventAggregator EventAggregator { get; }

        protected virtual Task OnNavigatedFromAsync(INavigationParameters parameters)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnReturnFromDialogAsync(Type lastPageType)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// ReevaluateReload calls this only when the page is not dirty and synchronization returned
        /// Success.
        /// </summary>
        protected virtual Task<bool> DoesPageNeedsReload(INavigationParameters parameters)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Tells OnReloadAsync what triggered it. Dirty comes from the flag, Sync from a failed
        /// sync, and Condition from DoesPageNeedsReload. Watcher comes from CollectionModelWatcher,
        /// and PageScan from ScannedPagesModelWatcher.
        /// </summary>
        protected enum ReloadReason
        {
            Dirty,
            Sync,
            Condition,
            Watcher,
            PageScan
        }

        protected virtual Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Read by CollectionModelWatcher; while false, item changes are applied in place and no
        /// reload runs.
        /// </summary>
        protected virtual bool ShouldReloadOnItemChange => false;

        /// <summary>
        /// Only raises the flag; the reload itself runs on the next back navigation to this page or
        /// when the last tracked popup closes.
        /// </summary>
        protected void MarkAsDirty()
        {
            _dirtyReloadNeeded = true;
        }

        protected virtual void OnDestroy()
        {
            // no op, to be implemented by derived classes
        }

        protected virtual void OnInitialize(INavigationParameters parameters)
        {
        }

        protected virtual Task OnInitializeAsync(INavigationParameters parameters)
        {
            return Task.CompletedTask;
        }

        protected virtual bool CanCancelSynchronization => true;

        /// <summary>
        /// When false, the SynchHandlers are built without a sync delegate and their progress
        /// delegate yields null.
        /// </summary>
        protected virtual bool SynchronizationRequired => false;

        protected virtual Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        protected virtual void OnClutureChanged()
        {
        }

        /// <summary>
        /// Runs loadFunc and reports the outcome as a bool: false when it failed, true otherwise. A
        /// task that is already complete is handled at once without showing the loader. A pending
        /// task shows the loader when blocking, is awaited, and sets PageState to Normal.
        /// Exceptions thrown by loadFunc or by the await reach the catch.
        /// </summary>
        protected async Task<bool> Load(Func<Task> loadFunc, bool blocking, bool silent, ILoaderSynchronizationHandler syncHandler)
        {
            var isEmpty = false;

            try
            {
                var task = loadFunc();

                // Synchronous completion path. Example: loadFunc returns Task.CompletedTask, so
                // the method returns true with no loader and PageState unchanged. A canceled task
                // also lands here and returns true, because it is not faulted.
                if (task.IsCompleted)
                {
                    // Records that the loader was never shown, so the finally block does not try
                    // to hide it.
                    isEmpty = true;

                    if (task.IsFaulted)
                    {
                        // silent suppresses both the alert and the Error state, but the fault is
                        // still tracked.
                        if (!silent)
                        {
                            DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.StringErrorMessage, AppResources.StringOK).Forget();
                            PageState = PageState.Error;
                        }

                        CrashesHelper.TrackError(task.Exception);
                        return false;
                    }

                    return true;
                }

                // The loader appears only on the asynchronous path, with syncHandler passed to it.
                if (blocking)
                {
                    DialogServices.ShowLoader(syncHandler);
                }

                await task;
                // An Empty state set by loadFunc survives; any other state, including Error,
                // becomes Normal.
                if (PageState != PageState.Empty)
                {
                    PageState = PageState.Normal;
                }

                return true;
            }
            catch (Exception e)
            {
                // Same handling as the faulted synchronous path: an alert and the Error state
                // unless silent, and the error is always tracked.
                if (!silent)
                {
                    DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.StringErrorMessage, AppResources.StringOK).Forget();
                    PageState = PageState.Error;
                }

                CrashesHelper.TrackError(e);
                return false;
            }
            finally
            {
                // Runs on success and on failure alike, so a blocking load that was awaited always
                // asks to hide its loader.
                if (!isEmpty && blocking)
                {
                    await DialogServices.HideLoader(syncHandler);
                }
            }
        }

        /// <summary>
        /// Each Watch method appends a new watcher and never checks for duplicates. Registering the
        /// same action twice makes it run twice for each matching event.
        /// </summary>
        protected void WatchRootFolder(Action reOrderAction)
        {
            InitWatchers();

            _watchers.Add(new RootItemWatcher(reOrderAction));
        }

        protected void Watch(Func<ItemViewModelBase> item)
        {
            InitWatchers();

            _watchers.Add(new ItemModelWatcher(item));
        }

        protected void Watch(string id, ModelChangeType type, Action<ModelChangedDescriptor> action)
        {
            InitWatchers();

            _watchers.Add(new SpecificIdAndChangeModelWatcher(id, type, action));
        }

        protected void Watch(ModelChangeType type, Action<string, ModelChangedDescriptor> action)
        {
            InitWatchers();

            _watchers.Add(new SpecificChangeModelWatcher(type, action));
        }

        protected void WatchCategory(CategoryType? category, Action<ModelChangedDescriptor> action)
        {
            InitWatchers();

            _watchers.Add(new SpecificCategoryChangeModelWatcher(category, action));
        }

        protected void Watch(Func<IEnumerable<ItemViewModelBase>> collection)
        {
            InitWatchers();

            _watchers.Add(new CollectionModelWatcher(collection));
        }

        protected void WatchCalendarChanged(Action<bool, bool> action)
        {
            InitWatchers();

            _watchers.Add(new CalendarWatcher(action));
        }

        protected void WatchScannedPages(params HomeItemType[] itemTypes)
        {
            InitWatchers();

            _watchers.Add(new ScannedPagesModelWatcher(itemTypes));
        }

        protected void WatchSyncModel(string modelName)
        {
            InitWatchers();

            _watchers.Add(new SyncModelWatcher(modelName));
        }

        /// <summary>
        /// Throws when no aggregator was supplied. The first call subscribes to both events once;
        /// later calls only reuse the list.
        /// </summary>
        private void InitWatchers()
        {
            if (EventAggregator == null)
            {
                throw new InvalidOperationException("EventAggregator must be inicialized.");
            }

            if (_watchers == null)
            {
                _watchers = new List<IWatcher>();
                EventAggregator.GetEvent<ModelChangedEvent>().Subscribe(ModelChangeEventHandler);
                EventAggregator.GetEvent<CalendarChangedEvent>().Subscribe(CalendarChangedEventHandler);
            }
        }

        private void ModelChangeEventHandler(ModelChangedPayload payload)
        {
            ProcessEvent<ModelChangedEvent>(payload);
        }

        private void CalendarChangedEventHandler(PayloadBase payload)
        {
            ProcessEvent<CalendarChangedEvent>(payload);
        }

        /// <summary>
        /// Routes the payload to the watchers whose EventType matches TEvent. An exception from one
        /// watcher is tracked and does not stop the others.
        /// </summary>
        private void ProcessEvent<TEvent>(PayloadBase payload)
            where TEvent : EventBase
        {
            foreach (var watcher in _watchers)
            {
                try
                {
                    if (watcher.EventType == typeof(TEvent))
                    {
                        watcher.Process(payload, this);
                    }
                }
                catch (Exception e)
                {
                    CrashesHelper.TrackError(e);
                }
            }
        }

        /// <summary>
        /// Repeats the initialization path with the parameters stored by BeginInitialize: blocking,
        /// not silent, and the result discarded through Forget.
        /// </summary>
        protected virtual void OnRetry()
        {
            var handler = new SynchHandler(SynchronizationRequired ? token => OnSynchronizeAsync(_parameters, token) : null, CanCancelSynchronization, () => SynchronizationRequired ? (int?)SynchronisationService.SynchronisationProgress : null, () => OnInitializeAsync(_parameters));

            Load(() => handler.Execute(), true, false, handler).Forget();
        }

        /// <summary>
        /// Stores the parameters so that OnRetry can run initialization again later.
        /// </summary>
        private void BeginInitialize(INavigationParameters parameters)
        {
            _parameters = parameters;
            IsReadOnlyWorkflow = parameters.GetValue<bool>(IsReadOnlyWorkflowParameter);
        }

        /// <summary>
        /// Synchronous Prism initialization: shared setup, then the OnInitialize hook.
        /// </summary>
        void IInitialize.Initialize(INavigationParameters parameters)
        {
            BeginInitialize(parameters);
            OnInitialize(parameters);
        }

        Task IInitializeAsync.InitializeAsync(INavigationParameters parameters)
        {
            BeginInitialize(parameters);

            // The sync delegate and the progress source are supplied only when
            // SynchronizationRequired is true. The last delegate runs OnInitializeAsync. Load's
            // bool result is returned as the task.
            var handler = new SynchHandler(SynchronizationRequired ? token => OnSynchronizeAsync(parameters, token) : null, CanCancelSynchronization, () => SynchronizationRequired ? (int?)SynchronisationService?.SynchronisationProgress : null, () => OnInitializeAsync(parameters));

            return Load(() => handler.Execute(), true, false, handler);
        }

        /// <summary>
        /// Marks the page as background before the async hook runs; errors from the hook go to
        /// HandleOnNavigatedError.
        /// </summary>
        void INavigatedAware.OnNavigatedFrom(INavigationParameters parameters)
        {
            _isBackground = true;
            OnNavigatedFromAsync(parameters).DoAwait(onException: HandleOnNavigatedError);
        }

        void INavigatedAware.OnNavigatedTo(INavigationParameters parameters)
        {
            // Cleared first so that IsViewModelAtForeground reflects the page being visible again
            // while the reload check runs.
            _isBackground = false;
            ReloadIfNeededAndContinue(parameters).DoAwait(onException: HandleOnNavigatedError);
        }

        private async Task ReloadIfNeededAndContinue(INavigationParameters parameters)
        {
            // Only back navigation re-synchronizes and re-evaluates a reload. OnNavigatedToAsync
            // runs afterwards for every navigation mode.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // The handler's continuation receives the sync result and passes it to
                // ReevaluateReload.
                var handler = new SynchHandler(SynchronizationRequired ? token => OnSynchronizeAsync(parameters, token) : null, CanCancelSynchronization, () => SynchronizationRequired ? (int?)SynchronisationService.SynchronisationProgress : null, syncResult => ReevaluateReload(parameters, syncResult));

                await ExecuteBlocking(handler.Execute, syncHandler: handler);
            }

            await OnNavigatedToAsync(parameters);
        }

        /// <summary>
        /// Runs at most one reload, chosen in priority order: the dirty flag, then a non-Success
        /// sync, then DoesPageNeedsReload. Example: dirty and the sync failed gives a single reload
        /// with Dirty, and the flag is reset.
        /// </summary>
        private async Task ReevaluateReload(INavigationParameters parameters, SyncResult syncResult)
        {
            if (_dirtyReloadNeeded)
            {
                _dirtyReloadNeeded = false;
                await OnReloadAsync(parameters, ReloadReason.Dirty);
            }
            else if (syncResult != SyncResult.Success)
            {
                await OnReloadAsync(parameters, ReloadReason.Sync);
            }
            else if (await DoesPageNeedsReload(parameters))
            {
                await OnReloadAsync(parameters, ReloadReason.Condition);
            }
        }

        /// <summary>
        /// Shared error path for both navigation callbacks: a generic alert plus tracking.
        /// </summary>
        private void HandleOnNavigatedError(Exception error)
        {
            DialogServices.DisplayAlertAsync(AppResources.StringErrorTitle, AppResources.StringErrorMessage, AppResources.StringOK).Forget();
            CrashesHelper.TrackError(error);
        }

        /// <summary>
        /// The destroyed flag is set first, so watchers that still run see the page as not in
        /// foreground. Event handlers are unsubscribed only if a watcher was ever registered.
        /// OnDestroy runs last.
        /// </summary>
        void IDestructible.Destroy()
        {
            _isDistroid = true;

            if (_watchers != null)
            {
                EventAggregator.GetEvent<ModelChangedEvent>().Unsubscribe(ModelChangeEventHandler);
                EventAggregator.GetEvent<CalendarChangedEvent>().Unsubscribe(CalendarChangedEventHandler);
                _watchers = null;
            }

            if (_cultureChangeSubscription != null)
            {
                EventAggregator.GetEvent<CultureChangedEvent>().Unsubscribe(_cultureChangeSubscription);
            }

            OnDestroy();
        }

        /// <summary>
        /// The page is recorded only after the push has completed.
        /// </summary>
        async Task IPopupNavigation.PushAsync(PopupPage page, bool animate)
        {
            await PopupNavigation.Instance.PushAsync(page, animate);
            _popupPages.Add(page);
        }

        /// <summary>
        /// The top page is read before popping, because it leaves PopupStack afterwards. If the
        /// stack was empty, nothing is removed and the return check gets a null type.
        /// </summary>
        async Task IPopupNavigation.PopAsync(bool animate)
        {
            PopupPage topPage = null;
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                topPage = PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 1];
            }

            await PopupNavigation.Instance.PopAsync(animate);

            if (topPage != null)
            {
                // Remove does nothing when the popped page was not pushed through this view model.
                _popupPages.Remove(topPage);
            }

            await VerifyAndPerformReturnFromDialogActions(topPage?.GetType());
        }

        /// <summary>
        /// page must not be null, since its type is passed on to the return-from-dialog check.
        /// </summary>
        async Task IPopupNavigation.RemovePageAsync(PopupPage page, bool animate)
        {
            await PopupNavigation.Instance.RemovePageAsync(page, animate);
            _popupPages.Remove(page);
            await VerifyAndPerformReturnFromDialogActions(page.GetType());
        }

        /// <summary>
        /// Acts only once no tracked popup remains. Example: with two popups open, the first pop
        /// leaves a count of 1 and nothing happens. The second pop runs the pending Dirty reload
        /// with empty parameters, then OnReturnFromDialogAsync.
        /// </summary>
        private async Task VerifyAndPerformReturnFromDialogActions(Type lastPageType)
        {
            if (_popupPages.Count == 0)
            {
                if (_dirtyReloadNeeded)
                {
                    _dirtyReloadNeeded = false;
                    await ExecuteBlocking(OnReloadAsync, new NavigationParameters(), ReloadReason.Dirty);
                }

                await OnReturnFromDialogAsync(lastPageType);
            }
        }

        /// <summary>
        /// EventType is matched by ProcessEvent to decide which watchers receive a payload.
        /// </summary>
        private interface IWatcher
        {
            Type EventType { get; }

            void Process(PayloadBase payload, ViewModelBase viewModel);
        }

        private class CalendarWatcher : IWatcher
        {
            private readonly Action<bool, bool> _action;

            public CalendarWatcher(Action<bool, bool> action)
            {
                _action = action;
            }

            public Type EventType => typeof(CalendarChangedEvent);

            /// <summary>
            /// Payloads of any other type are ignored; the two flags are passed to the action in
            /// order.
            /// </summary>
            public void Process(PayloadBase payload, ViewModelBase viewModel)
            {
                if (payload is CalendarChangedPayload calendarPayload)
                {
                    _action.Invoke(calendarPayload.RefreshEvents, calendarPayload.RefreshDiaryPage);
                }
            }
        }

        /// <summary>
        /// Base for watchers of ModelChangedEvent: it casts the payload and shares in-place item
        /// updates.
        /// </summary>
        private abstract class ModelWatcherBase : IWatcher
        {
            public abstract void Process(ModelChangedPayload descriptor, ViewModelBase viewModel);

            public Type EventType => typeof(ModelChangedEvent);

            public void Process(PayloadBase payload, ViewModelBase viewModel)
            {
                Process((ModelChangedPayload)payload, viewModel);
            }

            /// <summary>
            /// Applies each change to item when the item implements the matching update interface,
            /// and returns true if any value was updated. Deleted removes the item from its parent
            /// but does not count as a modification. Example: Rename plus Deleted on an
            /// ITitleUpdate item returns true.
            /// </summary>
            protected bool ProcessItem(ItemViewModelBase item, ModelChangedPayload descriptor)
            {
                var modified = false;
                foreach (var change in descriptor.Changes)
                {
                    switch (change.ChangeType)
                    {
                        case ModelChangeType.Rename:
                            if (item is ITitleUpdate titleUpdate)
                            {
                                titleUpdate.Title = change.NewName;
                                modified = true;
                            }

                            break;
                        case ModelChangeType.ChangeColor:
                            if (item is IColorUpdate colorUpdate)
                            {
                                colorUpdate.ColorValue = change.NewColor;
                                modified = true;
                            }

                            break;
                        case ModelChangeType.ChildCountChanged:
                            if (item is ICountUpdate countUpdate)
                            {
                                // CountDelta is added, so a negative delta lowers the count.
                                countUpdate.Count += change.CountDelta;
                                modified = true;
                            }

                            break;
                        case ModelChangeType.Deleted:
                            item.DeleteItemFromParent();
                            break;
                        case ModelChangeType.StatusChanged:
                            if (item is IRevisionStatusUpdate statusUpdate)
                            {
                                statusUpdate.RevisionStatus = change.NewStatus;
                                modified = true;
                            }

                            break;
                    }
                }

                return modified;
            }
        }

        /// <summary>
        /// Applies changes to the item in a collection whose Id equals AffectedId.
        /// </summary>
        private class CollectionModelWatcher : ModelWatcherBase
        {
            public CollectionModelWatcher(Func<IEnumerable<ItemViewModelBase>> watcher)
            {
                Watcher = watcher;
            }

            public Func<IEnumerable<ItemViewModelBase>> Watcher { get; }

            public override void Process(ModelChangedPayload descriptor, ViewModelBase viewModel)
            {
                var collection = Watcher.Invoke();
                if (collection != null)
                {
                    // Iterates over a copy, so changes to the source collection made while
                    // processing, such as a deletion, do not affect the loop.
                    foreach (var item in new List<ItemViewModelBase>(collection))
                    {
                        // The first modified match triggers a reload if the page opted in, and the
                        // loop stops; otherwise every item with that Id is updated in place.
                        if (item.Id == descriptor.AffectedId && ProcessItem(item, descriptor) && viewModel.ShouldReloadOnItemChange)
                        {
                            viewModel.ExecuteBlocking(viewModel.OnReloadAsync, new NavigationParameters(), ReloadReason.Watcher).DoAwait();
                            break;
                        }
                    }
                }
            }
        }

        private class ItemModelWatcher : ModelWatcherBase
        {
            public ItemModelWatcher(Func<ItemViewModelBase> watcher)
            {
                Watcher = watcher;
            }

            public Func<ItemViewModelBase> Watcher { get; }

            /// <summary>
            /// Changes apply only when the watched item's Id matches. A FolderChanged change marks
            /// the page dirty for any non-null item, whatever the Id.
            /// </summary>
            public override void Process(ModelChangedPayload descriptor, ViewModelBase viewModel)
            {
                var item = Watcher.Invoke();
                if (item != null)
                {
                    if (item.Id == descriptor.AffectedId)
                    {
                        ProcessItem(item, descriptor);
                    }

                    if (descriptor.Changes.Any(ch => ch.ChangeType == ModelChangeType.FolderChanged))
                    {
                        viewModel._dirtyReloadNeeded = true;
                    }
                }
            }
        }

        private class RootItemWatcher : ModelWatcherBase
        {
            public RootItemWatcher(Action action)
            {
                Action = action;
            }

            public Action Action { get; }

            /// <summary>
            /// For each change, FolderChanged defers a reload, while Created and ChangeColor call
            /// the reorder action. Two such changes call it twice.
            /// </summary>
            public override void Process(ModelChangedPayload descriptor, ViewModelBase viewModel)
            {
                foreach (var change in descriptor.Changes)
                {
                    if (change.ChangeType == ModelChangeType.FolderChanged)
                    {
                        viewModel._dirtyReloadNeeded = true;
                    }
                    else if (change.ChangeType == ModelChangeType.Created || change.ChangeType == ModelChangeType.ChangeColor)
                    {
                        Action?.Invoke();
                    }
                }
            }
        }

        private class ScannedPagesModelWatcher : ModelWatcherBase
        {
            public ScannedPagesModelWatcher(HomeItemType[] itemTypes)
            {
                ItemTypes = itemTypes;
            }

            public HomeItemType[] ItemTypes { get; }

            /// <summary>
            /// Looks only at the first PagesScanned change. It reloads now if the page is in
            /// foreground, otherwise it defers. The break ends the loop after the first matching
            /// item type.
            /// </summary>
            public override void Process(ModelChangedPayload descriptor, ViewModelBase viewModel)
            {
                var change = descriptor.Changes.FirstOrDefault(ch => ch.ChangeType == ModelChangeType.PagesScanned);
                if (change != null)
                {
                    foreach (var itemType in ItemTypes)
                    {
                        if (change.ScannedPagesType == itemType)
                        {
                            if (viewModel.IsViewModelAtForeground)
                            {
                                viewModel.ExecuteBlocking(viewModel.OnReloadAsync, new NavigationParameters(), ReloadReason.PageScan).DoAwait();
                            }
                            else
                            {
                                viewModel._dirtyReloadNeeded = true;
                            }

                            break;
                        }
                    }
                }
            }
        }

        private class SyncModelWatcher : ModelWatcherBase
        {
            public SyncModelWatcher(string modelName)
            {
                ViewModelName = modelName;
            }

            public string ViewModelName { get; }

            /// <summary>
            /// A SyncAgain change re-runs OnSynchronizeAsync with empty parameters and no
            /// cancellation when the page is in foreground. Otherwise the page is marked dirty, so
            /// it later gets a Dirty reload rather than a sync.
            /// </summary>
            public override void Process(ModelChangedPayload descriptor, ViewModelBase viewModel)
            {
                var change = descriptor.Changes.FirstOrDefault(ch => ch.ChangeType == ModelChangeType.SyncAgain);
                if (change != null)
                {
                    if (viewModel.IsViewModelAtForeground)
                    {
                        viewModel.ExecuteBlocking(viewModel.OnSynchronizeAsync, new NavigationParameters(), default(CancellationToken)).DoAwait();
                    }
                    else
                    {
                        viewModel._dirtyReloadNeeded = true;
                    }
                }
            }
        }

        private class SpecificIdAndChangeModelWatcher : ModelWatcherBase
        {
            public SpecificIdAndChangeModelWatcher(string affectedId, ModelChangeType changeType, Action<ModelChangedDescriptor> action)
            {
                Id = affectedId;
                ChangeType = changeType;
                Action = action;
            }

            protected string Id { get; }

            protected ModelChangeType ChangeType { get; }

            protected Action<ModelChangedDescriptor> Action { get; }

            /// <summary>
            /// Calls the action once for each change of the watched type on the watched Id.
            /// </summary>
            public override void Process(ModelChangedPayload descriptor, ViewModelBase viewModel)
            {
                if (Id == descriptor.AffectedId)
                {
                    foreach (var change in descriptor.Changes)
                    {
                        if (change.ChangeType == ChangeType)
                        {
                            Action.Invoke(change);
                        }
                    }
                }
            }
        }

        private class SpecificChangeModelWatcher : ModelWatcherBase
        {
            public SpecificChangeModelWatcher(ModelChangeType changeType, Action<string, ModelChangedDescriptor> action)
            {
                ChangeType = changeType;
                Action = action;
            }

            protected ModelChangeType ChangeType { get; }

            protected Action<string, ModelChangedDescriptor> Action { get; }

            /// <summary>
            /// Calls the action for each change of the watched type on any Id, passing that Id
            /// along.
            /// </summary>
            public override void Process(ModelChangedPayload descriptor, ViewModelBase viewModel)
            {
                foreach (var change in descriptor.Changes)
                {
                    if (change.ChangeType == ChangeType)
                    {
                        Action.Invoke(descriptor.AffectedId, change);
                    }
                }
            }
        }

        private class SpecificCategoryChangeModelWatcher : ModelWatcherBase
        {
            public SpecificCategoryChangeModelWatcher(CategoryType? category, Action<ModelChangedDescriptor> action)
            {
                Category = category;
                Action = action;
            }

            protected CategoryType? Category { get; }

            protected Action<ModelChangedDescriptor> Action { get; }

            public override void Process(ModelChangedPayload descriptor, ViewModelBase viewModel)
            {
                // Handles only payloads without an AffectedId. A null Category matches every
                // CategoryChanged change.
                if (descriptor.AffectedId == null)
                {
                    foreach (var change in descriptor.Changes)
                    {
                        if (change.ChangeType == ModelChangeType.CategoryChanged && (!Category.HasValue || Category == change.Category))
                        {
                            Action.Invoke(change);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Implemented by item view models so that ProcessItem can update them in place instead of
        /// reloading.
        /// </summary>
        public interface ICountUpdate
        {
            int Count { get; set; }
        }

        public interface ITitleUpdate
        {
            string Title { get; set; }
        }

        public interface IColorUpdate
        {
            int? ColorValue { get; set; }
        }

        public interface IRevisionStatusUpdate
        {
            int RevisionStatus { get; set; }
        }
    }
}

/*
 * Base for bindable view models that gives every subclass the app's services and runs async work
 * behind a loading indicator with the same error handling each time. Configure copies a few
 * services from the Prism container into static fields and keeps the platform DryIoc container.
 * The remaining service properties resolve from that container on each read, so Configure must run
 * before any instance uses them. The ExecuteBlocking overloads wrap their arguments in a
 * parameterless lambda and pass it to one of two core methods, one returning bool and one
 * returning AsyncResult. Those methods show the loader only while the task is still running, show
 * an error alert and track the exception on failure, and hide the loader afterwards.
 */
using Prism.Mvvm;
using Prism.Ioc;
using System.Runtime.CompilerServices;
using DryIoc;
using main_shared.Domain.Services;
using System.Threading.Tasks;
using System;
using Meldaza.Services;
using Meldaza.Domain.Handlers;
using mobile_handler.Domain.Platform.Handlers;
using main_shared.Domain.Plateform;
using mixpanel_shared.Domain.Services;
using onesignal_shared.Domain.Services;
using UXDivers.Grial;

namespace Meldaza
{
    public class BlockingBase : BindableBase
    {
        #region Variables
        /// <summary>
        /// Static, so one set of services is shared by every instance of every subclass; all five
        /// stay null until Configure runs.
        /// </summary>
        private static IModelChangeNotifier _ModelChangeNotifier;
        private static IDialogServices _DialogServices;
        private static IPDFService _PDFService;
        private static ISharedIOCContainerService _SharedIOCContainerServices;
        private static IContainer _SharedIOCContainer;
        #endregion
        
        #region Services
        protected IModelChangeNotifier ModelChangeNotifier => _ModelChangeNotifier;
        protected IPDFService PDFService => _PDFService;
        protected IDialogServices DialogServices => _DialogServices;
        // The same dialogs under the names some view models and menus use
        protected IDialogServices MessengerService => _DialogServices;
        protected IDialogServices MessagesService => _DialogServices;
      
        protected ISharedIOCContainerService IOCContainerService => _SharedIOCContainerServices;
        /// <summary>
        /// Resolved from the static container on every read and not cached, so whether two reads
        /// return the same object depends on how the type was registered; must not be read before
        /// Configure has set the container.
        /// </summary>
        protected ISharedAuthService AuthService => _SharedIOCContainer.Resolve<ISharedAuthService>();
        protected ISharedMainPageService MainPageService => _SharedIOCContainer.Resolve<ISharedMainPageService>();
        protected ISharedNotesService NoteService => _SharedIOCContainer.Resolve<ISharedNotesService>();
        protected ISharedCardsService CardService => _SharedIOCContainer.Resolve<ISharedCardsService>();
        protected ISharedFlashCardsService FlashCardService => _SharedIOCContainer.Resolve<ISharedFlashCardsService>();
        protected ISharedFlashCardRevisionService FlashCardRevisionService => _SharedIOCContainer.Resolve<ISharedFlashCardRevisionService>();
        protected ISharedNoteAndCardRevisionService NoteAndCardRevisionService => _SharedIOCContainer.Resolve<ISharedNoteAndCardRevisionService>();
        protected ISharedSharingToContactService SharingToContactService => _SharedIOCContainer.Resolve<ISharedSharingToContactService>();
        protected ISharedSharingPDFService SharingPDFServices => _SharedIOCContainer.Resolve<ISharedSharingPDFService>();
        protected ISharedCalendarEventService CalendarEventService => _SharedIOCContainer.Resolve<ISharedCalendarEventService>();
        protected ISharedCalendarPagesService CalendarPageService => _SharedIOCContainer.Resolve<ISharedCalendarPagesService>();
        protected ISharedReminderService ReminderService => _SharedIOCContainer.Resolve<ISharedReminderService>();
        protected ISharedLocalImageService ImageService => _SharedIOCContainer.Resolve<ISharedLocalImageService>();
        protected ISharedTrashService TrashService => _SharedIOCContainer.Resolve<ISharedTrashService>();
        /// <summary>
        /// Builds a new HomeItemService around the resolved main page service on each read, so each
        /// read gets a fresh object and nothing kept in one carries over to the next.
        /// </summary>
        protected Services.HomeItemService HomeItemService => new Services.HomeItemService(MainPageService);
        protected ISharedMemoService MemoService => _SharedIOCContainer.Resolve<ISharedMemoService>();
        protected ISharedSearchService SearchService => _SharedIOCContainer.Resolve<ISharedSearchService>();
        protected ISharedNotificationCenterService NotificationService => _SharedIOCContainer.Resolve<ISharedNotificationCenterService>();
        protected ISharedUserProfileService ProfileService => _SharedIOCContainer.Resolve<ISharedUserProfileService>();
        protected ISharedBackupEmailService BackUpEmailService => _SharedIOCContainer.Resolve<ISharedBackupEmailService>();
        /// <summary>
        /// Unlike the other service properties, these two can return null: the helpers below check
        /// registration first, so callers must handle a missing translation or synchronisation
        /// service.
        /// </summary>
        protected ISharedTranslationService TranslationServices => _GetTranslationService();
        protected ISharedSynchronisationService SynchronisationService => _GetSharedSynchronisationService();
        private ISharedTranslationService _GetTranslationService()
        {
            if (Registrator.IsRegistered<ISharedTranslationService>(_SharedIOCContainer))
            {
                return _SharedIOCContainer.Resolve<ISharedTranslationService>();
            }
            return null;
        }

        private ISharedSynchronisationService _GetSharedSynchronisationService()
        {
            if (Registrator.IsRegistered<ISharedSynchronisationService>(_SharedIOCContainer))
            {
                return _SharedIOCContainer.Resolve<ISharedSynchronisationService>();
            }
            return null;
        }


        protected ICameraPlatformService CameraService => _SharedIOCContainer.Resolve<ICameraPlatformService>();
        protected IMobilePlatformHandler MobilePlatformHandler => _SharedIOCContainer.Resolve<IMobilePlatformHandler>();
        protected IAnalyticService AnalyticService => _SharedIOCContainer.Resolve<IAnalyticService>();
        protected IOneSignalService OneSignalService => _SharedIOCContainer.Resolve<IOneSignalService>();
        protected IScanPagesPlatformService ScanPagesPlatformService => _SharedIOCContainer.Resolve<IScanPagesPlatformService>();
        /// <summary>
        /// Static access to the same platform container for code that has no instance; null until
        /// Configure runs.
        /// </summary>
        public static IContainer GetContainerService()
        {
            return _SharedIOCContainer;
        }
        #endregion

        #region Configure
        /// <summary>
        /// Must run once at startup, before any subclass reads a service. PlatformContainer is read
        /// only once, here, so if the shared container service later points to a different
        /// container, these properties do not see it.
        /// </summary>
        public static void Configure(IContainerProvider container)
        {
            _ModelChangeNotifier = container.Resolve<IModelChangeNotifier>();
            _PDFService = container.Resolve<IPDFService>();
            _DialogServices = container.Resolve<IDialogServices>();
            _SharedIOCContainerServices = container.Resolve<ISharedIOCContainerService>();
            _SharedIOCContainer = _SharedIOCContainerServices.PlatformContainer;
        }
        #endregion

        #region Loader
        /// <summary>
        /// Adds dependent notifications to Prism's SetProperty, which returns false and raises
        /// nothing when the new value equals the old. Dependent names are raised only after a real
        /// change, following the property's own notification. Example: SetProperty(ref _first,
        /// "Ann", nameof(First), "FullName") raises First and then FullName; setting "Ann" again
        /// raises nothing and returns false.
        /// </summary>
        protected bool SetProperty<T>(
           ref T backingStore,
           T value,
           [CallerMemberName] string propertyName = "",
           params string[] dependencies)
        {
            if (!base.SetProperty(ref backingStore, value, propertyName))
                return false;

            // A caller can pass null explicitly for the params array, so it is checked before
            // looping.
            if (dependencies != null)
            {
                for (int i = 0; i < dependencies.Length; i++)
                {
                    RaisePropertyChanged(dependencies[i]);
                }
            }

            return true;
        }

        /// <summary>
        /// Raises one notification per name, in the order given. An explicit null array throws,
        /// because its Length is read without a check.
        /// </summary>
        protected void RaisePropertiesChanged(params string[] properties)
        {
            for (int i = 0; i < properties.Length; i++)
            {
                RaisePropertyChanged(properties[i]);
            }
        }
        /// <summary>
        /// Core bool runner. It returns true on success; on failure it returns false after showing
        /// the alert and tracking the error, so callers see false instead of the exception. func is
        /// called as the first step, so if func throws synchronously instead of returning a faulted
        /// task, the exception escapes through the returned task without an alert.
        /// </summary>
        protected async Task<bool> ExecuteBlocking(Func<Task> func,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null)
        {
            var task = func();

            // Fast path: a task that has already finished, such as Task.CompletedTask, gets no
            // loader, so nothing flashes on screen and HideLoader is not called.
            if (task.IsCompleted)
            {
                if (task.IsFaulted)
                {
                    // The alert is started and not awaited, so false is returned without waiting
                    // for the user to dismiss it. A null title, message or button text falls back
                    // to the resource strings.
                    DialogServices.DisplayAlertAsync(
                        title ?? Resx.AppResources.StringErrorTitle,
                        message ?? Resx.AppResources.StringErrorMessage, okButton ?? Resx.AppResources.StringOK).Forget();
                    
                    // task.Exception is the AggregateException that wraps the failure, whereas the
                    // catch path below tracks the unwrapped exception that await rethrows.
                    CrashesHelper.TrackError(task.Exception);
                    return false;
                }

                return true;
            }

            try
            {
                // The loader is shown only after the task is known to be still running. The flag
                // and syncHandler are passed unchanged to the dialog service, and the same handler
                // goes to HideLoader in finally.
                ShowLoader(syncHandler, showLoadingWithoutDelay);
                await task;
                return true;

            }
            catch (Exception ex)
            {
                DialogServices.DisplayAlertAsync(title ?? Resx.AppResources.StringErrorTitle,
                    message ?? Resx.AppResources.StringErrorMessage, okButton ?? Resx.AppResources.StringOK).Forget();
                CrashesHelper.TrackError(ex);
                return false;
            }
            finally
            {
               // Runs on success and on failure alike, so the loader is hidden after the alert has
               // been started; the value chosen in try or catch is returned once HideLoader
               // completes.
               await DialogServices.HideLoader(syncHandler);
            }
        }

        /// <summary>
        /// Forwards to ExecuteBlocking through a wrapping lambda, with the same arguments and
        /// behaviour as a direct call.
        /// </summary>
        protected Task<bool> ExecuteBlockingBase(Func<Task> func,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        /// <summary>
        /// Each parameter overload captures its arguments in a closure and calls func only inside
        /// the core method. The argument values are fixed when ExecuteBlocking is called. Example:
        /// ExecuteBlocking(SaveAsync, note) runs SaveAsync(note) under the same loader and error
        /// handling.
        /// </summary>
        protected Task<bool> ExecuteBlocking<TParam>(Func<TParam, Task> func, TParam p,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        protected Task<bool> ExecuteBlocking<TParam1, TParam2>(Func<TParam1, TParam2, Task> func, TParam1 p1, TParam2 p2,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p1, p2), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        protected Task<bool> ExecuteBlocking<TParam1, TParam2, TParam3>(Func<TParam1, TParam2, TParam3, Task> func, TParam1 p1, TParam2 p2, TParam3 p3,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p1, p2, p3), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        protected Task<bool> ExecuteBlocking<TParam1, TParam2, TParam3, TParam4>(Func<TParam1, TParam2, TParam3, TParam4, Task> func, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p1, p2, p3, p4), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        protected Task<bool> ExecuteBlocking<TParam1, TParam2, TParam3, TParam4, TParam5>(Func<TParam1, TParam2, TParam3, TParam4, TParam5, Task> func, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TParam5 p5,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p1, p2, p3, p4, p5), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        protected Task<bool> ExecuteBlocking<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6>(
            Func<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, Task> func, 
            TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TParam5 p5, TParam6 p6,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p1, p2, p3, p4, p5, p6), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        /// <summary>
        /// Counterpart of the bool runner for work that returns a value, with the same fast path,
        /// loader and alert handling. Success wraps the value with AsyncResult.Ok; failure returns
        /// AsyncResult.Fail, which leaves Result at its default.
        /// </summary>
        protected async Task<AsyncResult<TResult>> ExecuteBlocking<TResult>(Func<Task<TResult>> func,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null)
        {
            var task = func();

            if (task.IsCompleted)
            {
                // A cancelled task has no Exception, so a TaskCanceledException built from the
                // task is tracked in its place. The cast gives both operands of ?? the type
                // Exception, because an AggregateException and a TaskCanceledException share no
                // narrower type.
                if (task.IsFaulted || task.IsCanceled)
                {
                    DialogServices.DisplayAlertAsync(
                        title ?? Resx.AppResources.StringErrorTitle,
                        message ?? Resx.AppResources.StringErrorMessage, okButton ?? Resx.AppResources.StringOK).Forget();
                    CrashesHelper.TrackError((Exception)task.Exception ?? new TaskCanceledException(task));
                    
                    return AsyncResult<TResult>.Fail();
                }
                // Result is read only after the task has run to completion, so reading it here
                // neither blocks nor throws.
                return AsyncResult<TResult>.Ok(task.Result);
            }

            try
            {
                ShowLoader(syncHandler, showLoadingWithoutDelay);
                // Awaiting a cancelled task throws, so on this path cancellation also ends in the
                // catch and returns Fail.
                var result = await task;
                return AsyncResult<TResult>.Ok(result);
            }
            catch (Exception ex)
            {
                DialogServices.DisplayAlertAsync(
                    title ?? Resx.AppResources.StringErrorTitle,
                    message ?? Resx.AppResources.StringErrorMessage, okButton ?? Resx.AppResources.StringOK).Forget();
                CrashesHelper.TrackError(ex);
                return AsyncResult<TResult>.Fail();
            }
            finally
            {
                await DialogServices.HideLoader(syncHandler);
            }
        }

        /// <summary>
        /// Same closure pattern as the bool overloads, for functions that return a value.
        /// </summary>
        protected Task<AsyncResult<TResult>> ExecuteBlocking<TParam, TResult>(Func<TParam, Task<TResult>> func, TParam p1,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p1), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        protected Task<AsyncResult<TResult>> ExecuteBlocking<TParam1, TParam2, TResult>(Func<TParam1, TParam2, Task<TResult>> func, TParam1 p1, TParam2 p2,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p1, p2), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        protected Task<AsyncResult<TResult>> ExecuteBlocking<TParam1, TParam2, TParam3, TResult>(Func<TParam1, TParam2, TParam3, Task<TResult>> func, TParam1 p1, TParam2 p2, TParam3 p3,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p1, p2, p3), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        protected Task<AsyncResult<TResult>> ExecuteBlocking<TParam1, TParam2, TParam3, TParam4, TResult>(Func<TParam1, TParam2, TParam3, TParam4, Task<TResult>> func, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p1, p2, p3, p4), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        protected Task<AsyncResult<TResult>> ExecuteBlocking<TParam1, TParam2, TParam3, TParam4, TParam5, TResult>(Func<TParam1, TParam2, TParam3, TParam4, TParam5, Task<TResult>> func, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TParam5 p5,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p1, p2, p3, p4, p5), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        protected Task<AsyncResult<TResult>> ExecuteBlocking<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TResult>(
            Func<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, Task<TResult>> func, 
            TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TParam5 p5, TParam6 p6,
            string title = null, string message = null, string okButton = null, bool showLoadingWithoutDelay = false, ILoaderSynchronizationHandler syncHandler = null) =>
            ExecuteBlocking(() => func(p1, p2, p3, p4, p5, p6), title, message, okButton, showLoadingWithoutDelay, syncHandler);

        /// <summary>
        /// Outcome of a run that returns a value. Succeeded is true only when the object comes from
        /// Ok, and only then does Result hold a value; Fail leaves Result at default(TResult), so
        /// check Succeeded before using it.
        /// </summary>
        public class AsyncResult<TResult>
        {
            public TResult Result { get; private set; }

            public bool Succeeded { get; private set; }

            // The same flag as the callers written against other versions read it.
            public bool Success => Succeeded;
            /// <summary>
            /// Both enum views are worked out from Succeeded on every read, so they always match
            /// it.
            /// </summary>
            public BlockingResultOperationStatus Status => Succeeded ? BlockingResultOperationStatus.Success : BlockingResultOperationStatus.Failed;
            public BlockingExecutionResult ExecutionResult => Succeeded ? BlockingExecutionResult.Success : BlockingExecutionResult.Failed;

            public static AsyncResult<TResult> Fail()
            {
                return new AsyncResult<TResult>
                {
                    Succeeded = false
                };
            }

            public static AsyncResult<TResult> Ok(TResult result)
            {
                return new AsyncResult<TResult>
                {
                    Result = result,
                    Succeeded = true
                };
            }
        }
        

        public enum BlockingResultOperationStatus { Success, Failed }

        public enum BlockingExecutionResult { Success, Failed }

        /// <summary>
        /// Shows the dialog loader and then calls the OnShowLoader hook. Only the slow path reaches
        /// this, so the hook does not run for tasks that had already finished.
        /// </summary>
        private void ShowLoader(ILoaderSynchronizationHandler cancelHandler, bool withoutDelay = false)
        {
            DialogServices.ShowLoader(cancelHandler, withoutDelay);
            OnShowLoader();
        }

        /// <summary>
        /// Empty by default. Subclasses can override it to act each time a blocking run shows the
        /// loader.
        /// </summary>
        protected virtual void OnShowLoader()
        {
        }
        #endregion
    }
    
}

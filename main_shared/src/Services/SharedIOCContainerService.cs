/*
 * Builds and tears down the app's DryIoc service registrations in stages around sign-in.
 * RegisterServicesBeforeAuthentification puts the identity and account HTTP clients and the auth
 * service into the container. RegisterServicesIfAuthentificated or
 * RegisterServicesAfterAuthentification then opens the per-user database and registers the data,
 * blob-token and shared feature services on top of them, while the receiver variants register only
 * the database and local notifications. UnRegisterServicesAfterDisconnected removes the
 * post-sign-in layer and UnRegisterServicesReceiver removes the HTTP clients. Every method works
 * on one static container, and the later stages return false when an earlier one has not run.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using main_shared.Domain.Plateform;
using DryIoc;
using http_shared.Domain.Services;
using http_shared.Services;
using mobile_handler.Domain.Models;
using mobile_handler.Domain.Services.Handlers;
using oauth_shared.Domain.Services;
using oauth_shared.Services;
using sync_shared.Domain.Services;
using sync_shared.Domain.Services.Blobs;
using sync_shared.Persistences;
using sync_shared.Services;
using sync_shared.Services.Blobs;

namespace main_shared.Services
{
    public class SharedIOCContainerService : Domain.Services.ISharedIOCContainerService, IDisposable
    {
        /// <summary>
        /// Static, so every instance shares it: each constructor call replaces it, and Dispose on
        /// any instance disposes the container that all of them use.
        /// </summary>
        private static IContainer _container;

        /// <summary>
        /// Exposes the shared container so callers can resolve whatever the stages below have
        /// registered.
        /// </summary>
        public IContainer PlatformContainer => _container;

        public SharedIOCContainerService()
        {
            // Singleton becomes the default reuse, so a type registered by type rather than by
            // instance resolves to one object per container.
            _container = new Container(rules => rules.WithDefaultReuse(Reuse.Singleton));
        }

        /// <summary>
        /// Must run first, because the later stages check for the auth service and account client
        /// registered here and return false without them. The first-connection attempt starts only
        /// after every registration in this method is in place.
        /// </summary>
        public async Task RegisterServicesBeforeAuthentification()
        {
            //en premier
            var identity = new HttpClientIdentity(new HttpClient(), _container);
            // The registered identity object is also the one passed to the account and backup
            // services, so all three share that one client.
            _container.RegisterInstance<IHttpClientIdentity>(identity);
            //apres IHttpClientIdentity
            _container.RegisterInstance<IUserAccountService>(new UserAccountService(identity));
            _container.RegisterInstance<IUserBackupService>(new UserBackupService(identity));

            //en second argument
            var httpclientaccount = new HttpClientAccount(new HttpClient(), _container);
            // Each HTTP client gets its own HttpClient and a reference to the container. It is
            // registered before SharedAuthService, which receives this service object rather than
            // the container.
            _container.RegisterInstance<IHttpClientAccount>(httpclientaccount);
            //apres IHttpClientAccount
            _container.RegisterInstance<Domain.Services.ISharedAuthService>(new SharedAuthService(this));

            //autres
            await identity.TryFirstConnectionWithoutCallbackAsync();
        }
        
        /// <summary>
        /// Looks for the per-user database in the user's Documents folder.
        /// </summary>
        private bool DbFileExistForUserId(string userId)
        {
            // Any exception from resolving the folder or checking the file counts as "not found"
            // rather than propagating.
            try
            {
                // The file name embeds the user id, so each user gets a separate database, e.g.
                // user id "42" gives "MELDAZA-v5-42.db".
                var database_name = "MELDAZA-v5-" + userId + ".db";
                var uwp_database_path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), database_name);

                if (File.Exists(uwp_database_path))
                    return true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Restores a signed-in session without user input. It continues only when the auth service
        /// exists, the app is ready and connected, tokens are stored, the access token yields a
        /// user id, and a database file exists for that id. Every other case returns false,
        /// including when AppDbStore is already registered, so a second call after a success also
        /// gives false.
        /// </summary>
        public async Task<bool> RegisterServicesIfAuthentificated()
        {
            if (!_container.IsRegistered<Domain.Services.ISharedAuthService>())
                return false;

            var shardauth = _container.Resolve<Domain.Services.ISharedAuthService>();
            if (shardauth.IsAppReadyAndConnected())
            {

                var tokens = shardauth.GetAuthSecureTokenStored();
                // No stored tokens means no previous sign-in to restore.
                if (tokens == null)
                    return false;


                string userid = shardauth.GetUserIdFromToken(tokens.accesstoken);
                if (userid == null)
                    return false;

                // The existence check uses the id read from the token, while the name built below
                // uses the account client's UserID after the tokens are restored.
                if (!DbFileExistForUserId(userid))
                    return false;

                // The cast requires the registered auth service to be the concrete
                // SharedAuthService; any other implementation throws InvalidCastException here.
                if (((SharedAuthService)shardauth).RestoreTokensIfAuthenticated())
                {
                    var httpclientaccount = _container.Resolve<IHttpClientAccount>();
                    // Follows the same naming rule as DbFileExistForUserId, but only the bare file
                    // name, without the Documents path, is passed on to AppDbStore.
                    var database_name = "MELDAZA-v5-" + httpclientaccount.UserID + ".db";

                    // Keeps the database and its dependent services from being registered twice.
                    if (!_container.IsRegistered<AppDbStore>())
                        return await RegisterServicesAfterAuthentification(httpclientaccount.UserName, database_name);
                }
            }
            return false;
        }

        /// <summary>
        /// Synchronous counterpart for a receiver. It makes the same auth-service and token-restore
        /// checks, but skips the stored-token, user-id and database-file checks, and registers only
        /// the database and local notifications.
        /// </summary>
        public bool RegisterServicesForReceiver()
        {
            if (!_container.IsRegistered<Domain.Services.ISharedAuthService>())
                return false;

            var shardauth = _container.Resolve<Domain.Services.ISharedAuthService>();
            if (shardauth.IsAppReadyAndConnected())
            {
                if (((SharedAuthService)shardauth).RestoreTokensIfAuthenticated())
                {
                    var httpclientaccount = _container.Resolve<IHttpClientAccount>();
                    var database_name = "MELDAZA-v5-" + httpclientaccount.UserID + ".db";

                    if (!_container.IsRegistered<AppDbStore>())
                        return this.RegisterServicesForReceiver(httpclientaccount.UserName, database_name);
                }
            }
            return false;
        }

        /// <summary>
        /// Blocks on InitializeAsync and discards its result, so the store is returned whether or
        /// not initialization reported success.
        /// </summary>
        private static AppDbStore GetDbStore(string dbPath)
        {
            var dbStore = new AppDbStore(dbPath);
            _ = dbStore.InitializeAsync().Result;
            return dbStore;
        }

        /// <summary>
        /// Validates the account client against the given user name, opens the database at
        /// cDatafilepath, and registers every service that needs the database or the signed-in
        /// client. The method contains no await, so it runs to completion on the caller's thread,
        /// and the returned task is already finished.
        /// </summary>
        public async Task<bool> RegisterServicesAfterAuthentification(string username, string cDatafilepath)
        {
            if (!_container.IsRegistered<IHttpClientAccount>())
                return false;

            var httpclient = _container.Resolve<IHttpClientAccount>();
            if (string.IsNullOrEmpty(httpclient.UserName) || string.IsNullOrEmpty(username))
                return false;

            // Only the argument is lowercased. For example, username "Alice" becomes "alice" and
            // passes only if the client's UserName is exactly "alice"; a stored "Alice" fails.
            if (httpclient.UserName.CompareTo(username.ToLower()) != 0)
                return false;

            // The database and services below are tied to this id, so an account client without
            // one stops here.
            if (string.IsNullOrEmpty(httpclient.UserID))
                return false;

            var db = new AppDbStore(cDatafilepath);
            // Blocks on initialization. A false result returns before anything is registered, so a
            // failed open leaves the container unchanged.
            if (!db.InitializeAsync().Result)
                return false;

           
            _container.RegisterInstance(db);
            // Resolving right after registering returns the instance just registered, so the
            // services below use the container's own copy.
            db = _container.Resolve<AppDbStore>();


            // Only this registration passes IfAlreadyRegistered.Replace; the others fall back on
            // the container's default handling of an existing registration.
            _container.RegisterInstance<IUserContactService>(new UserContactService(httpclient), IfAlreadyRegistered.Replace);
            _container.RegisterInstance<IBlobContactService>(new BlobContactService(httpclient));

            // These services receive only the database; the ones from LocalNotificationService
            // onward, apart from the blob-token services, also receive the account client.
            _container.RegisterInstance<IContactService>(new ContactService(db));
            _container.RegisterInstance<IFileSyncOperationService>(new FileSyncOperationService(db));
            _container.RegisterInstance<ISettingService>(new SettingService(db));

            _container.RegisterInstance<ISearchQueryService>(new SearchQueryService(db));

           

            //USER AFTER AUTHENTIFICATION
            _container.RegisterInstance<ILocalNotificationService>(new LocalNotificationService(db));

            _container.RegisterInstance<IAgendaService>(new AgendaService(db, httpclient));
            _container.RegisterInstance<IAlertService>(new AlertService(db, httpclient));
            _container.RegisterInstance<IAppointmentService>(new AppointmentService(db, httpclient));
            _container.RegisterInstance<ICalendarPageService>(new CalendarPageService(db, httpclient));
            _container.RegisterInstance<ICardFolderService>(new CardFolderService(db, httpclient));
            _container.RegisterInstance<ICardPageService>(new CardPageService(db, httpclient));
            _container.RegisterInstance<ICardService>(new CardService(db, httpclient));
            _container.RegisterInstance<IDeviceSettingService>(new DeviceSettingService(db, httpclient));
            _container.RegisterInstance<IFlashCardFolderService>(new FlashCardFolderService(db, httpclient));
            _container.RegisterInstance<IFlashCardPageService>(new FlashCardPageService(db, httpclient));
            _container.RegisterInstance<IFlashCardService>(new FlashCardService(db, httpclient));
            _container.RegisterInstance<IGlobalNotificationService>(new GlobalNotificationService(db, httpclient));
            _container.RegisterInstance<IMemoPageService>(new MemoPageService(db, httpclient));
            _container.RegisterInstance<INoteEventService>(new NoteEventService(db, httpclient));
            _container.RegisterInstance<INotificationService>(new NotificationService(db, httpclient));
            _container.RegisterInstance<INoteService>(new NoteService(db, httpclient));
            _container.RegisterInstance<INotePageService>(new NotePageService(db, httpclient));
            _container.RegisterInstance<INoteFolderService>(new NoteFolderService(db, httpclient));
            _container.RegisterInstance<IOCRPageService>(new OCRPageService(db, httpclient));
            _container.RegisterInstance<ISharingDocumentService>(new SharingDocumentService(db, httpclient));

            // The blob-token services receive only the account client, with no database.
            _container.RegisterInstance<IBlobCorpusTokenService>(new BlobCorpusTokenService(httpclient));
            _container.RegisterInstance<IBlobImageTokenService>(new BlobImageTokenService(httpclient));
            _container.RegisterInstance<IBlobLayerTokenService>(new BlobLayerTokenService(httpclient));
            _container.RegisterInstance<IBlobModelTokenService>(new BlobModelTokenService(httpclient));
            _container.RegisterInstance<IBlobPictureTokenService>(new BlobPictureTokenService(httpclient));
            _container.RegisterInstance<IBlobThumbnailTokenService>(new BlobThumbnailTokenService(httpclient));
            _container.RegisterInstance<IBlobSharingZipTokenService>(new BlobSharingZipTokenService(httpclient));

            // These shared services receive the whole container instead of individual
            // dependencies. They are built only after the database, data and blob-token services
            // are already in it.
            _container.RegisterInstance<Domain.Services.ISharedLocalImageService>(new SharedLocalImageService(_container));
            _container.RegisterInstance<Domain.Services.ISharedNotesService>(new SharedNotesService(_container));
            _container.RegisterInstance<Domain.Services.ISharedCardsService>(new SharedCardsService(_container));
            _container.RegisterInstance<Domain.Services.ISharedTrashService>(new SharedTrashService(_container));
            _container.RegisterInstance<Domain.Services.ISharedFlashCardsService>(new SharedFlashCardsService(_container));
            _container.RegisterInstance<Domain.Services.ISharedMemoService>(new SharedMemoService(_container));
            _container.RegisterInstance<Domain.Services.ISharedSynchronisationService>(new SharedSynchronisationService(_container));
            _container.RegisterInstance<Domain.Services.ISharedReminderService>(new SharedReminderService(_container));
            _container.RegisterInstance<ISettingsPlatformService>(new Platform.SettingsPlatformService(_container));

            _container.RegisterInstance<Domain.Services.ISharedUserProfileService>(new SharedUserProfileService(_container, httpclient));
            _container.RegisterInstance<Domain.Services.ISharedTranslationService>(new SharedTranslationService(_container));

            _container.RegisterInstance<IScanPagesPlatformService>(new Platform.ScanPagesPlatformService(_container, httpclient));

            _container.RegisterInstance<Domain.Services.ISharedMainPageService>(new SharedMainPageService(_container));
            _container.RegisterInstance<Domain.Services.ISharedBackupEmailService>(new SharedBackupEmailService(_container));
            _container.RegisterInstance<Domain.Services.ISharedSharingToContactService>(new SharedSharingToContactService(_container));
            _container.RegisterInstance<Domain.Services.ISharedCalendarPagesService>(new SharedCalendarPagesService(_container));
            _container.RegisterInstance<Domain.Services.ISharedCalendarEventService>(new SharedCalendarEventService(_container));
            _container.RegisterInstance<Domain.Services.ISharedNoteAndCardRevisionService>(new SharedNoteAndCardRevisionService(_container));
            _container.RegisterInstance<Domain.Services.ISharedNotificationCenterService>(new SharedNotificationCenterService(_container));
            _container.RegisterInstance<Domain.Services.ISharedSearchService>(new SharedSearchService(_container));
            _container.RegisterInstance<Domain.Services.ISharedSharingPDFService>(new SharedSharingPDFService(_container));
            _container.RegisterInstance<Domain.Services.ISharedFlashCardRevisionService>(new SharedFlashCardRevisionService(_container));

            // IAppFormsViewHandler is never registered in this class, so it must already be in the
            // container; otherwise Resolve throws.
            var formsservice = _container.Resolve<IAppFormsViewHandler>();
            // Task.Run moves the async work to the thread pool, so its awaits do not resume on the
            // caller's context. GetResult then blocks until the work finishes and rethrows any
            // exception it raised.
            _ = Task
                .Run(async () => await formsservice.FinalizeAfterAuthentification(default(CancellationToken)))
                .ConfigureAwait(false).GetAwaiter().GetResult();

            // Settings and device setup runs only while the client is connected.
            if (!httpclient.IsDisconnected)
            {
                var sharedUserProfileService = _container.Resolve<Domain.Services.ISharedUserProfileService>();
                _ = Task
                .Run(async () => await sharedUserProfileService.InitSettingsPlateformAndDeviceAsyncs())
                .ConfigureAwait(false).GetAwaiter().GetResult();
            }

            // A false result does not mean nothing was registered. When the client is
            // disconnected, every service above stays registered, and a later
            // RegisterServicesIfAuthentificated returns false because AppDbStore already exists.
            return !httpclient.IsDisconnected;

        }

        /// <summary>
        /// Applies the same user-name and user-id checks as RegisterServicesAfterAuthentification,
        /// but registers only the database and the local notification service. It returns true once
        /// both are registered.
        /// </summary>
        public bool RegisterServicesForReceiver(string username, string cDatafilepath)
        {
            if (!_container.IsRegistered<IHttpClientAccount>())
                return false;

            var httpclient = _container.Resolve<IHttpClientAccount>();
            if (string.IsNullOrEmpty(httpclient.UserName) || string.IsNullOrEmpty(username))
                return false;

            if (httpclient.UserName.CompareTo(username.ToLower()) != 0)
                return false;

            if (string.IsNullOrEmpty(httpclient.UserID))
                return false;

            var db = new AppDbStore(cDatafilepath);
            // A database that fails to initialize returns false before anything is registered.
            if (!db.InitializeAsync().Result)
                return false;

            _container.RegisterInstance(db);
            _container.RegisterInstance<ILocalNotificationService>(new LocalNotificationService(db));

            return true;


        }

        /// <summary>
        /// Removes what RegisterServicesAfterAuthentification added, roughly in reverse order: the
        /// shared feature services first, then the blob-token, data and contact services. The
        /// identity and account clients and the auth service stay registered, so
        /// RegisterServicesIfAuthentificated can set the session up again. It always returns true.
        /// </summary>
        public bool UnRegisterServicesAfterDisconnected()
        {
            _container.Unregister<Domain.Services.ISharedFlashCardRevisionService>();
            _container.Unregister<Domain.Services.ISharedSharingPDFService>();
            _container.Unregister<Domain.Services.ISharedSearchService>();
            _container.Unregister<Domain.Services.ISharedNotificationCenterService>();
            _container.Unregister<Domain.Services.ISharedNoteAndCardRevisionService>();
            _container.Unregister<Domain.Services.ISharedCalendarEventService>();
            _container.Unregister<Domain.Services.ISharedCalendarPagesService>();
            _container.Unregister<Domain.Services.ISharedBackupEmailService>();
            _container.Unregister<Domain.Services.ISharedSharingToContactService>();
            _container.Unregister<Domain.Services.ISharedMainPageService>();

            _container.Unregister<Domain.Services.ISharedTranslationService>();
            _container.Unregister<Domain.Services.ISharedUserProfileService>();

            _container.Unregister<Domain.Plateform.IScanPagesPlatformService>();
            _container.Unregister<ISettingsPlatformService>();

            _container.Unregister<Domain.Services.ISharedReminderService>();
            _container.Unregister<Domain.Services.ISharedSynchronisationService>();

            _container.Unregister<Domain.Services.ISharedNotesService>();
            _container.Unregister<Domain.Services.ISharedCardsService>();
            _container.Unregister<Domain.Services.ISharedFlashCardsService>();
            _container.Unregister<Domain.Services.ISharedTrashService>();
            _container.Unregister<Domain.Services.ISharedMemoService>();

            _container.Unregister<IBlobCorpusTokenService>();
            _container.Unregister<IBlobImageTokenService>();
            _container.Unregister<IBlobLayerTokenService>();
            _container.Unregister<IBlobModelTokenService>();
            _container.Unregister<IBlobPictureTokenService>();
            _container.Unregister<IBlobThumbnailTokenService>();
            _container.Unregister<IBlobSharingZipTokenService>();

            _container.Unregister<Domain.Services.ISharedLocalImageService>();
            _container.Unregister<IOCRPageService>();
            _container.Unregister<ISharingDocumentService>();

            _container.Unregister<INoteService>();
            _container.Unregister<INotePageService>();
            _container.Unregister<INoteFolderService>();
       
            _container.Unregister<IGlobalNotificationService>();
            _container.Unregister<IMemoPageService>();
            _container.Unregister<INoteEventService>();
            _container.Unregister<INotificationService>();

            _container.Unregister<IDeviceSettingService>();
            _container.Unregister<IFlashCardFolderService>();
            _container.Unregister<IFlashCardService>();
            _container.Unregister<IFlashCardPageService>();
            _container.Unregister<ICardFolderService>();
            _container.Unregister<ICardPageService>();
            _container.Unregister<ICardService>();

            _container.Unregister<IAgendaService>();
            _container.Unregister<IAlertService>();
            _container.Unregister<IAppointmentService>();
            _container.Unregister<ICalendarPageService>();

            _container.Unregister<ILocalNotificationService>();

            _container.Unregister<ISearchQueryService>();

            _container.Unregister<ISettingService>();
            _container.Unregister<IContactService>();
            _container.Unregister<IFileSyncOperationService>();

            _container.Unregister<IUserContactService>();
            _container.Unregister<IBlobContactService>();

            // Removed last, after every service that was built with this database instance.
            _container.Unregister<AppDbStore>();

            return true;
        }

        /// <summary>
        /// Removes the two HTTP clients and the services built on the identity client, all
        /// registered by RegisterServicesBeforeAuthentification; the auth service registered there
        /// is not removed. It always returns true.
        /// </summary>
        public bool UnRegisterServicesReceiver()
        {
            _container.Unregister<IHttpClientIdentity>();
            _container.Unregister<IUserAccountService>();
            _container.Unregister<IUserBackupService>();

            _container.Unregister<IHttpClientAccount>();
            return true;
        }

        /// <summary>
        /// Disposes the static container, so every other instance's PlatformContainer then refers
        /// to that same disposed container.
        /// </summary>
        public void Dispose()
        {
            if (_container != null)
                _container.Dispose();
        }

    }
}

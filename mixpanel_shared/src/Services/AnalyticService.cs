/*
 * Sends app analytics to Mixpanel: most public Track methods build a payload model and hand it to
 * a shared send path, usually the fire-and-forget _TrackEvent. Before every send the distinct id
 * is fetched again from the mobile platform handler and stored in _distinctId, and the payload's
 * Time is stamped with the current UTC time. TrackProfile, TrackConnectAccount and TrackOneSignal
 * write people properties with PeopleSetAsync instead, and TrackConnectAccount also links the
 * anonymous id to the user id through an $identify event. Send failures are caught and discarded,
 * and no public method returns a task, so callers cannot observe completion or errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mixpanel;
using mixpanel_shared.Domain.Models;
using mixpanel_shared.Domain.Services;
using mobile_handler.Domain.Platform.Handlers;

namespace mixpanel_shared.Services
{
    /// <summary>
    /// One instance owns one client and one distinct id field, and every send path writes that
    /// field before it reads it.
    /// </summary>
    public class AnalyticService : IAnalyticService
    {

        /// <summary>
        /// Created once in the constructor and reused by every send, event or people call alike.
        /// </summary>
        private readonly IMixpanelClient _mixpanel;
        /// <summary>
        /// Source of the distinct id and of device details (platform, model, OS version, app
        /// version) used in several payloads.
        /// </summary>
        private readonly IMobilePlatformHandler _mobilePlatformHandler;
        /// <summary>
        /// Last distinct id fetched; each send path overwrites it from the platform handler just
        /// before use, so its value only matters inside that path.
        /// </summary>
        private string _distinctId;

        /// <summary>
        /// Only the platform handler is injected; the client is constructed here rather than passed
        /// in, so it cannot be replaced from outside.
        /// </summary>
        public AnalyticService(IMobilePlatformHandler mobilePlatformHandler) {

            _mixpanel = new MixpanelClient("YOUR_MIXPANEL_PROJECT_TOKEN");

            _mobilePlatformHandler = mobilePlatformHandler;

        }

        /// <summary>
        /// Links the anonymous distinct id (as $anon_id) to the signed-in user id (as
        /// $identified_id). The parameter shadows the field of the same name, so the value passed
        /// by the caller is what gets sent. Any exception is swallowed, so a failed link goes
        /// unnoticed by TrackConnectAccount.
        /// </summary>
        private async Task _TrackIdentifyAsync(string _distinctId, string userId) {

            try
            {
                // Both ids must be non-empty; for example a userId of "" skips the call entirely
                // and nothing is sent.
                if(!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(_distinctId))
                {
                    // Uses an ordinary TrackAsync with the special $identify event name, with both
                    // ids carried in the properties dictionary.
                    await _mixpanel.TrackAsync("$identify", _distinctId,
                        new Dictionary<string, object>
                        {
                            {"$identified_id", userId},
                            {"$anon_id", _distinctId}
                        }
                    );
                }
                    
               
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Turns the numeric choices from the profile options page into labels, writes them as
        /// people properties, then awaits a bare profile_options event, all on one thread-pool task
        /// that the caller does not wait for.
        /// </summary>
        public void TrackProfile(int profile, int ageprofile, int proprofile)
        {

            Task.Run(async () =>
            {

                // track profile from profile option page
                try
                {

                    // get distinctId from the platform handler
                    _distinctId = await _mobilePlatformHandler.GetMixPanelDistinctId();

                    // define a string UserProfile 
                    string _strUserProfile = "Unknown";

                    // Codes other than 1 and 2 leave Unknown; the checks are independent but their
                    // values are exclusive, so at most one matches.
                    if (profile == 1) _strUserProfile = "Student";
                    if (profile == 2) _strUserProfile = "Business";

                    // define string AgeProfile
                    string _strAgeProfile = "Unknown";

                    // The age label is read only for profile 1; for example profile 2 with
                    // ageprofile 3 still yields Unknown for age.
                    if (profile == 1)
                    {

                        if (ageprofile == 1) _strAgeProfile = "Under 14 years";
                        if (ageprofile == 2) _strAgeProfile = "Between 14 and 16 years";
                        if (ageprofile == 3) _strAgeProfile = "Over 16 years";
                    }

                    // define string ProPProfile
                    string _strProPProfile = "Unknown";

                    // The job label is read only for profile 2; for example profile 2 with
                    // proprofile 1 gives Business and Teacher, with age left Unknown, while
                    // profile 3 leaves all three labels Unknown.
                    if (profile == 2)
                    {

                        if (proprofile == 1) _strProPProfile = "Teacher";
                        if (proprofile == 2) _strProPProfile = "Professional";
                        if (proprofile == 3) _strProPProfile = "Other";

                    }

                    // create and populate OptionProfile 
                    var msgProfile = new OptionProfile
                    {
                        UserProfile = _strUserProfile,
                        UserProfileAge = _strAgeProfile,
                        UserProfileJob = _strProPProfile

                    };

                    // Awaited before the event; if it throws, the catch also skips the
                    // profile_options event.
                    await _mixpanel.PeopleSetAsync(_distinctId, msgProfile);

                    // track to the event 'profile_options'
                    await _TrackEventAsync("profile_options", new Domain.Models.Base.BaseEvent());

                   
                }
                catch (Exception ex)
                {
                }
            
            });
            
        }

        /// <summary>
        /// provider is sent as given here, whereas TrackConnectAccount upper-cases it before
        /// storing it.
        /// </summary>
        public void TrackSignUpStart(string provider)
        {
            var msgEvent = new SignUpProviderEvent
            {
                AuthProvider = provider
            };

            _TrackEvent("signup_start", msgEvent);


        }

        /// <summary>
        /// Queued on its own task like signup_start, so nothing orders the two sends relative to
        /// each other.
        /// </summary>
        public void TrackSignUpComplete(string provider)
        {
            var msgEvent = new SignUpProviderEvent
            {
                AuthProvider = provider
            };

            _TrackEvent("signup_complete", msgEvent);

        }

        /// <summary>
        /// Runs three awaited steps in order on a background task: write device, provider and email
        /// details as people properties on the current distinct id, link that id to userId with
        /// $identify, then send connect_account. Any failure, such as a null email or provider
        /// throwing on Split or ToUpper, ends the task silently and skips the remaining steps.
        /// </summary>
        public void TrackConnectAccount(string userId, string email, string provider)
        {

            // track to the people 

            Task.Run(async () =>
            {

                // track user information to the people parameters
                try
                {

                    // get distinctId from the platform handler
                    _distinctId = await _mobilePlatformHandler.GetMixPanelDistinctId();

                    // get mobile plateform
                    var device = await _mobilePlatformHandler.GetMobileVersion();

                    // split the email to get the username
                    string[] names = email.Split('@');

                    // create connected msgProfile
                    var msgProfile = new LoginProfile
                    {
                        MobilePlatform = device.AppPlateform,
                        MobileModel = device.AppModel,
                        OSVersion = device.AppOsVersion,
                        AppVersion = device.AppVersion,

                        AuthProvider = provider.ToUpper(),
                        Email = email,
                        Name = names[0]

                    };

                    // Profile is written against the anonymous distinct id before $identify links
                    // it to userId; the provider is upper-cased, so abc becomes ABC. Split gives
                    // the text before the first '@', and an email without '@' is used whole as
                    // Name.
                    await _mixpanel.PeopleSetAsync(_distinctId, msgProfile);


                    // track userId to people
                    await _TrackIdentifyAsync(_distinctId, userId);

                    // track to the event 'connect_account'
                    await _TrackEventAsync("connect_account", new Domain.Models.Base.BaseEvent());



                    return;
                }
                catch (Exception ex)
                {
                }

            });

        }


        /// <summary>
        /// Reports an account deletion with device details, the email and the name part before '@';
        /// unlike TrackConnectAccount it writes no people properties.
        /// </summary>
        public void TrackDeleteAccount(string email)
        {
            try
            {

                // Device lookup and payload building happen on this task; the send itself is
                // queued onto another task by _TrackEvent.
                Task.Run(async () =>
                {

                // get mobile plateform
                var device = await _mobilePlatformHandler.GetMobileVersion();

                // split the email to get the username
                string[] names = email.Split('@');

                // create connected msgEvent
                var msgEvent = new DeleteAccountEvent
                {
                    MobilePlaform = device.AppPlateform,
                    MobileModel = device.AppModel,
                    OSVersion = device.AppOsVersion,
                    AppVersion = device.AppVersion,

                    Email = email,
                    Name = names[0]

                };

                // track payload
                _TrackEvent("delete_account", msgEvent);
                    return;
                });
            }
            catch (Exception ex)
            {
            }


        }

        /// <summary>
        /// Copies the five flags one-to-one; each Filling-named argument feeds the Filing-named
        /// property, and flashCardFillingEnabled feeds FlahscardFilingEnabled.
        /// </summary>
        public void TrackAccountPreferenceChange(bool syncCalendarEnabled, bool remindMeToScanEnabled, bool noteFillingEnabled, bool indexCardFillingEnabled, bool flashCardFillingEnabled)
        {
            var msgEvent = new AccountPreferenceChangeEvent
            {
                SyncCalendarEnabled = syncCalendarEnabled,
                RemindMeToScanEnabled = remindMeToScanEnabled,
                NoteFilingEnabled = noteFillingEnabled,
                IndexCardFilingEnabled = indexCardFillingEnabled,
                FlahscardFilingEnabled = flashCardFillingEnabled
            };

            _TrackEvent("account_prefrence_change", msgEvent);

        }

        /// <summary>
        /// timeBeforeReminder is forwarded as-is, with no range check or unit conversion here.
        /// </summary>
        public void TrackOptionReminderChange(bool reminderEnabled,bool soundAlertsEnabled,int timeBeforeReminder)
        {
            var msgEvent = new ReminderOptionChangeEvent
            {
                RemindersEnabled = reminderEnabled,
                SoundAlertsEnabled = soundAlertsEnabled,
                TimeBeforeReminder = timeBeforeReminder
            };

            _TrackEvent("reminder_option_change", msgEvent);

        }

        /// <summary>
        /// remainingUpload is not validated, so zero or negative counts are sent as given.
        /// </summary>
        public void TrackUploadSynchronisation(int remainingUpload)
        {

            var msgEvent = new UploadSynchronisationEvent
            {
                RemainingUpload = remainingUpload
            };

            _TrackEvent("upload_synchronisation", msgEvent);

        }

        /// <summary>
        /// Bare BaseEvent, so the event carries only the Time stamped at send.
        /// </summary>
        public void TrackLogout()
        {
            _TrackEvent("logout", new Domain.Models.Base.BaseEvent());
        }

        /// <summary>
        /// Awaitable send for background work that must finish sending before it goes on, used by
        /// TrackProfile, TrackConnectAccount and TrackAppStart. Exceptions are caught here, so the
        /// awaiting caller always completes normally.
        /// </summary>
        private async Task _TrackEventAsync(string eventname, Domain.Models.Base.BaseEvent msgEvent)
        {
            try
            {
                // An empty event name or null payload sends nothing and leaves _distinctId
                // unchanged.
                if (!string.IsNullOrEmpty(eventname) && msgEvent != null)
                {

                    // get distinctId from the platform handler
                    _distinctId = await _mobilePlatformHandler.GetMixPanelDistinctId();

                    // Update Event Time
                    msgEvent.Time = DateTime.UtcNow;

                    // Time was stamped after the distinct id lookup, so it records when the send
                    // began and overwrites any value the caller set.
                    await _mixpanel.TrackAsync(eventname, _distinctId, msgEvent);
                }
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Fire-and-forget counterpart of _TrackEventAsync used by most public methods: the same
        /// checks, id refresh, time stamp and send run on a thread-pool task that nobody awaits, so
        /// the method returns before anything is sent and calls made one after another may be
        /// delivered in any order.
        /// </summary>
        private void _TrackEvent(string eventname, Domain.Models.Base.BaseEvent msgEvent)
        {

            Task.Run(async () =>
            {
                try
                {
                    // For example _TrackEvent("", payload) or a null payload queues a task that
                    // does nothing.
                    if (!string.IsNullOrEmpty(eventname) && msgEvent != null)
                    {

                        // get distinctId from the platform handler
                        _distinctId = await _mobilePlatformHandler.GetMixPanelDistinctId();

                        // Update Time
                        msgEvent.Time = DateTime.UtcNow;

                        // Time was set on the background thread, so it reflects when the task ran,
                        // not when the public method was called.
                        await _mixpanel.TrackAsync(eventname, _distinctId, msgEvent);
                    }
                }
                catch (Exception ex)
                {
                }
            });



        }

        /// <summary>
        /// Reads device details and sends app_start within one background task, awaiting
        /// _TrackEventAsync so the lookup, payload build and send happen in sequence; connected
        /// becomes the Connected flag.
        /// </summary>
        public void TrackAppStart(bool connected)
        {

            Task.Run(async () =>
            {
                try
                {
                    var device = await _mobilePlatformHandler.GetMobileVersion();

                    var msgEvent = new ApptSartEvent
                    {
                        MobilePlatform = device.AppPlateform,
                        MobileModel = device.AppModel,
                        OSVersion = device.AppOsVersion,
                        AppVersion = device.AppVersion,

                        Connected = connected,
                    };

                    await _TrackEventAsync("app_start", msgEvent);
                }
                catch (Exception ex)
                {
                }
            });



        }

        public void TrackScanViewOpen()
        {

            _TrackEvent("scan_view_open", new Domain.Models.Base.BaseEvent());
        }

        /// <summary>
        /// nbOfPage is forwarded unvalidated into NbOfPages alongside the product type.
        /// </summary>
        public void TrackScanComplete(string producttype, int nbOfPage)
        {

            var msgEvent = new ScanCompleteEvent
            {
                ProductType = producttype,
                NbOfPages = nbOfPage
            };

            _TrackEvent("scan_complete", msgEvent);

        }

        /// <summary>
        /// No check on productype; an empty or null value still produces a queued folder_open
        /// event.
        /// </summary>
        public void TrackOpenFolderEvent(string productype)
        {
            var msgEvent = new FolderOpenEvent
            {
                ProductType = productype,
            };

            _TrackEvent("folder_open", msgEvent);

        }

        public void TrackDashboardActive(string productype)
        {
            var msgEvent = new DashboardActiveEvent
            {
                ProductType = productype,
            };

            _TrackEvent("dashboard_active", msgEvent);
        }

        /// <summary>
        /// The payload carries only the Menu flag and the Time set at send.
        /// </summary>
        public void TrackStudyChart(bool menu)
        {

            var msgEvent = new StudyChartOpenEvent
            {
                Menu = menu
            };

            _TrackEvent("study_chart_open", msgEvent);
        }

        public void TrackPageEdit(bool isnote)
        {

            var msgEvent = new PageEditEvent
            {
                IsNote = isnote
            };

            _TrackEvent("page_edit", msgEvent);
        }

        public void TrackNotificationCenterOpenView()
        {

            _TrackEvent("notificationcenter_view_open", new Domain.Models.Base.BaseEvent());
        }

        public void TrackCalendarViewOpen()
        {
            _TrackEvent("calendar_view_open", new Domain.Models.Base.BaseEvent());
        }

        public void TrackCalendarDayViewOpen()
        {
            _TrackEvent("calendar_day_open", new Domain.Models.Base.BaseEvent());
        }

        public void TrackSearchViewOpen()
        {
            _TrackEvent("search_view_open", new Domain.Models.Base.BaseEvent());
        }

        public void TrackProfileViewOpen()
        {
            _TrackEvent("profile_view_open", new Domain.Models.Base.BaseEvent());
        }

        public void TrackHomeViewOpen()
        {
            _TrackEvent("home_view_open", new Domain.Models.Base.BaseEvent());
        }


        /// <summary>
        /// count becomes NbOfItemFound; a search with zero results is still tracked.
        /// </summary>
        public void TrackSearchQueryComplete(int count)
        {
            var msgEvent = new SearchQueryCompleteEvent
            {
                NbOfItemFound = count
            };

            _TrackEvent("search_query_complete", msgEvent);



        }

        public void TrackSearchQueryItemOpen(string producttype)
        {
            var msgEvent = new SearchQueryItemOpenEvent
            {
                ProductType = producttype
            };

            _TrackEvent("search_query_item_open", msgEvent);
        }

        public void TrackCategoryFilter(string category)
        {
            var msgEvent = new CategoryFilterEvent
            {
                CategoryName = category
            };

            _TrackEvent("category_filter", msgEvent);

        }

        /// <summary>
        /// rootfolder is recorded under the HomeView property name.
        /// </summary>
        public void TrackFolderCreate(string producttype,bool rootfolder)
        {
            var msgEvent = new FolderCreateEvent
            {
                ProductType = producttype,
                HomeView = rootfolder
            };

            _TrackEvent("folder_create", msgEvent);
        }

        public void TrackFolderRename(string producttype)
        {
            var msgEvent = new FolderRenameEvent
            {
                ProductType = producttype
            };

            _TrackEvent("folder_rename", msgEvent);
        }

        public void TrackItemMenuOpen(string producttype)
        {
            var msgEvent = new ItemOptionsMenu
            {
                ProductType = producttype
            };

            _TrackEvent("item_options_menu", msgEvent);

        }

        public void TrackItemOpen(string producttype)
        {
            var msgEvent = new ItemOpen
            {
                ProductType = producttype
            };

            _TrackEvent("item_open", msgEvent);

        }

        public void TrackItemMove(string producttype)
        {
            var msgEvent = new ItemOpen
            {
                ProductType = producttype
            };

            _TrackEvent("item_move", msgEvent);


        }

        public void TrackItemRename(string producttype)
        {
            var msgEvent = new ItemRenameEvent
            {
                ProductType = producttype
            };

            _TrackEvent("item_rename", msgEvent);

        }

        /// <summary>
        /// Sends the deleted item's category and title under the item_delete name.
        /// </summary>
        public void TrackDeletedItem(string category, string title)
        {
            var msgEvent = new ItemDeleteEvent
            {
                Category = category,
                Title = title
            };

            _TrackEvent("item_delete", msgEvent);
        }

        /// <summary>
        /// Bare BaseEvent; study_reminder_add is a separate event from reminder_add, which carries
        /// a notification type.
        /// </summary>
        public void TrackReminderStudy()
        {
            _TrackEvent("study_reminder_add", new Domain.Models.Base.BaseEvent());

        }

        public void TrackReminderAdd(string notificationtype)
        {
            var msgEvent = new ReminderAddEvent
            {
                NotificationType = notificationtype
            };

            _TrackEvent("reminder_add", msgEvent);

        }

        public void TrackNotificationTap(string notificationtype)
        {
            var msgEvent = new NotificationTapEvent
            {
                NotificationType = notificationtype
            };

            _TrackEvent("notification_tap", msgEvent);

        }

        public void TrackPictureChange(bool avatar)
        {
            var msgEvent = new PictureChangeEvent
            {
                Avatar = avatar
            };

            _TrackEvent("picture_change", msgEvent);

        }

        public void TrackItemStatusChange(bool note, bool indexcard)
        {
            var msgEvent = new ItemStatusChangeEvent
            {
                Note = note,
                IndexCard = indexcard
            };

            _TrackEvent("item_status_change", msgEvent);


        }

        /// <summary>
        /// score is forwarded without a range check, and continuequiz becomes the Continue flag.
        /// </summary>
        public void TrackQuizLaunch(bool continuequiz, int score)
        {
            var msgEvent = new QuizLaunchEvent
            {
                Continue = continuequiz,
                Score = score
            };

            _TrackEvent("quiz_launch", msgEvent);

        }

        public void TrackQuizComplete()
        {

            // Bare BaseEvent, so no score is sent on completion, unlike quiz_launch.
            _TrackEvent("quiz_complete", new Domain.Models.Base.BaseEvent());

        }

        public void TrackStudyLaunch(bool continuestudy, int score)
        {
            var msgEvent = new StudyLaunchEvent
            {
                Continue = continuestudy,
                Score = score
            };

            _TrackEvent("study_launch", msgEvent);


        }

        public void TrackStudyComplete()
        {

            _TrackEvent("study_complete", new Domain.Models.Base.BaseEvent());

        }


        public void TrackImageOrPageAdd(bool note, bool indexcard, bool image, int nbofpages)
        {
            var msgEvent = new ImageOrPageAddEvent
            {
                Note = note,
                IndexCard = indexcard,
                Image = image,
                NbOfPages = nbofpages
            };

            _TrackEvent("image_page_add", msgEvent);


        }

        /// <summary>
        /// Same two flags as TrackItemStatusChange, sent under the page_reorder name.
        /// </summary>
        public void TrackPageReorder(bool note, bool indexcard)
        {
            var msgEvent = new PageReorderEvent
            {
                Note = note,
                IndexCard = indexcard,
            };

            _TrackEvent("page_reorder", msgEvent);
        }

        /// <summary>
        /// The two format flags are independent, so both or neither may be true in the payload.
        /// </summary>
        public void TrackFileItemShare(string producttype, bool pdftype, bool jpegtype)
        {
            var msgEvent = new FileItemShareEvent
            {
                ProductType = producttype,
                PDFType = pdftype,
                JPEGType = jpegtype
            };

            _TrackEvent("file_item_share", msgEvent);



        }


        public void TrackInAppItemShare(string homeitemtype, int nbofcontact, int nbofpage)
        {
            var msgEvent = new InAppItemShareEvent
            {
                HomeItemType = homeitemtype,
                NbOfContact = nbofcontact,
                NbOfPage = nbofpage,
            };

            _TrackEvent("inapp_item_share", msgEvent);


        }

        public void TrackInvitationSend()
        {
            _TrackEvent("invitation_send", new Domain.Models.Base.BaseEvent());
        }

        public void TrackContactAdd(int nbofcontact)
        {

            var msgEvent = new ContactAddEvent
            {
                NbOfContact = nbofcontact,
            };

            _TrackEvent("contact_add", msgEvent);

        }


        public void TrackCalendarEventNoteAdd()
        {
            _TrackEvent("calendar_event_note_add", new Domain.Models.Base.BaseEvent());
        }


        /// <summary>
        /// Sent under the calendar_event_note_open name, pairing with calendar_event_note_add from
        /// TrackCalendarEventNoteAdd.
        /// </summary>
        public void TrackCalendarEventViewOpen(string eventtype)
        {

            var msgEvent = new CalendarEventOpen
            {
                EventType = eventtype,
            };

            _TrackEvent("calendar_event_note_open", msgEvent);
        }


        /// <summary>
        /// All six counts are copied one-to-one; zero counts are sent rather than omitted.
        /// </summary>
        public void TrackEventNoteAttach(int nbofnote, int nbofindexcard,int nbofflashcard,int nbofnotefolder,int nbofindexcardfolder,int nbofflashcardfolder)
        {

            var msgEvent = new EventNoteAttachEvent
            {
                NbOfNote = nbofnote,
                NbOfIndexCard = nbofindexcard,
                NbOfFlashcard = nbofflashcard,
                NbOfNoteFolder = nbofnotefolder,
                NbOfIndexCardFolder = nbofindexcardfolder,
                NbOfFlashcardFolder = nbofflashcardfolder,
            };

            _TrackEvent("event_note_attach", msgEvent);
        }

        public void TrackSortOptionChange(string sortoption)
        {
            var msgEvent = new SortOptionChangeEvent
            {
                SortOption = sortoption
            };

            _TrackEvent("sort_option_change", msgEvent);

        }

        /// <summary>
        /// Stores userId as the $onesignal_user_id people property on the current distinct id, on a
        /// background task. The distinct id is fetched even when userId is null or empty, but
        /// nothing is written in that case.
        /// </summary>
        public void TrackOneSignal(string userId)
        {

            Task.Run(async () =>
            {
                try
                {
                    // get distinctId from the platform handler
                    _distinctId = await _mobilePlatformHandler.GetMixPanelDistinctId();

                    if (!string.IsNullOrEmpty(userId))
                    {
                        // PeopleSetAsync takes a plain dictionary here, rather than a model class
                        // as in TrackProfile and TrackConnectAccount.
                        var done = await _mixpanel.PeopleSetAsync(_distinctId, new Dictionary<string, object>
                                    {
                                        {
                                            "$onesignal_user_id",userId
                                        }
                                        

                                    });
                    }
                }
                catch (Exception ex)
                {
                }
            });

        }

    }
}

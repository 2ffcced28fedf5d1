using http_shared.Domain.Services;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Remote;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Remote
{
    /// <summary>
    /// One table of the data API (v1): its change feed, its items, and add, update and delete,
    /// each answered with the server's change marker. The items come back as the local model
    /// (T), which is the table's DTO plus local-only fields.
    /// </summary>
    public class TableRemoteRepository<T> where T : class, IItemDTO
    {
        private readonly DataAPI _dataAPI;
        private readonly string _table;

        public TableRemoteRepository(string table, string baseUrl, IHttpClientAccount httpClientAccount)
        {
            // The table name becomes part of the request path for every call.
            _table = table;
            // Each repository builds its own data client from the account's token refresh, HTTP
            // client and policy.
            _dataAPI = new DataAPI(baseUrl, httpClientAccount.RefreshTokenOfApiAsync, httpClientAccount.IdentityHttpClient, httpClientAccount.HttpPolicyAsync);
        }

        public async Task<IEnumerable<T>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range)
        {
            // ConfigureAwait(false) lets the continuation run on any thread; callers must not rely
            // on coming back on their own context. The nullable arguments are passed on unchanged.
            return await _dataAPI.ListAsync<T>(_table, lastUpdate, milSeconds, index, range).ConfigureAwait(false);
        }

        public async Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range)
        {
            // A null answer gives null, not an empty list. ToList builds the LastUpdate objects
            // once rather than on every enumeration.
            return (await _dataAPI.LastOpsAsync(_table, lastUpdate, milSeconds, index, range).ConfigureAwait(false))?.Select(p => new LastUpdate(p)).ToList();
        }

        public async Task<T> GetItemAsync(string id)
        {
            return await _dataAPI.GetAsync<T>(_table, id).ConfigureAwait(false);
        }

        public async Task<LastUpdate> AddItemAsync(T item)
        {
            return ToLastUpdate(await _dataAPI.AddAsync(_table, item).ConfigureAwait(false));
        }

        public async Task<LastUpdate> UpdateItemAsync(T item)
        {
            return ToLastUpdate(await _dataAPI.UpdateAsync(_table, item).ConfigureAwait(false));
        }

        public async Task<LastUpdate> DeleteItemAsync(string id)
        {
            return ToLastUpdate(await _dataAPI.DeleteAsync(_table, id).ConfigureAwait(false));
        }

        /// <summary>
        /// A null DTO from the API gives null rather than an exception, for add, update and delete
        /// alike.
        /// </summary>
        private static LastUpdate ToLastUpdate(LastUpdateDTO dto)
        {
            return dto == null ? null : new LastUpdate(dto);
        }
    }

    /// <summary>
    /// The table name is nameof the model type, so renaming a model class changes the table
    /// requested from the server.
    /// </summary>
    public class AgendaRemoteRepository : TableRemoteRepository<Agenda>, IAgendaRemoteRepository
    {
        public AgendaRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(Agenda), baseUrl, httpClientAccount)
        {
        }
    }

    public class AlertRemoteRepository : TableRemoteRepository<Alert>, IAlertRemoteRepository
    {
        public AlertRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(Alert), baseUrl, httpClientAccount)
        {
        }
    }

    public class AppointmentRemoteRepository : TableRemoteRepository<Appointment>, IAppointmentRemoteRepository
    {
        public AppointmentRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(Appointment), baseUrl, httpClientAccount)
        {
        }
    }

    public class CalendarPageRemoteRepository : TableRemoteRepository<CalendarPage>, ICalendarPageRemoteRepository
    {
        public CalendarPageRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(CalendarPage), baseUrl, httpClientAccount)
        {
        }
    }

    public class CardFolderRemoteRepository : TableRemoteRepository<CardFolder>, ICardFolderRemoteRepository
    {
        public CardFolderRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(CardFolder), baseUrl, httpClientAccount)
        {
        }
    }

    public class CardPageRemoteRepository : TableRemoteRepository<CardPage>, ICardPageRemoteRepository
    {
        public CardPageRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(CardPage), baseUrl, httpClientAccount)
        {
        }
    }

    public class CardRemoteRepository : TableRemoteRepository<Card>, ICardRemoteRepository
    {
        public CardRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(Card), baseUrl, httpClientAccount)
        {
        }
    }

    public class DeviceSettingRemoteRepository : TableRemoteRepository<DeviceSetting>, IDeviceSettingRemoteRepository
    {
        public DeviceSettingRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(DeviceSetting), baseUrl, httpClientAccount)
        {
        }
    }

    public class FlashCardFolderRemoteRepository : TableRemoteRepository<FlashCardFolder>, IFlashCardFolderRemoteRepository
    {
        public FlashCardFolderRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(FlashCardFolder), baseUrl, httpClientAccount)
        {
        }
    }

    public class FlashCardPageRemoteRepository : TableRemoteRepository<FlashCardPage>, IFlashCardPageRemoteRepository
    {
        public FlashCardPageRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(FlashCardPage), baseUrl, httpClientAccount)
        {
        }
    }

    public class FlashCardRemoteRepository : TableRemoteRepository<FlashCard>, IFlashCardRemoteRepository
    {
        public FlashCardRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(FlashCard), baseUrl, httpClientAccount)
        {
        }
    }

    public class MemoPageRemoteRepository : TableRemoteRepository<MemoPage>, IMemoPageRemoteRepository
    {
        public MemoPageRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(MemoPage), baseUrl, httpClientAccount)
        {
        }
    }

    public class NoteEventRemoteRepository : TableRemoteRepository<NoteEvent>, INoteEventRemoteRepository
    {
        public NoteEventRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(NoteEvent), baseUrl, httpClientAccount)
        {
        }
    }

    public class NoteFolderRemoteRepository : TableRemoteRepository<NoteFolder>, INoteFolderRemoteRepository
    {
        public NoteFolderRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(NoteFolder), baseUrl, httpClientAccount)
        {
        }
    }

    public class NotePageRemoteRepository : TableRemoteRepository<NotePage>, INotePageRemoteRepository
    {
        public NotePageRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(NotePage), baseUrl, httpClientAccount)
        {
        }
    }

    public class NoteRemoteRepository : TableRemoteRepository<Note>, INoteRemoteRepository
    {
        public NoteRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(Note), baseUrl, httpClientAccount)
        {
        }
    }

    public class NotificationRemoteRepository : TableRemoteRepository<Notification>, INotificationRemoteRepository
    {
        public NotificationRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(Notification), baseUrl, httpClientAccount)
        {
        }
    }

    public class OCRPageRemoteRepository : TableRemoteRepository<OCRPage>, IOCRPageRemoteRepository
    {
        public OCRPageRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(OCRPage), baseUrl, httpClientAccount)
        {
        }
    }

    public class SharingDocumentRemoteRepository : TableRemoteRepository<SharingDocument>, ISharingDocumentRemoteRepository
    {
        public SharingDocumentRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(nameof(SharingDocument), baseUrl, httpClientAccount)
        {
        }
    }

    /// <summary>
    /// The server's news, read per locale; a click is the only write.
    /// </summary>
    public class GlobalNotificationRemoteRepository : IGlobalNotificationRemoteRepository
    {
        private readonly DataAPI _dataAPI;

        public GlobalNotificationRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount)
        {
            _dataAPI = new DataAPI(baseUrl, httpClientAccount.RefreshTokenOfApiAsync, httpClientAccount.IdentityHttpClient, httpClientAccount.HttpPolicyAsync);
        }

        /// <summary>
        /// The locale is one escaped path segment after the table name: "en-US" stays as is, while
        /// "a/b" becomes "a%2Fb" and cannot add a segment. Null is sent as empty, since
        /// EscapeDataString throws on null.
        /// </summary>
        private static string Table(string locale)
        {
            return nameof(GlobalNotification) + "/" + Uri.EscapeDataString(locale ?? "");
        }

        public async Task<IEnumerable<GlobalNotification>> ListItemsAsync(string locale, Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range)
        {
            return await _dataAPI.ListAsync<GlobalNotification>(Table(locale), lastUpdate, milSeconds, index, range).ConfigureAwait(false);
        }

        public async Task<IEnumerable<LastUpdate>> LastOpsItemAsync(string locale, Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range)
        {
            return (await _dataAPI.LastOpsAsync(Table(locale), lastUpdate, milSeconds, index, range).ConfigureAwait(false))?.Select(p => new LastUpdate(p)).ToList();
        }

        public async Task<GlobalNotification> GetItemAsync(string locale, string id)
        {
            return await _dataAPI.GetAsync<GlobalNotification>(Table(locale), id).ConfigureAwait(false);
        }

        public async Task<LastUpdate> ClickItemAsync(string locale, string id)
        {
            // The click takes the locale itself, not the Table path; what is done with it is up to
            // ClickGlobalNotificationAsync.
            var dto = await _dataAPI.ClickGlobalNotificationAsync(locale, id).ConfigureAwait(false);
            return dto == null ? null : new LastUpdate(dto);
        }
    }
}

/*
 * Declares one asynchronous remote repository contract per synced item type. Nineteen of the
 * twenty interfaces share one shape: a filtered list of items, a filtered list of LastUpdate
 * records, a fetch by string id, and add, update and delete calls that each answer with a
 * LastUpdate. IGlobalNotificationRemoteRepository differs: every call takes a locale first, and it
 * has a click call in place of add, update and delete. The interfaces hold no state and fix no
 * order of calls.
 */
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Base;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Remote
{
    /// <summary>
    /// The other item contracts below repeat these six signatures with their own item type, so a
    /// change to one signature here usually has to be made in all of them.
    /// </summary>
    public interface IAgendaRemoteRepository
    {
        /// <summary>
        /// Every filter is nullable, so a caller may leave out any of lastUpdate, milSeconds, index
        /// and range; what an omitted value means is up to the implementation.
        /// </summary>
        Task<IEnumerable<Agenda>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        /// <summary>
        /// Takes the same four filters as ListItemsAsync but yields LastUpdate records rather than
        /// Agenda items, so both lists can be requested with identical arguments.
        /// </summary>
        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        /// <summary>
        /// The Task type says nothing about a missing id, so how a lookup of an unknown id ends, as
        /// null or as an exception, depends on the implementation.
        /// </summary>
        Task<Agenda> GetItemAsync(string id);

        /// <summary>
        /// Add and update send the whole item and get back a LastUpdate, not the stored item, so
        /// any server-side values must be read with GetItemAsync.
        /// </summary>
        Task<LastUpdate> AddItemAsync(Agenda item);

        Task<LastUpdate> UpdateItemAsync(Agenda item);

        /// <summary>
        /// Delete needs only the id, yet still answers with a LastUpdate like the writes above.
        /// </summary>
        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// The Alert item type used here is a separate type from the Alert member of
    /// LocalNotificationType.
    /// </summary>
    public interface IAlertRemoteRepository
    {
        Task<IEnumerable<Alert>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<Alert> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(Alert item);

        Task<LastUpdate> UpdateItemAsync(Alert item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// The list calls return IEnumerable, which may be evaluated lazily, so a caller that walks a
    /// result more than once should copy it first.
    /// </summary>
    public interface IAppointmentRemoteRepository
    {
        Task<IEnumerable<Appointment>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<Appointment> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(Appointment item);

        Task<LastUpdate> UpdateItemAsync(Appointment item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Calendar page items through the six standard calls.
    /// </summary>
    public interface ICalendarPageRemoteRepository
    {
        Task<IEnumerable<CalendarPage>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<CalendarPage> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(CalendarPage item);

        Task<LastUpdate> UpdateItemAsync(CalendarPage item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Card folders, with the same six calls as the card and card page contracts that follow.
    /// </summary>
    public interface ICardFolderRemoteRepository
    {
        Task<IEnumerable<CardFolder>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<CardFolder> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(CardFolder item);

        Task<LastUpdate> UpdateItemAsync(CardFolder item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// GetItemAsync and ListItemsAsync here and in ICardRemoteRepository take the same parameters
    /// but return different types, so one class implementing both interfaces needs explicit
    /// interface implementations for them.
    /// </summary>
    public interface ICardPageRemoteRepository
    {
        Task<IEnumerable<CardPage>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<CardPage> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(CardPage item);

        Task<LastUpdate> UpdateItemAsync(CardPage item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// DeleteItemAsync has the same signature and return type here as in the card page contract, so
    /// one public method would satisfy both interfaces at once.
    /// </summary>
    public interface ICardRemoteRepository
    {
        Task<IEnumerable<Card>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<Card> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(Card item);

        Task<LastUpdate> UpdateItemAsync(Card item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Device settings go through the same generic calls as content items, with no call for a
    /// single device or setting key.
    /// </summary>
    public interface IDeviceSettingRemoteRepository
    {
        Task<IEnumerable<DeviceSetting>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<DeviceSetting> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(DeviceSetting item);

        Task<LastUpdate> UpdateItemAsync(DeviceSetting item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Flash card folders, with the same six calls as the card folder contract.
    /// </summary>
    public interface IFlashCardFolderRemoteRepository
    {
        Task<IEnumerable<FlashCardFolder>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<FlashCardFolder> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(FlashCardFolder item);

        Task<LastUpdate> UpdateItemAsync(FlashCardFolder item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Flash card pages; the clash between same-parameter methods noted for the card contracts
    /// applies to this interface and IFlashCardRemoteRepository too.
    /// </summary>
    public interface IFlashCardPageRemoteRepository
    {
        Task<IEnumerable<FlashCardPage>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<FlashCardPage> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(FlashCardPage item);

        Task<LastUpdate> UpdateItemAsync(FlashCardPage item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Flash cards, with the same six calls.
    /// </summary>
    public interface IFlashCardRemoteRepository
    {
        Task<IEnumerable<FlashCard>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<FlashCard> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(FlashCard item);

        Task<LastUpdate> UpdateItemAsync(FlashCard item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Read-mostly contract: each call is scoped by a locale string given first, and no add, update
    /// or delete call exists.
    /// </summary>
    public interface IGlobalNotificationRemoteRepository
    {
        /// <summary>
        /// The locale comes before the four nullable filters, so positional arguments written for
        /// the other list calls do not fit here.
        /// </summary>
        Task<IEnumerable<GlobalNotification>> ListItemsAsync(string locale, Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(string locale, Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        /// <summary>
        /// Lookup needs both a locale and an id.
        /// </summary>
        Task<GlobalNotification> GetItemAsync(string locale, string id);

        /// <summary>
        /// The only write here; it takes a locale and an id and answers with a LastUpdate like the
        /// writes of the other contracts.
        /// </summary>
        Task<LastUpdate> ClickItemAsync(string locale, string id);
    }

    /// <summary>
    /// Memo pages through the six standard calls.
    /// </summary>
    public interface IMemoPageRemoteRepository
    {
        Task<IEnumerable<MemoPage>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<MemoPage> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(MemoPage item);

        Task<LastUpdate> UpdateItemAsync(MemoPage item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Note events through the six standard calls.
    /// </summary>
    public interface INoteEventRemoteRepository
    {
        Task<IEnumerable<NoteEvent>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<NoteEvent> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(NoteEvent item);

        Task<LastUpdate> UpdateItemAsync(NoteEvent item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Note folders, with the same six calls as the note page and note contracts that follow.
    /// </summary>
    public interface INoteFolderRemoteRepository
    {
        Task<IEnumerable<NoteFolder>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<NoteFolder> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(NoteFolder item);

        Task<LastUpdate> UpdateItemAsync(NoteFolder item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Note pages; GetItemAsync and ListItemsAsync clash with those of INoteRemoteRepository if one
    /// class implements both, as with the card contracts.
    /// </summary>
    public interface INotePageRemoteRepository
    {
        Task<IEnumerable<NotePage>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<NotePage> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(NotePage item);

        Task<LastUpdate> UpdateItemAsync(NotePage item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Notes through the six standard calls.
    /// </summary>
    public interface INoteRemoteRepository
    {
        Task<IEnumerable<Note>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<Note> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(Note item);

        Task<LastUpdate> UpdateItemAsync(Note item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Unlike the global notification contract above, this one takes no locale and has full add,
    /// update and delete calls.
    /// </summary>
    public interface INotificationRemoteRepository
    {
        Task<IEnumerable<Notification>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<Notification> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(Notification item);

        Task<LastUpdate> UpdateItemAsync(Notification item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// OCR pages through the six standard calls.
    /// </summary>
    public interface IOCRPageRemoteRepository
    {
        Task<IEnumerable<OCRPage>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<OCRPage> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(OCRPage item);

        Task<LastUpdate> UpdateItemAsync(OCRPage item);

        Task<LastUpdate> DeleteItemAsync(string id);
    }

    /// <summary>
    /// Sharing documents through the six standard calls.
    /// </summary>
    public interface ISharingDocumentRemoteRepository
    {
        Task<IEnumerable<SharingDocument>> ListItemsAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<IEnumerable<LastUpdate>> LastOpsItemAsync(Nullable<DateTimeOffset> lastUpdate, Nullable<int> milSeconds, Nullable<int> index, Nullable<int> range);

        Task<SharingDocument> GetItemAsync(string id);

        Task<LastUpdate> AddItemAsync(SharingDocument item);

        Task<LastUpdate> UpdateItemAsync(SharingDocument item);

        /// <summary>
        /// Each contract ends with a delete by id that answers with a LastUpdate.
        /// </summary>
        Task<LastUpdate> DeleteItemAsync(string id);
    }
}

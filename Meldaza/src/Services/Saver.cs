using System.Linq;
using System.Threading.Tasks;
using DryIoc;
using main_shared.Domain.Services;
using main_shared.ModelsDTO;

namespace mobile_handler.Model
{
    /// <summary>
    /// The saving operations the special folder and trash menus call (another name for
    /// main_shared's home page, trash and reminder services, taken from the app's container).
    /// A failure or an exception gives IsFailed; nothing here is cancelled.
    /// </summary>
    public class Saver
    {
        private readonly IContainer _container;

        private Saver(IContainer container)
        {
            _container = container;
        }

        public static Saver Get() => new Saver(Meldaza.BlockingBase.GetContainerService());

        public class Result
        {
            public Result(bool succeeded) => IsSucceed = succeeded;

            public bool IsSucceed { get; }

            public bool IsFailed => !IsSucceed;

            public bool IsCancelled => false;
        }

        public Task<Result> DeleteSharedItemAsync(string sharedItemId) => Run(async () =>
        {
            var mainPage = _container.Resolve<ISharedMainPageService>();
            var item = (await mainPage.ListOfHomeItemInSharedWithMe()).FirstOrDefault(shared => shared.Id == sharedItemId);
            return item != null && await mainPage.DeleteListOfSharedItems(new[] { item }) != null;
        });

        public Task<Result> DeleteNoteOrDeckOrFldAsync(string homeItemId) => Run(async () =>
        {
            var mainPage = _container.Resolve<ISharedMainPageService>();
            var all = (await mainPage.ListOfAllHomeItems()).Concat(await mainPage.ListOfDeletedHomeItems())
                .Concat(await mainPage.ListOfUnfilledHomeItems());
            var item = all.FirstOrDefault(home => home.HomeItemId == homeItemId);
            if (item == null)
            {
                return false;
            }
            // An item already in the trash is removed for good; any other goes to the trash.
            return item.DeletedDate != null
                ? await _container.Resolve<ISharedTrashService>().RemoveAsync(new[] { item }) != null
                : await mainPage.DeleteListOfHomeItems(new[] { item }) != null;
        });

        public Task<Result> RestoreHomeItemsAsync(HomeItemDTO[] items) => Run(async () =>
            await _container.Resolve<ISharedTrashService>().RestoreAsync(items) != null);

        /// <summary>
        /// A null date takes the reminder off the item.
        /// </summary>
        public Task<Result> AssignReminderToFolderAsync(string homeItemId, System.DateTime? date) => Run(async () =>
        {
            var reminders = _container.Resolve<ISharedReminderService>();
            return date.HasValue
                ? await reminders.SetFlashCardFolderReminder(homeItemId, date.Value)
                : await reminders.DeleteFlashCardFolderReminder(homeItemId);
        });

        /// <summary>
        /// Takes the reminder off whatever kind of page the item is.
        /// </summary>
        public Task<Result> DeleteReminderAndNotificationForItemAsync(string itemId) => Run(async () =>
        {
            var reminders = _container.Resolve<ISharedReminderService>();
            return await reminders.DeleteNotePageReminder(itemId)
                | await reminders.DeleteCardPageReminder(itemId)
                | await reminders.DeleteMemoPageReminder(itemId)
                | await reminders.DeleteCalendarPageReminder(itemId)
                | await reminders.DeleteFlashCardFolderReminder(itemId);
        });

        private static async Task<Result> Run(System.Func<Task<bool>> operation)
        {
            try
            {
                return new Result(await operation());
            }
            catch (System.Exception)
            {
                return new Result(false);
            }
        }
    }
}

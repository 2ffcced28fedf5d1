/*
 * Context menu for an attachment of a past calendar event, with options to open it or detach it.
 * Detaching does not delete the file. It removes the item's id from the event's attachment list
 * and saves the event's metadata, reading the event through the getEvent callback at that moment.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;

namespace Meldaza.ViewModels
{
    public class PastEventAttachmentActionMenu : FileBasedContextActionMenu<FolderItemViewModel>
    {
        public PastEventAttachmentActionMenu(
            Func<CalendarEventDTO> getEvent)
        {
            // Kept as a callback so that DeleteItem reads the event as it is at delete time, not
            // as it was at construction.
            this.GetEvent = getEvent;
        }

        public override HomeItemType[] ItemTypes => new[]
        {
            HomeItemType.Mindmap, HomeItemType.RevisionSheet, HomeItemType.Summary, HomeItemType.Note,
            HomeItemType.AudioNote, HomeItemType.CardA, HomeItemType.CardB
        };

        public override HomeItemType GetItemType(FolderItemViewModel item)
        {
            return item.HomeTypeDef;
        }

        public override string CustomTitle => null;
        private Func<CalendarEventDTO> GetEvent { get; }

        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            return Task.FromResult(new[]
            {
                new OptionsPopupItem
                {
                    Icon = "\uE91B",
                    Title = AppResources.PastEventAttachmentActionMenuShowOption,
                    AssociatedAction = () => this.ShowFile(item)
                },
                new OptionsPopupItem
                {
                    Icon = "\uE942",
                    Title = AppResources.PastEventAttachmentActionMenuDeleteOption,
                    IsDestructive = true,
                    AssociatedActionAsync = () => this.DeleteItem(item)
                }
            }.ToArray());
        }

        private void ShowFile(FolderItemViewModel item)
        {
            var command = item.ItemTappedCommand;
            command.Execute(item);
        }

        private async Task DeleteItem(FolderItemViewModel item)
        {
            // Nothing changes unless the user confirms.
            if (!await this.ShowDangerousActionConfirmationPopup(AppResources.LessonItemDeletePastEventConfirmationTitle,
                AppResources.LessonItemDeletePastEventConfirmationMessage,
                AppResources.AcceptDeleteMessage))
            {
                return;
            }
            var curEvent = this.GetEvent();
            // The new list is built from the items the service returns for the stored ids, minus
            // this item. For ids [A, B, C] and item B it becomes [A, C]. Ids the service does not
            // return are not carried over.
            var attachmentItems = await this.HomeItemService.ListFromIds(curEvent.AttachmentHomeItemIds);
            var newList = attachmentItems.Where(i => i.HomeItemId != item.HomeItemId).Select(x => x.HomeItemId).ToArray();

            curEvent.AttachmentHomeItemIds = newList;
            // The event object is changed in place before it is saved.
            var result = await this.CalendarEventService.UpdateMetaData(curEvent);

            // On any error the method returns without a success message and without notifying the
            // item.
            if (result.ErrorCode != ErrorCode.NoError)
            {
                return;
            }

            await this.ShowItemDeleted(AppResources
                .PastEventAttachmentActionMenuDeleteSucceeded);
            // The item is told about the removal only after the save has succeeded.
            await item.OnFileDeletedAsync();
        }
    }
}

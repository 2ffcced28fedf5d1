/*
 * Context menu for event attachments of the listed file types, offering to open the file or delete
 * it. Opening reuses the item's own tap command, so it acts as tapping the attachment does. Delete
 * is marked destructive and runs DeleteItem for that item.
 */
using System.Linq;
using System.Threading.Tasks;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsDTO.Attributes;

namespace Meldaza.ViewModels
{
    public partial class EventAttachmentActionMenu : FileBasedContextActionMenu<FolderItemViewModel>
    {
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
            // The command receives the item itself as its parameter.
            var command = item.ItemTappedCommand;
            command.Execute(item);
        }
    }
}

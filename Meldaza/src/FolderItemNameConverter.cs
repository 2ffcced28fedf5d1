/*
 * Picks an upper-cased localized label for a folder's contents, chosen by the item's type and by
 * whether it holds more than one element. HomeItemDTO uses Count and HomeTypeDef, SharedItemDTO
 * uses ItemsCount and SharedType, and each has a plural table and a singular table of resource
 * strings. Any other value, including null, gets the generic plural elements label.
 */
using System;
using System.Globalization;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Resx;
using Xamarin.Forms;

namespace Meldaza
{
    public class FolderItemNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string propertyValue = "";

            if (value is HomeItemDTO)
            {
                var home = (HomeItemDTO)value;
                // Only counts above one use the plural table. A count of 1, 0 or a negative count
                // all use the singular table, so an empty folder is labelled as a single element.
                if (home.Count > 1)
                {
                    // Plural labels: several legacy and deck types share the generic pages label,
                    // while card, flash card, note, memo and reminder folders get their own.
                    // Unlisted types fall back to the generic elements label.
                    switch (home.HomeTypeDef)
                    {
                        // The mixed-case Memos_Folder, Notes_Folder and Flash_Cards_Folder are
                        // separate enum members from the upper-case ones further down, and all
                        // three map to the pages label here.
                        case HomeItemType.Memos_Folder:
                            propertyValue = AppResources.CardOrNotesBrowsingPagePages;
                            break;
                        case HomeItemType.Notes_Folder:
                            propertyValue = AppResources.CardOrNotesBrowsingPagePages;
                            break;
                        case HomeItemType.Flash_Cards_Folder:
                            propertyValue = AppResources.CardOrNotesBrowsingPagePages;
                            break;
                        case HomeItemType.CARDS_FOLDER:
                            propertyValue = AppResources.FolderItemNameConverterCards;
                            break;
                        case HomeItemType.FLASH_CARDS_FOLDER:
                            propertyValue = AppResources.FolderItemNameConverterFlashCards;
                            break;
                        // In the plural table both MEMOS_FOLDER_V3 and MEMOS_FOLDER show the
                        // default memo folder name instead of a counted noun; their singular
                        // entries use the single-memo text.
                        case HomeItemType.MEMOS_FOLDER_V3:
                            propertyValue = AppResources.MemosDefaultFolderName;
                            break;
                        case HomeItemType.NOTES_FOLDER:
                            propertyValue = AppResources.FolderItemNameConverterNotes;
                            break;
                        // FLASH_CARD_NOTE and FLASH_CARD_DECK reuse the same flash cards label as
                        // FLASH_CARDS_FOLDER.
                        case HomeItemType.FLASH_CARD_NOTE:
                            propertyValue = AppResources.FolderItemNameConverterFlashCards;
                            break;
                        // Reminder folders use the reminders label when plural and the calendar
                        // event title when singular.
                        case HomeItemType.Reminder_Folder:
                            propertyValue = AppResources.StringReminders;
                            break;
                        case HomeItemType.FLASH_CARD_DECK:
                            propertyValue = AppResources.FolderItemNameConverterFlashCards;
                            break;
                        // NOTES_DECK and CARD_DECK show the generic pages label, not the notes or
                        // cards labels that NOTES_FOLDER and CARDS_FOLDER use.
                        case HomeItemType.NOTES_DECK:
                            propertyValue = AppResources.CardOrNotesBrowsingPagePages;
                            break;
                        case HomeItemType.CARD_DECK:
                            propertyValue = AppResources.CardOrNotesBrowsingPagePages;
                            break;
                        case HomeItemType.MEMOS_FOLDER:
                            propertyValue = AppResources.MemosDefaultFolderName;
                            break;
                        // SHARED_RESOURCE_COLLECTION has no plural entry and lands here, even
                        // though its singular form is the page label.
                        default:
                            propertyValue = AppResources.FolderItemNameConverterElements;
                            break;
                    }
                }
                else
                {
                    // Singular labels follow the plural table case by case, with the
                    // single-element label as fallback. For example, CARDS_FOLDER with Count 1
                    // gives the single card text, which the final return upper-cases.
                    switch (home.HomeTypeDef)
                    {
                        case HomeItemType.Memos_Folder:
                            propertyValue = AppResources.SinglePageTextMAJ;
                            break;
                        case HomeItemType.Notes_Folder:
                            propertyValue = AppResources.SinglePageTextMAJ;
                            break;
                        case HomeItemType.Flash_Cards_Folder:
                            propertyValue = AppResources.SinglePageTextMAJ;
                            break;
                        case HomeItemType.CARDS_FOLDER:
                            propertyValue = AppResources.SingleCardText;
                            break;
                        case HomeItemType.FLASH_CARDS_FOLDER:
                            propertyValue = AppResources.SingleFlashCardText;
                            break;
                        case HomeItemType.MEMOS_FOLDER_V3:
                            propertyValue = AppResources.SingleMemoText;
                            break;
                        case HomeItemType.NOTES_FOLDER:
                            propertyValue = AppResources.SingleNoteText;
                            break;
                        case HomeItemType.FLASH_CARD_NOTE:
                            propertyValue = AppResources.SingleFlashCardText;
                            break;
                        case HomeItemType.Reminder_Folder:
                            propertyValue = AppResources.CalendarSchedulerEventTitle;
                            break;
                        case HomeItemType.FLASH_CARD_DECK:
                            propertyValue = AppResources.SingleFlashCardText;
                            break;
                        case HomeItemType.NOTES_DECK:
                            propertyValue = AppResources.SinglePageTextMAJ;
                            break;
                        case HomeItemType.CARD_DECK:
                            propertyValue = AppResources.SinglePageTextMAJ;
                            break;
                        case HomeItemType.MEMOS_FOLDER:
                            propertyValue = AppResources.SingleMemoText;
                            break;
                        case HomeItemType.SHARED_RESOURCE_COLLECTION:
                            propertyValue = AppResources.SinglePageTextMAJ;
                            break;
                        default:
                            propertyValue = AppResources.FolderItemNameConverterSingleElement;
                            break;
                    }
                }
            }
            else if (value is SharedItemDTO)
            {
                var shared = (SharedItemDTO)value;
                // Shared items follow the same rule on ItemsCount: only values above one take the
                // plural labels.
                if (shared.ItemsCount > 1)
                {
                    // Both casings of the notes and cards folder types give the pages label here;
                    // every flash card variant gives the flash cards label, and any other shared
                    // type the elements label.
                    switch (shared.SharedType)
                    {
                        case SharedItemType.Notes_Folder:
                            propertyValue = AppResources.CardOrNotesBrowsingPagePages;
                            break;
                        case SharedItemType.NOTES_FOLDER:
                            propertyValue = AppResources.CardOrNotesBrowsingPagePages;
                            break;
                        case SharedItemType.Cards_Folder:
                            propertyValue = AppResources.CardOrNotesBrowsingPagePages;
                            break;
                        case SharedItemType.CARDS_FOLDER:
                            propertyValue = AppResources.CardOrNotesBrowsingPagePages;
                            break;
                        case SharedItemType.Flash_Cards_Folder:
                            propertyValue = AppResources.FolderItemNameConverterFlashCards;
                            break;
                        case SharedItemType.FLASH_CARDS_FOLDER:
                            propertyValue = AppResources.FolderItemNameConverterFlashCards;
                            break;
                        case SharedItemType.FLASH_CARD_NOTE:
                            propertyValue = AppResources.FolderItemNameConverterFlashCards;
                            break;
                        case SharedItemType.FLASH_CARD_MEMO:
                            propertyValue = AppResources.FolderItemNameConverterFlashCards;
                            break;
                        default:
                            propertyValue = AppResources.FolderItemNameConverterElements;
                            break;
                    }
                }
                else
                {
                    // Singular shared labels: notes and cards types give the single page text,
                    // flash card types the single flash card text, and any other type the
                    // single-element label.
                    switch (shared.SharedType)
                    {
                        case SharedItemType.Notes_Folder:
                            propertyValue = AppResources.SinglePageTextMAJ;
                            break;
                        case SharedItemType.NOTES_FOLDER:
                            propertyValue = AppResources.SinglePageTextMAJ;
                            break;
                        case SharedItemType.Cards_Folder:
                            propertyValue = AppResources.SinglePageTextMAJ;
                            break;
                        case SharedItemType.CARDS_FOLDER:
                            propertyValue = AppResources.SinglePageTextMAJ;
                            break;
                        case SharedItemType.Flash_Cards_Folder:
                            propertyValue = AppResources.SingleFlashCardText;
                            break;
                        case SharedItemType.FLASH_CARDS_FOLDER:
                            propertyValue = AppResources.SingleFlashCardText;
                            break;
                        case SharedItemType.FLASH_CARD_MEMO:
                            propertyValue = AppResources.SingleFlashCardText;
                            break;
                        case SharedItemType.FLASH_CARD_NOTE:
                            propertyValue = AppResources.SingleFlashCardText;
                            break;
                        default:
                            propertyValue = AppResources.FolderItemNameConverterSingleElement;
                            break;
                    }
                }
            }
            else
            {
                // Neither DTO type matched, which includes null, so the plural generic label is
                // used with no count to consult.
                propertyValue = AppResources.FolderItemNameConverterElements;
            }

            // The parameterless ToUpper uses the current thread culture, not the converter's
            // culture argument, so casing follows the device culture.
            return propertyValue.ToUpper();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

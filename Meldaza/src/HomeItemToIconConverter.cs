/*
 * Maps a HomeItemType to a fixed string constant for display. One shared fallback string covers
 * null, any other value type and any item type that is not listed.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Meldaza
{
    public class HomeItemToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is main_shared.ModelsDTO.Attributes.HomeItemType)
            {
                // Only eight types are listed. Memos_Folder has its own string, separate from
                // MEMOS_FOLDER_V3, while types such as Notes_Folder, MEMOS_FOLDER or
                // Reminder_Folder fall through to the fallback.
                switch ((main_shared.ModelsDTO.Attributes.HomeItemType)value)
                {
                    case main_shared.ModelsDTO.Attributes.HomeItemType.Memos_Folder:
                        return "\ue924";
                    // CARDS_FOLDER and NOTES_FOLDER return the same string, so items of those two
                    // types look identical.
                    case main_shared.ModelsDTO.Attributes.HomeItemType.CARDS_FOLDER:
                        return "\ue920";
                    case main_shared.ModelsDTO.Attributes.HomeItemType.FLASH_CARDS_FOLDER:
                        return "\ue922";
                    case main_shared.ModelsDTO.Attributes.HomeItemType.MEMOS_FOLDER_V3:
                        return "\ue923";
                    case main_shared.ModelsDTO.Attributes.HomeItemType.NOTES_FOLDER:
                        return "\ue920";
                    case main_shared.ModelsDTO.Attributes.HomeItemType.NOTES_DECK:
                        return "\ue91d";
                    case main_shared.ModelsDTO.Attributes.HomeItemType.CARD_DECK:
                        return "\ue92a";
                    case main_shared.ModelsDTO.Attributes.HomeItemType.FLASH_CARD_DECK:
                        return "\ue91f";
                }
            }
            return "\ue925";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

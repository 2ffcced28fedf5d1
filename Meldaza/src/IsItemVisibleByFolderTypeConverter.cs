/*
 * Decides from a HomeItemType whether an item is visible, using an allowed set that depends on the
 * IsMainPage flag of the converter instance. Any value that isn't a HomeItemType, including null,
 * gives false.
 */
using System;
using System.Globalization;
using main_shared.ModelsDTO.Attributes;
using Xamarin.Forms;

namespace Meldaza
{
    public class IsItemVisibleByFolderTypeConverter : IValueConverter
    {
        /// <summary>
        /// Read on every Convert call; when false, the wider non-main-page set below applies.
        /// </summary>
        public bool IsMainPage { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (IsMainPage)
            {
                if (value is HomeItemType)
                {
                    HomeItemType type = (HomeItemType)value;
                    if (type == HomeItemType.FLASH_CARDS_FOLDER ||
                        type == HomeItemType.NOTES_FOLDER ||
                        type == HomeItemType.CARDS_FOLDER ||
                        type == HomeItemType.Memos_Folder)
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (value is HomeItemType)
                {
                    HomeItemType type = (HomeItemType)value;
                    // The only difference from the main-page set is Notes_Folder, which is visible
                    // only when IsMainPage is false.
                    if (type == HomeItemType.FLASH_CARDS_FOLDER ||
                        type == HomeItemType.NOTES_FOLDER ||
                        type == HomeItemType.CARDS_FOLDER ||
                        type == HomeItemType.Notes_Folder ||
                        type == HomeItemType.Memos_Folder)
                    {
                        return true;
                    }
                }
            }
            // Reached for every type outside the active set, such as MEMOS_FOLDER_V3 or
            // Reminder_Folder.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

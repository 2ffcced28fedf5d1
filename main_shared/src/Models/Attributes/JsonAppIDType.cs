/*
 * Numbers the application kinds used as app ids, with zero meaning none.
 */
namespace main_shared.Models.Attributes;

public enum JsonAppIDType : int
{
    APPID_NONE = 0,
    APPID_NOTES = 1,
    APPID_CALENDAR = 2,
    APPID_MEMOS = 3,
    APPID_CARDS = 4,
    APPID_BOOKS = 5,
    APPID_FLASH = 6, // FLASH
    APPID_FLASHBOOK = 7, // FLASHBOOK
}

/*
 * Declares the contract that resolves default folder and agenda ids, picking note, card and
 * flashcard folders by ColorTypeDef, and gives the title for a color.
 */
using sync_shared.Domain.Models.Attributes;

namespace main_shared.Domains.Aggregations;

public interface IDefaultFolderAggregation
{
    Task<string> GetNoteFolderIdAsync(ColorTypeDef color);
    Task<string> GetNamedNoteFolderIdAsync(string? foldername, int? folderid, bool updatePageCount = true);
    Task<string> GetCardFolderIdAsync(ColorTypeDef color);
    Task<string> GetFlashCardFolderIdAsync(ColorTypeDef color);
    Task<string> GetAgendaIdAsync(string? calendar, int paperid, short? millesim);
    string GetColorTitle(ColorTypeDef color);
}

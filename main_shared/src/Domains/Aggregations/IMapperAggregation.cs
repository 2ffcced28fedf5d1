/*
 * Declares conversions from stored domain models to DTOs. Notes, cards, flashcards, their pages
 * and folders, memo and calendar pages and agendas map to HomeItemDTO. Sharing documents and
 * shared flashcard zips map to SharedItemDTO, and flashcards map to FlashCardRevisionDTO in a quiz
 * or a session form. Each single-item overload has a list counterpart over an IEnumerable, except
 * the deck variants, which take an extra title. MapperList also accepts MemoPageDTO, which has no
 * single-item form.
 */
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Services.OpenAPI.v1;
using sync_shared.Services.OpenAPI.v2;
using main_shared.Domain.Models.Sharing;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Revision;

namespace main_shared.Domains.Aggregations;

public interface IMapperAggregation
{
    HomeItemDTO Mapper(Note item);
    HomeItemDTO Mapper(NotePage item);
    HomeItemDTO Mapper(NoteFolder item);
    HomeItemDTO Mapper(Card item);
    HomeItemDTO Mapper(CardPage item);
    HomeItemDTO Mapper(CardFolder item);
    HomeItemDTO Mapper(FlashCard item);
    HomeItemDTO Mapper(FlashCardFolder item);
    HomeItemDTO MapperDeck(FlashCardFolder item, string deckTitle);
    HomeItemDTO Mapper(MemoPage item);
    HomeItemDTO Mapper(CalendarPage item);
    HomeItemDTO Mapper(Agenda item);
    SharedItemDTO Mapper(JsonSharingZipFlashCard jsonSharingZipFlashCard);
    SharedItemDTO Mapper(SharingDocument item);
    SharedItemDTO MapperDeck(SharingDocument item, string deckTitle);
    /// <summary>
    /// The quiz and session forms take the same FlashCard type and return the same DTO, so they
    /// need separate names instead of overloading Mapper.
    /// </summary>
    FlashCardRevisionDTO MapperQuiz(FlashCard item);
    FlashCardRevisionDTO MapperSession(FlashCard item);

    IEnumerable<HomeItemDTO> MapperList(IEnumerable<FlashCardFolder> list);
    IEnumerable<HomeItemDTO> MapperList(IEnumerable<NoteFolder> list);
    IEnumerable<HomeItemDTO> MapperList(IEnumerable<Note> list);
    IEnumerable<HomeItemDTO> MapperList(IEnumerable<NotePage> list);
    IEnumerable<HomeItemDTO> MapperList(IEnumerable<Card> list);
    IEnumerable<HomeItemDTO> MapperList(IEnumerable<CardPage> list);
    IEnumerable<HomeItemDTO> MapperList(IEnumerable<CardFolder> list);
    IEnumerable<HomeItemDTO> MapperList(IEnumerable<FlashCard> list);
    IEnumerable<HomeItemDTO> MapperList(IEnumerable<MemoPage> list);
    IEnumerable<HomeItemDTO> MapperList(IEnumerable<CalendarPage> list);
    IEnumerable<HomeItemDTO> MapperList(IEnumerable<Agenda> list);
    IEnumerable<HomeItemDTO> MapperList(IEnumerable<MemoPageDTO> list);
    IEnumerable<SharedItemDTO> MapperList(IEnumerable<SharingDocument> list);
    IEnumerable<SharedItemDTO> MapperList(IEnumerable<JsonSharingZipFlashCard> list);
    IEnumerable<FlashCardRevisionDTO> MapperQuizList(IEnumerable<FlashCard> item);
    IEnumerable<FlashCardRevisionDTO> MapperSessionList(IEnumerable<FlashCard> item);
}

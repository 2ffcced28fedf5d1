/*
 * Converts stored domain entities (cards, notes, flashcards, their folders and pages, memo and
 * calendar pages, agendas) and shared documents into the flat DTOs that list and sharing screens
 * consume. Each single-item Mapper overload copies identity and date fields and stamps a
 * HomeItemType or SharedItemType; the MapperList overloads feed every element of a sequence
 * through the matching single-item overload. Sharing documents arrive with their payload as a JSON
 * array string, which is deserialized and read from its first element. Zip-typed documents also
 * get a SharingZipDTO built by _GetSharingZipDto, which carries the v1 table type over into the v2
 * enum. The class holds no state, so calls may come in any order.
 */
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Revision;
using System;
using System.Collections.Generic;
using System.Linq;
using main_shared.Domain.Models.Sharing;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO.Attributes;
using main_shared.Domain.Models;
using sync_shared.Domain.Models;
using sync_shared.Services.OpenAPI.v2;
using sync_shared.Services.OpenAPI.v1;
using TableTypeDef = sync_shared.Services.OpenAPI.v1.TableTypeDef;

namespace main_shared.Aggregations
{
    /// <summary>
    /// Stateless mapper: every method builds a fresh DTO from its argument and reads no fields of
    /// its own, so one instance can serve concurrent callers.
    /// </summary>
    public class MapperAggregation : IMapperAggregation
    {
        /// <summary>
        /// Card entries carry their revision status and page count. They get no computed score,
        /// unlike the folder overloads below.
        /// </summary>
        public HomeItemDTO Mapper(Card item)
        {
            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                RevisionStatus = item.RevisionValue,
                Title = item.Title,
                Count = item.PagesCount,
                ColorValue = item.ColorValue,
                HomeTypeDef = HomeItemType.Card,
                NoteEventId = item.NoteEventId,
            };
        }

        /// <summary>
        /// Folder entries get a RevisionScore derived from the folder's revision counters instead
        /// of copying a status.
        /// </summary>
        public HomeItemDTO Mapper(CardFolder item)
        {
            // Stays 0 when the folder holds no cards or all counters are zero.
            int revisionScoreTmp = 0;

            // This gate is on CardsCount, not on the counters, so an empty folder scores 0 even if
            // its counters are non-zero.
            if (item.CardsCount > 0)
            {
                // The sum is taken as a float so that the weighted subtraction and division below
                // keep their fractions until the final Floor.
                float totalScore = item.Revised + item.OnRevised + item.NotRevised;

                // Guards the division below against a zero denominator.
                if (totalScore > 0)
                {
                    // Fully revised items count 1, items on revision count 0.5 and unrevised items
                    // count 0.1, giving a percentage. Example: Revised=6, OnRevised=2,
                    // NotRevised=2 gives total 10, then 10 - 1 - 1.8 = 7.2, then 7.2 * 100 / 10 =
                    // 72. With non-negative counters the result lies between 10 (all unrevised)
                    // and 100 (all revised).
                    revisionScoreTmp = (int)Math.Floor((totalScore - (item.OnRevised * 0.5f) - (item.NotRevised * 0.9f)) * 100 / totalScore);
                }
            }

            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                RevisionScore = revisionScoreTmp,
                Title = item.Title,
                Count = item.CardsCount,
                ColorValue = item.ColorValue,
                HomeTypeDef = HomeItemType.CardFolder,
                NoteEventId = item.NoteEventId,
            };
        }

        /// <summary>
        /// Page entries carry only ids, dates and the type; Title, Count and ColorValue stay at
        /// their defaults.
        /// </summary>
        public HomeItemDTO Mapper(CardPage item)
        {
            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                HomeTypeDef = HomeItemType.CardPage,
            };
        }

        /// <summary>
        /// Same field set as the Card overload, stamped as a Note.
        /// </summary>
        public HomeItemDTO Mapper(Note item)
        {
            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                RevisionStatus = item.RevisionValue,
                Title = item.Title,
                Count = item.PagesCount,
                ColorValue = item.ColorValue,
                HomeTypeDef = HomeItemType.Note,
                NoteEventId = item.NoteEventId,
            };
        }

        /// <summary>
        /// Uses the same weighting as the CardFolder overload, gated on NotesCount instead of
        /// CardsCount.
        /// </summary>
        public HomeItemDTO Mapper(NoteFolder item)
        {
            int revisionScoreTmp = 0;

            if (item.NotesCount > 0)
            {
                // The float sum keeps the fractional weights below until Floor truncates the
                // result.
                float totalScore = item.Revised + item.OnRevised + item.NotRevised;

                if (totalScore > 0)
                {
                    // Same formula as for card folders. Example: Revised=0, OnRevised=4,
                    // NotRevised=0 gives (4 - 2) * 100 / 4 = 50.
                    revisionScoreTmp = (int)Math.Floor((totalScore - (item.OnRevised * 0.5f) - (item.NotRevised * 0.9f)) * 100 / totalScore);
                }
            }

            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                RevisionScore = revisionScoreTmp,
                Title = item.Title,
                Count = item.NotesCount,
                ColorValue = item.ColorValue,
                HomeTypeDef = HomeItemType.NoteFolder,
                NoteEventId = item.NoteEventId,
            };
        }

        /// <summary>
        /// Like the other page overloads, this copies only ids, dates and the NotePage type.
        /// </summary>
        public HomeItemDTO Mapper(NotePage item)
        {
            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                HomeTypeDef = HomeItemType.NotePage,
            };
        }

        /// <summary>
        /// Flashcards have no title field of their own here, so a fixed literal is shown instead.
        /// </summary>
        public HomeItemDTO Mapper(FlashCard item)
        {
            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                Title = "Flashcard",
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                RevisionStatus = item.RevisionValue,
                Count = item.PagesCount,
                ColorValue = item.ColorValue,
                HomeTypeDef = HomeItemType.FlashCard,
                NoteEventId = item.NoteEventId,
            };
        }

        /// <summary>
        /// Variant of the FlashCardFolder mapping for deck views. The caller's deckTitle replaces
        /// the folder's own title, and the item is typed FlashCardDeck rather than FlashCardFolder.
        /// The session score is copied as-is instead of being computed from counters.
        /// </summary>
        public HomeItemDTO MapperDeck(FlashCardFolder item, string deckTitle)
        {
            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                RevisionScore = item.SessionScore,
                Title = deckTitle,
                Count = item.FlashCardsCount,
                ColorValue = item.ColorValue,
                HomeTypeDef = HomeItemType.FlashCardDeck,
                NoteEventId = item.NoteEventId,
            };
        }

        /// <summary>
        /// The folder's SessionScore is passed through unchanged as RevisionScore; nothing is
        /// computed here, unlike the note and card folders.
        /// </summary>
        public HomeItemDTO Mapper(FlashCardFolder item)
        {
            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                Title = item.Title,
                RevisionScore = item.SessionScore,
                Count = item.FlashCardsCount,
                ColorValue = item.ColorValue,
                HomeTypeDef = HomeItemType.FlashCardFolder,
                NoteEventId = item.NoteEventId,
            };
        }

        /// <summary>
        /// Quiz shape: identity, dates, page count, owning folder and color only; the session
        /// fields stay at their defaults.
        /// </summary>
        public FlashCardRevisionDTO MapperQuiz(FlashCard item)
        {
            return new FlashCardRevisionDTO()
            {
                Id = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                PagesCount = item.PagesCount,
                FlashCardFolderId = item.FlashCardFolderId,
                ColorValue = item.ColorValue,
            };
        }

        /// <summary>
        /// Session shape: the quiz fields plus the card's revision value and its session box,
        /// sequence and viewed state. Callers that need progress must use this overload rather than
        /// MapperQuiz.
        /// </summary>
        public FlashCardRevisionDTO MapperSession(FlashCard item)
        {
            return new FlashCardRevisionDTO()
            {
                Id = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                PagesCount = item.PagesCount,
                FlashCardFolderId = item.FlashCardFolderId,
                ColorValue = item.ColorValue,
                RevisionScore = item.RevisionValue,
                SessionBox = item.SessionBox,
                SessionSequence = item.SessionSequence,
                SessionViewed = item.SessionViewed,
            };
        }

        /// <summary>
        /// Memo pages map like the other page types: ids, dates and the MemoPage type.
        /// </summary>
        public HomeItemDTO Mapper(MemoPage item)
        {
            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                HomeTypeDef = HomeItemType.MemoPage,
            };
        }

        /// <summary>
        /// Calendar pages also carry the month and the owning calendar's id, which lets a consumer
        /// group pages under their agenda.
        /// </summary>
        public HomeItemDTO Mapper(CalendarPage item)
        {
            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                CreationDate = item.CreationDate,
                DeletedDate = item.DeletedDate,
                LastUpdatedDate = item.LastUpdatedDate,
                HomeTypeDef = HomeItemType.CalendarPage,
                AgendaMonth = item.PageMonth,
                AgendaId = item.CalendarId,
            };
        }

        /// <summary>
        /// Builds a lightweight shared-item preview from an already parsed flashcard zip payload.
        /// It holds no Id or title, only color, page count and image ids.
        /// </summary>
        public SharedItemDTO Mapper(JsonSharingZipFlashCard jsonSharingZipFlashCard)
        {
            var sharedItemDto = new SharedItemDTO()
            {
                ColorValue = jsonSharingZipFlashCard.ColorValue,
                ItemsCount = jsonSharingZipFlashCard.PagesCount,
                ListBlobImageId = jsonSharingZipFlashCard.ListPage.OrderBy(p => p.IsBack).Select(p => p.BlobImageId).ToList()
            };

            return sharedItemDto;
        }

        /// <summary>
        /// Turns a stored sharing record into a list entry. Id and CreationDate come from the
        /// record; everything else is read from the JSON payload according to TableType. For a
        /// TableType matched by no case, only Id and CreationDate are set and SharedType keeps its
        /// default.
        /// </summary>
        public SharedItemDTO Mapper(SharingDocument item)
        {
            var sharedItemDto = new SharedItemDTO()
            {
                Id = item.Id,
                CreationDate = item.CreationDate,
            };

            // TableType here is the v1 enum, brought in through the using alias.
            switch (item.TableType)
            {
                // JSON-shared note: the payload is a serialized array, and only its first element
                // is read.
                case TableTypeDef.NoteJson:
                    {
                        sharedItemDto.SharedType = SharedItemType.Note;
                        // First throws when the array is empty, so every note payload must hold at
                        // least one element.
                        var jsonTmp = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonSharingNote[]>(item.JsonItem).First();
                        sharedItemDto.Title = jsonTmp.Title;
                        sharedItemDto.ItemsCount = jsonTmp.PagesCount;
                        // The sender's contact id is placed in ContactPseudoName without any
                        // lookup.
                        sharedItemDto.ContactPseudoName = item.ContactId;
                        sharedItemDto.ColorValue = jsonTmp.ColorValue;
                    }
                    break;
                // Zip-shared notes read the same metadata as JSON notes and also attach the zip
                // reference.
                case TableTypeDef.NoteZip:
                    {
                        sharedItemDto.SharedType = SharedItemType.NoteZip;
                        var jsonTmp = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonSharingNote[]>(item.JsonItem).First();
                        sharedItemDto.Title = jsonTmp.Title;
                        sharedItemDto.ItemsCount = jsonTmp.PagesCount;
                        sharedItemDto.ContactPseudoName = item.ContactId;
                        sharedItemDto.ColorValue = jsonTmp.ColorValue;
                        // This is the one line that differs from the NoteJson case: it adds the
                        // blob reference needed to fetch the archive.
                        sharedItemDto.SharingItemZipDTO = _GetSharingZipDto(item);
                    }
                    break;
                // Cards are parsed with JsonSharingCard but otherwise follow the note pattern.
                case TableTypeDef.CardJson:
                    {
                        sharedItemDto.SharedType = SharedItemType.Card;
                        var jsonTmp = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonSharingCard[]>(item.JsonItem).First();
                        sharedItemDto.Title = jsonTmp.Title;
                        sharedItemDto.ItemsCount = jsonTmp.PagesCount;
                        sharedItemDto.ContactPseudoName = item.ContactId;
                        sharedItemDto.ColorValue = jsonTmp.ColorValue;
                    }
                    break;
                // Zip variant of the card case; it also attaches the zip reference.
                case TableTypeDef.CardZip:
                    {
                        sharedItemDto.SharedType = SharedItemType.CardZip;
                        var jsonTmp = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonSharingCard[]>(item.JsonItem).First();
                        sharedItemDto.Title = jsonTmp.Title;
                        sharedItemDto.ItemsCount = jsonTmp.PagesCount;
                        sharedItemDto.ContactPseudoName = item.ContactId;
                        sharedItemDto.ColorValue = jsonTmp.ColorValue;
                        sharedItemDto.SharingItemZipDTO = _GetSharingZipDto(item);
                    }
                    break;
                // Flashcard payloads supply no title, so a fixed literal is used. Its casing
                // differs from the "Flashcard" literal in the FlashCard home mapping.
                case TableTypeDef.FlashCardJson:
                    {
                        sharedItemDto.SharedType = SharedItemType.FlashCard;
                        var jsonTmp = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonSharingFlashCard[]>(item.JsonItem).First();
                        sharedItemDto.ItemsCount = jsonTmp.PagesCount;
                        sharedItemDto.ContactPseudoName = item.ContactId;
                        sharedItemDto.ColorValue = jsonTmp.ColorValue;
                        sharedItemDto.Title = "FlashCard";
                    }
                    break;
                // Zip variant of the flashcard case, with the same fixed title and an attached zip
                // reference.
                case TableTypeDef.FlashCardZip:
                    {
                        sharedItemDto.SharedType = SharedItemType.FlashCardZip;
                        var jsonTmp = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonSharingFlashCard[]>(item.JsonItem).First();
                        sharedItemDto.ItemsCount = jsonTmp.PagesCount;
                        sharedItemDto.ContactPseudoName = item.ContactId;
                        sharedItemDto.ColorValue = jsonTmp.ColorValue;
                        sharedItemDto.Title = "FlashCard";
                        sharedItemDto.SharingItemZipDTO = _GetSharingZipDto(item);
                    }
                    break;
            }

            return sharedItemDto;
        }

        /// <summary>
        /// Deck variant for shared flashcard folders. It handles only the two folder table types;
        /// any other type yields an entry with just Id and CreationDate.
        /// </summary>
        public SharedItemDTO MapperDeck(SharingDocument item, string deckTitle)
        {
            var sharedItemDto = new SharedItemDTO()
            {
                Id = item.Id,
                CreationDate = item.CreationDate,
            };

            switch (item.TableType)
            {
                case TableTypeDef.FlashCardFolderJson:
                    {
                        // Again only the first element of the serialized array is read; an empty
                        // array throws.
                        var jsonTmp = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonSharingFlashCardFolder[]>(item.JsonItem).First();
                        sharedItemDto.ItemsCount = jsonTmp.FlashCardsCount;
                        sharedItemDto.ContactPseudoName = item.ContactId;
                        sharedItemDto.ColorValue = jsonTmp.ColorValue;
                        // The deck label is appended after a single space. Example: folder title
                        // "Spanish" and deckTitle "Deck" give "Spanish Deck".
                        sharedItemDto.Title = jsonTmp.Title + " " + deckTitle;
                        sharedItemDto.SharedType = SharedItemType.FlashCardDeck;
                    }
                    break;

                // Same as the JSON folder case, but typed FlashCardFolderZip and given the zip
                // reference.
                case TableTypeDef.FlashCardFolderZip:
                    {
                        var jsonTmp = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonSharingFlashCardFolder[]>(item.JsonItem).First();
                        sharedItemDto.ItemsCount = jsonTmp.FlashCardsCount;
                        sharedItemDto.ContactPseudoName = item.ContactId;
                        sharedItemDto.ColorValue = jsonTmp.ColorValue;
                        sharedItemDto.Title = jsonTmp.Title + " " + deckTitle;
                        sharedItemDto.SharedType = SharedItemType.FlashCardFolderZip;
                        sharedItemDto.SharingItemZipDTO = _GetSharingZipDto(item);
                    }
                    break;
            }

            return sharedItemDto;
        }

        /// <summary>
        /// Builds the download descriptor for zip-shared documents by converting the v1 table type
        /// to its v2 counterpart, with the sender and blob id. Other table types produce a
        /// SharingZipDTO with every field at its default. Callers in this class call it only from
        /// zip cases.
        /// </summary>
        private SharingZipDTO _GetSharingZipDto(SharingDocument sharingDocument)
        {
            var sharingZipDTO = new SharingZipDTO();

            switch (sharingDocument.TableType)
            {
                case TableTypeDef.NoteZip:
                {
                    // The v2 enum is named in full because the unqualified TableTypeDef resolves
                    // to the v1 alias.
                    sharingZipDTO.TableType = sync_shared.Services.OpenAPI.v2.TableTypeDef.NoteZip;
                    sharingZipDTO.FromContactId = sharingDocument.ContactId;
                    // The archive is located through the document's BlobImageId, which this code
                    // stores as ZipId.
                    sharingZipDTO.ZipId = sharingDocument.BlobImageId;
                }
                break;
                case TableTypeDef.CardZip:
                {
                    // Same field copy as the NoteZip case, tagged as a card zip.
                    sharingZipDTO.TableType = sync_shared.Services.OpenAPI.v2.TableTypeDef.CardZip;
                    sharingZipDTO.FromContactId = sharingDocument.ContactId;
                    sharingZipDTO.ZipId = sharingDocument.BlobImageId;
                }
                break;
                case TableTypeDef.FlashCardZip:
                {
                    // Same field copy, tagged as a flashcard zip.
                    sharingZipDTO.TableType = sync_shared.Services.OpenAPI.v2.TableTypeDef.FlashCardZip;
                    sharingZipDTO.FromContactId = sharingDocument.ContactId;
                    sharingZipDTO.ZipId = sharingDocument.BlobImageId;
                }
                break;
                case TableTypeDef.FlashCardFolderZip:
                {
                    // Same field copy, tagged as a flashcard folder zip.
                    sharingZipDTO.TableType = sync_shared.Services.OpenAPI.v2.TableTypeDef.FlashCardFolderZip;
                    sharingZipDTO.FromContactId = sharingDocument.ContactId;
                    sharingZipDTO.ZipId = sharingDocument.BlobImageId;
                }
                break;
            }

            return sharingZipDTO;
        }

        /// <summary>
        /// DeletedDate is not copied for agendas. AgendaId repeats the agenda's own Id so consumers
        /// can read AgendaId the same way for agendas and calendar pages.
        /// </summary>
        public HomeItemDTO Mapper(Agenda item)
        {
            return new HomeItemDTO()
            {
                HomeItemId = item.Id,
                Count = item.PagesCount,
                Title = item.Title,
                CreationDate = item.CreationDate,
                LastUpdatedDate = item.LastUpdatedDate,
                HomeTypeDef = HomeItemType.Agenda,
                AgendaId = item.Id,
            };
        }

        /// <summary>
        /// All MapperList overloads follow one pattern: a null input yields an empty list rather
        /// than null, and the elements are mapped in input order into a fully built List.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<Card> list)
        {
            var result = new List<HomeItemDTO>();

            // Returning the empty list here means callers never need a null check on the result.
            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Each folder's revision score is computed individually by the CardFolder overload.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<CardFolder> list)
        {
            var result = new List<HomeItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Card pages come out with ids, dates and type only.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<CardPage> list)
        {
            var result = new List<HomeItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Same pattern as the other list overloads, applied to notes.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<Note> list)
        {
            var result = new List<HomeItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Each note folder's score comes from the NoteFolder overload's weighted formula.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<NoteFolder> list)
        {
            var result = new List<HomeItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Note pages come out with ids, dates and type only.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<NotePage> list)
        {
            var result = new List<HomeItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Every flashcard gets the fixed "Flashcard" title from the single-item overload.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<FlashCard> list)
        {
            var result = new List<HomeItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Uses the folder mapping, not MapperDeck, so the items keep their own titles and the
        /// FlashCardFolder type.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<FlashCardFolder> list)
        {
            var result = new List<HomeItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Memo pages are mapped one by one, in input order.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<MemoPage> list)
        {
            var result = new List<HomeItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Accepts DTOs instead of entities and reuses the MemoPage mapping through an explicit
        /// cast.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<MemoPageDTO> list)
        {
            var result = new List<HomeItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                // The (MemoPage) cast must succeed for every element; an element that cannot be
                // cast throws and aborts the whole list.
                var homeItem = Mapper((MemoPage)item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Calendar pages keep their month and agenda link through the single-item overload.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<CalendarPage> list)
        {
            var result = new List<HomeItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Agendas map one to one, each with AgendaId equal to its own Id.
        /// </summary>
        public IEnumerable<HomeItemDTO> MapperList(IEnumerable<Agenda> list)
        {
            var result = new List<HomeItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Previews of parsed zip flashcards; each item's image ids come out front pages first.
        /// </summary>
        public IEnumerable<SharedItemDTO> MapperList(IEnumerable<JsonSharingZipFlashCard> list)
        {
            var result = new List<SharedItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// A single malformed or empty payload throws from Mapper and aborts the whole list.
        /// </summary>
        public IEnumerable<SharedItemDTO> MapperList(IEnumerable<SharingDocument> list)
        {
            var result = new List<SharedItemDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = Mapper(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Quiz-shaped list without session state; use MapperSessionList when progress fields are
        /// needed.
        /// </summary>
        public IEnumerable<FlashCardRevisionDTO> MapperQuizList(IEnumerable<FlashCard> list)
        {
            var result = new List<FlashCardRevisionDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = MapperQuiz(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Session-shaped list carrying each card's box, sequence, viewed state and revision value.
        /// </summary>
        public IEnumerable<FlashCardRevisionDTO> MapperSessionList(IEnumerable<FlashCard> list)
        {
            var result = new List<FlashCardRevisionDTO>();

            if (list == null)
                return result;

            foreach (var item in list)
            {
                var homeItem = MapperSession(item);
                result.Add(homeItem);
            }

            return result;
        }

        /// <summary>
        /// Translates a v1 sharing table type into a home item type. Any value not listed below,
        /// including every zip type, returns HomeItemType.Empty.
        /// </summary>
        private HomeItemType GetHomeItemTypeSharingDocument(TableTypeDef tableTypeDef)
        {
            // Empty is the value returned for any table type that no case handles.
            var result = HomeItemType.Empty;

            switch (tableTypeDef)
            {
                // Each case below assigns one type; the switch has no fall-through between cases.
                case TableTypeDef.NoteJson:
                    {
                        result = HomeItemType.Note;
                    }
                    break;
                case TableTypeDef.CardJson:
                    {
                        result = HomeItemType.Card;
                    }
                    break;
                case TableTypeDef.FlashCardFolderJson:
                    {
                        result = HomeItemType.FlashCardFolder;
                    }
                    break;
                case TableTypeDef.FlashCardJson:
                    {
                        result = HomeItemType.FlashCardFolder;
                    }
                    break;

            }

            return result;
        }
    }
}

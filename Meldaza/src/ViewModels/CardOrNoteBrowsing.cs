/*
 * Browsing wrappers for a note or card that carries its pages: each subclass keeps the browsing
 * DTO and wraps its page list once, in the constructor, into CardOrNotePage objects of the
 * matching kind. Scalar properties forward to the DTO, but Pages is a separate list, so later
 * changes to the DTO's own page list do not show up here. PagesCount also comes from the DTO
 * rather than from Pages, so the two can differ if the DTO sends fewer pages than it counts.
 * CreateHomeItemDTO turns the item into a short home summary.
 */
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using sync_shared.Services.OpenAPI.v1;

namespace Meldaza.ViewModels
{
    public abstract class CardOrNoteBrowsing : BindableBase
    {
        public abstract string Id { get; set; }
        public abstract string Title { get; set; }
        public abstract DateTimeOffset CreationDate { get; set; }
        public abstract string FolderId { get; set; }
        public abstract int? ColorValue { get; set; }
        public abstract List<CardOrNotePage> Pages { get; }
        public abstract int PagesCount { get; }
        public abstract bool IsNote { get; }
        /// <summary>
        /// Returns null when Pages is empty, so callers must check before using the first page.
        /// </summary>
        public CardOrNotePage FirstPage => Pages.FirstOrDefault();

        /// <summary>
        /// Fills only identity, kind, title, creation date and colour; Count, LastUpdatedDate and
        /// RevisionStatus keep their defaults, unlike CardOrNote.GetHomeDto.
        /// </summary>
        public HomeItemDTO CreateHomeItemDTO() => new HomeItemDTO
        {
            HomeItemId = Id,
            HomeTypeDef = (IsNote ? HomeItemType.Note : HomeItemType.Card),
            Title = Title,
            CreationDate = CreationDate,
            ColorValue = ColorValue
        };

        public class FromNote : CardOrNoteBrowsing
        {
            private List<CardOrNotePage> _pages;
            public FromNote(NoteBrowsingDTO note)
            {
                Dto = note;
                // A null page list becomes an empty list, so Pages is never null and callers such
                // as FirstPage or a ForEach over Pages need no null check.
                if (note.Pages != null)
                {
                    // The explicit type argument makes a List of the base CardOrNotePage, which is
                    // the type the abstract Pages property must return.
                    _pages = note.Pages.Select(n => new CardOrNotePage.FromNote(n)).ToList<CardOrNotePage>();
                }
                else
                {
                    _pages = new List<CardOrNotePage>();
                }
            }

            #region Public Properties
            public NoteBrowsingDTO Dto { get; }

            public override bool IsNote => true;

            public override string Id
            {
                get => Dto.Id;
                set => Dto.Id = value;
            }

            public override DateTimeOffset CreationDate
            {
                get => Dto.CreationDate;
                set => Dto.CreationDate = value;
            }

            public override string Title
            {
                get => Dto.Title;
                set => Dto.Title = value;
            }

            public override string FolderId
            {
                get => Dto.NoteFolderId;
                set => Dto.NoteFolderId = value;
            }

            public override int? ColorValue
            {
                get => Dto.ColorValue;
                set => Dto.ColorValue = value;
            }

            public override List<CardOrNotePage> Pages => _pages;

            /// <summary>
            /// Read from the DTO count, not from the wrapped list, so it stays as the server
            /// reported even when Pages holds fewer items.
            /// </summary>
            public override int PagesCount => Dto.PagesCount; 
            #endregion
        }

        public class FromCard : CardOrNoteBrowsing
        {
            private List<CardOrNotePage> _pages;

            public FromCard(CardBrowsingDTO card)
            {
                Dto = card;
                // Same null handling as the note variant: a card without pages gets an empty list.
                if (card.Pages != null)
                {
                    _pages = card.Pages.Select(c => new CardOrNotePage.FromCard(c)).ToList<CardOrNotePage>();
                }
                else
                {
                    _pages = new List<CardOrNotePage>();
                }
            }

            #region Public Properties
            public CardBrowsingDTO Dto { get; }

            public override bool IsNote => false;

            public override string Id
            {
                get => Dto.Id;
                set => Dto.Id = value;
            }

            public override DateTimeOffset CreationDate
            {
                get => Dto.CreationDate;
                set => Dto.CreationDate = value;
            }

            public override string Title
            {
                get => Dto.Title;
                set => Dto.Title = value;
            }

            public override string FolderId
            {
                get => Dto.CardFolderId;
                set => Dto.CardFolderId = value;
            }

            public override int? ColorValue
            {
                get => Dto.ColorValue;
                set => Dto.ColorValue = value;
            }

            public override List<CardOrNotePage> Pages => _pages;
            /// <summary>
            /// Like the note variant, this count comes from the DTO, not from Pages.Count.
            /// </summary>
            public override int PagesCount => Dto.PagesCount; 
            #endregion
        }

    }
}

/*
 * Wraps either a note DTO or a card DTO behind one bindable shape, so list and home code can
 * handle both kinds alike. Each nested subclass keeps the DTO it was built with and forwards every
 * property to that object, so writes land directly on the DTO rather than on a copy held here.
 * RevisionValue is the only property that raises PropertyChanged, and only when its value really
 * changes; the other setters update the DTO silently, so a bound view sees them only when it reads
 * again. GetHomeDto reads the abstract properties to build a summary HomeItemDTO, picking Note or
 * Card from IsNote.
 */
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Mvvm;
using Meldaza.Services;
using sync_shared.Services.OpenAPI.v1;
using System;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// Subclasses decide the kind through IsNote and supply every property from their own DTO type;
    /// the base class holds no state of its own.
    /// </summary>
    public abstract class CardOrNote : BindableBase
    {
        #region Public Properties
        public abstract string Id { get; set; }
        public abstract DateTimeOffset CreationDate { get; set; }
        public abstract string Title { get; set; }
        public abstract string GeoLocation { get; set; }
        public abstract int PagesCount { get; set; }
        public abstract int? ColorValue { get; set; }
        public abstract int RevisionValue { get; set; }
        public abstract bool HasAnnotation { get; set; }
        public abstract double? Latitude { get; set; }
        public abstract double? Longitude { get; set; }
        public abstract DateTimeOffset? DeletedDate { get; set; }
        public abstract DateTimeOffset LastUpdatedDate { get; set; }
        public abstract string FolderId { get; set; }
        /// <summary>
        /// Get-only and fixed per subclass, so an instance can never switch between note and card.
        /// </summary>
        public abstract bool IsNote { get; }
        #endregion

        /// <summary>
        /// Builds a new HomeItemDTO on each call from the current property values. PagesCount goes
        /// to Count and RevisionValue to RevisionStatus, while GeoLocation, coordinates,
        /// HasAnnotation, DeletedDate and FolderId are not carried over. For example, a FromCard
        /// whose DTO has PagesCount 4 and RevisionValue 2 yields HomeTypeDef Card, Count 4 and
        /// RevisionStatus 2.
        /// </summary>
        public HomeItemDTO GetHomeDto() => new HomeItemDTO
        {
            HomeItemId = Id,
            HomeTypeDef = (IsNote ? HomeItemType.Note : HomeItemType.Card),
            Title = Title,
            ColorValue = ColorValue,
            CreationDate = CreationDate,
            LastUpdatedDate = LastUpdatedDate,
            Count = PagesCount,
            RevisionStatus = RevisionValue
        };

        public class FromNote: CardOrNote
        {
            /// <summary>
            /// Keeps a reference to the given DTO with no null check, so a null note makes every
            /// later property access throw NullReferenceException.
            /// </summary>
            public FromNote(NoteDTO note)
            {
                Dto = note;
            }

            #region Public Properties
            public NoteDTO Dto { get; }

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

            public override string GeoLocation
            {
                get => Dto.GeoLocation;
                set => Dto.GeoLocation = value;
            }

            public override int PagesCount
            {
                get => Dto.PagesCount;
                set => Dto.PagesCount = value;
            }
            public override int? ColorValue
            {
                get => Dto.ColorValue;
                set => Dto.ColorValue = value;
            }

            public override int RevisionValue
            {
                get => Dto.RevisionValue;
                set
                {
                    // The equality check keeps bound views from getting a notification when the
                    // same revision value is written again.
                    if (this.Dto.RevisionValue != value)
                    {
                        this.Dto.RevisionValue = value;
                        this.RaisePropertyChanged(nameof(RevisionValue));
                    }
                }
            }

            public override bool HasAnnotation
            {
                get => Dto.HasAnnotation;
                set => Dto.HasAnnotation = value;
            }

            public override double? Latitude { 
                get => Dto.Latitude; 
                set => Dto.Latitude = value; 
            }
            public override double? Longitude { 
                get => Dto.Longitude; 
                set => Dto.Longitude = value; 
            }
            public override DateTimeOffset? DeletedDate
            {
                get => Dto.DeletedDate;
                set => Dto.DeletedDate = value;
            }

            public override DateTimeOffset LastUpdatedDate
            {
                get => Dto.LastUpdatedDate;
                set => Dto.LastUpdatedDate = value;
            }

            public override string FolderId
            {
                // The shared FolderId name maps to the note-specific NoteFolderId field, so code
                // that folders both kinds can use one property.
                get => Dto.NoteFolderId;
                set => Dto.NoteFolderId = value;
            }
            #endregion
        }

        public class FromCard: CardOrNote
        {
            /// <summary>
            /// Holds the card DTO by reference, in the same way as the note variant, with no null
            /// check.
            /// </summary>
            public FromCard(CardDTO card)
            {
                Dto = card;
            }

            #region Public Properties
            public CardDTO Dto { get; }

            public override bool IsNote => false;

            public override string Id {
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

            public override string GeoLocation {
                get => Dto.GeoLocation; 
                set => Dto.GeoLocation = value; 
            }
            public override int PagesCount { 
                get => Dto.PagesCount; 
                set => Dto.PagesCount = value; 
            }
            public override int? ColorValue { 
                get => Dto.ColorValue; 
                set => Dto.ColorValue = value; 
            }

            public override int RevisionValue
            {
                get => Dto.RevisionValue;
                set
                {
                    // Same change-only notification as the note variant, so both kinds report
                    // revision changes alike.
                    if (this.Dto.RevisionValue != value)
                    {
                        this.Dto.RevisionValue = value;
                        this.RaisePropertyChanged(nameof(RevisionValue));
                    }
                }
            }

            public override bool HasAnnotation
            {
                get => Dto.HasAnnotation;
                set => Dto.HasAnnotation = value;
            }

            public override double? Latitude { get => Dto.Latitude; set => Dto.Latitude = value; }
            public override double? Longitude { get => Dto.Longitude; set => Dto.Longitude = value; }
            public override DateTimeOffset? DeletedDate
            {
                get => Dto.DeletedDate;
                set => Dto.DeletedDate = value;
            }

            public override DateTimeOffset LastUpdatedDate
            {
                get => Dto.LastUpdatedDate;
                set => Dto.LastUpdatedDate = value;
            }

            public override string FolderId
            {
                // Maps to CardFolderId, the card counterpart of NoteFolderId.
                get => Dto.CardFolderId;
                set => Dto.CardFolderId = value;
            }
            #endregion
        }
    }
}

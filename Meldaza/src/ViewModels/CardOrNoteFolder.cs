/*
 * Folder wrappers that let note folders and card folders be shown and edited through one bindable
 * type. Each nested subclass keeps its folder DTO in a protected property and forwards every
 * abstract property to it, so reads and writes go straight to that DTO object. The item count maps
 * to NotesCount or CardsCount depending on the kind, and the revision counters, parent link,
 * tracker text and event id are passed through unchanged. No setter raises PropertyChanged, so a
 * bound view does not update when these values change after it has read them.
 */
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using sync_shared.Services.OpenAPI.v1;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// The base type holds no state; IsNote and the subclass choice are the only things that tell
    /// the two folder kinds apart.
    /// </summary>
    public abstract class CardOrNoteFolder : BindableBase
    {
        public abstract string Id { get; set; }
        public abstract DateTimeOffset CreationDate { get; set; }
        public abstract string Title { get; set; }
        public abstract int? ColorValue { get; set; }
        /// <summary>
        /// The number of items in the folder, whose DTO field name depends on the kind.
        /// </summary>
        public abstract int Count { get; set; }
        public abstract DateTimeOffset? DeletedDate { get; set; }
        public abstract DateTimeOffset LastUpdatedDate { get; set; }
        /// <summary>
        /// The four counters are forwarded as plain integers; nothing here keeps them in step with
        /// each other or with Count.
        /// </summary>
        public abstract int Revised { get; set; }
        public abstract int OnRevised { get; set; }
        public abstract int NotRevised { get; set; }
        public abstract int NotActivated { get; set; }
        /// <summary>
        /// The parent folder link, passed straight through to the DTO.
        /// </summary>
        public abstract string ParentFolderId { get; set; }
        /// <summary>
        /// Stored and returned as a raw string; nothing here parses or checks the JSON.
        /// </summary>
        public abstract string TrackerJson { get; set; }
        public abstract string EventId { get; set; }
        public abstract bool IsNote { get; }

        public class FromNote : CardOrNoteFolder
        {
            /// <summary>
            /// Keeps the DTO by reference with no null check, so a null folder makes every property
            /// access throw.
            /// </summary>
            public FromNote(NoteFolderDTO folder)
            {
                Dto = folder;
            }

            public override bool IsNote => true;

            public override string Id {
                get => Dto.Id; 
                set => Dto.Id = value; }
            public override DateTimeOffset CreationDate { 
                get => Dto.CreationDate; 
                set => Dto.CreationDate = value; }
            public override string Title {
                get => Dto.Title; 
                set => Dto.Title = value; }
            public override int? ColorValue {
                get => Dto.ColorValue; 
                set => Dto.ColorValue = value; }
            /// <summary>
            /// Count maps to NotesCount for note folders.
            /// </summary>
            public override int Count {
                get => Dto.NotesCount; 
                set => Dto.NotesCount = value; }
            public override DateTimeOffset? DeletedDate {
                get => Dto.DeletedDate; 
                set => Dto.DeletedDate = value; }
            public override DateTimeOffset LastUpdatedDate {
                get => Dto.LastUpdatedDate; 
                set => Dto.LastUpdatedDate = value; }
            public override int Revised {
                get => Dto.Revised; 
                set => Dto.Revised = value; }
            public override int OnRevised {
                get => Dto.OnRevised; 
                set => Dto.OnRevised = value; }
            public override int NotRevised {
                get => Dto.NotRevised; 
                set => Dto.NotRevised = value; }
            public override int NotActivated {
                get => Dto.NotActivated; 
                set => Dto.NotActivated = value; }
            public override string ParentFolderId {
                get => Dto.ParentFolderId; 
                set => Dto.ParentFolderId = value; }
            public override string TrackerJson { 
                get => Dto.TrackerJson; 
                set => Dto.TrackerJson = value; }
            public override string EventId { 
                get => Dto.NoteEventId; 
                set => Dto.NoteEventId = value; }

            /// <summary>
            /// Protected, so outside code reaches the folder only through the shared properties and
            /// cannot depend on which DTO type sits behind them.
            /// </summary>
            protected NoteFolderDTO Dto { get; }
        }

        public class FromCard : CardOrNoteFolder
        {
            /// <summary>
            /// Same as the note variant: the card folder DTO is kept by reference with no null
            /// check.
            /// </summary>
            public FromCard(CardFolderDTO folder)
            {
                Dto = folder;
            }

            public override bool IsNote => false;

            public override string Id { 
                get => Dto.Id; 
                set => Dto.Id = value; }
            public override DateTimeOffset CreationDate { 
                get => Dto.CreationDate; 
                set => Dto.CreationDate = value; }
            public override string Title {
                get => Dto.Title; 
                set => Dto.Title = value; }
            public override int? ColorValue {
                get => Dto.ColorValue; 
                set => Dto.ColorValue = value; }
            /// <summary>
            /// Count maps to CardsCount for card folders.
            /// </summary>
            public override int Count {
                get => Dto.CardsCount; 
                set => Dto.CardsCount = value; }
            public override DateTimeOffset? DeletedDate {
                get => Dto.DeletedDate; 
                set => Dto.DeletedDate = value; }
            public override DateTimeOffset LastUpdatedDate {
                get => Dto.LastUpdatedDate; 
                set => Dto.LastUpdatedDate = value; }
            public override int Revised {
                get => Dto.Revised; 
                set => Dto.Revised = value; }
            public override int OnRevised {
                get => Dto.OnRevised; 
                set => Dto.OnRevised = value; }
            public override int NotRevised {
                get => Dto.NotRevised; 
                set => Dto.NotRevised = value; }
            public override int NotActivated {
                get => Dto.NotActivated; 
                set => Dto.NotActivated = value; }
            public override string ParentFolderId {
                get => Dto.ParentFolderId; 
                set => Dto.ParentFolderId = value; }
            public override string TrackerJson { 
                get => Dto.TrackerJson; 
                set => Dto.TrackerJson = value; }
            public override string EventId { 
                get => Dto.NoteEventId; 
                set => Dto.NoteEventId = value; }

            /// <summary>
            /// Protected for the same reason as in the note variant.
            /// </summary>
            protected CardFolderDTO Dto { get; }
        }
    }
}

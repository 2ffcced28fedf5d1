/*
 * Builds a local note folder entity from the server DTO it derives from, assigning each inherited
 * property from the dto.
 */
namespace sync_shared.Domain.Models
{
    public class NoteFolder : global::sync_shared.Services.OpenAPI.v1.NoteFolderDTO
    {
        public NoteFolder() { }

        /// <summary>
        /// Null dto yields a default folder; counts read zero and TrackerJson is null.
        /// </summary>
        public NoteFolder(global::sync_shared.Services.OpenAPI.v1.NoteFolderDTO dto)
        {
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            Title = dto.Title;
            ColorValue = dto.ColorValue;
            NotesCount = dto.NotesCount;
            // The revision counters are copied independently; nothing here checks that they add up
            // to NotesCount.
            Revised = dto.Revised;
            OnRevised = dto.OnRevised;
            NotRevised = dto.NotRevised;
            NotActivated = dto.NotActivated;
            DeletedDate = dto.DeletedDate;
            ParentFolderId = dto.ParentFolderId;
            NoteEventId = dto.NoteEventId;
            // TrackerJson is kept as a raw string and not parsed, so its format is not checked
            // here.
            TrackerJson = dto.TrackerJson;
        }
    }
}

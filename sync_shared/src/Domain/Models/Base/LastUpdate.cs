/*
 * LastUpdate extends LastUpdateDTO and can be built from one by copying its id, timestamps and
 * Deleted flag.
 */
using sync_shared.Services.OpenAPI.v1;

namespace sync_shared.Domain.Models.Base
{
    public class LastUpdate : LastUpdateDTO
    {
        public LastUpdate() { }

        public LastUpdate(LastUpdateDTO dto)
        {
            // A null DTO leaves the instance at its defaults.
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            Deleted = dto.Deleted;
        }
    }
}

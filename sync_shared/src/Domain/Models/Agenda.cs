/*
 * Agenda extends the generated AgendaDTO. It can be built empty, or from a DTO by copying that
 * DTO's properties one by one onto the new instance.
 */
namespace sync_shared.Domain.Models
{
    public class Agenda : global::sync_shared.Services.OpenAPI.v1.AgendaDTO
    {
        public Agenda() { }

        public Agenda(global::sync_shared.Services.OpenAPI.v1.AgendaDTO dto)
        {
            // A null DTO leaves every property at its default instead of throwing.
            if (dto == null)
            {
                return;
            }
            Id = dto.Id;
            CreationDate = dto.CreationDate;
            LastUpdatedDate = dto.LastUpdatedDate;
            Title = dto.Title;
            Millesim = dto.Millesim;
            PaperId = dto.PaperId;
            IsCurrent = dto.IsCurrent;
            SubTitle = dto.SubTitle;
            PagesCount = dto.PagesCount;
        }

    }
}

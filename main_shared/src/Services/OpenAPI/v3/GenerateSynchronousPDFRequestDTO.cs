using main_shared.ModelsDTO;

namespace main_shared.Services.OpenAPI.v3
{
    /// <summary>
    /// What to put in a PDF: a note or card, with or without its annotation layers (as
    /// ISharedSharingPDFService.PreparePDFContentForNote/Card take them).
    /// </summary>
    public class GenerateSynchronousPDFRequestDTO
    {
        public HomeItemDTO HomeItem { get; private set; }
        public bool Annotated { get; private set; }

        public class Builder
        {
            private readonly GenerateSynchronousPDFRequestDTO _request;

            public Builder(HomeItemDTO homeItem)
            {
                _request = new GenerateSynchronousPDFRequestDTO() { HomeItem = homeItem };
            }

            public Builder WithAnnotations()
            {
                _request.Annotated = true;
                return this;
            }

            public GenerateSynchronousPDFRequestDTO Build() => _request;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using main_shared.Domain.Services;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;

namespace Meldaza.Services
{
    /// <summary>
    /// Home items by id, as the menus and popups of the app's other pages ask for them; it stands
    /// on main_shared's home page service (ISharedMainPageService).
    /// </summary>
    public class HomeItemService
    {
        private readonly ISharedMainPageService _mainPageService;

        public HomeItemService(ISharedMainPageService mainPageService)
        {
            _mainPageService = mainPageService;
        }

        /// <summary>
        /// The item with this id, or null.
        /// </summary>
        public async Task<HomeItemDTO> GetHomeItemDTO(string id) =>
            (await _mainPageService.ListOfAllHomeItems()).FirstOrDefault(item => item.HomeItemId == id);

        public async Task<List<HomeItemDTO>> ListFromParent(string parentId)
        {
            var parent = await GetHomeItemDTO(parentId);
            return parent == null ? new List<HomeItemDTO>() : (await _mainPageService.ListOfHomeItemsInFolder(parent)).ToList();
        }

        public async Task<IEnumerable<HomeItemDTO>> ListFromIds(IEnumerable<string> ids) =>
            ids == null ? Enumerable.Empty<HomeItemDTO>() : (await _mainPageService.ListOfAllHomeItems()).Where(item => ids.Contains(item.HomeItemId)).ToList();

        public async Task<OperationResultDTO> UpdateTitle(HomeItemDTO item) =>
            new OperationResultDTO(await _mainPageService.UpdateHomeItemTitle(item, item.Title));
    }
}

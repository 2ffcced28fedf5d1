/*
 * Declares registration of scanned pages in the data store, either for a session and temporary
 * path or for demo pages, both cancellable and returning a bool, plus read-only details of an
 * updated folder.
 */
using main_shared.ModelsDTO.Attributes;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace main_shared.Domain.Plateform
{
    public interface IScanPagesPlatformService
    {
        string UpdatedFolderID { get; }
        string UpdatedFolderTitle { get; }
        HomeItemType UpdatedFolderType { get; }

        Task<bool> RegisterNewScanPagesInDataStore(int session, string fullpathtmp, CancellationToken token);

        Task<bool> RegisterNewDemoScanPagesInDataStore(CancellationToken token);

        IEnumerable<string> UpdateHWRDictionnary();
    }
}

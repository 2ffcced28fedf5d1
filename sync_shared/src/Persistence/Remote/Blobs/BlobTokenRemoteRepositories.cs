using http_shared.Domain.Services;
using sync_shared.Domain.Remote.Blobs;
using sync_shared.Services.OpenAPI.v2;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Remote.Blobs
{
    /// <summary>
    /// The blob-token API (v2) behind the blob token services, one repository per kind of blob.
    /// </summary>
    public abstract class BlobTokenRemoteRepository
    {
        /// <summary>
        /// Each repository builds its own client from the account's token refresh, HTTP client and
        /// policy.
        /// </summary>
        protected readonly BlobAPI _blobAPI;

        protected BlobTokenRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount)
        {
            _blobAPI = new BlobAPI(baseUrl, httpClientAccount.RefreshTokenOfApiAsync, httpClientAccount.IdentityHttpClient, httpClientAccount.HttpPolicyAsync);
        }
    }

    public class BlobCorpusTokenRemoteRepository : BlobTokenRemoteRepository, IBlobCorpusTokenRemoteRepository
    {
        public BlobCorpusTokenRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(baseUrl, httpClientAccount)
        {
        }

        public Task<CorpusTokenDTO> GetBlobCorpusReadTokenAsync()
        {
            return _blobAPI.GetBlobCorpusReadTokenAsync();
        }
    }

    public class BlobImageTokenRemoteRepository : BlobTokenRemoteRepository, IBlobImageTokenRemoteRepository
    {
        public BlobImageTokenRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(baseUrl, httpClientAccount)
        {
        }

        public Task<BlobTokenDTO> GetBlobImageReadContainerTokenAsync(string Id)
        {
            // The container-token calls are shared by several kinds of blob; only this kind name
            // tells them apart, so it must match what the server expects for images.
            return _blobAPI.GetReadContainerTokenAsync("BlobImage", Id);
        }

        /// <summary>
        /// retry is passed on unchanged and is false unless the caller asks.
        /// </summary>
        public Task<BlobTokenDTO> SetBlobImageWriteContainerTokenAsync(string Id, bool retry = false)
        {
            return _blobAPI.SetWriteContainerTokenAsync("BlobImage", Id, retry);
        }

        /// <summary>
        /// One request covers all the listed ids.
        /// </summary>
        public async Task<IEnumerable<BlobTokenDTO>> ListBlobImageContainerTokenAsync(List<string> listId)
        {
            return await _blobAPI.ListContainerTokenAsync("BlobImage", listId);
        }
    }

    public class BlobLayerTokenRemoteRepository : BlobTokenRemoteRepository, IBlobLayerTokenRemoteRepository
    {
        public BlobLayerTokenRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(baseUrl, httpClientAccount)
        {
        }

        public Task<BlobTokenDTO> GetBlobLayerReadContainerTokenAsync(string Id)
        {
            // Same shared calls as the image repository, under the layer kind name.
            return _blobAPI.GetReadContainerTokenAsync("BlobLayer", Id);
        }

        public Task<BlobTokenDTO> SetBlobLayerWriteContainerTokenAsync(string Id, bool retry = false)
        {
            return _blobAPI.SetWriteContainerTokenAsync("BlobLayer", Id, retry);
        }

        public async Task<IEnumerable<BlobTokenDTO>> ListBlobLayerContainerTokenAsync(List<string> listId)
        {
            return await _blobAPI.ListContainerTokenAsync("BlobLayer", listId);
        }
    }

    public class BlobSharingZipTokenRemoteRepository : BlobTokenRemoteRepository, IBlobSharingZipTokenRemoteRepository
    {
        public BlobSharingZipTokenRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(baseUrl, httpClientAccount)
        {
        }

        /// <summary>
        /// Reading a sharing zip takes the whole DTO through its own call, not an id through the
        /// shared container call; only the write uses the shared one.
        /// </summary>
        public Task<BlobTokenDTO> GetBlobSharingZipReadContainerTokenAsync(SharingZipDTO dto)
        {
            return _blobAPI.GetBlobSharingZipReadContainerTokenAsync(dto);
        }

        public Task<BlobTokenDTO> SetBlobSharingZipWriteContainerTokenAsync(string Id, bool retry = false)
        {
            return _blobAPI.SetWriteContainerTokenAsync("BlobSharingZip", Id, retry);
        }
    }

    public class BlobThumbnailTokenRemoteRepository : BlobTokenRemoteRepository, IBlobThumbnailTokenRemoteRepository
    {
        public BlobThumbnailTokenRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(baseUrl, httpClientAccount)
        {
        }

        /// <summary>
        /// Thumbnail and model read tokens are asked per language, not per blob id.
        /// </summary>
        public Task<ThumbnailTokenDTO> GetBlobThumbnailReadTokenAsync(string lang)
        {
            return _blobAPI.GetBlobThumbnailReadTokenAsync(lang);
        }
    }

    public class BlobModelTokenRemoteRepository : BlobTokenRemoteRepository, IBlobModelTokenRemoteRepository
    {
        public BlobModelTokenRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(baseUrl, httpClientAccount)
        {
        }

        public Task<ModelTokenDTO> GetBlobModelReadTokenAsync(string lang)
        {
            return _blobAPI.GetBlobModelReadTokenAsync(lang);
        }
    }

    public class BlobPictureTokenRemoteRepository : BlobTokenRemoteRepository, IBlobPictureTokenRemoteRepository
    {
        public BlobPictureTokenRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(baseUrl, httpClientAccount)
        {
        }

        /// <summary>
        /// Picture tokens are tied to no id: one read and one write token for all pictures.
        /// </summary>
        public Task<PictureTokenDTO> GetBlobPictureReadTokenAsync()
        {
            return _blobAPI.GetBlobPictureReadTokenAsync();
        }

        public Task<PictureTokenDTO> SetBlobPictureWriteTokenAsync()
        {
            return _blobAPI.SetBlobPictureWriteTokenAsync();
        }
    }
}

using http_shared.Domain.Services;
using Polly.Timeout;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Domain.Remote.Blobs;
using sync_shared.Domain.Services.Blobs;
using sync_shared.Domain.Services.Communication;
using sync_shared.Persistence.Remote.Blobs;
using sync_shared.Services.OpenAPI.v2;

namespace sync_shared.Services.Blobs
{
	/// <summary>
	/// The answer of a token call, or, when it fails, the error response made from its message as
	/// BlobCorpusTokenService makes it.
	/// </summary>
	internal static class TokenAnswer
	{
		/// <summary>
		/// The host of the blob-token API, as BlobCorpusTokenService names it.
		/// </summary>
		internal const string BlobServiceUrl = "https://newdata-eu-mservice.notesync.example";

		internal static async Task<TResponse> Of<TResponse>(IHttpClientAccount httpClientAccount, Func<Task<TResponse>> call, Func<string, TResponse> error)
		{
			try
			{
				return await call();
			}
			catch (ApiException<MessageDTO> exc)
			{
				return error(exc.Message);
			}
			catch (ApiException exc)
			{
				if (exc.StatusCode == 401) await httpClientAccount.TryAuthentificateOrDisconnect();
				return error("Not authorized.");
			}
			catch (TimeoutRejectedException)
			{
				return error("TimeOutException");
			}
			catch (Exception)
			{
				return error("Exception");
			}
		}
	}

	/// <summary>
	/// Read and write tokens of the image blob containers; a failed list gives null.
	/// </summary>
	public class BlobImageTokenService : IBlobImageTokenService
	{
		private readonly IHttpClientAccount _httpClientAccount;
		private readonly IBlobImageTokenRemoteRepository _blobImageTokenRemoteRepository;
		public BlobImageTokenService(IHttpClientAccount httpClientAccount)
		{
			_httpClientAccount = httpClientAccount;
			_blobImageTokenRemoteRepository = new BlobImageTokenRemoteRepository(TokenAnswer.BlobServiceUrl, httpClientAccount);
		}

		public Task<BlobTokenResponse> GetBlobImageReadContainerTokenAsync(string Id)
		{
			return TokenAnswer.Of(_httpClientAccount, async () => new BlobTokenResponse(await _blobImageTokenRemoteRepository.GetBlobImageReadContainerTokenAsync(Id)), message => new BlobTokenResponse(message));
		}

		public Task<BlobTokenResponse> SetBlobImageWriteContainerTokenAsync(string Id, bool retry = false)
		{
			return TokenAnswer.Of(_httpClientAccount, async () => new BlobTokenResponse(await _blobImageTokenRemoteRepository.SetBlobImageWriteContainerTokenAsync(Id, retry)), message => new BlobTokenResponse(message));
		}

		public Task<IEnumerable<BlobTokenDTO>> ListBlobImageContainerTokenAsync(List<string> listIds)
		{
			return TokenAnswer.Of(_httpClientAccount, () => _blobImageTokenRemoteRepository.ListBlobImageContainerTokenAsync(listIds), message => (IEnumerable<BlobTokenDTO>)null);
		}
	}

	/// <summary>
	/// Read and write tokens of the layer blob containers; a failed list gives null.
	/// </summary>
	public class BlobLayerTokenService : IBlobLayerTokenService
	{
		private readonly IHttpClientAccount _httpClientAccount;
		private readonly IBlobLayerTokenRemoteRepository _blobLayerTokenRemoteRepository;
		public BlobLayerTokenService(IHttpClientAccount httpClientAccount)
		{
			_httpClientAccount = httpClientAccount;
			_blobLayerTokenRemoteRepository = new BlobLayerTokenRemoteRepository(TokenAnswer.BlobServiceUrl, httpClientAccount);
		}

		public Task<BlobTokenResponse> GetBlobLayerReadContainerTokenAsync(string Id)
		{
			return TokenAnswer.Of(_httpClientAccount, async () => new BlobTokenResponse(await _blobLayerTokenRemoteRepository.GetBlobLayerReadContainerTokenAsync(Id)), message => new BlobTokenResponse(message));
		}

		public Task<BlobTokenResponse> SetBlobLayerWriteContainerTokenAsync(string Id, bool retry = false)
		{
			return TokenAnswer.Of(_httpClientAccount, async () => new BlobTokenResponse(await _blobLayerTokenRemoteRepository.SetBlobLayerWriteContainerTokenAsync(Id, retry)), message => new BlobTokenResponse(message));
		}

		public Task<IEnumerable<BlobTokenDTO>> ListBlobLayerContainerTokenAsync(List<string> listIds)
		{
			return TokenAnswer.Of(_httpClientAccount, () => _blobLayerTokenRemoteRepository.ListBlobLayerContainerTokenAsync(listIds), message => (IEnumerable<BlobTokenDTO>)null);
		}
	}

	/// <summary>
	/// Tokens of the shared zips: written by the sender, read by the contact it was shared with.
	/// </summary>
	public class BlobSharingZipTokenService : IBlobSharingZipTokenService
	{
		private readonly IHttpClientAccount _httpClientAccount;
		private readonly IBlobSharingZipTokenRemoteRepository _blobSharingZipTokenRemoteRepository;
		public BlobSharingZipTokenService(IHttpClientAccount httpClientAccount)
		{
			_httpClientAccount = httpClientAccount;
			_blobSharingZipTokenRemoteRepository = new BlobSharingZipTokenRemoteRepository(TokenAnswer.BlobServiceUrl, httpClientAccount);
		}

		public Task<BlobTokenResponse> GetBlobSharingZipReadContainerTokenAsync(string zipId, string fromContactId, TableTypeDef tableType)
		{
			var dto = new SharingZipDTO { ZipId = zipId, FromContactId = fromContactId, TableType = tableType };
			return TokenAnswer.Of(_httpClientAccount, async () => new BlobTokenResponse(await _blobSharingZipTokenRemoteRepository.GetBlobSharingZipReadContainerTokenAsync(dto)), message => new BlobTokenResponse(message));
		}

		public Task<BlobTokenResponse> SetBlobSharingZipWriteContainerTokenAsync(string Id, bool retry = false)
		{
			return TokenAnswer.Of(_httpClientAccount, async () => new BlobTokenResponse(await _blobSharingZipTokenRemoteRepository.SetBlobSharingZipWriteContainerTokenAsync(Id, retry)), message => new BlobTokenResponse(message));
		}
	}

	/// <summary>
	/// Read token of a news thumbnail.
	/// </summary>
	public class BlobThumbnailTokenService : IBlobThumbnailTokenService
	{
		private readonly IHttpClientAccount _httpClientAccount;
		private readonly IBlobThumbnailTokenRemoteRepository _blobThumbnailTokenRemoteRepository;
		public BlobThumbnailTokenService(IHttpClientAccount httpClientAccount)
		{
			_httpClientAccount = httpClientAccount;
			_blobThumbnailTokenRemoteRepository = new BlobThumbnailTokenRemoteRepository(TokenAnswer.BlobServiceUrl, httpClientAccount);
		}

		public Task<ThumbnailTokenResponse> GetBlobThumbnailReadTokenAsync(string lang)
		{
			return TokenAnswer.Of(_httpClientAccount, async () => new ThumbnailTokenResponse(await _blobThumbnailTokenRemoteRepository.GetBlobThumbnailReadTokenAsync(lang)), message => new ThumbnailTokenResponse(message));
		}
	}

	/// <summary>
	/// Read token of the model of a language.
	/// </summary>
	public class BlobModelTokenService : IBlobModelTokenService
	{
		private readonly IHttpClientAccount _httpClientAccount;
		private readonly IBlobModelTokenRemoteRepository _blobModelTokenRemoteRepository;
		public BlobModelTokenService(IHttpClientAccount httpClientAccount)
		{
			_httpClientAccount = httpClientAccount;
			_blobModelTokenRemoteRepository = new BlobModelTokenRemoteRepository(TokenAnswer.BlobServiceUrl, httpClientAccount);
		}

		public Task<ModelTokenResponse> GetBlobModelReadTokenAsync(string lang)
		{
			return TokenAnswer.Of(_httpClientAccount, async () => new ModelTokenResponse(await _blobModelTokenRemoteRepository.GetBlobModelReadTokenAsync(lang)), message => new ModelTokenResponse(message));
		}
	}

	/// <summary>
	/// Read and write tokens of the user's picture.
	/// </summary>
	public class BlobPictureTokenService : IBlobPictureTokenService
	{
		private readonly IHttpClientAccount _httpClientAccount;
		private readonly IBlobPictureTokenRemoteRepository _blobPictureTokenRemoteRepository;
		public BlobPictureTokenService(IHttpClientAccount httpClientAccount)
		{
			_httpClientAccount = httpClientAccount;
			_blobPictureTokenRemoteRepository = new BlobPictureTokenRemoteRepository(TokenAnswer.BlobServiceUrl, httpClientAccount);
		}

		public Task<PictureTokenResponse> GetBlobPictureReadTokenAsync()
		{
			return TokenAnswer.Of(_httpClientAccount, async () => new PictureTokenResponse(await _blobPictureTokenRemoteRepository.GetBlobPictureReadTokenAsync()), message => new PictureTokenResponse(message));
		}

		public Task<PictureTokenResponse> SetBlobPictureWriteTokenAsync()
		{
			return TokenAnswer.Of(_httpClientAccount, async () => new PictureTokenResponse(await _blobPictureTokenRemoteRepository.SetBlobPictureWriteTokenAsync()), message => new PictureTokenResponse(message));
		}
	}
}

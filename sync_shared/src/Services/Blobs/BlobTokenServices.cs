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
	/// What the token services share: the account, their remote repository on the blob-token API
	/// (the host BlobCorpusTokenService names), and the answer of a call, or, when it fails, the
	/// error response made from its message as BlobCorpusTokenService makes it.
	/// </summary>
	public abstract class BlobTokenServiceBase<TRemote>
	{
		private const string BlobServiceUrl = "https://newdata-eu-mservice.notesync.example";
		private readonly IHttpClientAccount _httpClientAccount;
		protected readonly TRemote Remote;

		protected BlobTokenServiceBase(IHttpClientAccount httpClientAccount, Func<string, IHttpClientAccount, TRemote> remote)
		{
			_httpClientAccount = httpClientAccount;
			Remote = remote(BlobServiceUrl, httpClientAccount);
		}

		/// <summary>
		/// A container token, or the response of the failure's message.
		/// </summary>
		protected Task<BlobTokenResponse> Token(Func<TRemote, Task<BlobTokenDTO>> call)
		{
			return Answer(async () => new BlobTokenResponse(await call(Remote)), message => new BlobTokenResponse(message));
		}

		protected async Task<TResponse> Answer<TResponse>(Func<Task<TResponse>> call, Func<string, TResponse> error)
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
				if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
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
	public class BlobImageTokenService : BlobTokenServiceBase<IBlobImageTokenRemoteRepository>, IBlobImageTokenService
	{
		public BlobImageTokenService(IHttpClientAccount httpClientAccount) : base(httpClientAccount, (url, account) => new BlobImageTokenRemoteRepository(url, account)) { }

		public Task<BlobTokenResponse> GetBlobImageReadContainerTokenAsync(string Id) => Token(remote => remote.GetBlobImageReadContainerTokenAsync(Id));

		public Task<BlobTokenResponse> SetBlobImageWriteContainerTokenAsync(string Id, bool retry = false) => Token(remote => remote.SetBlobImageWriteContainerTokenAsync(Id, retry));

		public Task<IEnumerable<BlobTokenDTO>> ListBlobImageContainerTokenAsync(List<string> listIds) => Answer(() => Remote.ListBlobImageContainerTokenAsync(listIds), message => null);
	}

	/// <summary>
	/// Read and write tokens of the layer blob containers; a failed list gives null.
	/// </summary>
	public class BlobLayerTokenService : BlobTokenServiceBase<IBlobLayerTokenRemoteRepository>, IBlobLayerTokenService
	{
		public BlobLayerTokenService(IHttpClientAccount httpClientAccount) : base(httpClientAccount, (url, account) => new BlobLayerTokenRemoteRepository(url, account)) { }

		public Task<BlobTokenResponse> GetBlobLayerReadContainerTokenAsync(string Id) => Token(remote => remote.GetBlobLayerReadContainerTokenAsync(Id));

		public Task<BlobTokenResponse> SetBlobLayerWriteContainerTokenAsync(string Id, bool retry = false) => Token(remote => remote.SetBlobLayerWriteContainerTokenAsync(Id, retry));

		public Task<IEnumerable<BlobTokenDTO>> ListBlobLayerContainerTokenAsync(List<string> listIds) => Answer(() => Remote.ListBlobLayerContainerTokenAsync(listIds), message => null);
	}

	/// <summary>
	/// Tokens of the shared zips: written by the sender, read by the contact it was shared with.
	/// </summary>
	public class BlobSharingZipTokenService : BlobTokenServiceBase<IBlobSharingZipTokenRemoteRepository>, IBlobSharingZipTokenService
	{
		public BlobSharingZipTokenService(IHttpClientAccount httpClientAccount) : base(httpClientAccount, (url, account) => new BlobSharingZipTokenRemoteRepository(url, account)) { }

		public Task<BlobTokenResponse> GetBlobSharingZipReadContainerTokenAsync(string zipId, string fromContactId, TableTypeDef tableType)
		{
			return Token(remote => remote.GetBlobSharingZipReadContainerTokenAsync(new SharingZipDTO { ZipId = zipId, FromContactId = fromContactId, TableType = tableType }));
		}

		public Task<BlobTokenResponse> SetBlobSharingZipWriteContainerTokenAsync(string Id, bool retry = false) => Token(remote => remote.SetBlobSharingZipWriteContainerTokenAsync(Id, retry));
	}

	/// <summary>
	/// Read token of a news thumbnail.
	/// </summary>
	public class BlobThumbnailTokenService : BlobTokenServiceBase<IBlobThumbnailTokenRemoteRepository>, IBlobThumbnailTokenService
	{
		public BlobThumbnailTokenService(IHttpClientAccount httpClientAccount) : base(httpClientAccount, (url, account) => new BlobThumbnailTokenRemoteRepository(url, account)) { }

		public Task<ThumbnailTokenResponse> GetBlobThumbnailReadTokenAsync(string lang) => Answer(async () => new ThumbnailTokenResponse(await Remote.GetBlobThumbnailReadTokenAsync(lang)), message => new ThumbnailTokenResponse(message));
	}

	/// <summary>
	/// Read token of the model of a language.
	/// </summary>
	public class BlobModelTokenService : BlobTokenServiceBase<IBlobModelTokenRemoteRepository>, IBlobModelTokenService
	{
		public BlobModelTokenService(IHttpClientAccount httpClientAccount) : base(httpClientAccount, (url, account) => new BlobModelTokenRemoteRepository(url, account)) { }

		public Task<ModelTokenResponse> GetBlobModelReadTokenAsync(string lang) => Answer(async () => new ModelTokenResponse(await Remote.GetBlobModelReadTokenAsync(lang)), message => new ModelTokenResponse(message));
	}

	/// <summary>
	/// Read and write tokens of the user's picture.
	/// </summary>
	public class BlobPictureTokenService : BlobTokenServiceBase<IBlobPictureTokenRemoteRepository>, IBlobPictureTokenService
	{
		public BlobPictureTokenService(IHttpClientAccount httpClientAccount) : base(httpClientAccount, (url, account) => new BlobPictureTokenRemoteRepository(url, account)) { }

		public Task<PictureTokenResponse> GetBlobPictureReadTokenAsync() => Answer(async () => new PictureTokenResponse(await Remote.GetBlobPictureReadTokenAsync()), message => new PictureTokenResponse(message));

		public Task<PictureTokenResponse> SetBlobPictureWriteTokenAsync() => Answer(async () => new PictureTokenResponse(await Remote.SetBlobPictureWriteTokenAsync()), message => new PictureTokenResponse(message));
	}
}

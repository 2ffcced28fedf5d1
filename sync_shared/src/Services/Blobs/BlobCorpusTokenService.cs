/*
 * Fetches a read token for blob corpus storage from a remote repository and wraps the outcome in a
 * CorpusTokenResponse. Every exception becomes a response carrying error text instead of reaching
 * the caller. An HTTP 401 also asks the shared account to re-authenticate or disconnect.
 */
using http_shared.Domain.Services;
using Polly;
using System;
using System.Threading.Tasks;
using Polly.Timeout;
using sync_shared.Domain.Remote.Blobs;
using sync_shared.Domain.Services.Blobs;
using sync_shared.Domain.Services.Communication;
using sync_shared.Persistence.Remote.Blobs;
using sync_shared.Services.OpenAPI.v2;

namespace sync_shared.Services.Blobs
{
	public class BlobCorpusTokenService : IBlobCorpusTokenService
	{
		private readonly IHttpClientAccount _httpClientAccount;
		private readonly IBlobCorpusTokenRemoteRepository _blobCorpusTokenRemoteRepository;
		public BlobCorpusTokenService(IHttpClientAccount httpClientAccount)
		{
			_httpClientAccount = httpClientAccount;
			// The repository's base address is fixed here rather than passed in. The repository
			// uses the same account object that the 401 branch later re-authenticates.
			_blobCorpusTokenRemoteRepository = new BlobCorpusTokenRemoteRepository("https://newdata-eu-mservice.notesync.example", httpClientAccount);
		}
		public async Task<CorpusTokenResponse> GetBlobCorpusReadTokenAsync()
		{
			try
			{
				return new CorpusTokenResponse(await _blobCorpusTokenRemoteRepository.GetBlobCorpusReadTokenAsync());
			}

			catch (ApiException<MessageDTO> exc)
			{

				return new CorpusTokenResponse(exc.Message);
			}
			catch (ApiException exc)
			{
				// Only a 401 triggers re-authentication; every other API status code still returns
				// this same text.
				if (exc.StatusCode == 401) await _httpClientAccount.TryAuthentificateOrDisconnect();
				return new CorpusTokenResponse("Not authorized.");
			}
			catch (TimeoutRejectedException)
			{
				return new CorpusTokenResponse("TimeOutException");
			}
			catch (Exception)
			{
				return new CorpusTokenResponse("Exception");
			}
		}
	}
}

/*
 * Manages the user's pseudonym, the contact list and invitation links, and shares cards,
 * flashcards, flashcard folders and notes with contacts. Each share method checks connectivity and
 * inputs, syncs the item's tables, downloads page images and drops pages whose image is not on the
 * device. It then hands the item and its pages to a private builder that writes an image zip and a
 * JSON description into the export folder. The files are uploaded with a write token keyed by a
 * fresh GUID, and the token id is sent to the sharing API with the chosen contact ids. All
 * builders clean and reuse one export folder, so two builds must not run at the same time.
 */
using main_shared.Aggregations;
using main_shared.Domain.Models.Sharing;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using Newtonsoft.Json;
using oauth_shared.Domain.Services;
using oauth_shared.Services.OpenAPI.v3;
using sync_shared.Domain.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using sync_shared.Domain.Services.Blobs;
using sync_shared.Domain.Models;
using mixpanel_shared.Domain.Services;
using sync_shared.Domain.Models.Base;
using http_shared.Domain.Services;
using DryIoc;
using sync_shared.Domain.Models.Attributes;

namespace main_shared.Services
{
	/// <summary>
	/// Holds the container, the collaborators built or resolved from it, and the signed-in user id.
	/// These are read once in the constructor and never reassigned, because every field is
	/// readonly.
	/// </summary>
	public class SharedSharingToContactService : ISharedSharingToContactService
	{
		/// <summary>
		/// Container used in the constructor and again inside most public methods, which resolve
		/// their per-item services on each call rather than keeping them as fields.
		/// </summary>
		private readonly IContainer _containerService;
		/// <summary>
		/// Contact sync helper, created here from the container rather than resolved. It handles
		/// pseudonym reads and writes, contact fetches, renames, deletion and adding a contact from
		/// an invitation token.
		/// </summary>
		private readonly IContactSynchroAggregation _contactSynchroAggregation;
		/// <summary>
		/// Downloads page image blobs and reports which ids from a given list have an image present
		/// on the device.
		/// </summary>
		private readonly IBlobFileSynchroAggregation _filesynchroAggregation;
        /// <summary>
        /// Writes the export zip and JSON files and uploads them. One instance is shared by all
        /// four zip builders and by the upload steps of the share methods.
        /// </summary>
        private readonly IFileAggregation _fileAggregation;
        private readonly IContactService _contactService;
        private readonly IHttpClientAccount _httpClientAccount;
        /// <summary>
        /// Signed-in user's id, read once from the account client in the constructor. It is used as
        /// the contact id of the user's own record for every pseudonym read and write.
        /// </summary>
        private readonly string _userId;
        /// <summary>
        /// Delay passed to every SyncTableAsync call in the share methods. The constructor sets it
        /// to one second.
        /// </summary>
        private readonly TimeSpan _delayQuickSynchro;

        /// <summary>
        /// Synchronous wrapper over the async pseudonym read and write, for callers that cannot
        /// await.
        /// </summary>
        public string UserPseudoName
		{
			get => __getPseudoName();
			set => __setPseudoName(value);
		}
		/// <summary>
		/// Runs the async read on the thread pool and blocks on Result until it finishes.
		/// _getPseudoName catches its own exceptions, so this returns null on failure rather than
		/// throwing.
		/// </summary>
		private string __getPseudoName()
		{
			return Task.Run(async () => 
			{
				return await _getPseudoName();
			}).Result;
		}
		/// <summary>
		/// Runs the async write on the thread pool and blocks with Wait. _setPseudoName has no
		/// catch, so an exception from the contact sync reaches the caller of the setter wrapped in
		/// an AggregateException.
		/// </summary>
		private void __setPseudoName(string value)
		{
			Task.Run(async () =>
			{
				await _setPseudoName(value);
			}).Wait();
		}

		/// <summary>
		/// Builds the two sync helpers and the file helper directly, resolves the account client
		/// and contact service, and then reads the user id. The container must be able to resolve
		/// IHttpClientAccount and IContactService, or construction fails.
		/// </summary>
		public SharedSharingToContactService(IContainer containerService)
		{
			_containerService = containerService;

            _contactSynchroAggregation = new ContactSynchroAggregation(_containerService);
            _filesynchroAggregation = new BlobFileSynchroAggregation(_containerService);
            _httpClientAccount = _containerService.Resolve<IHttpClientAccount>();

            _contactService = _containerService.Resolve<IContactService>();
            _fileAggregation = new FileAggregation();
            // Works out the quick-sync delay. With 0 elapsed minutes, the seconds value is (1 - 0)
            // * 1 = 1, so TimeSpan(0, 0, 1) is one second.
            int AlwaysQuickSynchroEllapsed = 0;
            int DelayBetweenQuickSynchro = (1 - AlwaysQuickSynchroEllapsed) * 1;
            _delayQuickSynchro = new TimeSpan(0, AlwaysQuickSynchroEllapsed, DelayBetweenQuickSynchro);

            // Read after the account client is resolved, because the user id comes from it.
            _userId = _httpClientAccount.UserID;
		}

		/// <summary>
		/// Reads the user's own record from the local store. If there is none, it asks the contact
		/// sync to fetch the pseudonym and, when that reports true, reads the store again. Returns
		/// null when either path yields nothing or anything throws.
		/// </summary>
		private async Task<string> _getPseudoName()
		{
			try
			{
				var contact = await _contactService.GetByIdAsync(_userId, true);
				if (contact == null)
				{
					// A false result returns null at once, without a second read. After a true
					// result the record is read again and may still be missing, which the
					// null-conditional turns into null.
					if (await _contactSynchroAggregation.GetUserPseudoName(_userId))
					{
						contact = await _contactService.GetByIdAsync(_userId, true);
						return contact?.PseudoName;
					}
					else
						return null;
				}
				return contact?.PseudoName;
			}
			catch (Exception e)
			{
			}
			// Reached only after an exception was caught, so a network or store error looks the
			// same to callers as having no pseudonym.
			return null;
		}


		private async Task _setPseudoName(string value)
		{
			// Null or empty values are ignored, so the UserPseudoName setter cannot clear a
			// pseudonym. Any other value goes straight to the contact sync together with the
			// user's id.
			if (string.IsNullOrEmpty(value)) return;
			await _contactSynchroAggregation.SetUserPseudoName(value, _userId);
		}

		/// <summary>
		/// Delete sharing contact
		/// </summary>
		/// <returns></returns>
		public async Task<bool> DeleteSharingContact(string contactId)
		{
			// Returns whatever the contact sync reports for the deletion. Any exception turns into
			// false.
			try
			{
				return await _contactSynchroAggregation.DeleteContact(contactId);
			}
			catch (Exception e)
			{
			}
			return false;
		}

		/// <summary>
		/// Get contact Pseudo Name
		/// </summary>
		/// <param name="contactId"></param>
		/// <returns></returns>
		public async Task<string> GetContactPseudoNameAsync(string contactId)
		{
			try
			{
				// Same two-step lookup as _getPseudoName, but for any contact and without the
				// extra true argument. It tries the local store, then a remote fetch through
				// GetContact, then a second local read when the fetch returns true.
				var contact = await _contactService.GetByIdAsync(contactId);
				if (contact == null)
				{
					if (await _contactSynchroAggregation.GetContact(contactId))
					{
						contact = await _contactService.GetByIdAsync(contactId);
						return contact?.PseudoName;
					}
					else
						return null;
				}
				return contact?.PseudoName;
			}
			catch (Exception e)
			{
			}
			// Reached only when an exception was caught.
			return null;
		}

		/// <summary>
		/// Update contact Pseudo Name
		/// </summary>
		/// <param name="contactId"></param>
		/// <param name="pseudoname"></param>
		/// <returns></returns>
		public async Task<bool> UpdateContactPseudoNameAsync(string contactId, string pseudoname)
		{
			try
			{
				// Rejects an empty pseudonym and any contact missing from the local store before
				// the sync call, so an unknown contactId returns false without reaching the
				// contact sync.
				if (string.IsNullOrEmpty(pseudoname)) return false;
				var contact = await _contactService.GetByIdAsync(contactId);
				if (null == contact) return false;
				return await _contactSynchroAggregation.UpdateContactPseudoName(pseudoname, contactId);
			}
			catch (Exception e)
			{
			}
			return false;
        }


        /// <summary>
        /// Is Share Authorised
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsShareAuthorizedAsync()
        {
            // Sharing is allowed only when the user has a non-empty pseudonym. A failed lookup
            // counts as not allowed, because _getPseudoName returns null on error.
            var pseudo = await _getPseudoName();
            return !string.IsNullOrEmpty(pseudo);
        }

        /// <summary>
        /// List of Contacts
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<ContactDTO>> ListOfContacts()
        {
            try
            {
                List<ContactDTO> listContactDto = new List<ContactDTO>();

                // Refreshes contacts and their pseudonyms only when online. Offline, the locally
                // stored list is returned as it is.
                if (_httpClientAccount.IsConnectedToInternet())
                {
                    await _contactSynchroAggregation.UpdateContactListWithPseudoNameAsync(_userId);
                }

                // Reads the local list ordered by pseudonym, called with 0 and 200. Records
                // flagged IsUser are skipped, so the user's own record does not appear among their
                // contacts.
                var Contacts = _contactService.ListOrderedByPseudo(0, 200);
                foreach (var Contact in Contacts)
                {
                    if (! Contact.IsUser)
                    {
                        // Only the id and pseudonym are copied into the DTO returned to callers.
                        ContactDTO contactDTO = new ContactDTO()
                        {
                            ContactID = Contact.ContactId,
                            PseudoName = Contact.PseudoName,
                        };

                        listContactDto.Add(contactDTO);
                    }
                }

                return listContactDto;
            }
            catch (Exception e)
            {
            }
            // Reached only when an exception was caught. Callers get an empty list, not null.
            return new List<ContactDTO>();
        }

        /// <summary>
        /// Request Invitation Url Link to Share
        /// </summary>
        /// <returns></returns>
        public async Task<string> RequestInvitationUrlLinkToShare()
        {
            try
            {
                // Without a pseudonym no link is built, and the empty string is returned.
                var pseudoName = await _getPseudoName();
                if (string.IsNullOrEmpty(pseudoName)) return string.Empty;
                // Percent-encodes the pseudonym so spaces or ampersands cannot break the query
                // string. ParseInvitationLinkPseudoName undoes this with UnescapeDataString.
                var escapedPseudo = System.Uri.EscapeDataString(pseudoName);

                var _userContactService = this._containerService.Resolve<IUserContactService>();
                // Asks the server for the user's contact token. Only a Created or Updated status
                // yields a link. Any other status, or a failed response, gives the empty string.
                var response = await _userContactService.GetPseudoTokenAsync();
                if (response.Success)
                {
                    if (response.Item.PseudoTokenStatus == PseudoTokenStatusType.Created || response.Item.PseudoTokenStatus == PseudoTokenStatusType.Updated)
                    {
                        // The link carries the escaped pseudonym as p and the contact token as c,
                        // the two parameter names the parse methods look for.
                        return "https://online.notes-app.example/info/contact?p=" + escapedPseudo + "&c=" + response.Item.ContactToken;
                    }
                    return string.Empty;
                }
            }
            catch (Exception e)
            {
            }
            // Also covers the case where an exception was caught.
            return string.Empty;
        }

        /// <summary>
        /// Parse Invitation Link PseudoName
        /// </summary>
        /// <returns></returns>
        public string ParseInvitationLinkPseudoName(string urllink)
        {
            // Skips the fixed app-link prefix by its length instead of comparing it. The rest is
            // split on &, and only the first two parts are examined. A link with fewer than two
            // parts throws, and the catch returns null.
            try
            {
                var urlSplit = urllink.Substring("meldazalink://contact?".Length).Split('&');
                string encodedpseudo = null;
                if (urlSplit[0].StartsWith("p"))
                {
                    encodedpseudo = urlSplit[0];
                }
                // If both parts start with p, this later check wins, so the second part is used.
                if (urlSplit[1].StartsWith("p"))
                {
                    encodedpseudo = urlSplit[1];
                }
                // Takes the text after the first =. For p=Blue%20Fox this is Blue%20Fox, which
                // unescapes to Blue Fox. If no part starts with p, the value is null and
                // UnescapeDataString throws, so the method returns null.
                string contactPseudo = encodedpseudo?.Split('=')[1];
                contactPseudo = System.Uri.UnescapeDataString(contactPseudo);
                // Caps the decoded pseudonym at 50 characters before validation, so a 60-character
                // value keeps its first 50.
                if (contactPseudo.Length > 50)
                {
                    contactPseudo = contactPseudo.Substring(0, 50);
                }
                

                // The whole string must consist of word characters, whitespace or hyphens. Blue
                // Fox matches and is returned; Blue.Fox gives null. An empty value such as the one
                // from p= also matches, and the empty string is returned.
                string pattern = @"^[\w\s-]*$";
                Match match = Regex.Match(contactPseudo, pattern, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    return match.Value;
                }

                return null;
            }
            catch (Exception e)
            {
            }
            return null;
        }


        /// <summary>
        /// Extracts the contact token from the c parameter of an app link, using the same prefix
        /// skip and two-part split as ParseInvitationLinkPseudoName. Returns null if no part starts
        /// with c, the value is not exactly 32 characters long, or no hexadecimal character is
        /// found.
        /// </summary>
        private string _ParseInvitationLinkToken(string urllink)
        {
            try
            {
                var urlSplit = urllink.Substring("meldazalink://contact?".Length).Split('&');
                string encodedpseudo = null;
                if (urlSplit[0].StartsWith("c"))
                {
                    encodedpseudo = urlSplit[0];
                }
                if (urlSplit[1].StartsWith("c"))
                {
                    encodedpseudo = urlSplit[1];
                }
                // There is no null-conditional here: when neither part starts with c, this line
                // throws and the catch returns null.
                string contactPseudo = encodedpseudo.Split('=')[1];
                if (contactPseudo.Length != 32) return null;


                // The pattern is not anchored, so Match.Value is the first run of hexadecimal
                // characters, matched case-insensitively. A 32-character value made only of such
                // characters comes back whole.
                string pattern = @"[0-9A-F]+";
                Match match = Regex.Match(contactPseudo, pattern, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    return match.Value;
                }
            }
            catch (Exception e)
            {
            }
            return null;
        }



        /// <summary>
        /// Add Contact With InvitationLink
        /// </summary>
        /// <param name="urllink"></param>
        /// <returns></returns>
        public async Task<ContactStatusType> AddContactWithInvitationLink(string urllink, CancellationToken cancellationToken)
        {
            try
            {
                var _userContactService = this._containerService.Resolve<IUserContactService>();

                // The prefix test lower-cases the link first. The parse helpers skip the prefix by
                // length, so a link written with an upper-case scheme still parses.
                if (!urllink.ToLower().StartsWith("meldazalink://contact?"))
                {
                    // Link Not Authorised for al
                    return ContactStatusType.TokenNotFound;
                }
                // Only the token is needed to add the contact. The pseudonym carried in the link
                // is not read here.
                var token = _ParseInvitationLinkToken(urllink);
                if (string.IsNullOrEmpty(token))
                {
                    return ContactStatusType.TokenNotFound;
                }

                // The contact sync returns the resulting status, and cancellation is passed
                // through to it.
                return await _contactSynchroAggregation.AddContactPseudoNameAndDownloadPicture(token, cancellationToken);
            }
            catch (Exception e)
            {
            }
            // Reached when an exception was caught, including the one from ToLower when urllink is
            // null.
            return ContactStatusType.Unspecified;
        }



        /// <summary>
        /// Create Card Zip files
        /// </summary>
        private async Task<bool> _CreateFlashCardZipAndJsonFiles(string itemGuid, FlashCard flashCard, IEnumerable<FlashCardPage> listFlashCardPages, CancellationToken cancellationToken)
        {
            // Builds the JSON description of one flashcard and its pages, copies each page image
            // into the export folder, and then saves the zip and the JSON under itemGuid. Returns
            // false if either save fails or anything throws.
            try
            {
                // create json file
                JsonSharingZipFlashCard jsonSharingZipFlashCard = new JsonSharingZipFlashCard()
                {
                    CreationDate = flashCard.CreationDate,
                    PagesCount = flashCard.PagesCount,
                    ColorValue = flashCard.ColorValue,
                    ListPage = new List<JsonSharingFlashCardPage>(),
                };
                // Materialised once, so the JSON loop and the copy loop see the same pages in the
                // same order.
                var listPage = listFlashCardPages.ToList();
                foreach (var cardpage in listPage)
                {
                    JsonSharingFlashCardPage jsonSharingCardPage = new JsonSharingFlashCardPage()
                    {
                        BlobImageId = cardpage.BlobImageId,
                        Height = cardpage.Height,
                        Width = cardpage.Width,
                        PaperId = cardpage.PaperId,
                        PageId = cardpage.PageId,
                        IsBack = cardpage.IsBack,
                    };
                    jsonSharingZipFlashCard.ListPage.Add(jsonSharingCardPage);
                }

                // zip files
                _fileAggregation.CleanExportZipFolder();
                // The export folder was just cleaned, so images left from an earlier build are not
                // packed into this zip. Copy results are ignored here, so a page whose image fails
                // to copy stays in the JSON.
                foreach (var cardpage in listPage)
                {
                    _fileAggregation.CopyImageFromDocumentToZipExportFolder(cardpage.BlobImageId, BlobImageType.Document);
                }

                // The JSON is written only after the zip save succeeds. A false result therefore
                // means the zip or the JSON was not saved.
                bool res = await _fileAggregation.SaveExportZipInFolder(itemGuid, cancellationToken);
                if (res)
                {
                    var jsonText = Newtonsoft.Json.JsonConvert.SerializeObject(jsonSharingZipFlashCard);
                    res = await _fileAggregation.SaveJsonZipInFolder(itemGuid, jsonText, cancellationToken);
                }

                return res;
            }
            catch (Exception e)
            {
            }
            return false;
        }
        /// <summary>
        /// Folder variant: one JSON entry per flashcard, each holding the pages whose FlashCardId
        /// matches it, and one zip holding every page image passed in.
        /// </summary>
        private async Task<bool> _CreateFlashCardFolderZipAndJsonFiles(string itemGuid, FlashCardFolder flashCardFolder, IEnumerable<FlashCard> listFlashCard, IEnumerable<FlashCardPage> listFlashCardPages, CancellationToken cancellationToken)
        {
            // The folder's PagesCount field is filled from FlashCardsCount, which is the number of
            // flashcards, not a page total.
            try
            {
                // create json file
                JsonSharingZipFlashCardFolder jsonSharingZipFlashCardFolder = new JsonSharingZipFlashCardFolder()
                {
                    PagesCount = flashCardFolder.FlashCardsCount,
                    ColorValue = flashCardFolder.ColorValue,
                    listFlashCard = new List<JsonSharingZipFlashCard>(),
                };
                // Pages are matched to cards by FlashCardId. A page whose card is not in
                // listFlashCard is left out of the JSON, but the later copy loop still puts its
                // image into the zip.
                foreach (var fc in listFlashCard)
                {
                    JsonSharingZipFlashCard jsonSharingZipFlashCard = new JsonSharingZipFlashCard()
                    {
                        CreationDate = fc.CreationDate,
                        ColorValue = fc.ColorValue,
                        Latitude = fc.Latitude,
                        Longitude = fc.Longitude,
                        GeoLocation = fc.GeoLocation,
                        PagesCount = fc.PagesCount,
                        ListPage = new List<JsonSharingFlashCardPage>(),
                    };
                    var listPage = listFlashCardPages.Where(p => p.FlashCardId == fc.Id).ToList();
                    foreach (var cardpage in listPage)
                    {
                        JsonSharingFlashCardPage jsonSharingCardPage = new JsonSharingFlashCardPage()
                        {
                            BlobImageId = cardpage.BlobImageId,
                            Height = cardpage.Height,
                            Width = cardpage.Width,
                            PaperId = cardpage.PaperId,
                            PageId = cardpage.PageId,
                            IsBack = cardpage.IsBack,
                        };
                        jsonSharingZipFlashCard.ListPage.Add(jsonSharingCardPage);
                    }
                    jsonSharingZipFlashCardFolder.listFlashCard.Add(jsonSharingZipFlashCard);
                }
                // Cards are sorted by CreationDate after they are built, so their order in the
                // JSON does not depend on the order the caller passed.
                jsonSharingZipFlashCardFolder.listFlashCard = jsonSharingZipFlashCardFolder.listFlashCard.OrderBy(p => p.CreationDate).ToList();
                

                // zip files
                _fileAggregation.CleanExportZipFolder();
                // Copies every page image in the folder, including those of cards dropped by the
                // share method's trimming, if any were passed in.
                foreach (var cardpage in listFlashCardPages)
                {
                    _fileAggregation.CopyImageFromDocumentToZipExportFolder(cardpage.BlobImageId, BlobImageType.Document);
                }

                bool res = await _fileAggregation.SaveExportZipInFolder(itemGuid, cancellationToken);
                if (res)
                {
                    var jsonText = Newtonsoft.Json.JsonConvert.SerializeObject(jsonSharingZipFlashCardFolder);
                    res = await _fileAggregation.SaveJsonZipInFolder(itemGuid, jsonText, cancellationToken);
                }

                return res;
            }
            catch (Exception e)
            {
            }
            return false;
        }
        /// <summary>
        /// Note variant: the JSON carries the title and each page's SortOrder, and every listed
        /// page image is copied into the zip without checking whether the copy worked.
        /// </summary>
        private async Task<bool> _CreateNoteZipAndJsonFiles(string itemGuid, Note note, IEnumerable<NotePage> listNotePages, CancellationToken cancellationToken)
        {
            try
            {
                // create json file
                JsonSharingZipNote jsonSharingZipNote = new JsonSharingZipNote()
                {
                    Title = note.Title,
                    PagesCount = note.PagesCount,
                    ColorValue = note.ColorValue,
                    listPage = new List<JsonSharingNotePage>(),
                };
                // Pages are written in the order given. The share method has already renumbered
                // SortOrder when it trimmed pages.
                foreach (var notepage in listNotePages)
                {
                    JsonSharingNotePage jsonSharingNotePage = new JsonSharingNotePage()
                    {
                        BlobImageId = notepage.BlobImageId,
                        Height = notepage.Height,
                        Width = notepage.Width,
                        PaperId = notepage.PaperId,
                        PageId = notepage.PageId,
                        SortOrder = notepage.SortOrder,
                    };
                    jsonSharingZipNote.listPage.Add(jsonSharingNotePage);
                }

                // zip files
                _fileAggregation.CleanExportZipFolder();
                foreach (var notepage in listNotePages)
                {
                    _fileAggregation.CopyImageFromDocumentToZipExportFolder(notepage.BlobImageId, BlobImageType.Document);
                }

                bool res = await _fileAggregation.SaveExportZipInFolder(itemGuid, cancellationToken);
                if (res)
                {
                    var jsonText = Newtonsoft.Json.JsonConvert.SerializeObject(jsonSharingZipNote);
                    res = await _fileAggregation.SaveJsonZipInFolder(itemGuid, jsonText, cancellationToken);
                }

                return res;
            }
            catch (Exception e)
            {
            }
            return false;
        }


        /// <summary>
        /// Card variant: like the note builder, but a page whose image copy returns null is removed
        /// from the JSON and PagesCount is reset to the remaining count. The JSON then lists only
        /// pages whose image was copied.
        /// </summary>
        private async Task<bool> _CreateCardZipAndJsonFiles(string itemGuid, Card card, IEnumerable<CardPage> listCardPagesInDocument, CancellationToken cancellationToken)
        {
            try
            {
                // create json file
                JsonSharingZipCard jsonSharingZipCard = new JsonSharingZipCard()
                {
                    Title = card.Title,
                    PagesCount = card.PagesCount,
                    ColorValue = card.ColorValue,
                    listPage = new List<JsonSharingCardPage>(),
                };
                foreach(var cardpage in listCardPagesInDocument)
                {
                    JsonSharingCardPage jsonSharingCardPage = new JsonSharingCardPage()
                    {
                        BlobImageId = cardpage.BlobImageId,
                        Height = cardpage.Height,
                        Width = cardpage.Width,
                        PaperId = cardpage.PaperId,
                        PageId = cardpage.PageId,
                        SortOrder = cardpage.SortOrder,
                    };                    
                    jsonSharingZipCard.listPage.Add(jsonSharingCardPage);
                }
                // zip files
                _fileAggregation.CleanExportZipFolder();
                // Loops over a ToList copy, so removing from listPage inside the loop does not
                // break the enumeration. With pages a, b and c, where b's copy returns null, the
                // JSON keeps a and c and PagesCount becomes 2. The kept pages keep their earlier
                // SortOrder values.
                foreach (var cardpage in jsonSharingZipCard.listPage.ToList())
                {
                    if (_fileAggregation.CopyImageFromDocumentToZipExportFolder(cardpage.BlobImageId, BlobImageType.Document) == null)
                    {
                        jsonSharingZipCard.listPage.Remove(cardpage);
                        jsonSharingZipCard.PagesCount = jsonSharingZipCard.listPage.Count();
                    }
                }

                // The save order is the same as in the other builders: zip first, then the JSON
                // only if the zip succeeded.
                bool res = await _fileAggregation.SaveExportZipInFolder(itemGuid, cancellationToken);
                if (res)
                {
                    var jsonText = Newtonsoft.Json.JsonConvert.SerializeObject(jsonSharingZipCard);
                    res = await _fileAggregation.SaveJsonZipInFolder(itemGuid, jsonText, cancellationToken);
                }

                return res;
            }
            catch (Exception e)
            {
            }
            return false;
        }



        /// <summary>
        /// Sharing Card to Contact
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ShareCardToContactAsync(string cardId, IEnumerable<ContactDTO> contacts, CancellationToken cancellationToken)
        {
            // Share flow for a card: validate, sync, download images, trim pages that have no
            // local image, build the zip, upload it and register the share. Any failed step, and
            // any caught exception, returns false.
            try
            {
                // Sharing needs the network for sync, upload and the share call, so an offline
                // device returns false at once.
                if (!_httpClientAccount.IsConnectedToInternet()) return false;

                // variables
                if (contacts == null) return false;
                if (contacts.Count() == 0) return false;
                // Services are resolved per call from the container.
                var cardService = _containerService.Resolve<ICardService>();
                var cardPageService = _containerService.Resolve<ICardPageService>();
                var card = await cardService.GetByIdAsync(cardId);
                if (null == card) return false;

                IEnumerable<CardPage> listCardPages = cardPageService.ListOrderedByPageFromParentId(cardId);
                // An empty page list stops here, so a card without pages is never shared.
                if (listCardPages?.Count() == 0) return false;

                // Download missing Data
                await cardService.SyncTableAsync(50, _delayQuickSynchro, cancellationToken);
                // Both tables are synced, using 50 and the one-second quick-sync delay, before
                // images are fetched.
                await cardPageService.SyncTableAsync(50, _delayQuickSynchro, cancellationToken);

                // Cancellation is checked between steps, so a cancelled share stops before the
                // next step and reports false.
                if (cancellationToken.IsCancellationRequested) return false;
                // Downloads the card's page images. The result is not checked, because the next
                // call checks which images are actually on the device.
                await _filesynchroAggregation.DownloadBlobFileForCardPagesAsync(cardId, false, cancellationToken);

                var listBlobImageIds = listCardPages.Select(p => p.BlobImageId).ToList();
                if (cancellationToken.IsCancellationRequested) return false;
                // Returns the requested ids that have an image on the device. Null or empty means
                // nothing can be shared.
                IEnumerable<string> listBlobImagesDownloadedIds = await _filesynchroAggregation.GetListOfBlobImagesDownloadedOnDeviceFromList(listBlobImageIds, cancellationToken);
                if (listBlobImagesDownloadedIds == null) return false;
                if (listBlobImagesDownloadedIds.Count() == 0) return false;


                // case of missing of images blob 
                if (listCardPages.Count() != listBlobImagesDownloadedIds?.Count())
                {
                    // case of missing images
                    List<CardPage> cardPagesTemp = new List<CardPage>();
                    // When some images are missing, the page list is rebuilt in the order of the
                    // downloaded ids, keeping only pages whose image is present. Pages A, B and C
                    // with only a and c downloaded become A and C.
                    foreach (var blobImageId in listBlobImagesDownloadedIds)
                    {
                        if (listCardPages.Any(p => p.BlobImageId == blobImageId))
                        {
                            cardPagesTemp.AddRange(listCardPages.Where(p => p.BlobImageId == blobImageId).ToList());
                        }
                    }
                    listCardPages = cardPagesTemp;
                    // PagesCount and SortOrder are rewritten on the in-memory card and pages, so
                    // the JSON numbers the kept pages 1 to n without gaps. In the example, A gets
                    // 1 and C gets 2.
                    card.PagesCount = listCardPages.Count();
                    for (int i = 1; i <= card.PagesCount; i++)
                    {
                        listCardPages.ElementAt(i - 1).SortOrder = i;
                    }
                }


                // create zip card inside json file
                string itemGuid = Guid.NewGuid().ToString();
                // A fresh GUID names the local zip and JSON and the upload that follows, so each
                // share produces its own files.
                if (!await _CreateCardZipAndJsonFiles(itemGuid, card, listCardPages, cancellationToken))
                {
                    return false;
                }


                // create token write account
                var containerTokenService = this._containerService.Resolve<IBlobSharingZipTokenService>();
                // Requests a write token for the new GUID. Without a successful response and a
                // non-empty UrlToken, nothing is uploaded and the method returns false.
                var tokenResponse = await containerTokenService.SetBlobSharingZipWriteContainerTokenAsync(itemGuid, true);
                if (tokenResponse.Success && !string.IsNullOrEmpty(tokenResponse.Item.UrlToken))
                {
                    var blobToken = tokenResponse.Item;
                    // Both uploads run even if the first one fails. Both must report
                    // CloudErrorType.None before the share call is made.
                    var uploadResult = await _fileAggregation.UploadZipFileFromDocument(itemGuid, blobToken, cancellationToken);
                    var uploadInfoResult = await _fileAggregation.UploadJsonZipFileFromDocument(itemGuid, blobToken, cancellationToken);
                    if (uploadResult == CloudErrorType.None && uploadInfoResult == CloudErrorType.None)
                    {
                        // share with contacts
                        var listIds = contacts.Select(p => p.ContactID).ToList() ;
                        var _userContactService = this._containerService.Resolve<IUserContactService>();
                        // ZipId is the token's Id, which ties the share to the uploaded files.
                        // ItemId is the local card id and TableType marks the item kind.
                        var sharingItem = new SharingItemDTO()
                        {
                            ItemId = cardId,
                            ListOfContactId = listIds,
                            TableType = TableTypeDef.Card,
                            ZipId = blobToken.Id,
                        };
                            
                        // call API
                        var sharewithResult = await _userContactService.ShareWithContactsAsync(sharingItem);
                        // Success also requires at least one contact reported as shared. Only then
                        // is the share tracked, with the number of chosen contacts and the number
                        // of pages actually sent.
                        if (sharewithResult.Success && sharewithResult.Item.NbOfSharingContact > 0)
                        {
                            this._containerService.Resolve<IAnalyticService>().TrackInAppItemShare("Index Cards", contacts.Count(), listCardPages.Count());
                            return true;
                        }
                        // The API either failed or shared with no contact.
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }



        /// <summary>
        /// Sharing FlashCard Folder to Contact
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ShareFlashcardFolderToContactAsync(string flashCardFolderId, IEnumerable<ContactDTO> contacts, CancellationToken cancellationToken)
        {
            // Folder share: gathers the pages of every flashcard in the folder, syncs the three
            // tables and downloads all page images by id. It then drops missing pages and any
            // flashcard left with no pages before building one zip for the folder.
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                {
                    return false;
                }

                // variables
                if (contacts == null)
                {
                    return false;
                }
                if (contacts.Count() == 0)
                {
                    return false;
                }
                var flashcardService = _containerService.Resolve<IFlashCardService>();
                var flashcardPageService = _containerService.Resolve<IFlashCardPageService>();
                var flashcardFolderService = _containerService.Resolve<IFlashCardFolderService>();
                var flashcardFolder = await flashcardFolderService.GetByIdAsync(flashCardFolderId);
                if (null == flashcardFolder)
                {
                    return false;
                }

                // A folder with no flashcards is not shared.
                IEnumerable<FlashCard> listFlashCard = flashcardService.ListByParentId(flashCardFolderId);
                if (listFlashCard == null)
                {
                    return false;
                }
                if (listFlashCard.Count() == 0)
                {
                    return false;
                }

                // Pages of all cards are pooled into one list. A card whose page list is null adds
                // nothing.
                List<FlashCardPage> listAllFlashCardPagesInFolder = new();
                foreach (var flashcard in listFlashCard)
                {
                    var flashcardPages = flashcardPageService.ListOrderedByPageFromParentId(flashcard.Id);
                    if (flashcardPages != null)
                    {
                        listAllFlashCardPagesInFolder.AddRange(flashcardPages);
                    }
                }

                if (listAllFlashCardPagesInFolder == null)
                {
                    return false;
                }
                // Stops when no card in the folder has any page.
                if (listAllFlashCardPagesInFolder.Count() == 0)
                {
                    return false;
                }


                // Download missing Data
                await flashcardFolderService.SyncTableAsync(50, _delayQuickSynchro, cancellationToken);
                // Folder, card and page tables are each synced before the images are requested.
                await flashcardService.SyncTableAsync(50, _delayQuickSynchro, cancellationToken);
                await flashcardPageService.SyncTableAsync(50, _delayQuickSynchro, cancellationToken);




                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }


                var listBlobImageIds = listAllFlashCardPagesInFolder.Select(p => p.BlobImageId).ToList();
                // Images are requested by id for the whole folder, rather than by parent id as in
                // the single-item shares.
                await _filesynchroAggregation.DownloadBlobFileForFlashCardFolderPagesAsync(listBlobImageIds, false, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }
                

                IEnumerable<string> listBlobImagesDownloadedIds = await _filesynchroAggregation.GetListOfBlobImagesDownloadedOnDeviceFromList(listBlobImageIds, cancellationToken);


                if (listBlobImagesDownloadedIds == null)
                {
                    return false;
                }
                if (listBlobImagesDownloadedIds.Count() == 0)
                {
                    return false;
                }

                // case of missing of images blob 
                if (listAllFlashCardPagesInFolder.Count() != listBlobImagesDownloadedIds?.Count())
                {
                    // case of missing images
                    List<FlashCardPage> cardPagesTemp = new List<FlashCardPage>();
                    // Keeps pages whose image is on the device, in the order of the downloaded
                    // ids.
                    foreach (var imageIdDownloaded in listBlobImagesDownloadedIds)
                    {
                        var selectedFlashCardPage = listAllFlashCardPagesInFolder.Where(p => p.BlobImageId == imageIdDownloaded).ToList();
                        if (selectedFlashCardPage != null && selectedFlashCardPage.Count() > 0)
                        {
                            cardPagesTemp.AddRange(selectedFlashCardPage);
                        }
                    }
                    listAllFlashCardPagesInFolder = cardPagesTemp;

                    List<FlashCard> listFlashCardTemp = new List<FlashCard>();
                    // Then keeps only flashcards that still have at least one page, and resets
                    // each kept card's PagesCount. With card X (pages a, b), card Y (page c) and
                    // only a downloaded, X stays with PagesCount 1 and Y is dropped.
                    foreach (var flashCard in listFlashCard)
                    {
                        if (listAllFlashCardPagesInFolder.Any(p => p.FlashCardId == flashCard.Id))
                        {
                            flashCard.PagesCount = listAllFlashCardPagesInFolder.Where(p => p.FlashCardId == flashCard.Id).ToList().Count();
                            listFlashCardTemp.Add(flashCard);
                        }
                    }
                    listFlashCard = listFlashCardTemp;
                    // The builder writes FlashCardsCount as the folder's PagesCount, so it must
                    // reflect the trimmed list, which is 1 in the example.
                    flashcardFolder.FlashCardsCount = listFlashCard.Count();
                }
                


                // create zip card inside json file
                string itemGuid = Guid.NewGuid().ToString();
                // The builder receives the trimmed cards and pages, so the zip and JSON describe
                // only what was downloaded.
                if (! await _CreateFlashCardFolderZipAndJsonFiles(itemGuid, flashcardFolder, listFlashCard, listAllFlashCardPagesInFolder, cancellationToken))
                {
                    return false;
                }





                // create token write account
                var containerTokenService = this._containerService.Resolve<IBlobSharingZipTokenService>();
                // Token, upload and share steps match the card share, with TableType set to
                // FlashcardFolder and ItemId set to the folder id.
                var tokenResponse = await containerTokenService.SetBlobSharingZipWriteContainerTokenAsync(itemGuid, true);
                if (tokenResponse.Success && !string.IsNullOrEmpty(tokenResponse.Item.UrlToken))
                {
                    var blobToken = tokenResponse.Item;
                    var uploadResult = await _fileAggregation.UploadZipFileFromDocument(itemGuid, blobToken, cancellationToken);
                    var uploadInfoResult = await _fileAggregation.UploadJsonZipFileFromDocument(itemGuid, blobToken, cancellationToken);
                    if (uploadResult == CloudErrorType.None && uploadInfoResult == CloudErrorType.None)
                    {
                        // share with contacts
                        var listIds = contacts.Select(p => p.ContactID).ToList();
                        var _userContactService = this._containerService.Resolve<IUserContactService>();
                        var sharingItem = new SharingItemDTO()
                        {
                            ItemId = flashCardFolderId,
                            ListOfContactId = listIds,
                            TableType = TableTypeDef.FlashcardFolder,
                            ZipId = blobToken.Id,
                        };

                        // call API
                        var sharewithResult = await _userContactService.ShareWithContactsAsync(sharingItem);
                        if (sharewithResult.Success && sharewithResult.Item.NbOfSharingContact > 0)
                        {
                            // The tracked page count is the total number of pages sent across all
                            // flashcards in the folder.
                            this._containerService.Resolve<IAnalyticService>().TrackInAppItemShare("Flashcards Folders", contacts.Count(), listAllFlashCardPagesInFolder.Count);
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            // Reached on any failure, including a share call that succeeded but reached no
            // contact.
            return false;
        }

        /// <summary>
        /// Sharing FlashCard to Contact
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ShareFlashCardToContactAsync(string flashcardId, IEnumerable<ContactDTO> contacts, CancellationToken cancellationToken)
        {
            // Single-flashcard share, with the same sequence as the card share. Flashcard pages
            // are described by IsBack rather than by a sort order in the JSON, so trimming does
            // not renumber anything.
            try
            {
                if (! _httpClientAccount.IsConnectedToInternet()) return false;

                // variables
                if (contacts == null) return false;
                if (contacts.Count() == 0) return false;
                var flashcardService = _containerService.Resolve<IFlashCardService>();
                var flashcardPageService = _containerService.Resolve<IFlashCardPageService>();
                var flashCard = await flashcardService.GetByIdAsync(flashcardId);
                if (null == flashCard) return false;

                IEnumerable<FlashCardPage> listFlashCardPages = flashcardPageService.ListOrderedByPageFromParentId(flashcardId);
                // An empty page list stops here, so a flashcard without pages is not shared.
                if (listFlashCardPages?.Count() == 0) return false;

                // Download missing Data
                await flashcardService.SyncTableAsync(50, _delayQuickSynchro, cancellationToken);
                await flashcardPageService.SyncTableAsync(50, _delayQuickSynchro, cancellationToken);

                if (cancellationToken.IsCancellationRequested) return false;
                // Downloads by flashcard id. The presence check that follows decides which pages
                // go into the zip.
                await _filesynchroAggregation.DownloadBlobFileForFlashCardPagesAsync(flashcardId, false, cancellationToken);

                var listBlobImageIds = listFlashCardPages.Select(p => p.BlobImageId).ToList();
                if (cancellationToken.IsCancellationRequested) return false;
                IEnumerable<string> listBlobImagesDownloadedIds = await _filesynchroAggregation.GetListOfBlobImagesDownloadedOnDeviceFromList(listBlobImageIds, cancellationToken);

                if (listBlobImagesDownloadedIds == null) return false;
                if (listBlobImagesDownloadedIds.Count() == 0) return false;


                // case of missing of images blob 
                if (listFlashCardPages.Count() != listBlobImagesDownloadedIds?.Count())
                {
                    // case of missing images
                    List<FlashCardPage> flashcardPagesTemp = new List<FlashCardPage>();
                    // Same trimming as the card share, ordered by the downloaded ids, and the
                    // flashcard's PagesCount is updated to the kept count.
                    foreach (var blobImageId in listBlobImagesDownloadedIds)
                    {
                        if (listFlashCardPages.Any(p => p.BlobImageId == blobImageId))
                        {
                            flashcardPagesTemp.AddRange(listFlashCardPages.Where(p => p.BlobImageId == blobImageId).ToList());
                        }
                    }
                    listFlashCardPages = flashcardPagesTemp;
                    flashCard.PagesCount = listFlashCardPages.Count();
                }



                // create zip card inside json file
                string itemGuid = Guid.NewGuid().ToString();
                // This builder copies images without checking results, so it relies on the
                // trimming above to list only images on the device.
                if (! await _CreateFlashCardZipAndJsonFiles(itemGuid, flashCard, listFlashCardPages, cancellationToken))
                {
                    return false;
                }

                // create token write account
                var containerTokenService = this._containerService.Resolve<IBlobSharingZipTokenService>();
                var tokenResponse = await containerTokenService.SetBlobSharingZipWriteContainerTokenAsync(itemGuid, true);
                if (tokenResponse.Success && !string.IsNullOrEmpty(tokenResponse.Item.UrlToken))
                {
                    var blobToken = tokenResponse.Item;
                    var uploadResult = await _fileAggregation.UploadZipFileFromDocument(itemGuid, blobToken, cancellationToken);
                    var uploadInfoResult = await _fileAggregation.UploadJsonZipFileFromDocument(itemGuid, blobToken, cancellationToken);
                    if (uploadResult == CloudErrorType.None && uploadInfoResult == CloudErrorType.None)
                    {
                        // share with contacts
                        var listIds = contacts.Select(p => p.ContactID).ToList() ;
                        var _userContactService = this._containerService.Resolve<IUserContactService>();
                        var sharingItem = new SharingItemDTO()
                        {
                            ItemId = flashcardId,
                            ListOfContactId = listIds,
                            TableType  = TableTypeDef.Flashcard,
                            ZipId = blobToken.Id,
                        };
                            
                        // call API
                        var sharewithResult = await _userContactService.ShareWithContactsAsync(sharingItem);
                        if (sharewithResult.Success && sharewithResult.Item.NbOfSharingContact > 0)
                        {
                            // Tracked under the Flashcards label, with the kept page count.
                            this._containerService.Resolve<IAnalyticService>().TrackInAppItemShare("Flashcards", contacts.Count(), listFlashCardPages.Count());
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }




        /// <summary>
        /// Sharing Note to Contact
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ShareNoteToContactAsync(string noteId, IEnumerable<ContactDTO> contacts, CancellationToken cancellationToken)
        {
            // Note share, with the same sequence and trimming as the card share, including
            // renumbering SortOrder from 1 to n on the kept pages.
            try
            {
                if (! _httpClientAccount.IsConnectedToInternet()) return false;

                // variables
                if (contacts == null) return false;
                if (contacts.Count() == 0) return false;
                var noteService = _containerService.Resolve<INoteService>();
                var notePageService = _containerService.Resolve<INotePageService>();
                var note = await noteService.GetByIdAsync(noteId);
                if (null == note) return false;

                IEnumerable<NotePage> listNotePages = notePageService.ListOrderedByPageFromParentId(noteId);
                // A note without pages is not shared.
                if (listNotePages?.Count() == 0) return false;

                // Download missing Data
                await noteService.SyncTableAsync(50, _delayQuickSynchro, cancellationToken);
                await notePageService.SyncTableAsync(50, _delayQuickSynchro, cancellationToken);

                if (cancellationToken.IsCancellationRequested) return false;
                // Downloads by note id. The result is not checked, because the presence check that
                // follows decides which pages are kept.
                await _filesynchroAggregation.DownloadBlobFileForNotePagesAsync(noteId, false, cancellationToken);

                var listBlobImageIds = listNotePages.Select(p => p.BlobImageId).ToList();
                if (cancellationToken.IsCancellationRequested) return false;
                IEnumerable<string> listBlobImagesDownloadedIds = await _filesynchroAggregation.GetListOfBlobImagesDownloadedOnDeviceFromList(listBlobImageIds, cancellationToken);

                if (listBlobImagesDownloadedIds == null) return false;
                if (listBlobImagesDownloadedIds.Count() == 0) return false;

                // case of missing of images blob 
                if (listNotePages.Count() != listBlobImagesDownloadedIds?.Count())
                {
                    // case of missing images
                    List<NotePage> notePagesTemp = new List<NotePage>();
                    // Rebuilds the page list in the order of the downloaded ids, keeping only
                    // pages whose image is on the device.
                    foreach (var blobImageId in listBlobImagesDownloadedIds)
                    {
                        if (listNotePages.Any(p => p.BlobImageId == blobImageId))
                        {
                            notePagesTemp.AddRange(listNotePages.Where(p => p.BlobImageId == blobImageId).ToList());
                        }
                    }
                    listNotePages = notePagesTemp;
                    note.PagesCount = listNotePages.Count();
                    // With pages P1, P2 and P3 and P2's image missing, the kept pages get
                    // SortOrder 1 and 2 and the note's PagesCount becomes 2. These changes are
                    // made only to the in-memory objects passed to the builder.
                    for (int i = 1; i <= note.PagesCount; i++)
                    {
                        listNotePages.ElementAt(i - 1).SortOrder = i;
                    }
                }


                // create zip card inside json file
                string itemGuid = Guid.NewGuid().ToString();
                // The note builder copies images without checking results, so it relies on the
                // trimming above to list only images present on the device.
                if (!await _CreateNoteZipAndJsonFiles(itemGuid, note, listNotePages, cancellationToken))
                {
                    return false;
                }


                // create token write account
                var containerTokenService = this._containerService.Resolve<IBlobSharingZipTokenService>();
                var tokenResponse = await containerTokenService.SetBlobSharingZipWriteContainerTokenAsync(itemGuid, true);
                if (tokenResponse.Success && !string.IsNullOrEmpty(tokenResponse.Item.UrlToken))
                {
                    var blobToken = tokenResponse.Item;
                    var uploadResult = await _fileAggregation.UploadZipFileFromDocument(itemGuid, blobToken, cancellationToken);
                    var uploadInfoResult = await _fileAggregation.UploadJsonZipFileFromDocument(itemGuid, blobToken, cancellationToken);
                    if (uploadResult == CloudErrorType.None && uploadInfoResult == CloudErrorType.None)
                    {
                        // share with contacts
                        var listIds = contacts.Select(p => p.ContactID).ToList();
                        var _userContactService = this._containerService.Resolve<IUserContactService>();
                        // ItemId is the note id and ZipId is the write token's Id, the same
                        // pairing used by the other share methods.
                        var sharingItem = new SharingItemDTO()
                        {
                            ItemId = noteId,
                            ListOfContactId = listIds,
                            TableType = TableTypeDef.Note,
                            ZipId = blobToken.Id,
                        };

                        // call API
                        var sharewithResult = await _userContactService.ShareWithContactsAsync(sharingItem);
                        if (sharewithResult.Success && sharewithResult.Item.NbOfSharingContact > 0)
                        {
                            // Tracked under the Notes label, with the number of chosen contacts
                            // and the kept page count.
                            this._containerService.Resolve<IAnalyticService>().TrackInAppItemShare("Notes", contacts.Count(), listNotePages.Count());
                            return true;
                        }
                        // The API either failed or shared with no contact.
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
            }
            // Reached when the token or upload steps fail, or when an exception was caught.
            return false;
        }
    }
}

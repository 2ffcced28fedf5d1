/*
 * Reads a session JSON file into a JSonSession that the parser holds and exposes through
 * JSONSession. ParserJsonSession opens the file and walks down through documents, then pages with
 * their events and quick note, and OCR title words. Each array element wraps its record under one
 * key, such as "document", "page", "event" or "ocrWord", and each level hands that object to the
 * helper below it. A helper returns false when the record is missing; its caller then skips that
 * element and reports false, but carries on. A missing required number or flag throws instead, and
 * the top-level catch turns any exception into false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using main_shared.Domain;
using main_shared.Domain.Models;
using main_shared.Domain.Plateform.Base;
using main_shared.Models.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace main_shared.Platform.Base
{
	public class JsonDocumentParser : IJsonDocumentParser
	{
		/// <summary>
		/// Shared by every call: each parse writes into this same instance, not a new one.
		/// </summary>
		JSonSession _jsonSession;
		public JSonSession JSONSession
		{
			get
			{
				return _jsonSession;
			}
		}

		public JsonDocumentParser()
		{
			_jsonSession = new JSonSession();
		}

		/// <summary>
		/// Missing date, hour or range become null, but a missing edge throws, because a null token
		/// can't convert to float.
		/// </summary>
		bool _ParserJsonEvent(JObject item, JsonEvent evt)
		{
			bool ret = true;

			if (item == null)
				return false;

			evt.date = (string)item["date"];
			evt.hour = (string)item["hour"];
			evt.range = (string)item["range"];

			evt.left = (float)item["left"];
			evt.top = (float)item["top"];
			evt.bottom = (float)item["bottom"];
			evt.right = (float)item["right"];

			return ret;
		}

		bool _ParserJsonQuickNote(JObject item, JsonQuickNote quick)
		{
			bool ret = true;
			if (item == null)
				return false;

			quick.left = (float)item["left"];
			quick.top = (float)item["top"];
			quick.bottom = (float)item["bottom"];
			quick.right = (float)item["right"];

			return ret;
		}

		/// <summary>
		/// A false from any event makes the page false, and the document then leaves out the whole
		/// page, even though its other events were parsed.
		/// </summary>
		bool _ParserJsonPage(JObject item, JsonPage page)
		{
			bool ret = true;
			if (item == null)
				return false;

			page.paperID = (short)item["paperID"];
			page.paperName = (string)item["paperName"];
			page.pageID = (short)item["pageID"];
			page.filename = (string)item["filename"];


			// The start date gates both dates: enddate is read only alongside it, and becomes null
			// when absent.
			if (item["startdate"] != null)
			{
				page.startdate = (string)item["startdate"];
				page.enddate = (string)item["enddate"];
			}

			page.width = (short)item["width"];
			page.height = (short)item["height"];

			if (item["quicknote"] != null)
			{
				page.quicknote = new JsonQuickNote();
				ret = _ParserJsonQuickNote((JObject)item["quicknote"], page.quicknote);
			}

			if (item["events"] != null)
			{
				var events = (JArray)item["events"];

				// An absent or empty events array leaves events null, not an empty list.
				if (events != null && events.Count() > 0)
				{
					page.events = new List<JsonEvent>();
					foreach (var evItem in events)
					{
						var evt = new JsonEvent();
						if (_ParserJsonEvent((JObject)evItem["event"], evt))
						{
							page.events.Add(evt);
						}
						else
						{
							ret = false;
						}
					}
				}
			}
			return ret;
		}
		/// <summary>
		/// Score and line are required numbers; if either is missing, the call throws.
		/// </summary>
		bool _ParserJsonWordOCR(JObject item, JsonWordOCR word)
		{
			bool ret = true;
			if (item == null)
				return false;

			word.word = (string)item["word"];
			word.score = (short)item["score"];
			word.line = (short)item["line"];

			return ret;
		}

		bool _ParserJsonDocument(JObject item, JsonDocument document)
		{
			bool ret = true;
			if (item == null)
				return false;

			// Read as a short and then cast to the enum, so any short is accepted; a missing appID
			// throws.
			document.appID = (JsonAppIDType)(short)item["appID"];
			document.appName = (string)item["appName"];
			document.category = (string)item["category"];

			// Folder, title, color and calendar each pair a name with a number that is read only
			// when the name key exists; a name without its number throws.
			if (item["folder"] != null)
			{
				document.folder = (string)item["folder"];
				document.folderID = (short)item["folderID"];
			}

			if (item["title"] != null)
			{
				document.title = (string)item["title"];
				document.titleID = (short)item["titleID"];
			}

			if (item["ocrTitle"] != null)
			{
				var ocr = (JArray)item["ocrTitle"];

				if (ocr != null && ocr.Count() > 0)
				{
					document.ocrTitle = new List<JsonWordOCR>();
					foreach (var ocrWordItem in ocr)
					{
						var ocrWord = new JsonWordOCR();
						if (_ParserJsonWordOCR((JObject)ocrWordItem["ocrWord"], ocrWord))
						{
							document.ocrTitle.Add(ocrWord);
						}
						else
						{
							ret = false;
						}
					}
				}
			}

			if (item["color"] != null)
			{
				document.color = (string)item["color"];
				document.colorID = (short)item["colorID"];
			}
			// All three flags are required; any one missing throws and fails the whole session.
			document.actionbox = (bool)item["actionbox"];
			document.overwrite = (bool)item["overwrite"];
			document.landscape = (bool)item["landscape"];

			if (item["calendar"] != null)
			{
				document.calendar = (string)item["calendar"];
				document.millesim = (short)item["millesim"];
			}
			if (item["pages"] != null)
			{
				var pages = (JArray)item["pages"];

				if (pages != null && pages.Count() > 0)
				{
					document.pages = new List<JsonPage>();
					foreach (var pageItem in pages)
					{
						var page = new JsonPage();
						if (_ParserJsonPage((JObject)pageItem["page"], page))
						{
							document.pages.Add(page);
						}
						else
						{
							ret = false;
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Returns true only when the file opens and parses, it has a session array, its IDSession
		/// equals session, and every wrapped document, page, event and OCR word record is present.
		/// Example: session 3 against a file with IDSession 4 returns false and leaves documents as
		/// they were, though IDSession now reads 4.
		/// </summary>
		public bool ParserJsonSession(int session, string jsonfullpath)
		{
			bool ret = true;

			try
			{
				using (StreamReader file = File.OpenText(jsonfullpath))
				using (JsonTextReader reader = new JsonTextReader(file))
				{
					var sessionJOjbect = (JObject)JToken.ReadFrom(reader);
					// Stored before the comparison, so it reflects the file even when the ids
					// differ or a later step fails.
					_jsonSession.IDSession = (short)sessionJOjbect["IDSession"];

					if (sessionJOjbect["session"] != null && session == _jsonSession.IDSession)
					{
						var documents = (JArray)sessionJOjbect["session"];

						// Documents is replaced only for a non-empty array; otherwise it keeps
						// whatever an earlier call left.
						if (documents != null && documents.Count() > 0)
						{
							_jsonSession.documents = new List<JsonDocument>();
							foreach (var docItem in documents)
							{
								var document = new JsonDocument();
								if (_ParserJsonDocument((JObject)docItem["document"], document))
								{
									_jsonSession.documents.Add(document);
								}
								else
								{
									ret = false;
								}
							}
						}
					}
					else
					{
						ret = false;
					}
				}
			}
			catch (Exception)
			{
				// Any exception, from a missing file to bad JSON or a failed conversion, returns
				// false; documents added before it stay in the list.
				return false;
			}

			return ret;
		}
	}
}

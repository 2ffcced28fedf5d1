// Stand-in for the app's back end, which cannot be had: the user's search corpus, made as the
// back end makes it. The images of the user's note, card and flash card pages (img-USER) are read
// by Debian's tesseract-ocr (`tesseract IMAGE stdout tsv`) into search_shared's FullTextSearchEngine,
// one document a page: its id the page's id behind "N:", "C:" or "F:" (SearchResult), its lines
// the text lines read, their markers the lines' boxes as fractions of the image. The index is
// corpus-USER/corpus.ind, made again when the pages or their images change.
using System.Diagnostics;
using System.Globalization;
using search_shared.SearchFullText;

namespace Meldaza.Server
{
    public static class Corpus
    {
        /// <summary>The page tables and the type their documents' ids begin with.</summary>
        private static readonly Dictionary<string, string> PageTables = new() { ["NotePage"] = "N:", ["CardPage"] = "C:", ["FlashCardPage"] = "F:" };

        /// <summary>Makes the user's corpus again when the pages with an image are no longer those
        /// it was made of.</summary>
        public static async Task UpdateAsync(Store store, Blobs blobs, string user)
        {
            var pages = store.Run(state => PageTables.SelectMany(table => store.Table(user, table.Key)
                .Where(p => !p.Value.Deleted && (string)p.Value.Item["blobImageId"] != null)
                .Select(p => (Id: table.Value + p.Key, Image: (string)p.Value.Item["blobImageId"] + ".jpg"))).OrderBy(p => p.Id).ToList());
            var found = new List<(string Id, string Image, DateTimeOffset Date)>();
            foreach (var page in pages)
                if (await blobs.LastModifiedAsync("img-" + user, page.Image) is DateTimeOffset date)
                    found.Add((page.Id, page.Image, date));
            var sources = string.Join("\n", found.Select(p => $"{p.Id} {p.Image} {p.Date:o}"));
            if (sources == (store.Run(state => state.Accounts[user].CorpusPages) ?? ""))
                return;

            var engine = new FullTextSearchEngine();
            foreach (var page in found)
            {
                var (lines, boxes) = Read(await blobs.ReadBytesAsync("img-" + user, page.Image));
                engine.AddDocument(page.Id, lines, boxes);
            }
            engine.UpdateIndex();
            var index = new MemoryStream();
            engine.SaveIndex(index);
            // The phone downloads a corpus dated after the one it has: the new one goes in a later second.
            var wait = (await blobs.LastModifiedAsync("corpus-" + user, "corpus.ind") ?? DateTimeOffset.MinValue).AddSeconds(1) - DateTimeOffset.UtcNow;
            if (wait > TimeSpan.Zero)
                await Task.Delay(wait);
            await blobs.WriteAsync("corpus-" + user, "corpus.ind", index.ToArray());
            store.Run(state => state.Accounts[user].CorpusPages = sources);
        }

        /// <summary>The text lines tesseract reads on the image, with their boxes as fractions of it.</summary>
        private static (List<string> Lines, List<MarkerLine> Boxes) Read(byte[] image)
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, image);
            var start = new ProcessStartInfo("tesseract", new[] { file, "stdout", "tsv" }) { RedirectStandardOutput = true, RedirectStandardError = true };
            using var process = Process.Start(start);
            _ = process.StandardError.ReadToEndAsync();
            var tsv = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            File.Delete(file);

            // Rows: level, page, block, paragraph, line, word, left, top, width, height, confidence,
            // text; level 1 is the page, 4 a line, 5 a word of the line above it.
            var (lines, boxes) = (new List<string>(), new List<MarkerLine>());
            float pageWidth = 1, pageHeight = 1;
            foreach (var row in tsv.Split('\n').Skip(1).Select(l => l.TrimEnd('\r').Split('\t')).Where(r => r.Length == 12))
            {
                var (left, top, width, height) = (float.Parse(row[6], CultureInfo.InvariantCulture), float.Parse(row[7], CultureInfo.InvariantCulture),
                    float.Parse(row[8], CultureInfo.InvariantCulture), float.Parse(row[9], CultureInfo.InvariantCulture));
                if (row[0] == "1")
                    (pageWidth, pageHeight) = (width, height);
                else if (row[0] == "4")
                {
                    lines.Add("");
                    boxes.Add(new MarkerLine { TopLeftX = left / pageWidth, TopLeftY = top / pageHeight, BottomRightX = (left + width) / pageWidth, BottomRightY = (top + height) / pageHeight });
                }
                else if (row[0] == "5" && lines.Count > 0)
                    lines[^1] = (lines[^1] + " " + row[11]).Trim();
            }
            return (lines, boxes);
        }
    }
}

// Stand-in for the app's back end (identity, account, backup, contact, data, blob-token and
// extension services), which cannot be had: its state. Everything lives in memory and is written
// to state.json in the data folder after each change, so a restart keeps accounts and data. The
// mails the server would send are written to mail.log there and to the console.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Meldaza.Server
{
    public class Account
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string PasswordHash { get; set; }
        public string Locale { get; set; }
        /// <summary>1 Created, 2 Activated, 3 PasswordRecoverActivated (AccountStatusType).</summary>
        public int Status { get; set; }
        public DateTimeOffset? RgdpAt { get; set; }
        public int? CguVersion { get; set; }
        public bool OptInEmailApp { get; set; }
        public bool OptInEmailProduct { get; set; }
        /// <summary>MELDAZA, GOOGLE, FACEBOOK.</summary>
        public List<string> Providers { get; set; } = new();
        /// <summary>The last code sent, per kind: Activation, PasswordRecovery, DeleteAccount, BackUp.</summary>
        public Dictionary<string, IssuedCode> Codes { get; set; } = new();
        public bool DeleteRecovered { get; set; }
        public string BackupEmail { get; set; }
        public string BackupPasswordHash { get; set; }
        public bool BackupActivated { get; set; }
        public string PseudoName { get; set; }
        public string ContactToken { get; set; }
        /// <summary>Contact's user id and the name this user gives it.</summary>
        public Dictionary<string, string> Contacts { get; set; } = new();
        public int ProFileOption { get; set; }
        public int ProFileAgeOption { get; set; }
        public int ProFileProOption { get; set; }
        public DateTimeOffset? FirstScanAt { get; set; }
        public DateTimeOffset? LastScanAt { get; set; }
        public bool LikeIt { get; set; }
        /// <summary>The pages the search corpus was made of (Corpus).</summary>
        public string CorpusPages { get; set; }
    }

    public class IssuedCode
    {
        public string Value { get; set; }
        public DateTimeOffset At { get; set; }
    }

    /// <summary>One synced item: the item as the client sent it, the server's dates, and whether it
    /// is a tombstone.</summary>
    public class Row
    {
        public JsonObject Item { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public bool Deleted { get; set; }
        public int Clicks { get; set; }
    }

    public class Grant
    {
        public string AccountId { get; set; }
        public DateTimeOffset Expires { get; set; }
        public string Challenge { get; set; }
        public string RedirectUri { get; set; }
        public string Nonce { get; set; }
    }

    public class Share
    {
        public string FromId { get; set; }
        public List<string> ToIds { get; set; } = new();
    }

    public class State
    {
        public string SigningKey { get; set; } = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        public Dictionary<string, Account> Accounts { get; set; } = new();
        public Dictionary<string, Grant> RefreshTokens { get; set; } = new();
        public Dictionary<string, Grant> AuthorizationCodes { get; set; } = new();
        /// <summary>User id, table, item id.</summary>
        public Dictionary<string, Dictionary<string, Dictionary<string, Row>>> Tables { get; set; } = new();
        /// <summary>Locale, item id.</summary>
        public Dictionary<string, Dictionary<string, Row>> News { get; set; } = new();
        /// <summary>Zip id of a share.</summary>
        public Dictionary<string, Share> Shares { get; set; } = new();
        public DateTimeOffset LastTime { get; set; }
    }

    public class Store
    {
        private readonly object _lock = new object();
        private readonly string _statePath;
        private readonly string _mailPath;
        private readonly ILogger _logger;
        public State State { get; }

        public Store(string dataFolder, ILogger logger)
        {
            Directory.CreateDirectory(dataFolder);
            _statePath = Path.Combine(dataFolder, "state.json");
            _mailPath = Path.Combine(dataFolder, "mail.log");
            _logger = logger;
            State = File.Exists(_statePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(_statePath)) : new State();
        }

        /// <summary>Runs f alone on the state, then saves it.</summary>
        public T Run<T>(Func<State, T> f)
        {
            lock (_lock)
            {
                var result = f(State);
                var temp = _statePath + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(State));
                File.Move(temp, _statePath, true);
                return result;
            }
        }

        /// <summary>The server's time to the millisecond, later than any time given before, so
        /// that "changed strictly after a date" never skips an item. Called under Run.</summary>
        public DateTimeOffset Now()
        {
            var now = DateTimeOffset.UtcNow;
            now = new DateTimeOffset(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, TimeSpan.Zero);
            if (now <= State.LastTime)
                now = State.LastTime.AddMilliseconds(1);
            State.LastTime = now;
            return now;
        }

        public Account FindByEmail(string email)
        {
            return string.IsNullOrWhiteSpace(email) ? null : State.Accounts.Values.FirstOrDefault(a => string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public Account FindByBackup(string email)
        {
            return string.IsNullOrWhiteSpace(email) ? null : State.Accounts.Values.FirstOrDefault(a => string.Equals(a.BackupEmail, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public Dictionary<string, Row> Table(string userId, string table)
        {
            if (!State.Tables.TryGetValue(userId, out var tables))
                State.Tables[userId] = tables = new();
            if (!tables.TryGetValue(table, out var rows))
                tables[table] = rows = new();
            return rows;
        }

        /// <summary>Adds an item the server makes itself (a default folder, a shared document, a
        /// notification) to a user's table, as a client's add would.</summary>
        public Row AddRow(string userId, string table, JsonObject item)
        {
            var now = Now();
            var id = Guid.NewGuid().ToString();
            item["id"] = id;
            item["creationDate"] = now.ToString("o");
            item["lastUpdatedDate"] = now.ToString("o");
            var row = new Row { Item = item, CreationDate = now, LastUpdatedDate = now };
            Table(userId, table)[id] = row;
            return row;
        }

        /// <summary>A new code of six digits for kind, kept on the account and sent by mail.</summary>
        public string NewCode(Account account, string kind, string to, string subject)
        {
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            account.Codes[kind] = new IssuedCode { Value = code, At = DateTimeOffset.UtcNow };
            Mail(to, subject, $"Your code is {code}.");
            return code;
        }

        public void Mail(string to, string subject, string body)
        {
            var text = $"--- {DateTimeOffset.UtcNow:o}\nTo: {to}\nSubject: {subject}\n{body}\n";
            lock (_lock)
                File.AppendAllText(_mailPath, text);
            _logger.LogInformation("mail to {To}: {Subject}: {Body}", to, subject, body);
        }

        public static string HashPassword(string password)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            var hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 10000, HashAlgorithmName.SHA256, 32);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(hash);
        }

        public static bool CheckPassword(string stored, string password)
        {
            if (string.IsNullOrEmpty(stored) || password == null)
                return false;
            var parts = stored.Split(':');
            var hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), Convert.FromBase64String(parts[0]), 10000, HashAlgorithmName.SHA256, 32);
            return CryptographicOperations.FixedTimeEquals(hash, Convert.FromBase64String(parts[1]));
        }

        public static bool IsEmail(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && System.Net.Mail.MailAddress.TryCreate(email.Trim(), out var address)
                && address.Address == email.Trim() && address.Host.Contains('.');
        }
    }
}

/*
 * Gives the app its local SQLite store through Entity Framework Core. OnConfiguring points the
 * provider at the file path from AppDbStore.GetDatabaseFile, and OnModelCreating gives each entity
 * type an explicit table name plus a unique index on one key column. InitializeAsync turns off
 * automatic change detection and query tracking for this context instance, then brings the
 * database file up to date by running any migrations not yet applied.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.DependencyInjection;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Base;
using System.Linq;
using System.Threading.Tasks;

namespace sync_shared.Persistences.Contexts
{
    public class AppDbContext : DbContext
    {
        #region DbSet

        /// <summary>
        /// Table names come from the ToTable calls in OnModelCreating, not from these property
        /// names, so renaming a property here leaves the SQL table name unchanged.
        /// </summary>
        public DbSet<TrackOperation> TrackOperations { get; set; }

        public DbSet<TrackTable> TrackTables { get; set; }

        public DbSet<FileSyncOperation> FileSyncOperations { get; set; }

        public DbSet<Contact> Contacts { get; set; }

        public DbSet<Setting> Settings { get; set; }

        public DbSet<SearchQuery> SearchQuerys { get; set; }

        public DbSet<LocalNotification> LocalNotifications { get; set; }

        public DbSet<Agenda> Agendas { get; set; }

        public DbSet<Appointment> Appointments { get; set; }

        public DbSet<CalendarPage> CalendarPages { get; set; }

        public DbSet<Alert> Alerts { get; set; }

        public DbSet<NoteFolder> NoteFolders { get; set; }

        public DbSet<Note> Notes { get; set; }

        public DbSet<NotePage> NotePages { get; set; }

        public DbSet<CardFolder> CardFolders { get; set; }

        public DbSet<Card> Cards { get; set; }

        public DbSet<CardPage> CardPages { get; set; }

        public DbSet<FlashCardFolder> FlashCardFolders { get; set; }
        public DbSet<FlashCard> FlashCards { get; set; }
        public DbSet<FlashCardPage> FlashCardPages { get; set; }

        public DbSet<MemoPage> MemoPages { get; set; }

        public DbSet<SharingDocument> SharingDocuments { get; set; }

        public DbSet<OCRPage> OCRPages { get; set; }

        public DbSet<NoteEvent> NoteEvents { get; set; }

        public DbSet<DeviceSetting> DeviceSettings { get; set; }

        public DbSet<Notification> Notifications { get; set; }

        public DbSet<GlobalNotification> GlobalNotifications { get; set; }

        #endregion DbSet
        /// <summary>
        /// EF Core calls this when the context is first used. The file path is appended to "Data
        /// Source=" as given. ReplaceService swaps EF Core's IConcurrencyDetector, the service that
        /// watches for overlapping operations on one context instance, for
        /// SerialConcurrencyDetector.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
            var dataFile = AppDbStore.GetDatabaseFile();
            options.UseSqlite("Data Source=" + dataFile).ReplaceService<IConcurrencyDetector, SerialConcurrencyDetector>();
        }
        /// <summary>
        /// Both ChangeTracker settings apply only to this instance. With NoTracking, queried
        /// entities are not attached, so editing one and calling SaveChanges writes nothing unless
        /// it is passed to Update or Attach. With auto-detect off, tracked entities are not
        /// rescanned before saving.
        /// </summary>
        public async Task InitializeAsync()
        {
            ChangeTracker.AutoDetectChangesEnabled = false;
            ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;

            // apply migrations to create database file
            if (Database.GetPendingMigrations().Count() > 0)
            {
                // GetPendingMigrations compares the compiled migrations with the history table; on
                // a missing file all of them are pending. MigrateAsync creates the file and
                // applies them in order. ConfigureAwait(false) lets the continuation run off the
                // caller's synchronization context.
                await Database.GetInfrastructure().GetService<IMigrator>().MigrateAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Changes to this model reach an existing database only through a new migration; otherwise
        /// GetPendingMigrations finds nothing and the schema stays as it was.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TrackOperation>()
                .ToTable("TrackOperations")
                .HasIndex(item => new { item.Id }).IsUnique();

            // One row per TableName. A second row with the same name fails the unique index when
            // SaveChanges runs.
            modelBuilder.Entity<TrackTable>()
                .ToTable("TrackTables")
                .HasIndex(item => new { item.TableName }).IsUnique();

            // Each BlobId can have only one FileSyncOperation row.
            modelBuilder.Entity<FileSyncOperation>()
                .ToTable("FileSyncOperations")
                .HasIndex(item => new { item.BlobId }).IsUnique();

            modelBuilder.Entity<Contact>()
                .ToTable("Contacts")
                .HasIndex(item => new { item.ContactId }).IsUnique();

            // KeyId is unique, so each setting key maps to at most one row.
            modelBuilder.Entity<Setting>()
                .ToTable("Settings")
                .HasIndex(item => new { item.KeyId }).IsUnique();

            modelBuilder.Entity<SearchQuery>()
                .ToTable("SearchQuerys")
                .HasIndex(item => new { item.SearchQueryId }).IsUnique();

            modelBuilder.Entity<LocalNotification>()
                .ToTable("LocalNotifications")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<Agenda>()
                .ToTable("Agendas")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<Appointment>()
                .ToTable("Appointments")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<CalendarPage>()
                            .ToTable("CalendarPages")
                            .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<Alert>()
                .ToTable("Alerts")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<Note>()
                .ToTable("Notes")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<NotePage>()
                .ToTable("NotePages")
                .HasIndex(item => new { item.Id }).IsUnique();

            // The table is "NotesFolders", which differs from the NoteFolders property name; raw
            // SQL and migrations must use "NotesFolders".
            modelBuilder.Entity<NoteFolder>()
                .ToTable("NotesFolders")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<CardFolder>()
               .ToTable("CardFolders")
               .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<Card>()
                .ToTable("Cards")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<CardPage>()
                .ToTable("CardPages")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<FlashCardFolder>()
               .ToTable("FlashCardFolders")
               .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<FlashCard>()
               .ToTable("FlashCards")
               .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<FlashCardPage>()
                .ToTable("FlashCardPages")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<MemoPage>()
                .ToTable("MemoPages")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<SharingDocument>()
                .ToTable("SharingDocuments")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<OCRPage>()
                .ToTable("OCRPages")
                .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<NoteEvent>()
               .ToTable("NoteEvents")
               .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<DeviceSetting>()
              .ToTable("DeviceSettings")
              .HasIndex(item => new { item.Id }).IsUnique();

            modelBuilder.Entity<Notification>()
              .ToTable("Notifications")
              .HasIndex(item => new { item.Id }).IsUnique();

            // Like most entities here, GlobalNotification gets a unique index on Id rather than on
            // a separate business key.
            modelBuilder.Entity<GlobalNotification>()
              .ToTable("GlobalNotifications")
              .HasIndex(item => new { item.Id }).IsUnique();
        }
    }
}

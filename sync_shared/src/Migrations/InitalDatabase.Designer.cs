using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using sync_shared.Persistences.Contexts;

#nullable disable

namespace sync_shared.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261214032430_InitalDatabase")]
    public partial class InitalDatabase : Migration
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "10.0.15");

            modelBuilder.Entity("sync_shared.Domain.Models.Agenda", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsCurrent")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<int>("Millesim")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PagesCount")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PaperId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SubTitle")
                        .HasColumnType("TEXT");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("Agendas", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Alert", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("AlarmDate")
                        .HasColumnType("TEXT");

                    b.Property<int>("AlertDelayMinutes")
                        .HasColumnType("INTEGER");

                    b.Property<string>("BlobImageId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<int>("PageType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("Alerts", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Appointment", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int>("AlertDelayMinutes")
                        .HasColumnType("INTEGER");

                    b.Property<string>("AlertId")
                        .HasColumnType("TEXT");

                    b.Property<float>("Bottom")
                        .HasColumnType("REAL");

                    b.Property<string>("CalendarPageId")
                        .HasColumnType("TEXT");

                    b.Property<int?>("ColorValue")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("EndDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<float>("Left")
                        .HasColumnType("REAL");

                    b.Property<string>("NoteEventId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("OpenedAt")
                        .HasColumnType("TEXT");

                    b.Property<float>("Right")
                        .HasColumnType("REAL");

                    b.Property<DateTimeOffset>("StartDate")
                        .HasColumnType("TEXT");

                    b.Property<float>("Top")
                        .HasColumnType("REAL");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("Appointments", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Base.Contact", b =>
                {
                    b.Property<string>("ContactId")
                        .HasMaxLength(36)
                        .HasColumnType("TEXT");

                    b.Property<int>("BlobType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("CloudErrType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("CloudOpType")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Deleted")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsUser")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Priority")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PseudoName")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("UpdatedAt")
                        .HasColumnType("TEXT");

                    b.HasKey("ContactId");

                    b.HasIndex("ContactId")
                        .IsUnique();

                    b.ToTable("Contacts", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Base.FileSyncOperation", b =>
                {
                    b.Property<string>("BlobId")
                        .HasMaxLength(36)
                        .HasColumnType("TEXT");

                    b.Property<int>("BlobType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("CloudErrType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("CloudOpType")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Deleted")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("OpenedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("Priority")
                        .HasColumnType("INTEGER");

                    b.HasKey("BlobId");

                    b.HasIndex("BlobId")
                        .IsUnique();

                    b.ToTable("FileSyncOperations", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Base.LocalNotification", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(36)
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("AlarmDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("AlertId")
                        .HasMaxLength(36)
                        .HasColumnType("TEXT");

                    b.Property<bool>("AlertSound")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsAlarmNotified")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsAlarmSet")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Message")
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<int>("MessageId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Title")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset?>("UpdatedAt")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("LocalNotifications", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Base.SearchQuery", b =>
                {
                    b.Property<string>("SearchQueryId")
                        .HasMaxLength(36)
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("EndDateRange")
                        .HasColumnType("TEXT");

                    b.Property<string>("Keywords")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("StartDateRange")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("UpdatedAt")
                        .HasColumnType("TEXT");

                    b.HasKey("SearchQueryId");

                    b.HasIndex("SearchQueryId")
                        .IsUnique();

                    b.ToTable("SearchQuerys", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Base.Setting", b =>
                {
                    b.Property<string>("KeyId")
                        .HasMaxLength(100)
                        .HasColumnType("TEXT");

                    b.Property<int>("CloudErrType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("CloudOpType")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("KeyValue")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("UpdatedAt")
                        .HasColumnType("TEXT");

                    b.HasKey("KeyId");

                    b.HasIndex("KeyId")
                        .IsUnique();

                    b.ToTable("Settings", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Base.TrackOperation", b =>
                {
                    b.Property<string>("Id")
                        .HasMaxLength(36)
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("Error")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<string>("ItemId")
                        .IsRequired()
                        .HasMaxLength(36)
                        .HasColumnType("TEXT");

                    b.Property<int>("OpType")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset?>("PushedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("StatusCode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("TableName")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("TrackOperations", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Base.TrackTable", b =>
                {
                    b.Property<string>("TableName")
                        .HasMaxLength(20)
                        .HasColumnType("TEXT");

                    b.Property<string>("Error")
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<string>("ItemId")
                        .IsRequired()
                        .HasMaxLength(36)
                        .HasColumnType("TEXT");

                    b.Property<int>("NbOfPulled")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NbOfPushed")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OpType")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("SynchronizedAt")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("UpdatedAt")
                        .HasColumnType("TEXT");

                    b.HasKey("TableName");

                    b.HasIndex("TableName")
                        .IsUnique();

                    b.ToTable("TrackTables", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.CalendarPage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("AlertId")
                        .HasColumnType("TEXT");

                    b.Property<string>("BlobImageId")
                        .HasColumnType("TEXT");

                    b.Property<string>("CalendarId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("EndDateRange")
                        .HasColumnType("TEXT");

                    b.Property<int>("Height")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("LandscapeMode")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("OpenedAt")
                        .HasColumnType("TEXT");

                    b.Property<int?>("PageId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PageMonth")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PaperId")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("SerialNo")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("StartDateRange")
                        .HasColumnType("TEXT");

                    b.Property<int>("Width")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("CalendarPages", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Card", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("CardFolderId")
                        .HasColumnType("TEXT");

                    b.Property<int?>("ColorValue")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("GeoLocation")
                        .HasColumnType("TEXT");

                    b.Property<bool>("HasAnnotation")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Latitude")
                        .HasColumnType("REAL");

                    b.Property<double?>("Longitude")
                        .HasColumnType("REAL");

                    b.Property<string>("NoteEventId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("OpenedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("PagesCount")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RevisionValue")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("Cards", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.CardFolder", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int>("CardsCount")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("ColorValue")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<int>("NotActivated")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NotRevised")
                        .HasColumnType("INTEGER");

                    b.Property<string>("NoteEventId")
                        .HasColumnType("TEXT");

                    b.Property<int>("OnRevised")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ParentFolderId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Revised")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT");

                    b.Property<string>("TrackerJson")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("CardFolders", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.CardPage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("AlertId")
                        .HasColumnType("TEXT");

                    b.Property<string>("BlobImageId")
                        .HasColumnType("TEXT");

                    b.Property<string>("BlobLayerId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("BlobLayerUpdatedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("CardId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<int>("Height")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("LandscapeMode")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<int?>("PageId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PaperId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SortOrder")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Width")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("CardPages", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.DeviceSetting", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Brand")
                        .HasColumnType("TEXT");

                    b.Property<string>("CardRevisionTerms")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("DeviceUUID")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsCalendarEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsCardsClassifiedByColor")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsFlashCardsClassifiedByColor")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsGeolocationEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsNotesClassifiedByColor")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsNotificationEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsScanReminderEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsSoundEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsWifiSynchronizationEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("Locale")
                        .HasColumnType("TEXT");

                    b.Property<string>("MeldazaVersion")
                        .HasColumnType("TEXT");

                    b.Property<string>("Model")
                        .HasColumnType("TEXT");

                    b.Property<string>("NoteRevisionTerms")
                        .HasColumnType("TEXT");

                    b.Property<string>("OsVersion")
                        .HasColumnType("TEXT");

                    b.Property<string>("Plateform")
                        .HasColumnType("TEXT");

                    b.Property<int>("ScanReminderDay")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ScanReminderHour")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ScanReminderMinute")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ScreenSize")
                        .HasColumnType("TEXT");

                    b.Property<int>("SnoozeMinutes")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("DeviceSettings", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.FlashCard", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int?>("ColorValue")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("FlashCardFolderId")
                        .HasColumnType("TEXT");

                    b.Property<string>("GeoLocation")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Latitude")
                        .HasColumnType("REAL");

                    b.Property<double?>("Longitude")
                        .HasColumnType("REAL");

                    b.Property<string>("NoteEventId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("OpenedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("PagesCount")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RevisionValue")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SessionBox")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SessionSequence")
                        .HasColumnType("TEXT");

                    b.Property<bool>("SessionViewed")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("FlashCards", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.FlashCardFolder", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("AlertId")
                        .HasColumnType("TEXT");

                    b.Property<int?>("ColorValue")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<int>("FlashCardsCount")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<int>("NotRevised")
                        .HasColumnType("INTEGER");

                    b.Property<string>("NoteEventId")
                        .HasColumnType("TEXT");

                    b.Property<string>("ParentFolderId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Revised")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset?>("SessionAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("SessionCurrentCount")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SessionCurrentLearnt")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SessionFullyLearnt")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("SessionIndex")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SessionMaxCard")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SessionScore")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SessionTrackerJson")
                        .HasColumnType("TEXT");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("FlashCardFolders", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.FlashCardPage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("AlertId")
                        .HasColumnType("TEXT");

                    b.Property<string>("BlobImageId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("FlashCardId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Height")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsBack")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("LandscapeMode")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<int?>("PageId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PaperId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Width")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("FlashCardPages", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.GlobalNotification", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("ArticleDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("BlobThumbnailId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("ExpirationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("LinkUrl")
                        .HasColumnType("TEXT");

                    b.Property<string>("Locale")
                        .HasColumnType("TEXT");

                    b.Property<int>("ProfileAgeOption")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ProfileOption")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ProfileProOption")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Sentence")
                        .HasColumnType("TEXT");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("GlobalNotifications", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.MemoPage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("AlertId")
                        .HasColumnType("TEXT");

                    b.Property<string>("BlobImageId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("GeoLocation")
                        .HasColumnType("TEXT");

                    b.Property<int>("Height")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Latitude")
                        .HasColumnType("REAL");

                    b.Property<double?>("Longitude")
                        .HasColumnType("REAL");

                    b.Property<string>("OcrPhoneId")
                        .HasColumnType("TEXT");

                    b.Property<int>("PaperId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PhoneNumber")
                        .HasColumnType("TEXT");

                    b.Property<int>("Width")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("MemoPages", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Note", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int?>("ColorValue")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("GeoLocation")
                        .HasColumnType("TEXT");

                    b.Property<bool>("HasAnnotation")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Latitude")
                        .HasColumnType("REAL");

                    b.Property<double?>("Longitude")
                        .HasColumnType("REAL");

                    b.Property<string>("NoteEventId")
                        .HasColumnType("TEXT");

                    b.Property<string>("NoteFolderId")
                        .HasColumnType("TEXT");

                    b.Property<string>("OcrDateId")
                        .HasColumnType("TEXT");

                    b.Property<string>("OcrTitleId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("OpenedAt")
                        .HasColumnType("TEXT");

                    b.Property<int>("PagesCount")
                        .HasColumnType("INTEGER");

                    b.Property<int>("RevisionValue")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("Notes", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.NoteEvent", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int>("AlertDelayMinutes")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Attendees")
                        .HasColumnType("TEXT");

                    b.Property<int?>("ColorValue")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("EndDate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsAnAppointment")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsNotified")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsRecurrentEvent")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsUserEvent")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("MobileCalendarId")
                        .HasColumnType("TEXT");

                    b.Property<string>("MobilelEventId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Place")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("StartDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("NoteEvents", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.NoteFolder", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int?>("ColorValue")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<int>("NotActivated")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NotRevised")
                        .HasColumnType("INTEGER");

                    b.Property<string>("NoteEventId")
                        .HasColumnType("TEXT");

                    b.Property<int>("NotesCount")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OnRevised")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ParentFolderId")
                        .HasColumnType("TEXT");

                    b.Property<int>("Revised")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT");

                    b.Property<string>("TrackerJson")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("NotesFolders", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.NotePage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("AlertId")
                        .HasColumnType("TEXT");

                    b.Property<string>("BlobImageId")
                        .HasColumnType("TEXT");

                    b.Property<string>("BlobLayerId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("BlobLayerUpdatedAt")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<int>("Height")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("LandscapeMode")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("NoteId")
                        .HasColumnType("TEXT");

                    b.Property<int?>("PageId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("PaperId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("SortOrder")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Width")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("NotePages", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.Notification", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("ContactId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsNewContact")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsSharingDocument")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("PseudoName")
                        .HasColumnType("TEXT");

                    b.Property<string>("SharingDocumentId")
                        .HasColumnType("TEXT");

                    b.Property<int>("TableType")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("Notifications", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.OCRPage", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Bottom")
                        .HasColumnType("REAL");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Left")
                        .HasColumnType("REAL");

                    b.Property<int?>("OcrType")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("OcrValidated")
                        .HasColumnType("INTEGER");

                    b.Property<string>("OcrValue")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Right")
                        .HasColumnType("REAL");

                    b.Property<double?>("Top")
                        .HasColumnType("REAL");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("OCRPages", (string)null);
                });

            modelBuilder.Entity("sync_shared.Domain.Models.SharingDocument", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("BlobImageId")
                        .HasColumnType("TEXT");

                    b.Property<string>("ContactId")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreationDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("DeletedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("HashItem")
                        .HasColumnType("TEXT");

                    b.Property<string>("JsonItem")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("LastUpdatedDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("OpenedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("ParentId")
                        .HasColumnType("TEXT");

                    b.Property<int>("TableType")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("SharingDocuments", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}

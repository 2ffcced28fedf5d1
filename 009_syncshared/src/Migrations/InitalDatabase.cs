using Microsoft.EntityFrameworkCore.Migrations;

namespace sync_shared.Migrations
{
    public partial class InitalDatabase : Migration
    {
        /// <summary>
        /// Reverting this migration drops all twenty tables with their data, leaving no schema
        /// behind. Tables are dropped in alphabetical order with no foreign-key handling, so this
        /// relies on no table here referencing another; adding such references means reordering
        /// drops children first.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder) { }
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable("Agendas");

            migrationBuilder.DropTable("Alerts");

            migrationBuilder.DropTable("Appointments");

            migrationBuilder.DropTable("CalendarPages");

            migrationBuilder.DropTable("CardFolders");

            migrationBuilder.DropTable("CardPages");

            migrationBuilder.DropTable("Cards");

            migrationBuilder.DropTable("DeviceSettings");

            migrationBuilder.DropTable("FlashCardFolders");

            migrationBuilder.DropTable("FlashCardPages");

            migrationBuilder.DropTable("FlashCards");

            migrationBuilder.DropTable("MemoPages");

            migrationBuilder.DropTable("NoteEvents");

            migrationBuilder.DropTable("NotePages");

            migrationBuilder.DropTable("Notes");

            migrationBuilder.DropTable("NotesFolders");

            migrationBuilder.DropTable("OCRPages");

            migrationBuilder.DropTable("SharingDocuments");

            migrationBuilder.DropTable("TrackOperations");

            migrationBuilder.DropTable("TrackTables");
        }
    }
}

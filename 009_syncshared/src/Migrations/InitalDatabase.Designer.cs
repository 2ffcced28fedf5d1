using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using sync_shared.Persistences.Contexts;

#nullable disable

namespace sync_shared.Migrations
{
    public partial class InitalDatabase : Migration
    {
    }
}

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using NetTopologySuite.Geometries;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Migrations
{
    /// <inheritdoc />
    public partial class Initializereports : Migration
    {
    }
}

/*
 * Tests the dynamic report repository on a database. The first test runs an upsert, read,
 * re-upsert and delete round trip, checking the audit columns by raw SQL. The second checks that a
 * listing returns the reports of a node and its ancestors only.
 */
using Lordetro.Em2s.Application.Reporting.Dynamic;
using RallavikSystems.Em2s.Hierarchies;
using Xunit;

namespace Lordetro.Em2s.Application.Reporting.Repository.Sql.Tests;

public class DynamicReportRepositoryTests : ReportingDatabase
{
    /// <summary>
    /// The name embeds the node id, so a second upsert with another node shows as a changed name;
    /// the template defaults to null.
    /// </summary>
    private Task<DynamicReport> UpsertAsync(Guid id, Guid nodeId, byte[] template = null) =>
        Get<IDynamicReportRepository>().UpsertAsync(new DynamicReport
        {
            Id = id,
            Name = "Report " + nodeId,
            Description = "Dynamic",
            HierarchyNodeId = nodeId,
            EntityType = "Meter",
            Template = template
        });

    [Fact]
    public async Task Upsert_read_and_delete_a_dynamic_report()
    {
        var id = Guid.NewGuid();
        var node = Guid.NewGuid();
        await UpsertAsync(id, node, [1, 2, 3]);

        var report = await Get<IDynamicReportRepository>().GetAsync(id);
        Assert.Equal(("Report " + node, "Dynamic", node, "Meter"), (report.Name, report.Description, report.HierarchyNodeId, report.EntityType));
        Assert.Equal([1, 2, 3], report.Template);
        // The test expects the audit columns to hold the current user, user-1, and exactly the
        // test clock's time.
        Assert.Equal("user-1", await ScalarAsync<string>("SELECT last_modified_by FROM em2s.\"DynamicReport\""));
        Assert.Equal(TimeService.UtcNow, await ScalarAsync<DateTime>("SELECT last_modified_date FROM em2s.\"DynamicReport\""));

        var otherNode = Guid.NewGuid();
        // Moving the clock an hour shows that the second upsert rewrites last_modified_date.
        TimeService.UtcNow = TimeService.UtcNow.AddHours(1);
        // Same id with a null template: the report is updated in place and the stored bytes
        // survive.
        await UpsertAsync(id, otherNode);

        report = await Get<IDynamicReportRepository>().GetAsync(id);
        Assert.Equal(("Report " + otherNode, otherNode), (report.Name, report.HierarchyNodeId));
        Assert.Equal([1, 2, 3], report.Template);
        Assert.Equal(TimeService.UtcNow, await ScalarAsync<DateTime>("SELECT last_modified_date FROM em2s.\"DynamicReport\""));

        Assert.True(await Get<IDynamicReportRepository>().DeleteAsync(id));
        // Deleting the report also removes its template row.
        Assert.Equal(0, await CountAsync("DynamicReportTemplate"));
        Assert.Null(await Get<IDynamicReportRepository>().GetAsync(id));
        // A second delete returns false instead of throwing.
        Assert.False(await Get<IDynamicReportRepository>().DeleteAsync(id));
    }

    [Fact]
    public async Task Get_all_lists_the_reports_of_the_node_and_the_nodes_above_it()
    {
        var root = new HierarchyNode { Id = Guid.NewGuid() };
        var site = new HierarchyNode { Id = Guid.NewGuid(), Parent = root };
        var building = new HierarchyNode { Id = Guid.NewGuid(), Parent = site };
        var sibling = new HierarchyNode { Id = Guid.NewGuid(), Parent = root };
        var expected = new List<Guid>();
        foreach (var node in new[] { root, site, building, sibling })
        {
            var id = Guid.NewGuid();
            await UpsertAsync(id, node.Id, [1]);
            // Querying at site should give site and root, not the child building or the sibling.
            if (node == root || node == site)
            {
                expected.Add(id);
            }
        }

        var reports = await Get<IDynamicReportRepository>().GetAllAsync(new DynamicReportQuery { HierarchyNode = site });

        Assert.Equal(expected.Order(), reports.Select(r => r.Id).Order());
        // Listings leave the template bytes out, though each report has one.
        Assert.All(reports, r => Assert.Null(r.Template));
        // A query with no node matches nothing.
        Assert.Empty(await Get<IDynamicReportRepository>().GetAllAsync(new DynamicReportQuery()));
    }
}

namespace Lantevan.WinNcc.Tests.Journals
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Metadata;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm.Journals;
    using Lantevan.WinNcc.Edm.Repositories;
    using Lantevan.WinNcc.Journals;
    using Lantevan.WinNcc.Tests.Directories;
    using Stubs.SqlServer;
    using Xunit;

    /// <summary>
    /// The envelope journal's query (JournalQueryProcessor through EnvelopeJournalRequestProcessor) on the
    /// database's journal view: a filter on a column and one on a property inside the record's XML.
    /// </summary>
    public class JournalQueryTests : IDisposable
    {
        /// <summary>
        /// Tests share one test database, and the rows they insert use ids 880001 to 880003 so
        /// Remove can find them again.
        /// </summary>
        private static readonly string ConnectionString =
            TestDatabase.ConnectionString;

        /// <summary>
        /// Clears rows left by a run that stopped before Dispose; otherwise the inserts below would
        /// fail on duplicate ids.
        /// </summary>
        public JournalQueryTests()
        {
            Remove();
            // The record type, status and node go in before the records and events that name them
            // by id.
            Exec("insert into journal.enveloperecordtype (id, name, propetiesscheme) values (880001, 'query', '')",
                 "insert into journal.enveloperecordeventstatus (id, name) values (880001, 'query') on conflict do nothing",
                 "insert into journal.networknoderecord (id, networknumber, innernetworkidentifier, coordinatornumber, numberoncoordinator, name) values (880001, 7701, 258, 1, 2, 'Query W1')",
                 "insert into journal.enveloperecord (id, enveloperecordtypeid, envelopename, recorddate, properties) values "
                 + "(880001, 880001, 'query_a', '2024-01-02', '<EnvelopeProperties><Sender Type=\"System.String\" Value=\"alpha_1\" /></EnvelopeProperties>'), "
                 + "(880002, 880001, 'query_b', '2024-01-03', '<EnvelopeProperties><Sender Type=\"System.String\" Value=\"beta\" /></EnvelopeProperties>'), "
                 + "(880003, 880001, 'query_c', '2024-01-04', '<EnvelopeProperties><Sender Type=\"System.String\" Value=\"alphax1\" /></EnvelopeProperties>')",
                 "insert into journal.enveloperecordevent (id, requestenveloperecordid, networknoderecordid, statusid) values (880001, 880001, 880001, 880001), (880002, 880002, 880001, 880001), (880003, 880003, 880001, 880001)");
        }

        public void Dispose()
        {
            Remove();
        }

        [Fact]
        public void APageIsFilteredOnAColumnAndOnAnXmlProperty()
        {
            // EnvelopeName and NodeName come from the view's columns; Sender has no column and is
            // read from the Sender element of the record's properties XML.
            var description = new Dictionary<string, JournalPropertyDescription>
            {
                { "EnvelopeName", new JournalPropertyDescription("System.String", 1) },
                { "NodeName", new JournalPropertyDescription("System.String", 2) },
                { "Sender", new JournalPropertyDescription("System.String", 3) }
            };
            var journal = EnvelopeJournal.CreateEnvelopeJournal(880001, "query", SerializerHelper.DataContractSerializer.Serialize(description));
            // A new connection is handed out on each call. GetEnvelopeJournal returns the journal
            // built above, and every other member returns null.
            var repository = Fake.Of<IJournalRepository>((call, args) =>
                call.MethodName == "GetSqlConnection" ? new SqlConnection(ConnectionString)
                : call.MethodName == "GetEnvelopeJournal" ? journal : (object)null);
            var processor = new EnvelopeJournalRequestProcessor(repository);

            var request = new JournalRequest(880001, JournalCategory.Envelope)
            {
                FilterProperties = new Dictionary<string, BaseMetadata>
                {
                    { "NodeName", new StringMetadata { Value = "Query W" } },
                    { "Sender", new StringMetadata { Value = "alpha_" } } // "_" is a literal, so alphax1 is left out
                }
            };
            // Only query_a matches both filters: its node is "Query W1" and its sender is
            // "alpha_1".
            var rows = processor.GetData(request).FilteredJournalRows;

            var row = Assert.Single(rows);
            Assert.Equal("query_a", ((StringMetadata)row.Properties["EnvelopeName"]).Value);
            Assert.Equal("alpha_1", row.Properties["Sender"].GetValue());
            Assert.Equal("Query W1", ((StringMetadata)row.Properties["NodeName"]).Value);

            // "a" occurs in all three senders (alpha_1, beta, alphax1), so all three records
            // return; beta shows the match is not anchored at the start.
            request.FilterProperties = new Dictionary<string, BaseMetadata> { { "Sender", new StringMetadata { Value = "a" } } };
            // Sorted by name because the query's row order is not asserted.
            var names = processor.GetData(request).FilteredJournalRows.Select(x => ((StringMetadata)x.Properties["EnvelopeName"]).Value).OrderBy(x => x);
            Assert.Equal(new[] { "query_a", "query_b", "query_c" }, names);
        }

        private static void Exec(params string[] statements)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                foreach (var sql in statements)
                {
                    using (var command = new SqlCommand(sql, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes children before parents, the reverse of the insert order.
        /// </summary>
        private static void Remove()
        {
            Exec("delete from journal.enveloperecordevent where id between 880001 and 880003",
                 "delete from journal.enveloperecord where id between 880001 and 880003",
                 "delete from journal.networknoderecord where id = 880001",
                 "delete from journal.enveloperecordeventstatus where id = 880001",
                 "delete from journal.enveloperecordtype where id = 880001");
        }
    }
}

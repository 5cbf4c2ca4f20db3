using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace Updater.Tests
{
    public class StandInSmokeTests
    {
        [Fact]
        public void Smoke()
        {
            string db = StandIn.NewDatabase("CREATE TABLE [T] ([ID] [uniqueidentifier] NOT NULL DEFAULT (newid()), [N] [int] NULL, [B] [bit] NULL, [S] [nvarchar](50) NULL, [D] [datetime] NULL, CONSTRAINT [PK_T] PRIMARY KEY CLUSTERED ([ID] ASC))");
            using (var conn = new SqlConnection(StandIn.Conn(db)))
            {
                conn.Open();
                var cmd = new SqlCommand("INSERT INTO T (N, B, S, D) VALUES (@n, @b, @s, @d)", conn);
                cmd.Parameters.AddWithValue("@n", 5);
                cmd.Parameters.AddWithValue("@b", true);
                cmd.Parameters.AddWithValue("@s", "ciao");
                cmd.Parameters.AddWithValue("@d", new DateTime(2020, 1, 2, 3, 4, 5));
                Assert.Equal(1, cmd.ExecuteNonQuery());
                var dt = new DataTable();
                dt.Load(new SqlCommand("SELECT * FROM T", conn).ExecuteReader(CommandBehavior.KeyInfo));
                Assert.Equal(typeof(Guid), dt.Columns["ID"].DataType);
                Assert.Equal(true, dt.Rows[0]["B"]);
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), dt.Rows[0]["D"]);
                Assert.Single(dt.PrimaryKey);
                var da = new SqlDataAdapter("SELECT * FROM T", conn);
                var b = new SqlCommandBuilder(da);
                var t2 = new DataTable();
                da.Fill(t2);
                t2.Rows[0]["S"] = "mondo";
                var tr = conn.BeginTransaction();
                da.SelectCommand.Transaction = tr;
                da.Update(t2);
                tr.Commit();
                Assert.Equal("mondo", new SqlCommand("SELECT S FROM T", conn).ExecuteScalar());
                Assert.Contains(" - 9.", (string)new SqlCommand("SELECT @@version AS Version;", conn).ExecuteScalar());
            }
        }
    }
}

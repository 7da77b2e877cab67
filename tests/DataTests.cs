/*
 * Integration tests drive CommonLogics, Datalayer and the auth form against a Python stub
 * listening on the SQL Server port. One SqlServerStandIn serves the whole class, so seeded rows
 * persist across its tests, which use distinct user ids and tokens so that test order doesn't
 * matter.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MacAddressValidator;
using MacAddressValidator.Logic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SqlServerStandIn : IDisposable
{
    Process server;

    public SqlServerStandIn()
    {
        // Each fixture gets a new, uniquely named database file in the temp folder, passed to the
        // stub as its only argument.
        string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        string stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/sqlserver.py");
        server = Process.Start(new ProcessStartInfo("python3", stub + " " + db) { UseShellExecute = false });
        // Polls port 1433 every 100 ms until the stub accepts; the 51st failed attempt rethrows,
        // so startup gives up after about five seconds.
        for (int i = 0; ; i++)
        {
            try { new TcpClient("127.0.0.1", 1433).Close(); return; }
            catch (SocketException) { if (i == 50) throw; Thread.Sleep(100); }
        }
    }

    public void Dispose()
    {
        server.Kill();
    }
}

public class DataTests : IClassFixture<SqlServerStandIn>
{
    CommonLogics cls = new CommonLogics();

    void Seed(string userid, string token, string mac)
    {
        cls.Execute("insert into Users (userid, token, auth_mac, auth_status) values (@userid, @token, @mac, 0)",
            new SqlParameter("@userid", userid), new SqlParameter("@token", token), new SqlParameter("@mac", mac));
    }

    [Fact]
    public void LinkAuthorisesRowOfThisMac()
    {
        Seed("42", "T1", MainWindowTests.ThisMac());
        Seed("42", "T1", "000000000000");
        Seed("42", "T2", MainWindowTests.ThisMac());
        Seed("42", "T3", "000000000000");
        // Cipher42 decrypts to "42", matching the seeded userid; the part before the asterisk is
        // the token.
        new auth("milerasanchay://T1*" + MainWindowTests.Cipher42).Dispose();
        new auth("milerasanchay://T3*" + MainWindowTests.Cipher42).Dispose();
        DataTable rows = cls.return_datatable("select auth_status from Users where userid='42' order by token, auth_mac");
        // Rows sort as T1 zero MAC, T1 this MAC, T2, T3. Only the T1 row for this machine becomes
        // 1, T2 is untouched, and T3, which has no row for this MAC, becomes 2.
        Assert.Equal(new object[] { 0L, 1L, 0L, 2L }, new object[] { rows.Rows[0][0], rows.Rows[1][0], rows.Rows[2][0], rows.Rows[3][0] });
    }

    [Fact]
    public async Task DataLayerReadsSeededRows()
    {
        Seed("7", "R1", "AA");
        Seed("8", "R2", "BB");
        // Counts only R-prefixed tokens, so rows seeded by the other tests don't change the
        // result.
        Assert.Equal(2, cls.return_datatable("select * from Users where token like 'R%'").Rows.Count);
        Assert.Equal("BB", cls.return_datatable("select auth_mac from Users where userid=@userid", new SqlParameter("@userid", "8")).Rows[0][0]);
        Assert.Equal("R1", cls.return_dataset("select token from Users where userid='7'").Tables[0].Rows[0][0]);
        Assert.Equal("AA", cls.return_string("select auth_mac from Users where userid='7'"));
        Datalayer dl = new Datalayer();
        Assert.Equal("R2", dl.GetScalar(new SqlCommand("select token from Users where userid='8'")));
        await dl.ExecuteAsyncCMD(new SqlCommand("update Users set auth_status=5 where userid='7'"));
        DataSet ds = await dl.GetAsyncDataSet("select auth_status from Users where userid='7'");
        // The stub returns integers as Int64, so the expected value is 5L.
        Assert.Equal(5L, ds.Tables[0].Rows[0][0]);
    }

    [Fact]
    public void SqlErrorReachesCaller()
    {
        SqlException e = Assert.Throws<SqlException>(() => cls.return_datatable("select * from Missing"));
        Assert.Contains("no such table: Missing", e.Errors[0].Message);
    }
}

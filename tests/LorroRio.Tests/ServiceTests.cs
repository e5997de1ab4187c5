/*
 * Tests catalogue update, restore and sending user parts against a ServiceStub process. The stub
 * serves a download folder and records posted parts into a data folder, both next to resources.
 * The constructor starts the stub and polls until it accepts connections, and Dispose kills it, so
 * each test has its own server. Publish saves the in-memory catalogue, with one name changed, as
 * the server's database.zip with a chosen write time. That time drives UpdateIsRequired,
 * UpdateDatabase and RestoreDatabase.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LorroRio;
using QuaraVel.Infrastructure.DataSet.Providers.Zip;
using Xunit;

/// <summary>
/// Database update, restore and sending user parts against stubs/ServiceStub, started here on port 80
/// (service.example points at 127.0.0.1 in /etc/hosts).
/// </summary>
[Collection("LorroRio statics")]
public class ServiceTests : IDisposable
{
    private readonly StartTests start = new StartTests();
    private readonly string download;
    private readonly string data;
    private readonly Process stub;
    private readonly Commands commands;

    public ServiceTests()
    {
        // Built once per test and kept for the UpdateDatabase and RestoreDatabase calls.
        commands = new Commands(start.cad, start.resources);
        string folder = Path.GetDirectoryName(start.resources);
        download = Path.Combine(folder, "download");
        data = Path.Combine(folder, "data");
        stub = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" http://+:80/ \"{1}\" \"{2}\"",
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceStub.exe"), download, data)) { UseShellExecute = false });
        // Up to 50 tries, 200 ms apart (about 10 s), until a TCP connection succeeds.
        for (int i = 0; i < 50 && !Answers(); i++)
            Thread.Sleep(200);
        // A stub that has exited fails the fixture at once with a readable message.
        if (stub.HasExited)
            throw new InvalidOperationException("ServiceStub did not start on port 80");
    }

    private static bool Answers()
    {
        try
        {
            // Connecting by host name also checks that service.example resolves to the stub.
            new TcpClient("service.example", 80).Close();
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        // The process is killed and awaited so that port 80 is free for the next test's stub.
        stub.Kill();
        stub.WaitForExit();
        start.Dispose();
    }

    /// <summary>The catalogue with К1 renamed, published on the server with the given age against now.</summary>
    private void Publish(string fullName, TimeSpan age)
    {
        // The first matching row is renamed, so the published copy can be told apart from the
        // local one.
        DAL.DbContext.Context.dwgobjects.Select("id = 'К1'")[0]["fullName"] = fullName;
        string file = Path.Combine(download, "database.zip");
        // Saves the whole in-memory catalogue, rename included, into the zip's lep.xml entry.
        new ZipDataSetProvider("zip=" + file + ";password=lep;entry=lep.xml").SaveDataSet(DAL.DbContext.Context);
        // UpdateIsRequired compares this write time. A positive age makes the file older than now;
        // a negative age makes it newer.
        File.SetLastWriteTime(file, DateTime.Now - age);
    }

    private static string K1()
    {
        return (string)DAL.DbContext.Context.dwgobjects.Select("id = 'К1'")[0]["fullName"];
    }

    [Fact]
    public void UpdateIsRequired_OnlyWhenServerFileIsNewer()
    {
        Assert.False(IOHelper.UpdateIsRequired("database.zip")); // not on the server
        Publish("К1 с сервера", TimeSpan.FromDays(1));
        // A server file a day old is not newer, so no update is required.
        Assert.False(IOHelper.UpdateIsRequired("database.zip"));
        // Moved an hour into the future, the server file is newer, so an update is required.
        File.SetLastWriteTime(Path.Combine(download, "database.zip"), DateTime.Now.AddHours(1));
        Assert.True(IOHelper.UpdateIsRequired("database.zip"));
    }

    [Fact]
    public void UpdateDatabase_ReplacesZipKeepsBackup_RestoreDatabase_BringsBackupBack()
    {
        // The local name, read before publishing, is what the restore must bring back.
        string local = K1();
        Publish("К1 с сервера", TimeSpan.FromHours(-1));
        // Reloading the local file undoes the in-memory rename that Publish made, so K1 reads the
        // local value until the update.
        DAL.LoadDataFromFile();

        commands.UpdateDatabase();

        Assert.Equal("К1 с сервера", K1());
        // The replaced local zip is kept as database.zip.backup.
        Assert.True(File.Exists(Path.Combine(start.resources, "database.zip.backup")));

        commands.RestoreDatabase();

        Assert.Equal(local, K1());
        // Restoring uses up the backup.
        Assert.False(File.Exists(Path.Combine(start.resources, "database.zip.backup")));

        File.Delete(Path.Combine(start.resources, "database.zip")); // a first download: no local file yet
        commands.UpdateDatabase();
        Assert.Equal("К1 с сервера", K1());
    }

    [Fact]
    public void SendUserParts_StoresRows_ReportsRejectedRow()
    {
        DataTable parts = FactoryDB.Userdatabase.UserElements; // the user's "Хомут"
        // The &, + and = characters make the stored line depend on correct form encoding.
        parts.Rows[0]["longName"] = "Хомут & скоба 1+1=2";
        // A second row whose values leave id_element empty. The report lists it as an error.
        parts.Rows.Add(0, "");
        TextWriter console = Console.Out;
        var output = new StringWriter();
        // The progress report goes to the console. It is captured here, and the console is
        // restored in finally even if sending throws.
        Console.SetOut(output);
        try
        {
            IOHelper.SendUserParts(parts);
        }
        finally
        {
            Console.SetOut(console);
        }

        // Only the valid row reaches parts.txt, as one line.
        string stored = Assert.Single(File.ReadAllLines(Path.Combine(data, "parts.txt")));
        // Splitting on & and = before URL-decoding works only because the values' own & and =
        // arrived encoded.
        var fields = stored.Split('&').Select(f => f.Split('=')).ToDictionary(f => f[0], f => WebUtility.UrlDecode(f[1]));
        Assert.Equal("Хомут", fields["id_element"]);
        Assert.Equal("Хомут & скоба 1+1=2", fields["longName"]);
        // The weight arrives written with a dot.
        Assert.Equal("0.5", fields["weight"]);
        Assert.Contains("Хомут\t\t- OK", output.ToString());
        Assert.Contains("\t\t- Error: id_element is missing", output.ToString());
        Assert.Contains("В процессе отправки возникли ошибки.", output.ToString());
    }
}

/*
 * Exercises dataset persistence. One provider writes the generated lepDataSet into a
 * password-protected zip entry, and another writes it to a MySQL server; QuaraVelDbContext
 * switches between a local and a remote provider. The zip tests save a dataset, load it back
 * through a new provider and compare keys, typed values, duplicate link rows and joins. The
 * context tests check when a local save is allowed. The MySQL test needs a reachable, seeded
 * server and cleans up the rows it adds.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using QuaraVel.Infrastructure.DataSet.DbContext;
using QuaraVel.Infrastructure.DataSet.Generated;
using QuaraVel.Infrastructure.DataSet.Providers.Zip;
using Xunit;

public class DataTests
{
    /// <summary>
    /// Builds the provider's key=value connection string: the archive path, its password and the
    /// entry name inside the archive, which defaults to lep.xml.
    /// </summary>
    private static string Zip(string file, string entry = "lep.xml")
    {
        return "zip=" + file + ";password=secret;entry=" + entry;
    }

    private static string NewZip()
    {
        // A GUID in "N" form gives each call its own archive path, so tests never share a file.
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
    }

    /// <summary>
    /// Writes a minimal archive with one unit ("шт.") and one element whose key is the given name.
    /// Callers then load it or use it as a server.
    /// </summary>
    private static string SavedZip(string element)
    {
        string file = NewZip();
        var ds = new lepDataSet();
        ds.units.Rows.Add("шт.");
        ds.elements.Rows.Add(element, 47, 5, "Провод самонесущий", "SIP", "Завод", "м", 0.98, 12.5m, true);
        new ZipDataSetProvider(Zip(file)).SaveDataSet(ds);
        return file;
    }

    [Fact]
    public void Zip_RoundTripsDataSetThroughAesArchive()
    {
        string file = NewZip();
        var ds = new lepDataSet();
        ds.elements.Rows.Add("СИП-4 4х70", 47, 5, "Провод самонесущий", "SIP", "Завод", "м", 0.98, 12.5m, true);
        ds.intemediate_poles.Rows.Add("СВ95-3", 2.0, 30.0, 9.5, 0.32, 1.13, 0.0, 0.0, 0.7);
        ds.intemediate_poles.Rows.Add("СВ95-3", 2.5, 30.0, 9.5, 0.32, 1.13, 0.0, 0.0, 0.7);
        // Одна и та же пара (объект, элемент) может встречаться дважды: FactoryDB суммирует такие строки.
        ds.dwgobjects_elements.Rows.Add("П10-1", "СИП-4 4х70", 1.0);
        ds.dwgobjects_elements.Rows.Add("П10-1", "СИП-4 4х70", 2.0);
        ds.pricelists.Rows.Add(1, "Прайс", "{0:N2} руб.", new DateTime(2024, 3, 1), true, 5);
        ds.parts_pricelists.Rows.Add("СИП-4 4х70", 1, 110.4m);
        new ZipDataSetProvider(Zip(file)).SaveDataSet(ds);

        // Reopens the raw archive with SharpZipLib to confirm the entry is encrypted with a
        // 256-bit AES key, not merely compressed.
        using (var archive = new ZipFile(file))
        {
            ZipEntry entry = archive.GetEntry("lep.xml");
            Assert.True(entry.IsCrypted);
            Assert.Equal(256, entry.AESKeySize);
        }
        var provider = new ZipDataSetProvider(Zip(file));
        lepDataSet loaded = provider.LoadDataSet<lepDataSet>();

        var element = (lepDataSet.elementsRow) loaded.elements.Rows.Find("СИП-4 4х70");
        Assert.Equal(47, element.id_group);
        Assert.Equal(0.98, element.Field<double>("weight"));
        Assert.Equal(12.5m, element.Field<decimal>("price"));
        Assert.Equal(2.5, loaded.intemediate_poles.Rows.Find(new object[] { "СВ95-3", 2.5 }).Field<double>("depth"));
        Assert.Equal(3.0, loaded.dwgobjects_elements.Sum(n => n.Field<double>("count")));
        var price = loaded.parts_pricelists.Join(loaded.pricelists, e => e.id_pricelist, pl => pl.id_pricelist, (e, pl) => new { e.price, pl.date }).Single();
        Assert.Equal(110.4m, price.price);
        Assert.Equal(new DateTime(2024, 3, 1), price.date);
        // The version read back is compared with today's short date, so the assertion only holds
        // if the save and the check fall on the same day.
        Assert.Equal(DateTime.Now.ToShortDateString(), provider.DatabaseVersion);
        File.Delete(file);
    }

    [Fact]
    public void Zip_ReportsMissingEntry()
    {
        string file = SavedZip("СИП-4 4х25");

        // A missing entry surfaces as FileNotFoundException whose message names the entry.
        var e = Assert.Throws<FileNotFoundException>(() => new ZipDataSetProvider(Zip(file, "other.xml")).LoadDataSet<lepDataSet>());
        Assert.Contains("other.xml", e.Message);
        File.Delete(file);
    }

    [Fact]
    public void Context_RefusesLocalSaveBeforeAndAfterLocalLoad()
    {
        string file = SavedZip("СИП-4 4х25");
        var context = new QuaraVelDbContext(new ZipDataSetProvider(Zip(file)), null);

        Assert.Throws<InvalidOperationException>(() => context.SaveLocalDataBase()); // nothing loaded: the zip stays whole
        context.LoadFromLocalDatabase();

        Assert.Equal(QuaraVelDbContextMode.Local, context.Mode);
        Assert.NotNull(context.Context.elements.Rows.Find("СИП-4 4х25"));
        // After a local load, saving locally is still refused; only a load from the remote
        // provider enables SaveLocalDataBase, as the next test shows.
        Assert.Throws<InvalidOperationException>(() => context.SaveLocalDataBase());
        File.Delete(file);
    }

    [Fact]
    public void Context_WritesLocalZipAfterRemoteLoad()
    {
        string server = SavedZip("СИП-4 4х70");
        string local = NewZip();
        var context = new QuaraVelDbContext(new ZipDataSetProvider(Zip(local)), new ZipDataSetProvider(Zip(server)));

        context.LoadFromRemoteDatabase();
        // Writes the remotely loaded data into the local archive, which did not exist before.
        context.SaveLocalDataBase();

        Assert.Equal(QuaraVelDbContextMode.Remote, context.Mode);
        Assert.Equal(DateTime.Now.ToShortDateString(), context.DataBaseVersion);
        Assert.NotNull(new ZipDataSetProvider(Zip(local)).LoadDataSet<lepDataSet>().units.Rows.Find("шт."));
        File.Delete(server);
        File.Delete(local);
    }

    /// <summary>
    /// Clones the first row's values, then overrides columns taken from name/value pairs. For
    /// example, ("id_element", id, "weight", 2.0) sets two columns. The table must already hold a
    /// row, the pairs must be complete, and any key column must be overridden or the Add clashes
    /// with the first row's key.
    /// </summary>
    private static DataRow AddCopyOfFirst(DataTable table, params object[] columnValues)
    {
        DataRow row = table.NewRow();
        row.ItemArray = table.Rows[0].ItemArray;
        for (int i = 0; i < columnValues.Length; i += 2)
            row[(string) columnValues[i]] = columnValues[i + 1];
        table.Rows.Add(row);
        return row;
    }

    [Fact]
    public void MySql_LoadsSeededServer_AndSavesEdits()
    {
        // Uses the LEP_MYSQL environment variable when it is set, and otherwise a local default
        // server.
        var provider = new MySqlDataSetProvider(Environment.GetEnvironmentVariable("LEP_MYSQL")
            ?? "server=127.0.0.1;port=3306;database=lep;uid=lep;pwd=lep;charset=utf8mb4;SslMode=None");
        lepDataSet ds = provider.LoadDataSet<lepDataSet>();
        foreach (DataTable table in ds.Tables)
        {
            // Every table must hold at least one row, and Find on the primary key must return that
            // same first row, which checks the keys built after loading.
            Assert.True(table.Rows.Count > 0, table.TableName);
            DataRow first = table.Rows[0];
            if (table.PrimaryKey.Length > 0)
                Assert.Same(first, table.Rows.Find(table.PrimaryKey.Select(c => first[c]).ToArray()));
        }

        // Новая опора с элементом, указанным дважды: без ключа на паре обе строки доходят до сервера и обратно.
        string id = "test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        AddCopyOfFirst(ds.elements, "id_element", id, "weight", 2.0);
        AddCopyOfFirst(ds.dwgobjects, "id", id);
        // id is cleared rather than copied from the first row.
        AddCopyOfFirst(ds.dwgobjects_elements, "id", DBNull.Value, "id_dwgobject", id, "id_element", id, "count", 1.0);
        AddCopyOfFirst(ds.dwgobjects_elements, "id", DBNull.Value, "id_dwgobject", id, "id_element", id, "count", 2.0);
        provider.SaveDataSet(ds);
        // A successful save leaves no pending changes in the dataset.
        Assert.False(ds.HasChanges());

        ds = provider.LoadDataSet<lepDataSet>();
        Assert.Equal(2.0, ds.elements.Rows.Find(id).Field<double>("weight"));
        Assert.Equal(new[] { 1.0, 2.0 }, ds.dwgobjects_elements.Where(n => n.Field<string>("id_dwgobject") == id).Select(n => n.Field<double>("count")).OrderBy(n => n));
        ds.elements.Rows.Find(id)["weight"] = 1.25;
        ds.dwgobjects.Rows.Find(id)["fullName"] = "Опора промежуточная";
        ds.dwgobjects_elements.First(n => n.Field<string>("id_dwgobject") == id)["count"] = 5.0;
        provider.SaveDataSet(ds);

        ds = provider.LoadDataSet<lepDataSet>();
        Assert.Equal(1.25, ds.elements.Rows.Find(id).Field<double>("weight"));
        Assert.Equal("Опора промежуточная", ds.dwgobjects.Rows.Find(id).Field<string>("fullName"));
        // 5.0 plus the untouched 2.0 row makes 7.0. This holds when First picks the row that was
        // saved with 1.0.
        Assert.Equal(7.0, ds.dwgobjects_elements.Where(n => n.Field<string>("id_dwgobject") == id).Sum(n => n.Field<double>("count")));
        ds.elements.Rows.Find(id).Delete();
        ds.dwgobjects.Rows.Find(id).Delete();
        // ToList fixes the set of matching rows before any of them is marked deleted.
        foreach (var row in ds.dwgobjects_elements.Where(n => n.Field<string>("id_dwgobject") == id).ToList())
            row.Delete();
        provider.SaveDataSet(ds);

        ds = provider.LoadDataSet<lepDataSet>();
        Assert.False(ds.elements.Rows.Contains(id));
        Assert.False(ds.dwgobjects.Rows.Contains(id));
        Assert.DoesNotContain(ds.dwgobjects_elements, n => n.Field<string>("id_dwgobject") == id);

        // A later table failing (its pole left out) writes nothing and keeps the edits for another save.
        AddCopyOfFirst(ds.elements, "id_element", id);
        AddCopyOfFirst(ds.dwgobjects_elements, "id", DBNull.Value, "id_dwgobject", DBNull.Value, "id_element", id);
        Assert.ThrowsAny<DbException>(() => provider.SaveDataSet(ds));
        // The element row is still Added, so the failed save did not accept changes even for a
        // table it handles earlier.
        Assert.Equal(DataRowState.Added, ds.elements.Rows.Find(id).RowState);
        Assert.False(provider.LoadDataSet<lepDataSet>().elements.Rows.Contains(id));
    }
}

/*
 * Keeps a typed DataSet as XML inside one entry of a zip archive, taking the archive path,
 * password and entry name from the connection string keys "zip", "password" and "entry". Loading
 * copies that entry into memory, records the entry's timestamp as DatabaseVersion, and reads the
 * XML into a new instance of the requested type. Saving recreates the archive file with a single
 * AES-256 entry holding the dataset's XML. DatabaseVersion stays null until a load succeeds.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using QuaraVel.Infrastructure.DataSet.Providers.Definitions;

namespace QuaraVel.Infrastructure.DataSet.Providers.Zip
{
    public class ZipDataSetProvider : IDataSetProvider
    {
        private readonly DbConnectionStringBuilder _builder;

        public string DatabaseVersion { get; private set; }

        public ZipDataSetProvider(string connectionString)
        {
            _builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
        }

        public T LoadDataSet<T>() where T : System.Data.DataSet
        {
            var constructor = typeof (T).GetConstructor(Type.EmptyTypes);
            // A missing parameterless constructor and a result that is not a DataSet both yield
            // null, which the next check rejects.
            var dataSet = constructor == null ? null : constructor.Invoke(new object[0]) as System.Data.DataSet;
            if (dataSet == null)
                throw new ArgumentException(string.Format("{0} не содержит конструктор по умолчанию", typeof (T)));
            // Constraint checks are turned off so the XML is read without them.
            dataSet.EnforceConstraints = false;
            
            using (var stream = ExtractZipFile())
            {
                // The extracted stream is left at its end after copying, so without this rewind
                // ReadXml would read nothing.
                stream.Position = 0;
                dataSet.ReadXml(stream);
            }

            return dataSet as T;
        }

        public void SaveDataSet<T>(T dataSet) where T : System.Data.DataSet
        {
            var file = _builder["zip"] as string;
            var password = _builder["password"] as string;
            var entryName = _builder["entry"] as string;

            // The using closes the archive and its FileStream also when writing throws.
            using (var stream = new ZipOutputStream(File.Create(file)))
            {
                stream.Password = password;
                var entry = new ZipEntry(entryName) { DateTime = DateTime.Now, AESKeySize = 256 };
                stream.PutNextEntry(entry);
                var buffer = new byte[4096];
                using (var memoryStream = new MemoryStream())
                {
                    dataSet.WriteXml(memoryStream);
                    // Rewinds after WriteXml so the copy starts from the first byte.
                    memoryStream.Position = 0;
                    StreamUtils.Copy(memoryStream, stream, buffer);
                }
                stream.CloseEntry();
                // Making the zip stream the owner lets Close also close the underlying FileStream.
                stream.IsStreamOwner = true;
                stream.Close();
            }
        }

        private MemoryStream ExtractZipFile()
        {
            var file = _builder["zip"] as string;
            var password = _builder["password"] as string;
            var entryName = _builder["entry"] as string;
            var stream = new MemoryStream();
            ZipFile zipFile = null;
            try
            {
                zipFile = new ZipFile(File.OpenRead(file));
                // A null or empty password leaves the archive opened without one.
                if (!string.IsNullOrEmpty(password))
                    zipFile.Password = password;

                var entry = zipFile.GetEntry(entryName);
                if (entry == null)
                    throw new FileNotFoundException("Файл " + entryName + " не найден в архиве.");

                // Formatted with the current culture's short date pattern.
                DatabaseVersion = entry.DateTime.ToShortDateString();
                var buffer = new byte[4096];
                StreamUtils.Copy(zipFile.GetInputStream(entry), stream, buffer);
            }
            finally
            {
                if (zipFile != null)
                {
                    // Ownership lets Close also release the FileStream opened by File.OpenRead.
                    zipFile.IsStreamOwner = true;
                    zipFile.Close();
                }
            }
            return stream;
        }
    }
}

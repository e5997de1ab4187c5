/*
 * Keeps one in-memory lepDataSet, loaded from either a local or a remote provider, and records in
 * Mode which one filled it. Each load replaces Context and copies that provider's version string,
 * and each save hands the current Context to one provider.
 */
using System;
using QuaraVel.Infrastructure.DataSet.Generated;
using QuaraVel.Infrastructure.DataSet.Providers.Definitions;

namespace QuaraVel.Infrastructure.DataSet.DbContext
{
    /// <summary>
    /// None means nothing has been loaded yet.
    /// </summary>
    public enum QuaraVelDbContextMode
    {
        None,
        Local,
        Remote
    }
    public class QuaraVelDbContext
    {
        private readonly IDataSetProvider localDbProvider;

        private readonly IDataSetProvider remoteDbProvider;

        public QuaraVelDbContext(IDataSetProvider localDbProvider, IDataSetProvider remoteDbProvider)
        {
            Mode = QuaraVelDbContextMode.None;
            this.localDbProvider = localDbProvider;
            this.remoteDbProvider = remoteDbProvider;
        }

        public QuaraVelDbContextMode Mode { get; private set; }

        public string DataBaseVersion { get; private set; }

        public lepDataSet Context { get; private set; }

        /// <summary>
        /// Context, version and Mode change only after LoadDataSet returns, so a failing load
        /// leaves all three as they were.
        /// </summary>
        public void LoadFromLocalDatabase()
        {
            Context = localDbProvider.LoadDataSet<lepDataSet>();
            DataBaseVersion = localDbProvider.DatabaseVersion;
            Mode = QuaraVelDbContextMode.Local;
        }

        public void LoadFromRemoteDatabase()
        {
            Context = remoteDbProvider.LoadDataSet<lepDataSet>();
            DataBaseVersion = remoteDbProvider.DatabaseVersion;
            Mode = QuaraVelDbContextMode.Remote;
        }

        public void SaveLocalDataBase()
        {
            // The guard allows the save only of a context loaded from the server: one loaded from
            // the local database, or none loaded yet, is refused.
            if (Mode != QuaraVelDbContextMode.Remote)
            {
                throw new InvalidOperationException("Сначала подключитесь к серверу в сети");
            }
            localDbProvider.SaveDataSet(Context);
        }

        /// <summary>
        /// There is no mode check here, so a Context loaded from the local database is also sent to
        /// the remote provider.
        /// </summary>
        public void SaveToRemoteDatabase()
        {
            remoteDbProvider.SaveDataSet(Context);
        }
    }
}

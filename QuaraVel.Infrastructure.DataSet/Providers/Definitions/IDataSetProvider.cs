namespace QuaraVel.Infrastructure.DataSet.Providers.Definitions
{
    /// <summary>
    /// A source the data set is loaded from and saved to (the local zip or the MySQL server).
    /// </summary>
    public interface IDataSetProvider
    {
        /// <summary>
        /// The version of the data read by the latest LoadDataSet; null before any load.
        /// </summary>
        string DatabaseVersion { get; }

        T LoadDataSet<T>() where T : System.Data.DataSet;

        void SaveDataSet<T>(T dataSet) where T : System.Data.DataSet;
    }
}

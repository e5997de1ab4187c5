/*
 * Reads and writes the lepDataSet tables of one MySQL database through one data adapter per table,
 * all built from the connection string held here. The adapters stay null until LoadDataSet creates
 * them, and SaveDataSet reuses three of them.
 */
using System.Data;
using System.Data.Common;
using MySql.Data.MySqlClient;
using QuaraVel.Infrastructure.DataSet.Generated;
using QuaraVel.Infrastructure.DataSet.Providers.Definitions;

namespace QuaraVel.Infrastructure.DataSet.DbContext
{
    public partial class MySqlDataSetProvider : IDataSetProvider
    {
        #region .  Fields .

        /// <summary>
        /// Kept only for its ConnectionString, which LoadDataSet passes to each new connection.
        /// </summary>
        private readonly DbConnectionStringBuilder _builder;

        private MySqlDataAdapter taStandardProjects;

        private MySqlDataAdapter taDwgobjects;

        private MySqlDataAdapter taDwgobjectsElements;

        private MySqlDataAdapter taDwgobjectsLinks;

        private MySqlDataAdapter taElements;

        private MySqlDataAdapter taSpecificationHeadings;

        private MySqlDataAdapter taTypesOfDwgobjects;

        private MySqlDataAdapter taGroupsOfElements;

        private MySqlDataAdapter taBlocks;

        private MySqlDataAdapter taConductors;

        private MySqlDataAdapter taUnits;

        private MySqlDataAdapter taSuppliers;

        private MySqlDataAdapter taTypesOfTrenches;

        private MySqlDataAdapter taTrenches;

        private MySqlDataAdapter taTrenchesElements;

        private MySqlDataAdapter taLocations;

        private MySqlDataAdapter taIntermediatePoles;

        private MySqlDataAdapter taPricelists;

        private MySqlDataAdapter taPricesOfElements;

        #endregion

        #region .  Properties  .

        /// <summary>
        /// Null until the first LoadDataSet, which sets it to that day's date.
        /// </summary>
        public string DatabaseVersion { get; private set; }

        #endregion

        #region .  Constructors  .

        public MySqlDataSetProvider(string connectionString)
        {
            // Setting ConnectionString parses the key=value pairs, so a malformed string throws
            // ArgumentException here rather than at load time.
            _builder = new DbConnectionStringBuilder
                {
                    ConnectionString = connectionString
                };
        }

        #endregion
    }
}

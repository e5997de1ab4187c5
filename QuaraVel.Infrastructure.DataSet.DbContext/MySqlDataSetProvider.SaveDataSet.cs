using System;
using System.Data;
using QuaraVel.Infrastructure.DataSet.Generated;

namespace QuaraVel.Infrastructure.DataSet.DbContext
{
    public partial class MySqlDataSetProvider
    {
        #region .  Methods  ..

        public void SaveDataSet<T>(T dataSet) where T : System.Data.DataSet
        {
            // If the set isn't a lepDataSet, ds is null and the first Update throws inside the
            // try.
            var ds = dataSet as lepDataSet;
            // The three updates run in one transaction on the adapters' shared connection, and the
            // rows are accepted only after the commit.
            var connection = taElements.SelectCommand.Connection;
            connection.Open();
            var transaction = connection.BeginTransaction();
            try
            {
                taElements.AcceptChangesDuringUpdate = taDwgobjects.AcceptChangesDuringUpdate = taDwgobjectsElements.AcceptChangesDuringUpdate = false;
                taElements.Update(ds.elements);
                taDwgobjects.Update(ds.dwgobjects);
                taDwgobjectsElements.Update(ds.dwgobjects_elements);
                transaction.Commit();
                dataSet.AcceptChanges();
            }
            catch (Exception e)
            {
                // A failure part way leaves the database as it was and keeps all pending edits in
                // the in-memory set, so the save can be repeated; then rethrows.
                transaction.Rollback();
                throw;
            }
            finally
            {
                connection.Close();
            }
        }

        #endregion
    }
}

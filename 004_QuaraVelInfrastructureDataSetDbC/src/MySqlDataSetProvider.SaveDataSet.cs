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
            try
            {
                taElements.Update(ds.elements);
                taDwgobjects.Update(ds.dwgobjects);
                // The updates run as separate calls with no transaction, so a failure part way
                // leaves the earlier tables already written.
                taDwgobjectsElements.Update(ds.dwgobjects_elements);
                dataSet.AcceptChanges();
            }
            catch (Exception e)
            {
                // Throws away all pending edits in the in-memory set, including any already sent
                // to the database, then rethrows.
                dataSet.RejectChanges();
                throw;
            }
        }

        #endregion
    }
}

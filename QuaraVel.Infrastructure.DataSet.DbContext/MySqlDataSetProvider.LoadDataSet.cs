/*
 * Builds a typed lepDataSet from the MySQL database by creating one adapter per table, filling the
 * tables in turn and returning the set with every row marked unchanged. Several queries drop rows
 * through fixed lists spliced into NOT IN clauses. The adapters stay in fields because SaveDataSet
 * reuses three of them, along with their generated commands and connection, so a save needs a
 * prior load; each call replaces every adapter.
 */
using System;
using System.Data;
using QuaraVel.Infrastructure.DataSet.Generated;

namespace QuaraVel.Infrastructure.DataSet.DbContext
{
    public partial class MySqlDataSetProvider
    {
        #region .  Methods ..

        public T LoadDataSet<T>() where T : System.Data.DataSet
        {
            // The set is always a lepDataSet whatever T is. Constraints are off so that filtered
            // tables can hold rows whose related rows were left out, without Fill throwing;
            // nothing turns them back on.
            var ds = new lepDataSet
                {
                    EnforceConstraints = false
                };
            if (ds == null)
            {
                throw new ArgumentException(
                    string.Format("{0} не содержит конструктор по умолчанию", typeof(T)));
            }
            // One connection serves all adapters and is not opened here: each Fill opens the
            // closed connection and closes it again.
            var connection = new MySql.Data.MySqlClient.MySqlConnection(_builder.ConnectionString);
            // These are literal SQL lists, parentheses included, inserted with string.Format; e.g.
            // excludedProjects makes the standard_projects query read WHERE id not in
            // (8,71,87,110).
            var excludedGroups = "(56756756567)";
            var excludedProjects =  "(8,71,87,110)";
            var excludedOriginFactories = "('эээ7')";
            var excludedDwgobjects = "('эээ7')";

            taBlocks = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM blocks;", connection);
            taGroupsOfElements = new MySql.Data.MySqlClient.MySqlDataAdapter(
               string.Format("SELECT * from groups_of_elements WHERE id_group not in {0} and id_parent_group not in {0};",excludedGroups), connection);
            taSpecificationHeadings = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM specification_headings;", connection);
            taTypesOfDwgobjects = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM types_of_dwgobjects;", connection);
            // An element is dropped when its group is excluded, when its group's parent is
            // excluded, or when its originFactory is listed, mirroring the one-level
            // groups_of_elements filter.
            taElements = new MySql.Data.MySqlClient.MySqlDataAdapter(
            string.Format("SELECT * from elements WHERE id_group not in {0} and id_group not in (SELECT id_group from groups_of_elements WHERE id_parent_group in {0}) and originFactory not in {1};",excludedGroups,excludedOriginFactories), connection);
            taStandardProjects = new MySql.Data.MySqlClient.MySqlDataAdapter(
                string.Format("SELECT * from standard_projects WHERE id not in {0};",excludedProjects), connection);
            taDwgobjects = new MySql.Data.MySqlClient.MySqlDataAdapter(
            string.Format("SELECT * from dwgobjects WHERE id_standard_project not in {0} and `id` not in {1};",excludedProjects,excludedDwgobjects), connection);
            // Rows are kept only for dwgobjects passing the same project and id filters as the
            // dwgobjects query, so both tables match.
            taDwgobjectsElements = new MySql.Data.MySqlClient.MySqlDataAdapter(
            string.Format("SELECT * from dwgobjects_elements WHERE `id_dwgobject` in (SELECT id from `dwgobjects` WHERE id_standard_project not in {0}) and `id_dwgobject` not in {1};",excludedProjects,excludedDwgobjects), connection);
            taDwgobjectsLinks = new MySql.Data.MySqlClient.MySqlDataAdapter(
            "SELECT * FROM `dwgobjects_links`;", connection);
            taConductors = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM `conductors`;", connection);
            taUnits = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM `units`;", connection);
            taSuppliers = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM `suppliers`;", connection);
            taTypesOfTrenches = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM `types_of_trenches`;", connection);
            taTrenches = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM `trenches`;", connection);
            taTrenchesElements = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM `trenches_elements`;", connection);
            taLocations = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM `locations`;", connection);
            taIntermediatePoles = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM `intemediate_poles`;", connection);
            taPricelists = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM `pricelists`;", connection);
            taPricesOfElements = new MySql.Data.MySqlClient.MySqlDataAdapter(
                "SELECT * FROM `parts_pricelists`;", connection);
            // Each builder attaches to its adapter and derives INSERT, UPDATE and DELETE commands
            // from its SELECT, which SaveDataSet relies on; the other adapters get none.
            new MySql.Data.MySqlClient.MySqlCommandBuilder(taStandardProjects);
            new MySql.Data.MySqlClient.MySqlCommandBuilder(taDwgobjects);
            new MySql.Data.MySqlClient.MySqlCommandBuilder(taDwgobjectsElements);
            new MySql.Data.MySqlClient.MySqlCommandBuilder(taElements);

            // A failing query throws out of the method, and the partly filled set is not returned.
            taBlocks.Fill(ds, ds.blocks.TableName);
            taGroupsOfElements.Fill(ds, ds.groups_of_elements.TableName);
            taSpecificationHeadings.Fill(ds, ds.specification_headings.TableName);
            taTypesOfDwgobjects.Fill(ds, ds.types_of_dwgobjects.TableName);
            taElements.Fill(ds, ds.elements.TableName);
            taStandardProjects.Fill(ds, ds.standard_projects.TableName);
            taDwgobjects.Fill(ds, ds.dwgobjects.TableName);
            taDwgobjectsElements.Fill(ds, ds.dwgobjects_elements.TableName);
            taDwgobjectsLinks.Fill(ds, ds.dwgobjects_links.TableName);
            taConductors.Fill(ds, ds.conductors.TableName);
            taUnits.Fill(ds, ds.units.TableName);
            taSuppliers.Fill(ds, ds.suppliers.TableName);
            taTypesOfTrenches.Fill(ds, ds.types_of_trenches.TableName);
            taTrenches.Fill(ds, ds.trenches.TableName);
            taTrenchesElements.Fill(ds, ds.trenches_elements.TableName);
            taLocations.Fill(ds, ds.locations.TableName);
            taIntermediatePoles.Fill(ds, ds.intemediate_poles.TableName);
            taPricelists.Fill(ds, ds.pricelists.TableName);
            taPricesOfElements.Fill(ds, ds.parts_pricelists.TableName);
            // Marks every loaded row Unchanged so that a later save sends only edits made after
            // loading.
            ds.AcceptChanges();
            // The version is the local date of the load in the current culture's short format, not
            // a value read from the database.
            DatabaseVersion = DateTime.Now.Date.ToShortDateString();
            // Yields null when T is a type lepDataSet cannot be cast to.
            return ds as T;
        }

        #endregion
    }
}

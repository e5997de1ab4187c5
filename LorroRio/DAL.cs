/*
 * Answers lookup questions against the in-memory tables of a shared database context: drawing
 * objects and their types, trench types and trenches, element groups, conductors, specification
 * headings and units. LoadDataFromFile hands loading to the context. Most other methods read
 * DbContext.Context and use LocalizedDataRowRepository to pick the per-language column or text
 * wherever names are shown. Lookups use primary keys through Rows.Find or Rows.Contains, or LINQ
 * over the rows. PopulateTree walks the group hierarchy recursively to fill a WinForms tree with
 * conductor nodes. Nothing here writes to the tables.
 */
using ICSharpCode.SharpZipLib.Zip;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Repositories;
using QuaraVel.Infrastructure.DataSet.DbContext;
using QuaraVel.Infrastructure.DataSet.Generated;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace LorroRio
{
    public static class DAL
    {
        /// <summary>
        /// Nothing in this class assigns these properties, so each must be set before any method
        /// that reads it runs. A null DbContext or LocalizedDataRowRepository makes the queries
        /// throw NullReferenceException.
        /// </summary>
        [Obsolete("IoC")]
        public static IPreferencesRepository PreferencesRepository { get; set; }

        [Obsolete("IoC")]
        public static ICadFacade CadFacade { get; set; }

        [Obsolete("IoC")]
        public static string ResourcesFolder { get; set; }

        [Obsolete("IoC")]
        public static ILocalizedDataRowRepository LocalizedDataRowRepository { get; set; }

        [Obsolete("IoC")]
        public static QuaraVelDbContext DbContext { get; set; }

        public static void LoadDataFromFile()
        {
            DbContext.LoadFromLocalDatabase();
        }

        /// <summary>
        /// Compares headingName with each row's localized heading text, not its id, and returns the
        /// order of the first match in row order. First throws InvalidOperationException when no
        /// heading text matches.
        /// </summary>
        public static int GetHeaderOrder(string headingName)
        {
            return (from n in DbContext.Context.specification_headings where LocalizedDataRowRepository.GetLocalizedText(n, "heading") == headingName select n.order).First();
        }

        [Obsolete("Remove?")]
        public static string GetLocalizedHeadingText(int headingId)
        {
            return LocalizedDataRowRepository.GetLocalizedText(DbContext.Context.specification_headings.Rows.Find(headingId), "heading");
        }

        public static bool ItIsPole(string objectTypeId)
        {
            // Rows.Find returns null for an unknown key, so an unknown object type reads as not a
            // pole instead of throwing.
            lepDataSet.types_of_dwgobjectsRow objectRow = DbContext.Context.types_of_dwgobjects.Rows.Find(objectTypeId) as lepDataSet.types_of_dwgobjectsRow;
            return (objectRow != null && objectRow.is_pole);
        }

        public static bool IsServiceLine(StructurePolishBom structure)
        {
            if (structure.ObjectType.ID == "bransch") return true;
            return false;
        }

        public static bool IsGrounding(StructurePolishBom structure)
        {
            // Only these three type ids count as grounding; every other id returns false.
            if (structure.ObjectType.ID == "ground" || structure.ObjectType.ID == "ground10" || structure.ObjectType.ID == "groundComm") return true;
            return false;
        }

        public static bool ItIsGroupForListOfPoles(int idGroup)
        {
            // An unknown group id gives a null row and so false, the same as a group whose
            // use_in_lop flag is off.
            lepDataSet.groups_of_elementsRow elementGroupRow = DbContext.Context.groups_of_elements.Rows.Find(idGroup) as lepDataSet.groups_of_elementsRow;
            return (elementGroupRow != null && elementGroupRow.use_in_lop);
        }

        /// <summary>
        /// Resolves a description in two steps. An exact primary-key hit on dwgobjects returns its
        /// fullName; otherwise a prefix search takes the first returned row whose id begins with
        /// the given text. Example: "A10%", when not itself a key, becomes "A10" and matches ids
        /// such as "A10-1" or "A100". Blank input, no prefix match or an exception from the filter
        /// all give an empty string.
        /// </summary>
        public static string GetStructureDescription(string StructureNameFirstRow)
        {
            string structDescription = string.Empty;
            if (string.IsNullOrWhiteSpace(StructureNameFirstRow))
            {
                return structDescription;
            }
            DataRow objectRow = DbContext.Context.dwgobjects.Rows.Find(StructureNameFirstRow);
            if (objectRow != null)
            {
                structDescription = objectRow.Field<string>("fullName");
            }
            else
            {
                string tempString = String.Copy(StructureNameFirstRow);
                // Removing every % keeps a wildcard out of the middle of the LIKE pattern, which
                // DataTable filter expressions do not accept.
                if (tempString.Contains("%"))
                {
                    tempString = tempString.Replace("%", "");
                }
                try
                {
                    // Single quotes are doubled so that a quote in the name stays inside the
                    // filter's string literal. The trailing * makes this a starts-with match.
                    DataRow[] similarPoles = DbContext.Context.dwgobjects.Select(String.Format("id LIKE '{0}*'", tempString.Replace("'", "''")));
                    if (similarPoles.Any())
                    {
                        structDescription = similarPoles.First().Field<string>("fullName");
                    }
                }
                catch
                {
                    return String.Empty;
                }
            }
            return structDescription;
        }

        public static bool StructureIsContainedInDatabase(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                return false;
            }
            return (DbContext.Context.dwgobjects.Rows.Contains(id));
        }

        public static bool ItIsStandardTrench(string trenchName)
        {
            // GetWidthOfTrench and GetDepthOfTrench use the found row without a null check, so a
            // name should pass this test first. An unknown name passed to them throws
            // NullReferenceException.
            return DbContext.Context.types_of_trenches.Rows.Contains(trenchName);
        }

        public static double GetWidthOfTrench(string trenchName)
        {
            lepDataSet.types_of_trenchesRow trench = DbContext.Context.types_of_trenches.Rows.Find(trenchName) as lepDataSet.types_of_trenchesRow;
            return trench.width;
        }

        public static double GetDepthOfTrench(string trenchName)
        {
            lepDataSet.types_of_trenchesRow trench = DbContext.Context.types_of_trenches.Rows.Find(trenchName) as lepDataSet.types_of_trenchesRow;
            return trench.depth;
        }

        public static System.Collections.ObjectModel.ObservableCollection<string> GetNamesOfStandardTrenches()
        {
            System.Collections.ObjectModel.ObservableCollection<string> names = new System.Collections.ObjectModel.ObservableCollection<string>();
            // NaturalComparator orders embedded numbers by value, so "T2" comes before "T10". A
            // new collection is built on each call.
            foreach (lepDataSet.types_of_trenchesRow c in DbContext.Context.types_of_trenches.AsEnumerable().OrderBy(n => n.id, new NaturalComparator()))
            {
                names.Add(c.id);
            }
            return names;
        }

        public static System.Collections.ObjectModel.ObservableCollection<string> GetNamesOfTrenches()
        {
            System.Collections.ObjectModel.ObservableCollection<string> names = new System.Collections.ObjectModel.ObservableCollection<string>();
            // Uses the same ordering as GetNamesOfStandardTrenches, but reads the trenches table
            // rather than the trench types.
            foreach (lepDataSet.trenchesRow c in DbContext.Context.trenches.AsEnumerable().OrderBy(n => n.id, new NaturalComparator()))
            {
                names.Add(c.id);
            }
            return names;
        }

        /// <summary>
        /// Fills parentNode depth first. Conductors that sit directly in the group come first as
        /// leaf nodes; then each visible subgroup is added as a folder node and filled by a
        /// recursive call. Node Name and ImageIndex tell the two kinds apart, and only conductor
        /// nodes carry their id in Tag. The group hierarchy must not loop back on itself, or the
        /// recursion never ends.
        /// </summary>
        public static void PopulateTree(int parentGroupID, TreeNode parentNode)
        {
            // The visibility flag lives in a localized column, so its name is resolved once per
            // call before filtering.
            string isVisibleColumn = LocalizedDataRowRepository.GetLocalizedColumnName("is_visible", DbContext.Context.elements, LocalizationType.Editable);

            foreach (lepDataSet.elementsRow element in DbContext.Context.elements.AsEnumerable().Where(el => el.id_group == parentGroupID).Where(el => el.Field<bool>(isVisibleColumn) == true).OrderBy(el => el.id_element, new NaturalComparator()))
            {
                string conductorName = element.id_element;
                // Visible elements that have no conductors row are reported to the CAD command
                // line and left out of the tree.
                if (!DbContext.Context.conductors.Rows.Contains(conductorName))
                {
                    CadFacade.WriteMessage(String.Format("Изделие '{0}' не добавлено на палитру с проводами и кабелями", conductorName));
                    continue;
                }
                TreeNode childNode = new TreeNode
                {
                    Text = conductorName,
                    Name = "conductor",
                    Tag = conductorName,
                    ImageIndex = 2,
                    SelectedImageIndex = 2
                };
                parentNode.Nodes.Add(childNode);
            }

            string isGroupVisibleColumn = LocalizedDataRowRepository.GetLocalizedColumnName("is_visible", DbContext.Context.groups_of_elements, LocalizationType.Editable);
            // Subgroups are sorted by the raw group_name column with the default comparer, while
            // the node text shows the localized name. The shown order can therefore differ from
            // the alphabetical order of the displayed text.
            foreach (lepDataSet.groups_of_elementsRow groupRow in DbContext.Context.groups_of_elements.AsEnumerable().Where(n => n.id_parent_group == parentGroupID).Where(n => n.Field<bool>(isGroupVisibleColumn) == true).OrderBy(n => n.Field<string>("group_name")))
            {
                TreeNode childNode = new TreeNode
                {
                    Text = LocalizedDataRowRepository.GetLocalizedText(groupRow, "group_name"),
                    Name = "folder",
                    ImageIndex = 0,
                    SelectedImageIndex = 0
                };
                parentNode.Nodes.Add(childNode);
                PopulateTree(groupRow.id_group, childNode);
            }
        }

        public static bool IsSameNameAsInDatabase(string partName)
        {
            if (string.IsNullOrWhiteSpace(partName))
            {
                return false;
            }
            return DbContext.Context.elements.Rows.Contains(partName);
        }

        public static Dictionary<int, string> GetHeadings()
        {
            Dictionary<int, string> headings = new Dictionary<int, string>();
            // Keys are id_heading values; Dictionary.Add throws ArgumentException if two rows
            // share an id.
            string localizedHeadingColumn = LocalizedDataRowRepository.GetLocalizedColumnName("heading", DbContext.Context.specification_headings, LocalizationType.Display);
            foreach (DataRow row in DbContext.Context.specification_headings.Rows)
            {
                headings.Add(row.Field<int>("id_heading"), row.Field<string>(localizedHeadingColumn));
            }
            return headings;
        }

        public static Dictionary<string, string> GetUnits()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Maps each raw unit code to its display-localized text; a repeated unit code throws
            // ArgumentException from Add.
            string localizedUnitColumn = LocalizedDataRowRepository.GetLocalizedColumnName("unit", DbContext.Context.units, LocalizationType.Display);
            foreach (DataRow row in DbContext.Context.units.Rows)
            {
                result.Add(row.Field<string>("unit"), row.Field<string>(localizedUnitColumn));
            }
            return result;
        }

        public static bool IsUnknownHeading(int headingId)
        {
            return !DbContext.Context.specification_headings.Rows.Contains(headingId);
        }

    }
}

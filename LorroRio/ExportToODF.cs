/*
 * Produces an .odt specification from a BillOfMaterials by filling a template. The template
 * archive is unpacked into a temp subfolder of ResourcesFolder, rows are appended to a named table
 * inside its content.xml, and the folder is zipped back into the target file. Specification_to_ODT
 * drives the whole run, while CreateTitleString and CreateSpecificationString build the nine-cell
 * table rows for headings and parts. ResourcesFolder and PreferencesRepository must be set before
 * an export is called. The temp folder path is fixed, so every export reuses and removes the same
 * folder.
 */
namespace LorroRio
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using ICSharpCode.SharpZipLib.Zip;
    using QuaraVel.Core.Repositories;

    /// <summary>
    /// Exports BOM to Open Document Format
    /// </summary>
    public static class ExportToODF
    {
        // http://ru.wikipedia.org/wiki/OpenDocument

        /// <summary>
        /// XML namespace office of an ODF document
        /// </summary>
        private static readonly XNamespace office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";

        /// <summary>
        /// XML namespace table of an ODF document
        /// </summary>
        private static readonly XNamespace table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
        
        /// <summary>
        /// XML namespace text of an ODF document
        /// </summary>
        private static readonly XNamespace text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";

        /// <summary>
        /// XML namespace meta of an ODF document
        /// </summary>
        private static readonly XNamespace meta = "urn:oasis:names:tc:opendocument:xmlns:meta:1.0";

        /// <summary>
        /// Gets or sets the instance of IPreferencesRepository interface. Must be initialized at startup.
        /// </summary>
        [Obsolete("IoC")]
        public static IPreferencesRepository PreferencesRepository { get; set; }

        /// <summary>
        /// Gets or sets the instance of ICadFacade interface. Must be initialized at startup.
        /// </summary>
        [Obsolete("IoC")]
        public static ICadFacade CadFacade { get; set; }

        /// <summary>
        /// Gets or sets the path to the folder containing resources such as odt or ods templates.
        /// </summary>
        [Obsolete("IoC")]
        public static string ResourcesFolder { get; set; }

        /// <summary>
        /// Exports a BillOfMaterials into Open Document Format (.odt).
        /// </summary>
        /// <param name="filename">The filename of destination file.
        /// If a file with that name already exists, it is overwritten.</param>
        /// <param name="bom">The instance of BillOfMaterials to export.</param>
        public static void Specification_to_ODT(string filename, BillOfMaterials bom)
        {
            // The template is chosen by the two-letter language of the preferred culture. For a
            // Russian culture the name becomes specification_ru.odt, and when no such file exists
            // the language-neutral specification.odt is used instead.
            string templateFilename = Path.Combine(ResourcesFolder, "specification_" + PreferencesRepository.GetPreferences().Culture.TwoLetterISOLanguageName + ".odt");
            if (!File.Exists(templateFilename))
            {
                templateFilename = Path.Combine(ResourcesFolder, "specification.odt");
            }

            // This working folder holds the unpacked template, and its contents are exactly what
            // gets zipped into the output, so it doubles as the document being edited.
            string tempFolder = Path.Combine(ResourcesFolder, "temp");

            // A folder left over from an earlier run is removed first. Otherwise files that are
            // not in the current template would stay behind and be packed into the new document
            // along with the fresh ones.
            if (Directory.Exists(tempFolder))
            {
                DirectoryInfo tempDirectoryInfo = new DirectoryInfo(tempFolder);
                tempDirectoryInfo.Delete(true);
            }

            FastZip fastZip = new FastZip();
            // An .odt file is a zip archive, so extracting it yields the package files that are
            // edited below.
            fastZip.ExtractZip(templateFilename, Path.Combine(ResourcesFolder, "temp"), null);
            
            // In an ODF package content.xml holds the document body. Only this file is changed;
            // the rest of the package is repacked as extracted.
            string contentXmlFilename = Path.Combine(ResourcesFolder, "temp/content.xml");
            XElement contentXml = XElement.Load(contentXmlFilename);

            // Rows are appended to the table whose table:name is Таблица4, so the template must
            // contain such a table; First throws InvalidOperationException when none matches. Add
            // places new rows after any rows the template table already has.
            XElement targetTable =
                contentXml.Descendants(table + "table").Where(i => i.Attribute(table + "name").Value == "Таблица4").First();

            // These paragraph style names must exist in the template. The first is used for
            // section headings, the second for sub-section headings.
            string titleStyle = "Заголовок 1";
            string secondLevelstyle = "Заголовок 2";

            // Sections are written in ascending Order. Each gets a blank separator row, a heading
            // row with its number and name, and then its own parts. Its sub-sections follow in the
            // same pattern with the second-level style.
            foreach (Section section in bom.Headers.OrderBy(n => n.Order))
            {
                // Empty number and name give a spacer row that still carries the heading style in
                // its second cell.
                targetTable.Add(CreateTitleString(String.Empty, String.Empty, titleStyle));
                targetTable.Add(CreateTitleString(section.Number, section.Name, titleStyle));
                // Parts are sorted by ID_element. The key supplies the part's fields, while the
                // value is written into the first, number column.
                foreach (var pair in section.Parts.OrderBy(n => n.Key.ID_element))
                {
                    // Arguments follow the column order of the template table: number, name,
                    // ID_element, code, supplier, unit, quantity, weight, comment.
                    targetTable.Add(CreateSpecificationString(pair.Value, pair.Key.LongName, pair.Key.ID_element, pair.Key.Code, pair.Key.Supplier, pair.Key.Unit, pair.Key.QuantityToString, pair.Key.WeightToString, pair.Key.Comment));
                }

                foreach (var level1subSection in section.Headers.OrderBy(n => n.Order))
                {
                    targetTable.Add(CreateTitleString(String.Empty, String.Empty, secondLevelstyle));
                    targetTable.Add(CreateTitleString(level1subSection.Number, level1subSection.Name, secondLevelstyle));
                    // Same ordering and column mapping as the section's own parts above.
                    foreach (var pair in level1subSection.Parts.OrderBy(n => n.Key.ID_element))
                    {
                        targetTable.Add(CreateSpecificationString(pair.Value, pair.Key.LongName, pair.Key.ID_element, pair.Key.Code, pair.Key.Supplier, pair.Key.Unit, pair.Key.QuantityToString, pair.Key.WeightToString, pair.Key.Comment));
                    }
                }
            }

            // content.xml must be saved back before zipping, otherwise the archive would carry the
            // unmodified template body.
            contentXml.Save(contentXmlFilename);
            // Recursion is on, so subfolders of the package are packed too and the archive keeps
            // the same layout as the extracted template.
            fastZip.CreateZip(filename, Path.Combine(ResourcesFolder, "temp"), true, null);

            // The temp folder is removed once the archive is written. If any step above throws,
            // this cleanup is skipped and the folder remains until the next export deletes it at
            // the start.
            if (Directory.Exists(tempFolder))
            {
                DirectoryInfo tempDirectoryInfo = new DirectoryInfo(tempFolder);
                tempDirectoryInfo.Delete(true);
            }
        }

        /// <summary>
        /// Builds one table row of nine string cells for a single part, in the same column order as
        /// the template table. Every cell uses style Таблица4.B2 except the first, which uses
        /// Таблица4.A2. Every paragraph uses Text_20_body except the name, which uses the
        /// Наименование style. A null argument yields an empty paragraph, since LINQ to XML skips
        /// null content.
        /// </summary>
        private static XElement CreateSpecificationString(string number, string name, string mark, string code, string originFactory, string unit, string count, string weight, string comment)
        {
            return new XElement(table + "table-row",
                    new XAttribute(table + "style-name", "Таблица4.2"),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.A2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            number
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Наименование"),
                            name
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            mark
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            code
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            originFactory
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            unit
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            count
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            weight
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            comment
                        )
                    )
            );
        }

        /// <summary>
        /// Builds a heading row with the same nine-cell layout as a part row, so headings line up
        /// with the columns. The first cell holds the position, the second holds longName in the
        /// heading paragraph style, and the remaining seven are empty.
        /// </summary>
        private static XElement CreateTitleString(string position, string longName, string longNameStyle)
        {
            // Any style other than the first-level heading is forced to the second-level one. For
            // example, passing Text_20_body still gives Заголовок 2, so a heading row only ever
            // uses one of the two heading styles.
            if(longNameStyle != "Заголовок 1")
            {
                longNameStyle = "Заголовок 2";
            }

            // Row and cell style names match those of part rows, so headings and parts share
            // borders and widths from the template's Таблица4 styles.
            return new XElement(table + "table-row",
                    new XAttribute(table + "style-name", "Таблица4.2"),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.A2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            position
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", longNameStyle),
                            longName
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            String.Empty
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            String.Empty
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            String.Empty
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            String.Empty
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            String.Empty
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            String.Empty
                        )
                    ),
                    new XElement(table + "table-cell",
                        new XAttribute(table + "style-name", "Таблица4.B2"),
                        new XAttribute(office + "value-type", "string"),
                        new XElement(text + "p",
                            new XAttribute(text + "style-name", "Text_20_body"),
                            String.Empty
                        )
                    )
            );
        }
    }
}

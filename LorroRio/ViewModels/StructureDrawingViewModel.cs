/*
 * Represents one placed pole structure drawing with its name, number, block name and parts.
 * ToXElement writes it as an XML element with a parts specification table, and Clone passes that
 * element back to FactoryDB to build a copy. BOM turns the parts into a text summary, and
 * GetBillOfMaterials turns them into a merged parts list. Commands replace the drawing block
 * through the CAD facade, store a copy as a favourite in the shared user database, and draw a bill
 * of materials for this structure alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using LorroRio.Views;
using QuaraVel.Core.Entities;
using QuaraVel.Core.Repositories;
using System.Windows.Forms;
using QuaraVel.Application.Resources;

namespace LorroRio.ViewModels
{
    /// <summary>
    /// Pole symbol viewmodel
    /// </summary>
    public class StructureDrawingViewModel : BaseObjectDrawingViewModel
    {
        // static because userdatabse must be only one
        [Obsolete("IoC")]
        public static Userdatabase Userdatabase { get; set; }

        private readonly Preferences preferences;
        private readonly ICadFacade cadFacade;

        public StructureDrawingViewModel(IPreferencesRepository preferencesRepository, ICadFacade cadFacade)
        {
            // Preferences are fetched once here. They supply the culture for BOM quantities and
            // the WriteCommentsToBOM switch.
            preferences = preferencesRepository.GetPreferences();
            this.cadFacade = cadFacade;
        }
        
        public string BlockName { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }


        public string Name_firstRow
        {
            get
            {
                string name = string.Copy(Name);

                // Keeps the text before the first line break, trimmed: "P10\r\nspare" gives "P10".
                // A name without Environment.NewLine is returned untrimmed.
                if (name.Contains(Environment.NewLine))
                {
                    name = name.Remove(name.IndexOf(Environment.NewLine)).Trim();
                }

                return name;
            }
        }

        public void CutName()
        {
            // Keeps the text before the first underscore, trimmed: "P10 _2" gives "P10". A name
            // with no underscore is only trimmed.
            this.Name = Name.Split('_').First().Trim();
        }

        public StructureDrawingViewModel Clone()
        {
            // The copy is built from the XML alone, so it holds only what ToXElement records.
            return FactoryDB.CreateStructureDrawingViewModel(this.ToXElement());
        }

        public override XElement ToXElement()
        {
            XElement element = new XElement("Element",
                new XAttribute("type", ObjectType.ID),
                new XAttribute("name", this.Name),
                new XAttribute("number", this.Number),
                new XAttribute("blockName", this.BlockName),
                new XAttribute("program", Res_Strings.extentionDataName));

            // SecondTable is always written empty; only FirstTable lists parts.
            XElement firstTable = new XElement("Specification", new XAttribute("name", "FirstTable"));
            XElement secondTable = new XElement("Specification", new XAttribute("name", "SecondTable"));

            // Sorting by ID_element makes the XML independent of the list order.
            var parts = from n in this.Parts
                        orderby n.ID_element
                        select n;

            foreach (Part part in parts)
            {
                firstTable.Add(
                    new XElement("Item",
                        new XAttribute("name", part.ID_element),
                        new XAttribute("count", part.Quantity.ToString(new CultureInfo("en-US"))),
                        new XAttribute("sendInSpecification", part.UseInTheBOM.ToString(new CultureInfo("en-US"))),
                        new XAttribute("comment", part.Comment)
                    )
                );
            }

            element.Add(firstTable);
            element.Add(secondTable);

            return element;
        }

        /// <summary>
        /// Writes one line per BOM part as "ID - quantity unit", joined by line breaks with no
        /// trailing break, with quantities in the preferences culture. Unlike GetBillOfMaterials,
        /// it keeps zero quantities and does not merge repeated IDs. A with 2 pcs and B with 1.5 m
        /// give "A - 2 pcs" and "B - 1.5 m" on two lines.
        /// </summary>
        public string BOM()
        {
            string buf = string.Empty;

            foreach (Part part in this.Parts)
            {
                if (part.UseInTheBOM)
                {
                    if (!String.IsNullOrEmpty(buf))
                    {
                        buf += Environment.NewLine;
                    }

                    buf += String.Format("{0} - {1} {2}",
                                         part.ID_element,
                                         part.Quantity.ToString(preferences.Culture),
                                         part.Unit);
                }
            }

            return buf;
        }


        public override System.Collections.ObjectModel.ObservableCollection<Part> GetBillOfMaterials()
        {
            System.Collections.ObjectModel.ObservableCollection<Part> parts = new System.Collections.ObjectModel.ObservableCollection<Part>();

            foreach (Part p in this.Parts)
            {

                // Parts left out of the BOM, or with quantity 0, are skipped.
                if (p.UseInTheBOM && p.Quantity != 0)
                {
                    string comment = String.Empty;
                    if (preferences.WriteCommentsToBOM)
                    {
                        comment = p.Comment;
                    }

                    Part _part = FactoryDB.CreatePart(p.ID_element, p.Quantity, p.UseInTheBOM, comment);
                    
                    // Repeated IDs merge into the first entry by summing quantities, and that
                    // entry's comment is kept. B1 with 2 and then B1 with 3 become one B1 with 5.
                    if (parts.Where(n => n.ID_element == _part.ID_element).Any())
                     {
                        parts.Where(n => n.ID_element == _part.ID_element).First().Quantity += _part.Quantity;
                    }
                    else
                    {
                        parts.Add(_part);
                    }
                }
            }
            return parts;
        }

        private RelayCommand changeBlock;

        public RelayCommand ChangeBlock
        {
            get
            {
                return changeBlock ?? (changeBlock = new RelayCommand(obj =>
                {

                    using (Form_ChangeDrawingSymbol form = new Form_ChangeDrawingSymbol(cadFacade.GetBlockNames()))
                        if (form.ShowDialog() == DialogResult.OK)
                        {

                            string blockName = form.BlockName;

                            // The facade returns the handle of the new reference. It replaces the
                            // stored handle before BlockName is updated and OnChanged is raised.
                            this.Handle = cadFacade.ReplaceBlockReference(blockName, this.Handle);
                            this.BlockName = blockName;


                            this.OnChanged();

                        }

                }));
            }

        }

        private RelayCommand addToFavorites;

        public RelayCommand AddToFavorites
        {
            get
            {
                return addToFavorites ?? (addToFavorites = new RelayCommand(obj =>
                {

                    // A blank or whitespace name only shows a warning; nothing is saved.
                    if (String.IsNullOrWhiteSpace(Name))
                    {
                        MessageBox.Show(Res_Strings.PleaseEnterAName, Res_Strings.Saving, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        // Names match exactly and case-sensitively. Confirming deletes the stored
                        // entry and then adds the new one; cancelling leaves the database
                        // untouched.
                        if (Userdatabase.Structures.Any(x => x.Name == this.Name))
                        {
                            if (MessageBox.Show(Res_Strings.favoritesDuplication, Res_Strings.Saving, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                            {
                                Userdatabase.DeleteStructure(Name);
                                Userdatabase.AddStructure(this.Clone());
                                Userdatabase.Save();

                                MessageBox.Show(string.Format(Res_Strings.successfullyAddedToFavorites, Name),
                                                        Res_Strings.Saving,
                                                        MessageBoxButtons.OK,
                                                        MessageBoxIcon.Information);
                            }
                        }
                        else
                        {
                            Userdatabase.AddStructure(this.Clone());
                            // The database is saved right after each change.
                            Userdatabase.Save();

                            MessageBox.Show(string.Format(Res_Strings.successfullyAddedToFavorites, Name),
                                                      Res_Strings.Saving,
                                                      MessageBoxButtons.OK,
                                                      MessageBoxIcon.Information);
                        }
                    }

                }));
            }
        }

        private RelayCommand exportToDWG;

        public RelayCommand ExportToDWG
        {
            get
            {
                return exportToDWG ?? (exportToDWG = new RelayCommand(obj => {

                    // The bill of materials covers only this structure.
                    BillOfMaterials bom = new BillOfMaterials(new List<BaseObjectDrawingViewModel> { this }, false);

                    cadFacade.DrawBOMFor1SelectedPole(bom);
                    
                }));
            }
        }

        private RelayCommand sendToLEP10;

        public RelayCommand SendToLEP10
        {
            get
            {
                return sendToLEP10 ?? (sendToLEP10 = new RelayCommand(obj =>
                {
                }));
            }
        }

    }

}

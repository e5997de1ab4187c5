/*
 * Models a trench cut along a linear drawing object: its cross-section (width, depth, sand layer,
 * wall tilt), the earth and sand volumes derived from it, its XML form and its bill of materials.
 * The dimensions are either typed by the user or taken from a named standard trench in DAL. In
 * custom mode the Width, Depth and SandLayer setters keep Name as a "WxDxS" string. In standard
 * mode the getters read width and depth from DAL by Name and the sand layer is fixed. Every
 * dimension setter raises change events for the per-100 m volumes, since those are computed on
 * read and have no setters of their own.
 */
using QuaraVel.Core.Entities;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using QuaraVel.Infrastructure.DataSet.DbContext;
using QuaraVel.Core.Repositories;
using System.Xml.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Drawing;

namespace LorroRio.ViewModels
{
    /// <summary>Рисование траншеи.</summary>
    public class TrenchDrawingViewModel : LinearObjectDrawingViewModel
    {
        /// <summary>
        /// Sand layer used whenever the trench is standard; SandLayer returns it in that mode
        /// whatever the field holds, and the switch routines also store it in the field.
        /// </summary>
        private const double SANDLAYER_DEFAULT = 0.3;

        /// <summary>
        /// Folder holding slopes.html, opened by ShowSlopesInfo; set once in the constructor.
        /// </summary>
        private readonly string resourcesFolder;

        /// <summary>
        /// Backing values for custom mode; in standard mode the Width and Depth getters query DAL
        /// instead, but the setters still write these fields.
        /// </summary>
        private double width;
        private double depth;
        private double sandLayer;
        private int tiltAngle;
        private bool isStandard;
        private string selectedStandardTrench;

        /// <summary>
        /// Length used to scale per-metre quantities in the bill: the user-entered Length_redef
        /// when UseRedefLength is true, otherwise Length_dwg.
        /// </summary>
        public override double Length
        {
            get
            {
                if (UseRedefLength == true)
                {
                    return Length_redef;
                }
                else
                {
                    return Length_dwg;
                }
            }
        }
        public double Width
        {
            get
            {
                if (IsStandard == false)
                {
                    return width;
                }
                else
                {
                    // Standard mode looks the width up by the current Name on every read, so Name
                    // must hold a name DAL knows; the switch routines set Name before they touch
                    // the dimensions.
                    return DAL.GetWidthOfTrench(Name);
                }
            }
            set
            {
                // The field is written first so the Name rebuilt below already shows the new
                // value, e.g. 0.6, 1.2 and 0.3 give "0.6x1.2x0.3", with the decimal separator of
                // the current culture. In standard mode only the field changes and Name keeps the
                // standard name.
                width = value;
                if (IsStandard == false)
                {
                    Name = string.Format("{0}x{1}x{2}", Width, Depth, SandLayer);
                }
                // The volume properties have no setters, so their change events are raised from
                // every input setter.
                OnPropertyChanged("Width");
                OnPropertyChanged("Digging_100m");
                OnPropertyChanged("Backfilling_100m");
                OnPropertyChanged("AmountOfSand_100m");

            }
        }
        public double Depth
        {
            get
            {
                if (IsStandard == false)
                {
                    return depth;
                }
                else
                {
                    return DAL.GetDepthOfTrench(Name);
                }
            }
            set
            {
                depth = value;
                if (IsStandard == false)
                {
                    Name = string.Format("{0}x{1}x{2}", Width, Depth, SandLayer);
                }
                OnPropertyChanged("Depth");
                OnPropertyChanged("Digging_100m");
                OnPropertyChanged("Backfilling_100m");
                OnPropertyChanged("AmountOfSand_100m");
            }
        }
        public double SandLayer
        {
            get
            {
                if (IsStandard == false)
                {
                    return sandLayer;
                }
                else
                {
                    // Standard trenches report the fixed default regardless of the stored field.
                    return SANDLAYER_DEFAULT;
                }
            }
            set
            {
                sandLayer = value;
                if (IsStandard == false)
                {
                    Name = string.Format("{0}x{1}x{2}", Width, Depth, SandLayer);
                }
                OnPropertyChanged("SandLayer");
                OnPropertyChanged("Digging_100m");
                OnPropertyChanged("Backfilling_100m");
                OnPropertyChanged("AmountOfSand_100m");
            }
        }
        public int TiltAngle
        {
            get { return tiltAngle; }
            set
            {
                tiltAngle = value;
                OnPropertyChanged("TiltAngle");
                OnPropertyChanged("Digging_100m");
                OnPropertyChanged("Backfilling_100m");
                OnPropertyChanged("AmountOfSand_100m");
            }
        }

        /// <summary>
        /// Cross-section area of the dug trapezium, i.e. excavated volume per unit of length; with
        /// Width 0.6, Depth 1.2 and tilt 0 it is 1.2 * 0.6 = 0.72.
        /// </summary>
        public double Digging_1m { get { return GetAreaOfaTrapezium(Width, Depth, TiltAngle); } }
        /// <summary>
        /// Soil put back is the dug area less the sand bed: 0.72 - 0.18 = 0.54 for the example
        /// above.
        /// </summary>
        public double Backfilling_1m { get { return Digging_1m - AmountOfSand_1m; } }
        /// <summary>
        /// Sand fills the bottom of the same trapezium up to SandLayer, with the same base width
        /// and wall tilt: 0.3 * 0.6 = 0.18 at tilt 0.
        /// </summary>
        public double AmountOfSand_1m { get { return GetAreaOfaTrapezium(Width, SandLayer, TiltAngle); } }

        /// <summary>
        /// Per-metre value times 100, rounded to one decimal: 0.72 gives 72.0, 0.54 gives 54.0 and
        /// 0.18 gives 18.0.
        /// </summary>
        public double Digging_100m
        {
            get
            {
              return Math.Round( Digging_1m * 100, 1);
            }
        }
        public double Backfilling_100m
        {
            get
            {
                return Math.Round(Backfilling_1m * 100, 1);
            }
        }
        public double AmountOfSand_100m
        {
            get
            {
                return Math.Round(AmountOfSand_1m * 100, 1);
            }
        }

        /// <summary>
        /// Switching to standard mode copies the selected standard's dimensions in through the
        /// setters; if DAL does not know the selection, Name becomes "Not found!" and the field
        /// falls back to custom mode while the change events below still fire. Switching to custom
        /// mode rebuilds Name from the current dimensions.
        /// </summary>
        public bool IsStandard
        {
            get { return isStandard; }
            set
            {
                isStandard = value;

                if (isStandard == true)
                {
                    if (DAL.ItIsStandardTrench(selectedStandardTrench) == true)
                    {
                        Name = selectedStandardTrench;
                        // isStandard is already true here, so these setters only store the fields
                        // and leave the standard Name in place.
                        Width = DAL.GetWidthOfTrench(selectedStandardTrench);
                        Depth = DAL.GetDepthOfTrench(selectedStandardTrench);
                        SandLayer = SANDLAYER_DEFAULT;
                    }
                    else
                    {
                        Name = "Not found!";
                        isStandard = false;
                    }
                }
                else
                {
                    // Width and Depth now read the fields again, so after a period in standard
                    // mode the name shows the standard's values that were copied into them.
                    Name = string.Format("{0}x{1}x{2}", Width, Depth, SandLayer);
                }

                OnPropertyChanged("IsStandard");
                OnPropertyChanged("IsNotStandard");
                OnPropertyChanged("Digging_100m");
                OnPropertyChanged("Backfilling_100m");
                OnPropertyChanged("AmountOfSand_100m");
            }
        }
        /// <summary>
        /// Inverse of IsStandard for binding; the setter runs the same switch routine with the
        /// negated value and notifies both properties.
        /// </summary>
        public bool IsNotStandard
        {
            get { return !isStandard; }
            set
            {
                isStandard = !value;

                if (isStandard == true)
                {
                    if (DAL.ItIsStandardTrench(selectedStandardTrench) == true)
                    {
                        Name = selectedStandardTrench;
                        Width = DAL.GetWidthOfTrench(selectedStandardTrench);
                        Depth = DAL.GetDepthOfTrench(selectedStandardTrench);
                        SandLayer = SANDLAYER_DEFAULT;
                    }
                    else
                    {
                        Name = "Not found!";
                        isStandard = false;
                    }
                }
                else
                {
                    Name = string.Format("{0}x{1}x{2}", Width, Depth, SandLayer);
                }

                OnPropertyChanged("IsStandard");
                OnPropertyChanged("IsNotStandard");
                OnPropertyChanged("Digging_100m");
                OnPropertyChanged("Backfilling_100m");
                OnPropertyChanged("AmountOfSand_100m");
            }
        }

        /// <summary>
        /// A selection only takes effect in standard mode; in custom mode the value is stored and
        /// the setter returns before raising any change event.
        /// </summary>
        public string SelectedStandardTrench
        {
            get { return selectedStandardTrench; }
            set
            {
                selectedStandardTrench = value; 
                if (isStandard == false)
                {
                    return;
                }
                if (DAL.ItIsStandardTrench(selectedStandardTrench) == true)
                {
                    Name = selectedStandardTrench;
                    Width = DAL.GetWidthOfTrench(selectedStandardTrench);
                    Depth = DAL.GetDepthOfTrench(selectedStandardTrench);
                    SandLayer = SANDLAYER_DEFAULT;
                }
                else
                {
                    // An unknown name marks Name and leaves standard mode by changing only the
                    // field.
                    Name = "Not found!";
                    isStandard = false;
                }
                OnPropertyChanged("SelectedStandardTrench");
                OnPropertyChanged("Digging_100m");
                OnPropertyChanged("Backfilling_100m");
                OnPropertyChanged("AmountOfSand_100m");
            }
        }

        /// <summary>
        /// Static list shared by all instances, loaded from DAL once when the type is initialized.
        /// </summary>
        public static ObservableCollection<string> AvailableStandardTrenches { get; } =
           DAL.GetNamesOfStandardTrenches();

        public TrenchDrawingViewModel(string resourcesFolder)
        {
            this.resourcesFolder = resourcesFolder;
        }
        private RelayCommand showSlopesInfo;
        public RelayCommand ShowSlopesInfo
        {
            get
            {
                // The command is created on first read and cached in the field.
                return showSlopesInfo ??
                    (showSlopesInfo = new RelayCommand((obj) =>
                    {
                        // Opens slopes.html from resourcesFolder in a modal form filled by a
                        // WebBrowser; the form is disposed once the dialog closes.
                        System.Windows.Forms.WebBrowser browser = new System.Windows.Forms.WebBrowser();
                        browser.Dock = DockStyle.Fill;
                        System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                        form.Text = "Крутизна откосов";
                        form.StartPosition = FormStartPosition.CenterScreen;
                        form.MinimizeBox = false;
                        form.ShowInTaskbar = false;
                        form.Controls.Add(browser);
                        // Attached before Navigate so the resize runs when the page finishes
                        // loading.
                        browser.DocumentCompleted += Browser_DocumentCompleted;

                        browser.Navigate(System.IO.Path.Combine(resourcesFolder, "slopes.html"));

                        form.ShowDialog();
                        form.Dispose();
                    }));
            }
        }

        /// <summary>
        /// Fits the dialog to the loaded page: the client area becomes the body's scroll size plus
        /// 40 pixels in each direction.
        /// </summary>
        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            WebBrowser webBrowser = (WebBrowser)sender;
            webBrowser.FindForm().ClientSize = new System.Drawing.Size(
                webBrowser.Document.Body.ScrollRectangle.Width + 40,
                webBrowser.Document.Body.ScrollRectangle.Height + 40);
        }

        /// <summary>
        /// Serializes the trench to a "Trench" element; numbers use the en-US culture so decimals
        /// are written with a point in any locale. Width and Depth go through their getters, so a
        /// standard trench stores the DAL values.
        /// </summary>
        public override XElement ToXElement()
        {
            var result = new XElement("Trench");

            result.Add(new XElement("Name", Name));

            result.Add(new XElement("ObjectType", ObjectType.ID));

            result.Add(new XElement("Number", Number));

            result.Add(new XElement("Length_redef", Length_redef.ToString(new CultureInfo("en-US"))));

            result.Add(new XElement("UseRedefLength", UseRedefLength));

            result.Add(new XElement("Width", Width.ToString(new CultureInfo("en-US"))));

            result.Add(new XElement("Depth", Depth.ToString(new CultureInfo("en-US"))));

            // The sand layer is written under the element name "SandLlayer", so any reader must
            // look for that exact name.
            result.Add(new XElement("SandLlayer", SandLayer.ToString(new CultureInfo("en-US"))));

            result.Add(new XElement("TiltAngle", TiltAngle.ToString(new CultureInfo("en-US"))));

            result.Add(new XElement("IsStandard", IsStandard));

            // Both part lists are written with the same attributes; Parts_1m quantities stay per
            // metre and are not multiplied by Length here.
            var parts = new XElement("Parts");
            result.Add(parts);
            foreach (var part in Parts)
            {
                parts.Add(new XElement("Part", new XAttribute("name", part.ID_element),
                    new XAttribute("quantity", part.Quantity.ToString(new CultureInfo("en-US"))),
                    new XAttribute("sendInSpecification", part.UseInTheBOM.ToString(new CultureInfo("en-US"))),
                    new XAttribute("comment", part.Comment)));
            }

            var parts_1m = new XElement("Parts_1m");
            result.Add(parts_1m);
            foreach (var part in Parts_1m)
            {
                parts_1m.Add(new XElement("Part", new XAttribute("name", part.ID_element),
                    new XAttribute("quantity", part.Quantity.ToString(new CultureInfo("en-US"))),
                    new XAttribute("sendInSpecification", part.UseInTheBOM.ToString(new CultureInfo("en-US"))),
                    new XAttribute("comment", part.Comment)));
            }

            return result;
        }

        /// <summary>
        /// Area of a trapezium with base a and height h whose walls both lean out by angle degrees
        /// from vertical: each wall widens the top by h·tan(angle), so the area is h·(a +
        /// h·tan(angle)). At 45° with a 0.6 and h 1.2 this gives 1.2 · 1.8 = 2.16.
        /// </summary>
        private double GetAreaOfaTrapezium(double a, double h, double angle)
        {
            double radian = angle * (Math.PI / 180);
            return h * (a + h * Math.Tan(radian));
        }


        /// <summary>
        /// Builds the bill: a sand row first, then fixed-quantity Parts, then Parts_1m scaled by
        /// Length. Rows with the same ID_element are merged by adding quantities, so if Parts has X
        /// at 2 and Parts_1m has X at 0.5 with Length 40, the bill holds one X at 2 + 20 = 22.
        /// </summary>
        public override ObservableCollection<Part> GetBillOfMaterials()
        {
            var result = new ObservableCollection<Part>();

            #region SandLayer
            // Sand quantity is the per-metre sand area times Length, e.g. 0.18 · 40 = 7.2; this
            // row is added even when that product is zero.
            result.Add(FactoryDB.CreatePart("Песок", AmountOfSand_1m * Length, true, string.Empty));
            #endregion SandLayer

            foreach (var e_part in Parts)
            {
                // Parts excluded from the bill or with zero quantity are skipped.
                if (e_part.UseInTheBOM == false || e_part.Quantity == 0)
                {
                    continue;
                }

                var part = FactoryDB.CreatePart(e_part.ID_element, e_part.Quantity, 
                    e_part.UseInTheBOM, e_part.Comment);
                // Merging adds to the first row with the same ID_element and discards the new part
                // object.
                if (result.Where(n => n.ID_element == part.ID_element).Any())
                {
                    var target = result.Where(n => n.ID_element == part.ID_element).First();
                    target.Quantity += part.Quantity;
                }
                else
                {
                    result.Add(part);
                }
            }
            foreach (var e_part in Parts_1m)
            {
                if (e_part.UseInTheBOM == false || e_part.Quantity == 0)
                {
                    continue;
                }

                // The per-metre quantity is multiplied by Length here.
                var part = FactoryDB.CreatePart(e_part.ID_element, e_part.Quantity * Length, 
                    e_part.UseInTheBOM, e_part.Comment);
                if (result.Where(n => n.ID_element == part.ID_element).Any())
                {
                    var target = result.Where(n => n.ID_element == part.ID_element).First();
                    target.Quantity += part.Quantity;
                }
                else
                {
                    result.Add(part);
                }
            }

            return result;
        }

        /// <summary>
        /// Same merging as GetBillOfMaterials but without the sand row: only the parts from both
        /// lists.
        /// </summary>
        public ObservableCollection<Part> GetAllPartsForWorkScopeTable()
        {
            var result = new ObservableCollection<Part>();

            foreach (var e_part in Parts)
            {
                if (e_part.UseInTheBOM == false || e_part.Quantity == 0)
                {
                    continue;
                }

                var part = FactoryDB.CreatePart(e_part.ID_element, e_part.Quantity, e_part.UseInTheBOM,
                    e_part.Comment);
                if (result.Where(n => n.ID_element == part.ID_element).Any())
                {
                    var target = result.Where(n => n.ID_element == part.ID_element).First();
                    target.Quantity += part.Quantity;
                }
                else
                {
                    result.Add(part);
                }
            }
            foreach (var e_part in Parts_1m)
            {
                if (e_part.UseInTheBOM == false || e_part.Quantity == 0)
                {
                    continue;
                }

                var part = FactoryDB.CreatePart(e_part.ID_element, e_part.Quantity * Length,
                    e_part.UseInTheBOM,
                    e_part.Comment);
                if (result.Where(n => n.ID_element == part.ID_element).Any())
                {
                    var target = result.Where(n => n.ID_element == part.ID_element).First();
                    target.Quantity += part.Quantity;
                }
                else
                {
                    result.Add(part);
                }
            }

            return result;
        }
    }
}

// Stand-in for AutoCAD behind LorroRio.ICadFacade: the drawing is one XML file, saved after each
// change:
//   <drawing luprec="2"><polyline>x,y x,y ...</polyline>
//     <block handle="1A" name="pole_P" x="0" y="0"><Element .../></block>   (handle, block name, object data;
//      a conductor's or trench's block also keeps length="...", the length of the polyline it was inserted along)
//     <text>...</text> <table name="..."><row><cell>...</cell></row></table></drawing>
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LorroRio;
using LorroRio.ViewModels;

namespace CadHost
{
    public class CadFacade : ICadFacade
    {
        private readonly string file;
        private readonly XElement drawing;

        public CadFacade(string file)
        {
            this.file = file;
            drawing = XElement.Load(file);
        }

        /// <summary>Object data of every block, by handle: what AutoCAD hands over as the selection. A conductor or trench
        /// hands over the drawn length of the polyline it was inserted along as the attribute "length", as AutoCAD measures it.</summary>
        public Dictionary<string, XElement> GetObjects()
        {
            return drawing.Elements("block").Where(n => n.HasElements).ToDictionary(n => (string)n.Attribute("handle"), n =>
            {
                XElement data = n.Elements().First();
                return n.Attribute("length") == null ? data : new XElement(data.Name, data.Attributes(), n.Attribute("length"), data.Nodes());
            });
        }

        private void Save()
        {
            drawing.Save(file);
        }

        private string NewHandle()
        {
            return (drawing.Elements("block").Select(n => Convert.ToInt32((string)n.Attribute("handle"), 16)).DefaultIfEmpty(0x10).Max() + 1).ToString("X");
        }

        private List<double[]> Polyline()
        {
            return ((string)drawing.Element("polyline")).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(',').Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToArray()).ToList();
        }

        private static double Distance(double[] a, double[] b)
        {
            return Math.Sqrt(Math.Pow(b[0] - a[0], 2) + Math.Pow(b[1] - a[1], 2));
        }

        private double PolylineLength()
        {
            var points = Polyline();
            return points.Skip(1).Select((p, i) => Distance(points[i], p)).Sum();
        }

        private static XElement Row(params object[] cells)
        {
            return new XElement("row", cells.Select(c => new XElement("cell", c)));
        }

        private void AddTable(string name, IEnumerable<XElement> rows)
        {
            drawing.Add(new XElement("table", new XAttribute("name", name), rows));
            Save();
        }

        private static IEnumerable<XElement> Rows(Section section)
        {
            yield return Row(section.Number, section.Name);
            foreach (var part in section.Parts.OrderBy(n => n.Key.ID_element))
                yield return Row(part.Value, part.Key.LongName, part.Key.ID_element, part.Key.Code, part.Key.Supplier, part.Key.Unit, part.Key.QuantityToString, part.Key.WeightToString, part.Key.Comment);
            foreach (var row in section.Headers.OrderBy(n => n.Order).SelectMany(Rows))
                yield return row;
        }

        public string GetCadName()
        {
            return "AutoCAD";
        }

        public string GetAssemblyVersion()
        {
            return typeof(ICadFacade).Assembly.GetName().Version.ToString();
        }

        public void WriteMessage(string message)
        {
            Console.WriteLine(message);
        }

        public void WriteText(string message)
        {
            drawing.Add(new XElement("text", message));
            Save();
        }

        public List<string> GetBlockNames()
        {
            return drawing.Elements("block").Select(n => (string)n.Attribute("name")).Distinct().ToList();
        }

        public string ReplaceBlockRefepence(string newBlockName, string handle)
        {
            var block = drawing.Elements("block").First(n => (string)n.Attribute("handle") == handle);
            block.SetAttributeValue("handle", NewHandle());
            block.SetAttributeValue("name", newBlockName);
            Save();
            return (string)block.Attribute("handle");
        }

        public int GetLUPREC()
        {
            return (int)drawing.Attribute("luprec");
        }

        public void DrawBOMFor1SelectedPole(BillOfMaterials bom)
        {
            AddTable("BOM", bom.Headers.OrderBy(n => n.Order).SelectMany(Rows));
        }

        public void DrawSpecification(BillOfMaterials bom)
        {
            AddTable("Specification", bom.Headers.OrderBy(n => n.Order).SelectMany(Rows));
        }

        public string GetActiveDrawingDirectory()
        {
            return Path.GetDirectoryName(Path.GetFullPath(file));
        }

        public void SaveDwgObjectToDwg(BaseObjectDrawingViewModel sender, EventArgs e)
        {
            var block = drawing.Elements("block").FirstOrDefault(n => (string)n.Attribute("handle") == sender.Handle);
            if (block == null)
            {
                sender.Handle = NewHandle();
                var structure = sender as StructureDrawingViewModel;
                block = new XElement("block", new XAttribute("handle", sender.Handle), new XAttribute("name", structure?.BlockName ?? sender.Name),
                                     new XAttribute("x", structure?.X ?? 0), new XAttribute("y", structure?.Y ?? 0),
                                     sender is LinearObjectDrawingViewModel linear ? new XAttribute("length", linear.Length_dwg) : null);
                drawing.Add(block);
            }
            block.ReplaceNodes(sender.ToXElement());
            Save();
        }

        public void DrawSupportsSpecification(DataTable dataTable)
        {
            var rows = dataTable.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).Select(r => Row(r.ItemArray));
            AddTable("Supports", new[] { Row(dataTable.Columns.Cast<DataColumn>().Select(c => (object)c.Caption).ToArray()) }.Concat(rows));
        }

        /// <summary>
        /// A pole on each vertex of the polyline (the ends only if the variant places them; corners by
        /// the variant's angle bands) and intermediate poles between them at equal spans of at most
        /// the intermediate span, numbered Prefix + Number + Postfix upwards.
        /// </summary>
        public void AutomaticPlacementOfPoles(PlacementVariant viewModel)
        {
            var points = Polyline();
            int number = viewModel.Number;
            Action<SelectedPole, double, double> place = (pole, x, y) =>
            {
                var structure = pole.TakenFromUserDB ? FactoryDB.CreateUserStructureDrawingViewModel(pole.Name) : FactoryDB.CreateStructureDrawingViewModel(pole.Name);
                structure.Handle = string.Empty;
                structure.Number = viewModel.Prefix + number++ + viewModel.Postfix;
                structure.X = x;
                structure.Y = y;
                SaveDwgObjectToDwg(structure, EventArgs.Empty);
            };
            for (int i = 0; i < points.Count; i++)
            {
                if (i == 0 || i == points.Count - 1)
                {
                    if (i == 0 ? viewModel.PlaceStartPole : viewModel.PlaceEndPole)
                        place(viewModel.DeadEndPole, points[i][0], points[i][1]);
                }
                else
                {
                    double angle = Math.Abs(Math.Atan2(points[i + 1][1] - points[i][1], points[i + 1][0] - points[i][0]) -
                                            Math.Atan2(points[i][1] - points[i - 1][1], points[i][0] - points[i - 1][0])) * 180 / Math.PI;
                    angle = Math.Min(angle, 360 - angle);
                    place(angle <= viewModel.MaxIntermediateAngle ? viewModel.IntermediatePole
                          : angle <= viewModel.MaxAngularIntermediateAngle ? viewModel.AngularIntermediatePole
                          : angle <= viewModel.MaxAngularAnchorAngle ? viewModel.AngularAnchorPole : viewModel.AnchorPole,
                          points[i][0], points[i][1]);
                }
                if (i == points.Count - 1)
                    break;
                int spans = (int)Math.Ceiling(Distance(points[i], points[i + 1]) / viewModel.MaxSpanInt);
                for (int k = 1; k < spans; k++)
                    place(viewModel.IntermediatePole, points[i][0] + (points[i + 1][0] - points[i][0]) * k / spans, points[i][1] + (points[i + 1][1] - points[i][1]) * k / spans);
            }
        }

        public void InsertConductorToDrawing(string id)
        {
            var conductor = FactoryDB.CreateConductorDrawingViewModel(id);
            conductor.Length_dwg = PolylineLength();
            SaveDwgObjectToDwg(conductor, EventArgs.Empty);
        }

        public void InsertTrenchToDrawing(string id)
        {
            var trench = FactoryDB.CreateTrenchDrawingViewModel(id);
            trench.Length_dwg = PolylineLength();
            SaveDwgObjectToDwg(trench, EventArgs.Empty);
        }
    }
}

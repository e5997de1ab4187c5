// Stand-in for AutoCAD behind LorroRio.ICadFacade: the drawing is one XML file, saved after each
// change:
//   <drawing luprec="2"><polyline handle="10" name="Л-1">x,y x,y ...</polyline>   (a line; commands draw along the first)
//     <block handle="1A" name="pole_P" x="0" y="0"><Element .../></block>   (handle, block name, object data;
//      a conductor's or trench's block also keeps length="..." and polyline="...", the length and handle of the
//      polyline it was inserted along; a service line's or grounding's block pole="...", the pole it is attached to)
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
            return (drawing.Elements().Attributes("handle").Select(n => Convert.ToInt32(n.Value, 16)).DefaultIfEmpty(0x10).Max() + 1).ToString("X");
        }

        private XElement Block(string handle)
        {
            return drawing.Elements("block").FirstOrDefault(n => (string)n.Attribute("handle") == handle);
        }

        private static List<double[]> Points(XElement polyline)
        {
            return ((string)polyline).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(',').Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToArray()).ToList();
        }

        private static double Distance(double[] a, double[] b)
        {
            return Math.Sqrt(Math.Pow(b[0] - a[0], 2) + Math.Pow(b[1] - a[1], 2));
        }

        private static double Length(List<double[]> points)
        {
            return points.Skip(1).Select((p, i) => Distance(points[i], p)).Sum();
        }

        /// <summary>The point at the fraction t of the way from a to b.</summary>
        private static double[] At(double[] a, double[] b, double t)
        {
            return new[] { a[0] + (b[0] - a[0]) * t, a[1] + (b[1] - a[1]) * t };
        }

        /// <summary>The turn of the polyline at its inner vertex i, in degrees (0 to 180).</summary>
        private static double TurnAngle(List<double[]> points, int i)
        {
            double angle = Math.Abs(Math.Atan2(points[i + 1][1] - points[i][1], points[i + 1][0] - points[i][0]) -
                                    Math.Atan2(points[i][1] - points[i - 1][1], points[i][0] - points[i - 1][0])) * 180 / Math.PI;
            return Math.Min(angle, 360 - angle);
        }

        /// <summary>
        /// Distance along the polyline to the point p lying on it (within 1 cm), or null when p is off it; angle: the
        /// polyline's turn when p is on an inner vertex, else 0.
        /// </summary>
        private static double? Along(List<double[]> points, double[] p, out double angle)
        {
            const double tolerance = 0.01;
            angle = 0;
            double start = 0;
            for (int i = 0; i + 1 < points.Count; i++)
            {
                double length = Distance(points[i], points[i + 1]);
                double t = ((p[0] - points[i][0]) * (points[i + 1][0] - points[i][0]) + (p[1] - points[i][1]) * (points[i + 1][1] - points[i][1])) / (length * length);
                if (t >= 0 && t <= 1 && Distance(p, At(points[i], points[i + 1], t)) < tolerance)
                {
                    if (i > 0 && t * length < tolerance)
                        angle = TurnAngle(points, i);
                    else if (i + 2 < points.Count && (1 - t) * length < tolerance)
                        angle = TurnAngle(points, i + 1);
                    return start + t * length;
                }
                start += length;
            }
            return null;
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

        public string ReplaceBlockReference(string newBlockName, string handle)
        {
            var block = Block(handle);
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
            var block = Block(sender.Handle);
            if (block == null)
            {
                sender.Handle = NewHandle();
                var structure = sender as StructureDrawingViewModel;
                block = new XElement("block", new XAttribute("handle", sender.Handle), new XAttribute("name", structure?.BlockName ?? sender.Name),
                                     new XAttribute("x", structure?.X ?? 0), new XAttribute("y", structure?.Y ?? 0));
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
            var points = Points(drawing.Element("polyline"));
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
                    double angle = TurnAngle(points, i);
                    place(angle <= viewModel.MaxIntermediateAngle ? viewModel.IntermediatePole
                          : angle <= viewModel.MaxAngularIntermediateAngle ? viewModel.AngularIntermediatePole
                          : angle <= viewModel.MaxAngularAnchorAngle ? viewModel.AngularAnchorPole : viewModel.AnchorPole,
                          points[i][0], points[i][1]);
                }
                if (i == points.Count - 1)
                    break;
                int spans = (int)Math.Ceiling(Distance(points[i], points[i + 1]) / viewModel.MaxSpanInt);
                for (int k = 1; k < spans; k++)
                {
                    double[] at = At(points[i], points[i + 1], (double)k / spans);
                    place(viewModel.IntermediatePole, at[0], at[1]);
                }
            }
        }

        /// <summary>Inserts a conductor or trench along the (first) polyline: its block keeps the polyline's length and handle.</summary>
        private void InsertAlongPolyline(LinearObjectDrawingViewModel item)
        {
            XElement polyline = drawing.Element("polyline");
            item.Length_dwg = Length(Points(polyline));
            SaveDwgObjectToDwg(item, EventArgs.Empty);
            Block(item.Handle).Add(new XAttribute("length", item.Length_dwg), polyline.Attribute("handle") == null ? null : new XAttribute("polyline", (string)polyline.Attribute("handle")));
            Save();
        }

        public void InsertConductorToDrawing(string id)
        {
            InsertAlongPolyline(FactoryDB.CreateConductorDrawingViewModel(id));
        }

        public void InsertTrenchToDrawing(string id)
        {
            InsertAlongPolyline(FactoryDB.CreateTrenchDrawingViewModel(id));
        }

        private static StructurePolishBom Structure(XElement block)
        {
            StructureDrawingViewModel structure = FactoryDB.CreateStructureDrawingViewModel(block.Element("Element"));
            return new StructurePolishBom { Handle = (string)block.Attribute("handle"), Name = structure.Name, Number = structure.Number, ObjectType = structure.ObjectType,
                                            Parts = structure.Parts, X = (double)block.Attribute("x"), Y = (double)block.Attribute("y") };
        }

        /// <summary>
        /// Every polyline (with its handle and name) is a line: the pole blocks lying on it are its structures, in order
        /// along it, each with the distance to the next one and the polyline's turn at it; the conductor inserted along it
        /// gives the line's conductor, with the polyline's length as its quantity, and its extra parts. A service-line or
        /// grounding block names the pole it is attached to (pole="handle"); without one, or on a pole of no line, it is
        /// unattached.
        /// </summary>
        public LinkedList<LinePolishBom> GetLinesForPolishBom(out LinkedList<StructurePolishBom> unattachedServiceLines)
        {
            var structures = drawing.Elements("block").Where(n => n.Element("Element") != null).ToDictionary(n => n, Structure);
            var lines = new LinkedList<LinePolishBom>();
            var poles = new Dictionary<string, StructurePolishBom>();
            foreach (XElement polyline in drawing.Elements("polyline"))
            {
                List<double[]> points = Points(polyline);
                var line = new LinePolishBom { Handle = (string)polyline.Attribute("handle"), Name = (string)polyline.Attribute("name"), PolylineLength = Length(points) };
                var onLine = new List<StructurePolishBom>();
                foreach (var pole in structures.Values.Where(n => DAL.ItIsPole(n.ObjectType.ID) && !poles.ContainsKey(n.Handle)))
                {
                    double? along = Along(points, new[] { pole.X, pole.Y }, out double angle);
                    if (along == null)
                        continue;
                    pole.DistanceFromStartPointOfLine = along.Value;
                    pole.RotationAngle = angle;
                    onLine.Add(pole);
                }
                foreach (var pole in onLine.OrderBy(n => n.DistanceFromStartPointOfLine))
                {
                    if (line.Structures.Last != null)
                        line.Structures.Last.Value.NextPoleDistance = pole.DistanceFromStartPointOfLine - line.Structures.Last.Value.DistanceFromStartPointOfLine;
                    line.Structures.AddLast(pole);
                    poles[pole.Handle] = pole;
                }
                XElement conductor = drawing.Elements("block").Where(n => (string)n.Attribute("polyline") == line.Handle).Elements("Conductor").FirstOrDefault();
                if (conductor != null)
                {
                    ConductorDrawingViewModel viewModel = FactoryDB.CreateConductorDrawingViewModel(conductor);
                    viewModel.Length_dwg = line.PolylineLength;
                    line.Conductor = FactoryDB.CreatePart(viewModel.Name, line.PolylineLength, true, string.Empty);
                    line.ExtraParts = viewModel.GetAllExtraParts();
                }
                lines.AddLast(line);
            }
            unattachedServiceLines = new LinkedList<StructurePolishBom>();
            foreach (var serviceLine in structures.Where(n => DAL.IsServiceLine(n.Value) || DAL.IsGrounding(n.Value)))
            {
                if (poles.TryGetValue((string)serviceLine.Key.Attribute("pole") ?? string.Empty, out StructurePolishBom pole))
                    pole.ServiceLines.Add(serviceLine.Value);
                else
                    unattachedServiceLines.AddLast(serviceLine.Value);
            }
            return lines;
        }
    }
}

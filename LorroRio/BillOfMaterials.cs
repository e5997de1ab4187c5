/*
 * Builds a bill of materials from drawing objects by grouping their parts into sections and
 * subsections. Each object with a non-empty list picks or creates a top-level section named after
 * its object type's header. Each part of that object then lands either in that section or in a
 * subsection named by the part's own header. Parts with the same ID_element are merged by adding
 * quantities and joining distinct comments. After grouping, the parts are numbered (multilevel or
 * flat), and quantities are rounded up to thousandths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LorroRio.ViewModels;
using QuaraVel.Application.Resources;
using QuaraVel.Core.Entities;

namespace LorroRio
{
    public class BillOfMaterials
    {
        /// <summary>
        /// Top-level sections, one per distinct header name of the objects' types, kept in
        /// first-seen order; numbering sorts them by Order instead.
        /// </summary>
        public ObservableCollection<Section> Headers { get; set; }

        public BillOfMaterials(List<BaseObjectDrawingViewModel> drawingObjects, bool multilevelNumbering)
        {
            Headers = new ObservableCollection<Section>();
            foreach (var obj in drawingObjects)
            {
                // Objects with an empty list add no section, so no empty top-level section is
                // created.
                if (obj.GetBillOfMaterials().Any())
                {
                    Section sec;
                    // Sections are matched by name only; the Order comes from the first object
                    // that created the section.
                    if (Headers.Where(n => n.Name == obj.ObjectType.TargetHeaderName).Any())
                    {
                        sec = Headers.Where(n => n.Name == obj.ObjectType.TargetHeaderName).First();
                    }
                    else
                    {
                        sec = new Section(obj.ObjectType.TargetHeaderName, obj.ObjectType.TargetHeaderOrder);
                        Headers.Add(sec);
                    }

                    foreach (var _part in obj.GetBillOfMaterials())
                    {
                        // A part whose header equals the section's own name goes straight into it;
                        // any other header becomes a subsection of this section, never a new
                        // top-level section.
                        if (sec.Name == _part.TargetHeaderName)
                        {
                            // Merging is by ID_element: the first Part instance seen stays as the
                            // dictionary key and absorbs later quantities, so that object is
                            // changed in place.
                            if (sec.Parts.Where(n => n.Key.ID_element == _part.ID_element).Any())
                            {
                                var p = sec.Parts.Where(n => n.Key.ID_element == _part.ID_element).First();
                                p.Key.Quantity = p.Key.Quantity + _part.Quantity;
                                // Comment must be non-null, since Trim is called on it. A blank
                                // incoming comment is ignored; otherwise it fills an empty
                                // comment, or is appended on a new line unless it already equals
                                // one of the existing lines. For example, lines A and B plus B
                                // stay unchanged, while plus C they become A, B, C.
                                if (!string.IsNullOrEmpty(_part.Comment.Trim()))
                                {
                                    if (string.IsNullOrEmpty(p.Key.Comment.Trim()))
                                    {
                                        p.Key.Comment = _part.Comment;
                                    }
                                    else
                                    {
                                        if (
                                            !p.Key.Comment.Split(new string[] {Environment.NewLine},
                                                StringSplitOptions.RemoveEmptyEntries).Contains(_part.Comment))
                                        {
                                            p.Key.Comment +=  Environment.NewLine + _part.Comment;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The value holds the item number and stays empty until Numerate
                                // runs.
                                sec.Parts.Add(_part, "");
                            }
                        }
                        else if (sec.Headers.Where(n => n.Name == _part.TargetHeaderName).Any())
                        {
                            Section sec2 =
                                sec.Headers.Where(n => n.Name == _part.TargetHeaderName).First();
                            // Same merge rules as for direct parts, applied inside the matching
                            // subsection.
                            if (sec2.Parts.Where(n => n.Key.ID_element == _part.ID_element).Any())
                            {
                                var p = sec2.Parts.Where(n => n.Key.ID_element == _part.ID_element).First();
                                p.Key.Quantity = p.Key.Quantity + _part.Quantity;
                                if (!string.IsNullOrEmpty(_part.Comment.Trim()))
                                {
                                    if (string.IsNullOrEmpty(p.Key.Comment.Trim()))
                                    {
                                        p.Key.Comment = _part.Comment;
                                    }
                                    else
                                    {
                                        if (
                                            !p.Key.Comment.Split(new string[] { Environment.NewLine },
                                                StringSplitOptions.RemoveEmptyEntries).Contains(_part.Comment))
                                        {
                                            p.Key.Comment +=  Environment.NewLine + _part.Comment;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                sec2.Parts.Add(_part, "");
                            }
                        }
                        else
                        {
                            // The subsection takes its Order from the first part that names it.
                            Section sec2 = new Section(_part.TargetHeaderName, _part.TargetHeaderOrder);
                            sec.Headers.Add(sec2);
                            sec2.Parts.Add(_part, "");
                        }
                    }
                }
            }

            // Numbering runs before rounding but only writes the dictionary values, so quantities
            // are not affected by it.
            if (multilevelNumbering)
            {
                Numerate(1);
            }
            else
            {
                Numerate();
            }

            //округляем количество вверх до 0.001
            foreach (Section sec in Headers)
            {
                foreach (var part in sec.Parts)
                {
                    // Rounding to seven digits first keeps tiny residue from lifting the ceiling:
                    // 2.00000001 stays 2, while 1.0001 becomes 1000.1 thousandths, which is ceiled
                    // to 1.001.
                    part.Key.Quantity = Math.Ceiling(Math.Round(part.Key.Quantity, 7) * 1000) / 1000;
                }
                foreach (Section sec2 in sec.Headers)
                {
                    foreach (var part in sec2.Parts.OrderBy(n => n.Key.ID_element))
                    {
                        part.Key.Quantity = Math.Ceiling(Math.Round(part.Key.Quantity, 7) * 1000) / 1000;
                    }
                }
            }
        }

        /// <summary>
        /// Multilevel numbering: sections get "1", "2". Their direct parts get "1.1", "1.2".
        /// Subsections continue the same series after the parts ("1.3", "1.4" after two parts),
        /// and their parts get "1.3.1". Sections are taken by Order and parts by ID_element.
        /// </summary>
        public void Numerate(int header1Num)
        {
            // The argument is only the first section's number, and later sections count up from
            // it. OrderBy buffers the pairs before the loop writes Parts[key], so the dictionary
            // is not enumerated while it is assigned.
            foreach (var header1 in Headers.OrderBy(n => n.Order))
            {
                header1.Number = header1Num.ToString();

                int part2Numbering = 1;
                foreach (var part in header1.Parts.OrderBy(n => n.Key.ID_element))
                {
                    header1.Parts[part.Key] = String.Format("{0}.{1}", header1Num, part2Numbering);
                    part2Numbering = part2Numbering + 1;
                }

                int header2Num = part2Numbering;
                foreach (var header2 in header1.Headers.OrderBy(n => n.Order))
                {
                    header2.Number = String.Format("{0}.{1}", header1Num, header2Num);

                    int part3Numbering = 1;
                    foreach (var part in header2.Parts.OrderBy(n => n.Key.ID_element))
                    {
                        header2.Parts[part.Key] = String.Format("{0}.{1}.{2}", header1Num, header2Num, part3Numbering);
                        part3Numbering = part3Numbering + 1;
                    }

                    header2Num = header2Num + 1;
                }

                header1Num = header1Num + 1;
            }
        }

        /// <summary>
        /// One counter runs across each section's direct parts and then its subsections, in Order.
        /// A section with two parts and a three-part subsection gets 1 to 5, and the next section
        /// starts at 6. Section Number stays empty here.
        /// </summary>
        public void Numerate()
        {
            int partNumber = 1;
            foreach (var header1 in Headers.OrderBy(n => n.Order))
            {
                foreach (var part in header1.Parts.OrderBy(n => n.Key.ID_element))
                {
                    header1.Parts[part.Key] = partNumber.ToString();
                    partNumber = partNumber + 1;
                }

                foreach (var header2 in header1.Headers.OrderBy(n => n.Order))
                {
                    foreach (var part in header2.Parts.OrderBy(n => n.Key.ID_element))
                    {
                        header2.Parts[part.Key] = partNumber.ToString();
                        partNumber = partNumber + 1;
                    }
                }
            }
        }
    }
}

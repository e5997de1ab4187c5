/*
 * Builds a PDF report with MigraDocCore and renders it with PdfSharpCore. Callers add headings and
 * paragraphs to the last section of one Document, then Save renders the whole document to a file.
 * Write, WriteLn and WriteToCell all pass their text through AddMarkup, which turns _[...] and
 * ^[...] into subscript and superscript runs. The static constructor installs the font resolver
 * before any report exists, so every render reads its faces from the two TrueType files that
 * resolver picks.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Fonts;

namespace Mech
{
    /// <summary>
    /// Отчет PDF. Текст понимает разметку: _[...] - нижний индекс, ^[...] - верхний индекс.
    /// </summary>
    public class OutPDF
    {
        public Document document { get; }

        /// <summary>
        /// GlobalFontSettings is global to PdfSharpCore, so this resolver serves every document
        /// rendered in the process, and it is set once, on first use of OutPDF.
        /// </summary>
        static OutPDF()
        {
            GlobalFontSettings.FontResolver = new FontResolver();
        }

        public OutPDF()
        {
            document = new Document();
            document.Styles[StyleNames.Normal].Font.Name = "Arial";
            document.Styles[StyleNames.Normal].Font.Size = 9;
            // Heading1, Heading2 and Heading3 get 13, 11 and 9 pt (15 − 2·i); KeepWithNext stops a
            // heading from ending a page apart from the text after it.
            for (int i = 1; i <= 3; i++)
            {
                var style = document.Styles["Heading" + i];
                style.Font.Size = 15 - 2 * i;
                style.Font.Bold = true;
                style.ParagraphFormat.SpaceBefore = Unit.FromMillimeter(3);
                style.ParagraphFormat.KeepWithNext = true;
            }

            // Поля 14 мм оставляют на альбомном A4 (297 мм) ширину 269 мм под таблицы Engine;
            // следующие разделы наследуют поля предыдущего
            var pageSetup = document.AddSection().PageSetup;
            pageSetup.PageFormat = PageFormat.A4;
            pageSetup.LeftMargin = Unit.FromMillimeter(14);
            pageSetup.RightMargin = Unit.FromMillimeter(14);
        }

        public void WriteHeader(string text, int level)
        {
            document.LastSection.AddParagraph(text, "Heading" + level);
        }

        public void WriteLn(string text)
        {
            AddMarkup(document.LastSection.AddParagraph(), text);
        }

        /// <summary>
        /// Дописывает текст в последний абзац
        /// </summary>
        public void Write(string text)
        {
            // When LastParagraph gives null, a new paragraph is started, so Write then behaves
            // like WriteLn.
            AddMarkup(document.LastSection.LastParagraph ?? document.LastSection.AddParagraph(), text);
        }

        public void WriteToCell(Cell cell, string text)
        {
            AddMarkup(cell.AddParagraph(), text);
        }

        public void Save(string path)
        {
            // The true argument asks for Unicode text encoding, which the Cyrillic and Greek text
            // of the report needs.
            var renderer = new PdfDocumentRenderer(true) { Document = document };
            renderer.RenderDocument();
            renderer.PdfDocument.Save(path);
        }

        private static void AddMarkup(Paragraph paragraph, string text)
        {
            // The capturing group makes Regex.Split keep each marker in the result: "W_[0] = 400"
            // splits into "W", "_[0]" and " = 400". Split also yields empty strings, for example
            // between adjacent markers, and the Length check drops them.
            foreach (var part in Regex.Split(text, @"([_^]\[[^\]]*\])"))
            {
                if (part.StartsWith("_["))
                {
                    // Substring(2, Length − 3) strips the two-character prefix and the closing
                    // bracket: "_[0]" gives "0". A marker with no closing bracket does not match
                    // the pattern and stays plain text.
                    paragraph.AddFormattedText(part.Substring(2, part.Length - 3)).Subscript = true;
                }
                else if (part.StartsWith("^["))
                {
                    paragraph.AddFormattedText(part.Substring(2, part.Length - 3)).Superscript = true;
                }
                else if (part.Length > 0)
                {
                    paragraph.AddText(part);
                }
            }
        }

        /// <summary>
        /// Шрифт с кириллицей и греческим: DejaVu Sans (Linux, пакет fonts-dejavu-core), иначе Arial из папки шрифтов Windows
        /// </summary>
        private class FontResolver : IFontResolver
        {
            /// <summary>
            /// Evaluated once, on first use of the class; index 0 is the regular face and 1 the
            /// bold, matching the face names that ResolveTypeface returns.
            /// </summary>
            private static readonly string[] files = File.Exists("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf")
                ? new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", "/usr/share/fonts/truetype/dejavu/DejaVuSans-Bold.ttf" }
                : new[] { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"),
                          Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arialbd.ttf") };

            public string DefaultFontName => "Arial";

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                // Every family name maps to the same two files, so "Arial" in the styles is only a
                // name; bold picks file "1" with no simulation, while italic has no file and is
                // simulated.
                return new FontResolverInfo(isBold ? "1" : "0", false, isItalic);
            }

            public byte[] GetFont(string faceName)
            {
                // The face name is always "0" or "1" from ResolveTypeface; the file is read from
                // disk again on each request.
                return File.ReadAllBytes(files[int.Parse(faceName)]);
            }
        }
    }
}

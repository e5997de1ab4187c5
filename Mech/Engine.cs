using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mech
{
    /// <summary>
    /// класс для выполнения расчетов механики линии
    /// </summary>
    public static class Engine 
    {
        /// <summary>
        /// количество знаков после запятой при округлении
        /// </summary>
        private const int Precision = 2;
        
        /// <summary>
        /// метод для расчета пролетов, габаритного и ветрового, и генерации таблицы в PDF для текущей опоры
        /// </summary>
        public static void CalculateSpansTable(List<Variant> variants, IntermediatePole selectedPole, LineEnvironment baseLineEnv, OutPDF pdf)
        {
            ///развернем текущий раздел PDF на 90 градусов 
            pdf.document.AddSection().PageSetup.Orientation = Orientation.Landscape;

            // Four regions per axis: the grid covers wind regions 1–4 and, inside each, ice
            // regions 1–4. Squaring this gives 16 data columns, one per wind/ice pair, to the
            // right of the 50 mm row-label column.
            int numOfColsFor1Reg = 4; ///количество колонок в таблице расчетных пролетов для одного региона
            int numOfCols = numOfColsFor1Reg * numOfColsFor1Reg; ///количество колонок в таблице расчетных пролетов для основной таблицы

            pdf.WriteHeader("Таблица расчетных пролетов", 2);
            pdf.WriteLn("");

            // The table goes into the landscape section added at the start of this method.
            Table resultTable = pdf.document.LastSection.AddTable();
            resultTable.Borders.Style = BorderStyle.Single;
            resultTable.Rows.Height = Unit.FromMillimeter(6);

            ///первая колонка с названиями строк               
            Column mainColumn = resultTable.AddColumn(Unit.FromMillimeter(50));

            ///остальные колонки
            Unit rest = (Unit.FromMillimeter(269) - mainColumn.Width) / numOfCols;
            // The 16 data columns share what is left of a 269 mm width after the 50 mm label
            // column: (269 − 50) / 16 ≈ 13.69 mm each.
            for (int i = 0; i < numOfCols; i++)
            {
                resultTable.AddColumn(rest);
            }

            // Row layout: 0–4 header; 5 title of the unpopulated block; 6 … count+5 one row per
            // variant; count+6 title of the populated block; count+7 … 2·count+6 its rows;
            // 2·count+7 title of the wind-span block; 2·count+8 … 3·count+7 its rows. That is
            // 3·count+8 rows in all, so two variants give 14 rows, indexes 0–13.
            for (int i = 0; i < 3 * variants.Count + 8; i++)
            {
                resultTable.AddRow();
            }

            // Cell 0 of rows 0–4 forms one tall corner cell. Rows 0, 1 and 3 each get a single
            // text cell spanning all 16 data columns, for the pole description, the wind-region
            // label and the ice-region label.
            resultTable.Rows[0].Cells[0].MergeDown = 4;
            resultTable.Rows[0].Cells[1].MergeRight = numOfCols - 1;
            resultTable.Rows[1].Cells[1].MergeRight = numOfCols - 1;
            // Row 2 holds one merged cell per wind region, each four cells wide: cells 1–4, 5–8,
            // 9–12 and 13–16. The numbers 1 to 4 are written into them further down.
            resultTable.Rows[2].Cells[1].MergeRight = numOfColsFor1Reg - 1;
            resultTable.Rows[2].Cells[numOfColsFor1Reg + 1].MergeRight = numOfColsFor1Reg - 1;
            resultTable.Rows[2].Cells[2 * numOfColsFor1Reg + 1].MergeRight = numOfColsFor1Reg - 1;
            resultTable.Rows[2].Cells[3 * numOfColsFor1Reg + 1].MergeRight = numOfColsFor1Reg - 1;
            // Cell 16 is the last column, already inside the fourth region's merge from cell 13:
            // it merges nothing further.
            resultTable.Rows[2].Cells[4 * numOfColsFor1Reg].MergeRight = 0;
            resultTable.Rows[3].Cells[1].MergeRight = numOfCols - 1;
            // The three block-title rows merge from cell 0 over numOfCols further cells, so each
            // title spans the full width, label column included.
            resultTable.Rows[5].Cells[0].MergeRight = numOfCols;
            resultTable.Rows[variants.Count + 6].Cells[0].MergeRight = numOfCols;
            resultTable.Rows[2 * variants.Count + 7].Cells[0].MergeRight = numOfCols;

            // H1 is printed as the embedment depth in metres, inside the merged cell of row 0.
            resultTable.Rows[0].Cells[1].AddParagraph($"Опора на базе стойки {selectedPole.Name}, заглубление {selectedPole.H1} м");
            resultTable.Rows[1].Cells[1].AddParagraph("Район по ветру, нормативное ветровое давление W0, Па");
            resultTable.Rows[3].Cells[1].AddParagraph("Район по гололеду, нормативная толщина стенки гололеда bэ, мм");
            resultTable.Rows[5].Cells[0].AddParagraph("Габаритные пролеты для ненаселенной местности");
            resultTable.Rows[variants.Count + 6].Cells[0].AddParagraph("Габаритные пролеты для населенной местности");
            resultTable.Rows[2 * variants.Count + 7].Cells[0].AddParagraph("Ветровые пролеты для населенной и ненаселенной местности");

            // Writes the header numbers: the wind region i goes into row 2 at the first cell of
            // its four-cell block, and the ice region j goes into row 4 under each of its columns.
            // col moves by 4 per wind region, so wind 3 with ice 2 lands in cell 9 + 2 − 1 = 10.
            int col = 1;
            for (int i = 1; i <= numOfColsFor1Reg; i++)
            {
                resultTable.Rows[2].Cells[col].AddParagraph(i.ToString());
                for (int j = 1; j <= numOfColsFor1Reg; j++)
                {
                    resultTable.Rows[4].Cells[col + j - 1].AddParagraph(j.ToString());
                }
                col = col + numOfColsFor1Reg;
            }

            int row1 = 6; ///первая строка таблицы с габаритами по мере добавления новых режимов
            int row2 = variants.Count + 7; ///первая строка таблицы с габаритами по мере добавления новых режимов
            int row3 = 2 * variants.Count + 8; ///первая строка таблицы с ветровыми пролетами по мере добавления новых режимов

            // Each variant takes one row in each of the three blocks. row1, row2 and row3 move
            // down together once the variant is finished.
            foreach (var variant in variants)
            {
                ///добавляем имена фидеров
                foreach (var fd in variant.Feeders)
                {
                    foreach (var cond in fd.Conductors)
                    {
                        // Every conductor of every feeder in the variant becomes a separate
                        // paragraph in the same label cell, so a variant with three conductors
                        // shows three lines there. The same label is written into all three
                        // blocks.
                        resultTable.Rows[row1].Cells[0].AddParagraph(cond.Name + ", h=" + cond.H + "м");
                        resultTable.Rows[row2].Cells[0].AddParagraph(cond.Name + ", h=" + cond.H + "м");
                        resultTable.Rows[row3].Cells[0].AddParagraph(cond.Name + ", h=" + cond.H + "м");
                    }
                }

                ///заполняем таблицу данными
                col = 1;
                // Runs all 16 wind/ice combinations for the variant. The cell index col + j − 1
                // follows the header numbering written above, so each value sits under its wind
                // and ice region.
                for (int i = 1; i <= numOfColsFor1Reg; i++)
                {
                    for (int j = 1; j <= numOfColsFor1Reg; j++)
                    {
                        // The populated-terrain climate for this combination starts from
                        // baseLineEnv.Clone() with the region numbers replaced. The wind angle is
                        // set to φ = π/2, which makes sin²φ = 1 in the wind-load formulas.
                        var curClimat = (LineEnvironment)baseLineEnv.Clone();
                        curClimat.WindRegion = i;
                        curClimat.IceRegion = j;
                        curClimat.φ = Math.PI / 2;
                        curClimat.typeOfTerrain = LineEnvironment.TypeOfTerrain.Populated;

                        // Two more versions of the same climate are made. One differs only in
                        // terrain type, which changes the clearance returned by GetClearance. The
                        // other uses φ = π and is passed to ComputeWindSpan for the branch
                        // conductors.
                        var curClimatUnpopulated = (LineEnvironment)curClimat.Clone();
                        curClimatUnpopulated.typeOfTerrain = LineEnvironment.TypeOfTerrain.Unpopulated;
                        var curClimatForBranches = (LineEnvironment)curClimat.Clone();
                        curClimatForBranches.φ = Math.PI;

                        // Both searches run with writeToPDF false, so only the returned spans
                        // reach the document. Each span is rounded to one decimal before it is
                        // written.
                        double unPopSpan = ComputeClearanceSpan(curClimatUnpopulated, variant, pdf, false);
                        double popSpan = ComputeClearanceSpan(curClimat, variant, pdf, false);
                        resultTable.Rows[row1].Cells[col + j - 1].AddParagraph(Math.Round(unPopSpan, 1).ToString());
                        resultTable.Rows[row2].Cells[col + j - 1].AddParagraph(Math.Round(popSpan, 1).ToString());

                        // The wind span uses the populated climate for the main conductors. It is
                        // written once per combination, and its block title marks it as valid for
                        // both terrain types.
                        double windSpan = ComputeWindSpan(curClimat, curClimatForBranches, variant, selectedPole, pdf, false);
                        resultTable.Rows[row3].Cells[col + j - 1].AddParagraph(Math.Round(windSpan, 1).ToString());
                    }
                    col = col + numOfColsFor1Reg;
                }
                row1 = row1 + 1;
                row2 = row2 + 1;
                row3 = row3 + 1;
            }
        }

        /// <summary>
        /// метод для расчета тяжений и стрел провеса для набора пролетов и условий среды и генерации отчета
        /// </summary>
        public static void CalculateSagsTable(Variant variant, LineEnvironment climat, List<double> spans, bool useAverageSpan, bool writeSags, OutPDF pdf)
        {
            // An empty span list is rejected here, so the ruling span below is never computed from
            // empty sums and the table always has data rows.
            if (spans.Count() == 0)
            {
                throw new Exception("Неправильно указаны исходные данные");
            }

            // Ruling span √(Σl³ / Σl). For spans of 40 and 50 m: (64000 + 125000) / 90 = 2100, and
            // √2100 ≈ 45.83 m. It is computed from the full list with duplicates included, so a
            // repeated span weighs more.
            double averSpan = Math.Sqrt(spans.Sum(x => Math.Pow(x, 3)) / spans.Sum());
            // Table rows use each distinct span once, in first-seen order. When useAverageSpan is
            // set, the ruling span still reflects every entry of the list.
            var uniqueSpans = spans.Distinct().ToList();
            // Conductors that match in Name, Tн and H are calculated once. Each remaining
            // conductor gets its own landscape section holding a header, its limits and its table.
            var uniqueConductors = GetUniqueConductors(variant);
            foreach (var cond in uniqueConductors)
            {
                pdf.document.AddSection().PageSetup.Orientation = Orientation.Landscape;
                if (writeSags)
                {
                    pdf.WriteHeader("Таблица тяжений и стрел провеса в установившемся режиме", 2);
                }
                else
                {
                    pdf.WriteHeader("Таблица тяжений в установившемся режиме", 2);
                }

                pdf.WriteLn(cond.Name);
                pdf.WriteLn($"Район по ветру:\t\t{climat.WindRegion} ({climat.W0} Па)");
                // Bэ is multiplied by 1000 for display in millimetres, and the σ limits below are
                // divided by 1 000 000 to show N/mm². These values are therefore held in metres
                // and pascals.
                pdf.WriteLn($"Район по гололеду:\t{climat.IceRegion} ({climat.Bэ * 1000} мм)");
                pdf.WriteLn($"Высота подвески:\t{cond.H} м");
                if (useAverageSpan)
                {
                    pdf.WriteLn($"Приведенный пролет:\t{Math.Round(averSpan, Precision)} м");
                }

                pdf.WriteLn("Максимальное (нормативное) тяжение проводника:");
                pdf.WriteLn($"\t- в режимах наибольшей нагрузки и низшей температуры:\tT_[p_доп] = {cond.T_p_доп} Н;\tσ_[p_доп] = T_[p_доп]/S = {Math.Round(cond.σ_p_доп / 1000000, 1)} Н/мм^[2].");
                pdf.WriteLn($"\t- в режиме среднегодовой температуры:\t\t\t\tT_[сг_доп] = {cond.T_сг_доп} Н;\tσ_[сг_доп] = T_[сг_доп]/S = {Math.Round(cond.σ_сг_доп / 1000000, 1)} Н/мм^[2].");

                ///список температур для записи
                var temperatures = new List<double>();
                // Installation temperatures run from −20 °C in 5° steps while they stay strictly
                // below tmax. For tmax = 40 that gives −20, −15, …, 35, twelve values. tmax gets
                // its own column later and is not repeated here; a tmax of −20 or lower leaves the
                // list empty.
                for (int t = -20; t < climat.tmax; t = t + 5)
                {
                    temperatures.Add(t);
                }

                ///кол-во столбцов и строк в таблице
                int numOfColsFor1Temperature = 7; ///кол-во столбцов под данные при определенной температуре
                int numOfcols = temperatures.Count + 3; ///столбцы под температуры монтажа + столбцы tmin, tmax и гололеда
                // The total column count: span, mode, six states, then
                // the temperature columns.
                int totalNumOfCols = 1 + numOfColsFor1Temperature + numOfcols; ///общее число столбцов: пролет, 7 столбцов под режимы и столбцы под температуры
                int numOfRows = uniqueSpans.Count() + 2; ///2 строки под заголовки, остальные под пролеты

                // With twelve temperatures, numOfcols = 15 and totalNumOfCols = 1 + 7 + 15 = 23.
                // The columns are: span, mode, six state columns, tmin at cell 8, the temperatures
                // in cells 9–20, tmax in 21 and the ice state in 22. CreatePDFTable fills rows 0–1
                // with headers, which leaves rows 2 onward for the spans.
                Table resultTable = CreatePDFTable(climat, totalNumOfCols, numOfRows, temperatures, writeSags, pdf);

                // The responsibility factors depend only on the variant's feeder voltages, so they
                // are computed once per conductor rather than once per span.
                double nw = γ_nw(variant);
                double nг = γ_nг(variant);

                for (int i = 2; i < numOfRows; i++)
                {
                    var span = uniqueSpans[i - 2];
                    Result result;
                    // With useAverageSpan, the ruling span drives the loads and the state equation
                    // while the row's own span is used for the sag. Otherwise the row span serves
                    // as both.
                    if (useAverageSpan)
                    {
                        result = CalculateConductor(cond, averSpan, span, climat, nw, nг, temperatures, pdf, false);
                    }
                    else
                    {
                        result = CalculateConductor(cond, span, span, climat, nw, nг, temperatures, pdf, false);
                    }

                    var resultRow = resultTable.Rows[i];
                    resultRow.Cells[0].AddParagraph(result.L.ToString());
                    resultRow.Cells[1].AddParagraph(result.BaseModeName);
                    // States are looked up by the names CalculateConductor gives them ("ВГ
                    // (Pmax)", "В", "(-5)Г", "tmin", "tсг", "tmax"), so renaming one there breaks
                    // the lookup here. Tensions are rounded to whole newtons.
                    resultRow.Cells[2].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "ВГ (Pmax)").T).ToString());
                    resultRow.Cells[3].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "В").T).ToString());
                    resultRow.Cells[4].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "(-5)Г").T).ToString());
                    resultRow.Cells[5].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "tmin").T).ToString());
                    resultRow.Cells[6].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "tсг").T).ToString());
                    resultRow.Cells[7].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "tmax").T).ToString());
                    
                    if (writeSags)
                    {
                        // Sags are written with two decimals, and the "0.00" format keeps trailing
                        // zeros, so 1.5 shows as 1.50. Cell 8 is the tmin sag, under the tmin
                        // header that CreatePDFTable writes into that cell.
                        resultRow.Cells[8].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "tmin").f, Precision).ToString("0.00"));
                        int index = 0;
                        foreach (var state in result.States_mounting)
                        {
                            // Mounting states come back in the order of the temperatures list, so
                            // state k lands in cell k + 9, directly under the header for that
                            // temperature.
                            resultRow.Cells[index + numOfColsFor1Temperature + 2].AddParagraph(Math.Round(state.f, Precision).ToString("0.00"));
                            index++;
                        }
                        // The last two cells hold the tmax state and the ice state "(-5)Г".
                        // CreatePDFTable heads these with tmax and with tг followed by Г.
                        resultRow.Cells[totalNumOfCols - 2].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "tmax").f, Precision).ToString("0.00"));
                        resultRow.Cells[totalNumOfCols - 1].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "(-5)Г").f, Precision).ToString("0.00"));
                    }
                    else
                    {
                        // Without sags, the same cells carry tensions rounded to whole newtons.
                        resultRow.Cells[8].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "tmin").T).ToString());
                        int index = 0;
                        foreach (var state in result.States_mounting)
                        {
                            resultRow.Cells[index + numOfColsFor1Temperature + 2].AddParagraph(Math.Round(state.T).ToString());
                            index++;
                        }
                        resultRow.Cells[totalNumOfCols - 2].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "tmax").T).ToString());
                        resultRow.Cells[totalNumOfCols - 1].AddParagraph(Math.Round(result.States_pue.Find(n => n.ModeName == "(-5)Г").T).ToString());
                    }
                }
            }
        }
        
        /// <summary>
        /// метод для расчета ветровых пролетов для фидера, и генерации таблицы в PDF
        /// </summary>
        public static double ComputeWindSpan(LineEnvironment env, LineEnvironment climatForBranches, Variant variant, IntermediatePole pole, OutPDF pdf, bool writeToPDF)
        {
            // A portrait section is appended only when writing. When CalculateSpansTable calls
            // with writeToPDF false, nothing is added and only the span is returned.
            if (writeToPDF)
            {
                pdf.document.AddSection().PageSetup.Orientation = Orientation.Portrait;
            }

            double gamma_fвес1 = 1.05; ///1.05 - Коэффициент надежности по весовой нагрузке ПУЭ 2.5.69
            double gamma_fвес2 = 1.1; ///1.1 - Коэффициент надежности по весовой нагрузке - для конструкций опор (МП1 табл.1)
            double gamma_fw_оп = 1.3; ///ветровой нагрузке = 1.3 (ПУЭ 2.5.62, 2.5.63)
            double gamma_d_оп = 1; ///Коэффициент условий работы = 1 ПУЭ 2.5.65

            // nw and nг come from the highest feeder voltage in the variant and scale the design
            // wind and ice loads below.
            double nw = γ_nw(variant);
            double nг = γ_nг(variant);

            double H0 = 0.4; ///Отметка ниже поверхности земли, где находится расчетное сечение стойки и действует максимальный изгибающий момент (Крюков, Новгородцев, стр.130)

            // M_1 = g·G1·f1 does not depend on the span, so it is computed once and reused in both
            // scenarios.
            var M_1 = env.g * pole.G1 * pole.f1; ///Момент от веса надземной части стойки на её прогибе
            if (writeToPDF)
            {
                pdf.WriteHeader("Расчет ветрового пролета", 1);
                pdf.WriteLn("\nγ_[fвес1] = 1,05 - Коэффициент надежности по весовой нагрузке = 1,05 для проводов, изоляторов, арматуры (ПУЭ 2.5.69)");
                pdf.WriteLn("γ_[fвес2] = 1,1 - Коэффициент надежности по весовой нагрузке = 1,1 - для конструкций опор (МП1 табл.1, ПУЭ 2.5.69)");
                pdf.WriteLn("γ_[fw_оп] = 1,3 - Коэффициент надежности по ветровой нагрузке (для расчетов по ПУЭ 2.5.62, 2.5.63)");
                pdf.WriteLn("γ_[d_оп] = 1 - Коэффициент условий работы (ПУЭ 2.5.65)");
                pdf.WriteLn($"γ_[nw] = {nw} - Коэффициент надежности по ответственности (для расчета ветровой нагрузки)(ПУЭ 2.4.11/2.5.54)");
                pdf.WriteLn($"γ_[nг] = {nг} - Коэффициент надежности по ответственности (для расчета гололедной нагрузки)(ПУЭ 2.4.11/2.5.55)");
                pdf.WriteLn($"H_[0] = {H0} м - Отметка ниже поверхности земли, где находится расчетное сечение стойки и действует максимальный изгибающий момент (Крюков, Новгородцев, стр. 130)");
                pdf.WriteLn($"\nM_[1] = g∙G_[1]∙f_[1] = {Math.Round(env.g, Precision)}∙{pole.G1}∙{pole.f1} = {Math.Round(M_1, Precision)} Н∙м - Момент от веса надземной части стойки на её прогибе");
                pdf.WriteLn("M_[2] = Σ(g∙m∙F) =");
            }

            // M_2 sums g·Mass·arm over all fittings. Each arm comes from GetShoulder(pole.H + H0,
            // pole.f, X, Y + H0); Y is shifted by H0 so that it is measured from the same base as
            // the first argument.
            var M_2 = 0d;
            foreach (var fitting in variant.Fittings)
            {
                var shoulder = GetShoulder(pole.H + H0, pole.f, fitting.X, fitting.Y + H0);
                M_2 = M_2 + env.g * fitting.Mass * shoulder;
                if (writeToPDF)
                {
                    // The first fitting is written without a leading plus, so the printed sum
                    // reads as one term followed by "+ term" for each further fitting.
                    if (fitting == variant.Fittings.First())
                    {
                        pdf.Write($" {Math.Round(env.g, Precision)}∙{fitting.Mass}∙{Math.Round(shoulder, Precision)} ");
                    }
                    else
                    {
                        pdf.Write($"+ {Math.Round(env.g, Precision)}∙{fitting.Mass}∙{Math.Round(shoulder, Precision)} ");
                    }
                }                               
            }
            if (writeToPDF)
            {
                pdf.Write($"= {Math.Round(M_2, Precision)} Н∙м - Момент от веса таверс и арматуры на прогибе опоры");
            }

            // The structure's weight moments carry γ_fвес2 = 1.1. For M_1 = 100 and M_2 = 50 N∙m,
            // M_g = 165 N∙m. M_g is the same in both scenarios below.
            var M_g = gamma_fвес2 * (M_1 + M_2);
            if (writeToPDF)
            {
                pdf.WriteLn($"M_[g] = γ_[fвес2]∙(M_[1] + M_[2]) = {gamma_fвес2}∙({Math.Round(M_1, Precision)}+{Math.Round(M_2, Precision)}) = {Math.Round(M_g, Precision)} Н∙м - " +
                            $"Суммарный момент от веса стойки, таверс и арматуры на прогибе опоры");
            }

            // The span is found by trial in steps of this size, so with 1 both results are whole
            // metres.
            double step = 1; ///шаг приращения длины ветрового пролета для метода ближайшего соседа(перебора)

            /// ВЕТРОВОЙ ПРОЛЕТ В РЕЖИМЕ ВЕТРОВОГО ДАВЛЕНИЯ W0
            double L_b1 = 0; ///длина ветрового пролёта
            if (writeToPDF)
            {
                pdf.WriteHeader("1) Ветровой пролёт в режиме ветрового давления W0, гололёд отсутствует:", 2);
                pdf.WriteHeader("Момент от тяжения проводов ответвления к вводу:", 3);
            }

            // ΣM_b covers each branch conductor: its tension in the wind-without-ice state "В" is
            // reduced for the pole's deflection at the branch height and then turned into a moment
            // about the design section with factor 1.3.
            var M_bVal = 0d;
            foreach (var branch in variant.Branches)
            {
                // GetTensions calculates the branch at its own span with both responsibility
                // factors set to 1. It uses climatForBranches, which has φ = π when the call comes
                // from CalculateSpansTable.
                var result = GetTensions(branch, climatForBranches, pdf, false);

                ///прогиб опоры в месте присоединения отпайки к магистрали
                var branch_shoulder = GetShoulder(pole.H, pole.f, 0, branch.H);

                // The branch deflection comes from GetShoulder(pole.H, pole.f, 0, branch.H),
                // measured from ground level without H0, and enters Reduction as the deflection x.
                var state = result.States_pue.Find(n => n.ModeName == "В");
                // With zero deflection, Reduction returns state.σ unchanged; a positive deflection
                // lowers the stress. Multiplying by the branch section S gives the reduced
                // tension.
                var sigma_red = Reduction(branch.Span, branch_shoulder, state.γ, state.σ);
                var T_red = sigma_red * branch.S;
                // The tension acts at branch.H above ground, which is branch.H + H0 above the
                // design section, and carries factor 1.3. For example, 500 N at 6 m gives
                // 500·6.4·1.3 = 4160 N∙m.
                var M_b_Val = T_red * (branch.H + H0) * gamma_fw_оп;

                M_bVal = M_bVal + M_b_Val;

                if (writeToPDF)
                {
                    pdf.WriteLn($"\nПровод {branch.Name}, L={branch.Span} м:");
                    pdf.WriteLn($"T = σ∙S = {Math.Round(state.σ / 1000000, Precision)}∙{Math.Round(branch.S * 1000000, Precision)} = {Math.Round(state.T, Precision)} Н - Тяжение в рассматриваемом режиме без учета редукции");
                    pdf.WriteLn($"F = {Math.Round(branch_shoulder, Precision)} м - Прогиб опоры в месте крепления ответвления к вводу");
                    pdf.WriteLn($"T_[ред.] = σ_[ред.]∙S = {Math.Round(sigma_red / 1000000, Precision)}∙{Math.Round(branch.S * 1000000, Precision)} = {Math.Round(T_red, Precision)} Н " +
                                                         $"- Тяжение в рассматриваемом режиме с учетом редукции");
                    pdf.WriteLn($"M_[b] = T_[ред.]∙(h + H_[0])∙1,3 = {Math.Round(T_red, Precision)}∙({Math.Round(branch.H, Precision)} + {H0})∙1,3 = {Math.Round(M_b_Val, Precision)} Н∙м - " +
                                           $"Момент от тяжения провода {branch.Name}, действующий на стойку");
                }
            }

            if (writeToPDF)
            {
                pdf.WriteLn($"\nΣM_[b] = {Math.Round(M_bVal, Precision)} Н∙м - Суммарный момент от тяжения проводов ответвления к вводу, воспринимаемый опорой");
            }

            // Wind on the pole itself has a mean part k_w·W0·Cx0·A and a pulsation part equal to β
            // times it. Both are scaled by nw, γ_pw and 1.3.
            var Qs = env.k_w * env.W0 * pole.Cx0 * pole.A;
            var Qp = pole.β * Qs;
            var Q0 = (Qs + Qp) * nw * env.γ_pw * gamma_fw_оп;
            // The pole wind is treated as a resultant at half the height above the design section,
            // so M_01 = Q0·(H + H0)/2. It does not depend on the span and is added unchanged at
            // every step.
            var M_01 = Q0 * (pole.H + H0) / 2;
            if (writeToPDF)
            {
                pdf.WriteHeader("Момент от ветровой нагрузки на стойку:", 3);
                pdf.WriteLn($"Q_[нс1] = k_[w]∙W_[0]∙C_[x0]∙A = {env.k_w}∙{env.W0}∙{pole.Cx0}∙{pole.A} = {Qs} Н - Нормативная средняя составляющая ветровой нагрузки на опору (ПУЭ 2.5.59)");
                pdf.WriteLn($"Q_[нп1] = β∙Q_[нс1] = {pole.β}∙{Qs} = {Qp} Н - Нормативная пульсационная составляющая ветровой нагрузки (ПУЭ 2.5.60)");
                pdf.WriteLn($"Q_[w01] = (Q_[нс1] + Q_[нп1])∙γ_[nw]∙γ_[pw]∙γ_[fw_оп] = ({Qs}+{Qp})∙{nw}∙{env.γ_pw}∙{gamma_fw_оп} = {Math.Round(Q0, Precision)} Н - Расчетная ветровая нагрузка на конструкцию опоры (ПУЭ 2.5.63)");
                pdf.WriteLn($"M_[01] = Q_[w01]∙(H + H_[0])/2 = {Math.Round(Q0, Precision)}∙({pole.H} + {H0})/2 = {Math.Round(M_01, Precision)} Н∙м - Момент от ветровой нагрузки на стойку");
            }

            // The *Prev variables keep the sums from the previous step. Once the loop stops, the
            // report can then show the moment for the accepted span rather than for the first span
            // that failed.
            var M_wsigmaVal = 0d;
            var M_psigmaVal = 0d;
            var M_wsigmaPrev = 0d;
            var M_psigmaPrev = 0d;
            var M_r1Prev = 0d;
            var L_w01 = 0d;
            var M_r1Val = 0d;
            // Trace: L_w01 starts at 0, and each pass first stores the current span in L_b1, then
            // tries one metre more. If the moment at 1 m already reaches Mст, the loop ends with
            // L_b1 = 0. If 1…36 m stay below Mст and 37 m does not, L_b1 = 36. If Mст is not above
            // zero, the loop never runs and L_b1 stays 0.
            while (pole.Mст > M_r1Val) ///итерационно увеличиваем пролет до тех пор пока момент от нагрузок не будет равен моменту стойки
            {
                L_b1 = L_w01;
                M_r1Prev = M_r1Val;
                M_wsigmaPrev = M_wsigmaVal;
                M_psigmaPrev = M_psigmaVal;
                L_w01 = L_w01 + step;
                var L_P1 = 1.25 * L_w01; ///весовой пролет с 25% запасом на рельеф местности
                // The sums are rebuilt from zero for every trial span, because Pw0н receives the
                // trial span and the weight span changes with it.
                M_psigmaVal = 0;
                M_wsigmaVal = 0;
                foreach (var feeder in variant.Feeders)
                {
                    foreach (var cond in feeder.Conductors)
                    {
                        // Wind on each conductor acts over the trial span at its suspension height
                        // above the design section. For example, a 4 N/m design load over 40 m at
                        // 8 m gives 4·40·8.4 = 1344 N∙m.
                        var P_w0 = cond.Pw0н(env, L_w01) * nw * env.γ_pw * gamma_fw_оп;
                        M_wsigmaVal = M_wsigmaVal + P_w0 * L_w01 * (cond.H + H0);

                        // Weight moments use the weight span, 1.25 times longer, and the
                        // conductor's arm from GetShoulder, with Offset_X as the horizontal
                        // position and H + H0 as the height.
                        double P_n = cond.Mass * env.g * gamma_fвес1;
                        M_psigmaVal = M_psigmaVal + P_n * L_P1 * GetShoulder(pole.H + H0, pole.f, cond.Offset_X, cond.H + H0);
                    }
                }
                // The fixed parts M_01, M_g and ΣM_b are added to the span-dependent sums. The
                // loop condition compares this total with the pole capacity Mст.
                M_r1Val = M_wsigmaVal + M_psigmaVal + M_01 + M_g + M_bVal;
            }

            // The per-conductor lines are recomputed at L_b1, and the printed totals are the *Prev
            // values, which belong to the same span, so the report stays consistent with the
            // returned length.
            if (writeToPDF)
            {
                pdf.WriteLn("\nИтерационно увеличиваем пролет до тех пор пока момент от нагрузок не будет приближенно равен моменту стойки:");
                pdf.WriteLn($"L = {Math.Round(L_b1, Precision)} м - ожидаемая величина пролета");
                pdf.WriteLn($"L_[вес] = 1,25∙L = 1,25∙{Math.Round(L_b1, Precision)} = {Math.Round(1.25 * L_b1, Precision)} м - Весовой пролет с 25% запасом на рельеф местности");
                pdf.WriteHeader("Моменты от ветровой и весовой нагрузки:", 3);

                foreach (var feeder in variant.Feeders)
                {
                    foreach (var cond in feeder.Conductors)
                    {
                        var P_w0 = cond.Pw0н(env, L_b1);
                        var P_w0_оп = P_w0 * nw * env.γ_pw * gamma_fw_оп;
                        double P_n = cond.Mass * env.g * gamma_fвес1;
                        var shoulder = GetShoulder(pole.H + H0, pole.f, cond.Offset_X, cond.H + H0);
                        var Mw = P_w0_оп * L_b1 * (cond.H + H0);
                        var Mn = P_n * (1.25 * L_b1) * shoulder;
                        pdf.WriteLn($"\nФидер {feeder.Number}, {cond.Name}");
                        pdf.WriteLn($"P_[w0н] = a_[w0]∙k_[l]∙k_[w]∙C_[x]∙W_[0]∙d∙sin²φ = {cond.a_w(env.W0)}∙{cond.k_l(L_b1)}∙{env.k_w}∙{cond.Cx}∙{env.W0}∙{cond.Diam}∙{Math.Pow(Math.Sin(env.φ), 2)} = {Math.Round(P_w0, Precision)} Н/м - " +
                                    $"Нормативная нагрузка от ветра без гололеда (ПУЭ 2.5.52)");
                        pdf.WriteLn($"P_[w0_оп] = P_[w0н]∙γ_[nw]∙γ_[pw]∙γ_[fw_оп] = {Math.Round(P_w0, Precision)}∙{nw}∙{env.γ_pw}∙{gamma_fw_оп} = {Math.Round(P_w0_оп, Precision)} Н/м - " +
                                    $"Расчетная ветровая нагрузка, воспринимаемая опорой (ПУЭ 2.5.62)");
                        pdf.WriteLn($"P_[п] = m∙g∙γ_[fвес1] = {cond.Mass}∙{Math.Round(env.g, Precision)}∙{gamma_fвес1} = {Math.Round(P_n, Precision)} Н/м - " +
                                    $"Расчетная нагрузка на опору ВЛ от веса {cond.Name} (ПУЭ 2.5.69)");
                        pdf.WriteLn($"F = {Math.Round(shoulder, Precision)} м - Плечо от весовой нагрузки {cond.Name} на прогибе опоры");
                        pdf.WriteLn($"M_[w] = P_[w0_оп]∙L∙(H + H_[0]) = {Math.Round(P_w0_оп, Precision)}∙{Math.Round(L_b1, Precision)}∙({cond.H} + {H0}) = {Math.Round(Mw, Precision)} Н∙м - Момент от ветровой нагрузки на {cond.Name}, воспринимаемый опорой");
                        pdf.WriteLn($"M_[п] = P_[п]∙L_[вес]∙F = {Math.Round(P_n, Precision)}∙{Math.Round(1.25 * L_b1, Precision)}∙{Math.Round(shoulder, Precision)} = {Math.Round(Mn, Precision)} Н∙м - Момент от весовой нагрузки {cond.Name}, воспринимаемый опорой");
                    }
                }

                pdf.WriteLn($"\nM_[р1] = ΣM_[w] + ΣM_[п] + M_[01] + M_[g] + ΣM_[b] = {Math.Round(M_wsigmaPrev, Precision)} + {Math.Round(M_psigmaPrev, Precision)} + {Math.Round(M_01, Precision)} + {Math.Round(M_g, Precision)} + {Math.Round(M_bVal, Precision)} = {Math.Round(M_r1Prev, Precision)} Н∙м - Суммарный момент, действующий на стойку");
                pdf.WriteLn($"L_[в1] = {Math.Round(L_b1, Precision)} м - Ветровой пролёт в режиме ветрового давления W0, гололёд отсутствует");
            }

            /// ВЕТРОВОЙ ПРОЛЕТ В РЕЖИМЕ ВЕТРОВОГО ДАВЛЕНИЯ Wг
            double L_bг = 0;

            if (writeToPDF)
            {
                pdf.WriteHeader("2) Ветровой пролёт в режиме ветрового давления Wг на проводники, покрытые гололедом:", 2);
                pdf.WriteHeader("Момент от тяжения проводов ответвления к вводу:", 3);
            }

            // ΣM_b is rebuilt for the ice scenario. It now uses the branch state "ВГ (Pmax)", the
            // highest-load state chosen in CalculateConductor, instead of the wind-only state.
            M_bVal = 0d;
            foreach (var branch in variant.Branches)
            {
                var result = GetTensions(branch, climatForBranches, pdf, false);

                ///прогиб опоры в месте присоединения отпайки к магистрали
                var branch_shoulder = GetShoulder(pole.H, pole.f, 0, branch.H);

                var state = result.States_pue.Find(n => n.ModeName == "ВГ (Pmax)");
                var sigma_red = Reduction(branch.Span, branch_shoulder, state.γ, state.σ);
                var T_red = sigma_red * branch.S;
                var M_b_Val = T_red * (branch.H + H0) * gamma_fw_оп;

                M_bVal = M_bVal + M_b_Val;

                if (writeToPDF)
                {
                    pdf.WriteLn($"\nПровод {branch.Name} L=" + branch.Span + " м:");
                    pdf.WriteLn($"T = σ∙S = {Math.Round(state.σ / 1000000, Precision)}∙{Math.Round(branch.S * 1000000, Precision)} = {Math.Round(state.T, Precision)} Н - Тяжение в рассматриваемом режиме без учета редукции");
                    pdf.WriteLn($"F = {Math.Round(branch_shoulder, Precision)} м - Прогиб опоры в месте крепления ответвления к вводу");
                    pdf.WriteLn($"T_[ред.] = σ_[ред.]∙S = {Math.Round(sigma_red / 1000000, Precision)}∙{Math.Round(branch.S * 1000000, Precision)} = {Math.Round(T_red, Precision)} Н " +
                                                         $"- Тяжение в рассматриваемом режиме с учетом редукции");
                    pdf.WriteLn($"M_[b] = T_[ред.]∙(h + H_[0])∙1,3 = {Math.Round(T_red, Precision)}∙({Math.Round(branch.H, Precision)} + {H0})∙1,3 = {Math.Round(M_b_Val, Precision)} Н∙м - " +
                                $"Момент от тяжения провода {branch.Name}, действующий на стойку");
                }
            }

            if (writeToPDF)
            {
                pdf.WriteLn($"\nΣM_[b] = {Math.Round(M_bVal, Precision)} Н∙м - Суммарный момент от тяжения проводов ответвления к вводу, воспринимаемый опорой");
            }

            // The pole wind uses the same formula as in the first scenario, with the ice-scenario
            // pressure Wг in place of W0.
            var Qsг = env.k_w * env.Wг * pole.Cx0 * pole.A;
            var Qpг = pole.β * Qsг;
            var Q0г = (Qsг + Qpг) * nw * env.γ_pw * gamma_fw_оп;
            var M_02 = Q0г * (pole.H + H0) / 2;
            if (writeToPDF)
            {
                pdf.WriteHeader("Момент от ветровой нагрузки на стойку:", 3);
                pdf.WriteLn($"Q_[нс2] = k_[w]∙W_[г]∙C_[x0]∙A = {env.k_w}∙{env.Wг}∙{pole.Cx0}∙{pole.A} = {Qsг} Н - Нормативная средняя составляющая ветровой нагрузки на опору (ПУЭ 2.5.59)");
                pdf.WriteLn($"Q_[нп2] = β∙Q_[нс2] = {pole.β}∙{Qsг} = {Qpг} Н - Нормативная пульсационная составляющая ветровой нагрузки (ПУЭ 2.5.60)");
                pdf.WriteLn($"Q_[w02] = (Q_[нс2] + Q_[нп2])∙γ_[nw]∙γ_[pw]∙γ_[fw_оп] = ({Qsг}+{Qpг})∙{nw}∙{env.γ_pw}∙{gamma_fw_оп} = {Math.Round(Q0г, Precision)} Н - Расчетная ветровая нагрузка на конструкцию опоры (ПУЭ 2.5.63)");
                pdf.WriteLn($"M_[02] = Q_[w02]∙(H + H_[0])/2 = {Math.Round(Q0г, Precision)}∙({pole.H} + {H0})/2 = {Math.Round(M_02, Precision)} Н∙м - Момент от ветровой нагрузки на стойку");
            }

            var M_wгsigmaVal = 0d;
            var M_pгsigmaVal = 0d;
            var M_wгsigmaPrev = 0d;
            var M_pгsigmaPrev = 0d;
            var M_r2Val = 0d;
            var L_w02 = 0d;
            var M_r2Prev = 0d;
            // This is the same trial-and-step search as in the first scenario. L_bг holds the last
            // span whose total moment stayed below Mст, or 0 if 1 m already fails.
            while (pole.Mст > M_r2Val) ///итерационно увеличиваем пролет до тех пор пока момент от нагрузок не будет равен моменту стойки
            {
                L_bг = L_w02;
                M_r2Prev = M_r2Val;
                M_wгsigmaPrev = M_wгsigmaVal;
                M_pгsigmaPrev = M_pгsigmaVal;
                L_w02 = L_w02 + step;
                var L_P2 = 1.25 * L_w02; ///весовой пролет с 25% запасом на рельеф местности

                M_pгsigmaVal = 0;
                M_wгsigmaVal = 0;
                foreach (var feeder in variant.Feeders)
                {
                    foreach (var cond in feeder.Conductors)
                    {
                        // Wind on iced conductors uses Pwгн for the trial span, scaled by the same
                        // factors as in the first scenario.
                        var P_wгн = cond.Pwгн(env, L_w02);
                        var P_wг_оп = P_wгн * nw * env.γ_pw * gamma_fw_оп;
                        var Mw = P_wг_оп * L_w02 * (cond.H + H0);
                        M_wгsigmaVal = M_wгsigmaVal + Mw;

                        // The design ice load per metre uses nг and the climate's ice factors. It
                        // is added to the conductor weight before the sum is multiplied by the
                        // 1.25 weight span and the arm.
                        var P_го = cond.Pгн(env) * nг * env.γ_pг * env.γ_fг * gamma_d_оп;
                        double P_n = cond.Mass * env.g * gamma_fвес1;
                        var Mn = (P_n + P_го) * L_P2 * GetShoulder(pole.H + H0, pole.f, cond.Offset_X, cond.H + H0);
                        M_pгsigmaVal = M_pгsigmaVal + Mn;
                    }
                }

                // The ice-scenario total uses the same M_g, but the pole wind M_02 and the branch
                // sum come from this scenario.
                M_r2Val = M_wгsigmaVal + M_pгsigmaVal + M_02 + M_g + M_bVal;
            }

            if (writeToPDF)
            {
                pdf.WriteLn("\nИтерационно увеличиваем пролет до тех пор пока момент от нагрузок не будет приближенно равен моменту стойки:");
                pdf.WriteLn($"L = {Math.Round(L_bг, Precision)} м - ожидаемая величина пролета");
                pdf.WriteLn($"L_[вес] = 1,25∙L = 1,25∙{Math.Round(L_bг, Precision)} = {Math.Round(1.25 * L_bг, Precision)} м - Весовой пролет с 25% запасом на рельеф местности\n");
                pdf.WriteHeader("Моменты от ветровой и весовой нагрузки:", 3);

                foreach (var feeder in variant.Feeders)
                {
                    foreach (var cond in feeder.Conductors)
                    {
                        var P_wгн = cond.Pwгн(env, L_bг);
                        var P_wг_оп = P_wгн * nw * env.γ_pw * gamma_fw_оп;
                        double P_n = cond.Mass * env.g * gamma_fвес1;
                        var P_го = cond.Pгн(env) * nг * env.γ_pг * env.γ_fг * gamma_d_оп;
                        var shoulder = GetShoulder(pole.H + H0, pole.f, cond.Offset_X, cond.H + H0);
                        var Mw = P_wг_оп * L_bг * (cond.H + H0);
                        var Mn = (P_n + P_го) * (1.25 * L_bг) * shoulder;

                        pdf.WriteLn($"\nФидер {feeder.Number}, {cond.Name}");
                        pdf.WriteLn($"P_[wгн] = a_[wг]∙k_[l]∙k_[w]∙C_[xг]∙W_[г]∙(d + 2∙k_[i]∙k_[d]∙b_[у])∙sin²φ = {cond.a_w(env.Wг)}∙{cond.k_l(L_bг)}∙{env.k_w}∙" +
                                    $"{cond.Cxг}∙{env.Wг}∙({cond.Diam} + 2∙{env.k_i}∙{env.k_d}∙{env.Bу})∙{Math.Pow(Math.Sin(env.φ), 2)} = {Math.Round(P_wгн, Precision)} Н/м - " +
                                    $"Нормативная нагрузка от ветра при гололеде (ПУЭ 2.5.52)");
                        pdf.WriteLn($"P_[wг_оп] = P_[wгн]∙γ_[nw]∙γ_[pw]∙γ_[fw_оп] = {Math.Round(P_wгн, Precision)}∙{nw}∙{env.γ_pw}∙{gamma_fw_оп} = {Math.Round(P_wг_оп, Precision)} Н/м - " +
                                    $"Расчетная ветровая нагрузка на {cond.Name}, воспринимаемая опорой (ПУЭ 2.5.62)");
                        pdf.WriteLn($"P_[п] = m∙g∙γ_[fвес1] = {cond.Mass}∙{Math.Round(env.g, Precision)}∙{gamma_fвес1} = {Math.Round(P_n, Precision)} Н/м - Расчетная нагрузка на опору ВЛ от веса {cond.Name} (ПУЭ 2.5.69)");
                        pdf.WriteLn($"P_[го] = P_[гн]∙γ_[nг]∙γ_[pг]∙γ_[fг]∙γ_[d_оп] = {Math.Round(cond.Pгн(env), Precision)}∙{nг}∙{env.γ_pг}∙{env.γ_fг}∙{gamma_d_оп} = {Math.Round(P_го, Precision)} Н/м - " +
                                    $"Расчетная линейная гололедная нагрузка на 1 м {cond.Name}, воспринимаемая опорами (ПУЭ 2.5.65)");
                        pdf.WriteLn($"F = {Math.Round(shoulder, Precision)} м - Плечо от весовой нагрузки {cond.Name} на прогибе опоры");
                        pdf.WriteLn($"M_[wг] = P_[wг_оп]∙L∙(H + H_[0]) = {Math.Round(P_wг_оп, Precision)}∙{Math.Round(L_bг, Precision)}∙({cond.H} + {H0}) = {Math.Round(Mw, Precision)} Н∙м - " +
                                    $"Момент от ветровой нагрузки на {cond.Name}, воспринимаемый опорой");
                        pdf.WriteLn($"M_[пг] = (P_[п]+P_[го])∙L_[вес]∙F = ({Math.Round(P_n, Precision)}+{Math.Round(P_го, Precision)})∙{Math.Round(1.25 * L_bг, Precision)}∙{Math.Round(shoulder, Precision)} = " +
                                    $"{Math.Round(Mn, Precision)} Н∙м - Момент от весовой нагрузки {cond.Name}, воспринимаемый опорой");
                    }
                }

                // As in the first scenario, the printed totals are the *Prev values of the
                // accepted span.
                pdf.WriteLn($"\nM_[р2] = ΣM_[wг] + ΣM_[пг] + M_[02] + M_[g] + ΣM_[b] = {Math.Round(M_wгsigmaPrev, Precision)} + {Math.Round(M_pгsigmaPrev, Precision)} + {Math.Round(M_02, Precision)} + {Math.Round(M_g, Precision)} + {Math.Round(M_bVal, Precision)} = " +
                            $"{Math.Round(M_r2Prev, Precision)} Н∙м - Суммарный момент, действующий на стойку");
                pdf.WriteLn($"L_[в2] = {Math.Round(L_bг, Precision)} м - Ветровой пролёт в режиме ветра Wг с гололедом");
                pdf.WriteHeader("Итого ветровой пролёт:", 2);
                pdf.WriteLn($"L_[в] = min(L_[в1]; L_[в2]) = min({Math.Round(L_b1, Precision)}; {Math.Round(L_bг, Precision)}) = {Math.Round(Math.Min(L_b1, L_bг), Precision)} м");
            }

            // The smaller of the two spans governs: 48 m without ice and 41 m with ice return 41.
            return Math.Min(L_b1, L_bг);
        }

        /// <summary>
        /// метод для определения величин по формуле 2.69 Крюкова
        /// </summary>
        private static double Reduction(double l, double x, double γ, double σ)
        {
            // Reduced stress σ_red = √((l − x)³ / (l³/σ² + 24x/γ²)) for a span l whose support
            // moves by x. At x = 0 this collapses to √(l³·σ²/l³) = σ, so an undeflected pole
            // leaves the stress unchanged. x must stay below l, or the cube is zero or negative.
            return Math.Sqrt(Math.Pow(l - x, 3) / (Math.Pow(l, 3) / Math.Pow(σ, 2) + 24 * x / Math.Pow(γ, 2)));
        }

        /// <summary>
        /// метод для определения плеча
        /// </summary>
        private static double GetShoulder(double y0, double f0, double x, double y)
        {
            // Gives the horizontal arm of a point (x, y) after a straight line of length y0 is
            // tilted so that its top moves sideways by f0. Here sinθ = f0/y0 and cosθ = a/y0, and
            // the arm is x·cosθ + y·sinθ. For y0 = 10 and f0 = 0.6, a ≈ 9.982: a point at x = 0, y
            // = 5 gives 0.3, and one at x = 0.5, y = 10 gives (6 + 4.991)/10 ≈ 1.10. f0 must not
            // exceed y0, or the square root gives NaN.
            var a = Math.Sqrt(Math.Pow(y0, 2) - Math.Pow(f0, 2));
            return (f0 * y + x * a) / y0;
        }

        /// <summary>
        /// поиск габаритного пролета
        /// </summary>
        public static double ComputeClearanceSpan(LineEnvironment climat, Variant variant, OutPDF pdf, bool writeToPDF)
        {
            var result = 0d; ///требуемый габаритный пролет
            double step = 1; ///шаг перебора 
            var nw = γ_nw(variant);
            var nг = γ_nг(variant);
            bool allIsCorrect = true; ///отслеживает выполняются ли условия
            string decisiveFactor = string.Empty; ///добавляется в pdf таблицу чтобы пользователь понимал какое условие решающее
            // Spans grow by step until the first one that breaks a rule. result takes only the
            // spans that pass, so the value returned is the last one that passes.
            while (allIsCorrect) ///пока всё условия выполняются, либо до тех пор пока не появится решающий фактор
            {
                // The candidate is one step beyond the last span that passed, so with step 1 the
                // first candidate is 1 m.
                double currentSpan = result + step;
                var resultPairList = new List<ResultPair>(); ///список из кортежей: фидер + результирующий класс
                // First check, per conductor: ground clearance at the candidate span. Results of
                // the conductors that pass are kept in resultPairList for the spacing check.
                foreach (var fd in variant.Feeders) ///идем по фидерам: проверяем габарит всех проводов в фидере, находим самую большую стрелу провеса
                {
                    if (!allIsCorrect)
                    { 
                        break; 
                    }
                    foreach (var conductor in fd.Conductors)
                    {
                        // Each conductor is calculated with the candidate as both the ruling and
                        // the actual span. No installation temperatures are passed, since only the
                        // standard states are needed.
                        var res = CalculateConductor(conductor, currentSpan, currentSpan, climat, nw, nг, new List<double>(), pdf, false);
                        // Clearance is the suspension height minus res.MaxSag. For H = 8 m and
                        // MaxSag = 2.3 m it is 5.7 m, which fails against a required 6 m.
                        if (conductor.H - res.MaxSag < conductor.GetClearance(climat.typeOfTerrain)) ///если габарит провода меньше допустимого; подвеска минус стрела провеса = габарит
                        {
                            allIsCorrect = false; 
                            decisiveFactor = "Решающий фактор - предельный габарит от " + conductor.Name + " до земли";
                            break;
                        }
                        resultPairList.Add(new ResultPair(conductor, res));
                    }
                }

                // Second check, reached only when all ground clearances are met (otherwise the
                // loop breaks at once): every two kept conductors must be at least 0.3 m apart at
                // their lowest points in the t+15 state.
                foreach (var firstPair in resultPairList) ///если габарит до земли везде выполняется, теперь смотрим какие провода между фидерами сближаются на максимально допустимое расстояние (по вертикали)
                {
                    if (!allIsCorrect)
                    {
                        break; 
                    }

                    double firstOffsetX = firstPair.conductor.Offset_X; ///берем смещение X провода из пары, для определения положения провода на рисунке
                    // The low point is the suspension height minus the t+15 sag. Together with
                    // Offset_X, it places the conductor in the cross-section of the span.
                    double firstLowPoint = firstPair.conductor.H - firstPair.result.States_pue.Find(n => n.ModeName == "t+15").f; ///из результирующего класса берем режим t+15 и определяем сколько осталось до стрелы провеса 
                    foreach (var secondPair in resultPairList) ///идем по всем результирующим классам для определения других проводов
                    {
                        // A pair is skipped when it Equals the outer one. Every other ordered pair
                        // is checked, so each two conductors are compared twice with the same
                        // outcome.
                        if (!secondPair.Equals(firstPair)) ///если рассматриваемый провод в паре не является первым проверяем выполняется ли условие
                        {

                            double secondOffsetX = secondPair.conductor.Offset_X; ///графически легче проводить для всей пары отдельно считать смещение и стрелу провеса
                            double secondLowPoint = secondPair.conductor.H - secondPair.result.States_pue.Find(n => n.ModeName == "t+15").f;
                            // Straight-line distance between low points: offsets 0 and 0.2 m with
                            // low points 6.1 and 5.9 m give √(0.04 + 0.04) ≈ 0.28 m, which is
                            // below 0.3 and ends the search.
                            if (Math.Sqrt(Math.Pow(secondOffsetX - firstOffsetX, 2) + Math.Pow(secondLowPoint - firstLowPoint, 2)) < 0.3) ///выполняется ли габарит сближения
                            {
                                allIsCorrect = false;
                                decisiveFactor = "Решающий фактор - расстояние от " + firstPair.conductor.Name + " до " + secondPair.conductor.Name + " в пролете";
                                break;
                            }
                        }
                    }
                }
                // result advances only after a step that passes both checks. The method therefore
                // returns the largest whole-step span that met both, or 0 if 1 m already fails,
                // while decisiveFactor keeps the message of the check that failed.
                result += allIsCorrect ? step : 0;
            }

            if (writeToPDF)
            {
                pdf.document.AddSection().PageSetup.Orientation = Orientation.Portrait;
                pdf.WriteHeader("Расчет габаритного пролета", 1);
                pdf.WriteLn($"γ_[nw] = {nw} - Коэффициент надежности по ответственности (для расчета ветровой нагрузки)(ПУЭ 2.5.54)");
                pdf.WriteLn($"γ_[nг] = {nг} - Коэффициент надежности по ответственности (для расчета гололедной нагрузки)(ПУЭ 2.5.55)");
                pdf.WriteLn("Увеличиваем пролет с шагом " + step.ToString() + " м до тех пор, пока соблюдаются габариты сближения.");
                pdf.WriteLn($"L_[габ.] = L_[прив.] = {Math.Round(result, Precision)} м - Ожидаемая величина пролета");

                // For the report, every unique conductor is recalculated at the final span with
                // output on. This writes its loads, the choice of initial mode and its state table
                // under this section.
                foreach (var cond in GetUniqueConductors(variant))
                {
                    CalculateConductor(cond, result, result, climat, nw, nг, new List<double>(), pdf, true);
                }

                pdf.WriteHeader("Итого габаритный пролёт:", 3);
                pdf.WriteLn($"L_[габ.] = {Math.Round(result, Precision)} м");
                pdf.WriteLn(decisiveFactor);
            }

            return result;
        }
        
        /// <summary>
        /// Расчетный коэффициент надежности по ответственности (ПУЭ п.2.5.54)
        /// </summary>
        public static double γ_nw(Variant variant)
        {
            // Chooses the wind responsibility factor from the highest feeder voltage and from how
            // many feeders share that voltage band. Example: feeders of 400 V and 10 kV give U =
            // 10 kV, and only one feeder lies in (1 kV, 220 kV], so the result is 1.
            var U = variant.Feeders.Max(n => n.Voltage);
            if (U <= 1000)
            {
                // Counts the feeders up to 1000 V, the same band as the branch above.
                var feedersInBand = variant.Feeders.Count(n => n.Voltage <= 1000);
                // A single feeder up to 1 kV gives 0.9; several give 1.
                if (feedersInBand == 1)
                {
                    return 0.9;
                }

                return 1;
            }
            else if (U > 1000 && U <= 220000)
            {
                // Above 1 kV up to 220 kV, a single feeder in that band gives 1 and more give 1.1.
                // Lower-voltage feeders are not counted here.
                var feedersInBand = variant.Feeders.Count(n => n.Voltage > 1000 && n.Voltage <= 220000);
                if (feedersInBand == 1)
                {
                    return 1;
                }

                return 1.1;
            }
            // A highest voltage above 220 kV gives 1.1 whatever the feeder count.
            return 1.1;
        }

        /// <summary>
        /// Расчетный коэффициент надежности по ответственности (ПУЭ п.2.5.55)
        /// </summary>
        public static double γ_nг(Variant variant)
        {
            // Uses the same banding as γ_nw with the ice values: 0.9 or 1.2 up to 1 kV, 1 or 1.3
            // above 1 kV up to 220 kV, and 1.3 above that.
            var U = variant.Feeders.Max(n => n.Voltage);
            if (U <= 1000)            
            {
                var feedersInBand = variant.Feeders.Count(n => n.Voltage <= 1000);
                if (feedersInBand == 1)
                {
                    return 0.9;
                }

                return 1.2;
            }
            else if (U > 1000 && U <= 220000)
            {
                var feedersInBand = variant.Feeders.Count(n => n.Voltage > 1000 && n.Voltage <= 220000);
                if (feedersInBand == 1)
                {
                    return 1;
                }

                return 1.3;
            }
            return 1.3;
        }

        /// <summary>
        /// генерация таблицы характеристик подвешиваемых проводников
        /// </summary>
        public static void WriteTableOfWires(Variant variant, LineEnvironment env, OutPDF pdf)
        {
            // Builds a landscape section with one row-label column, one symbol column and one
            // column per conductor. Main-line conductors come first and branch conductors after
            // them.
            var section = pdf.document.AddSection();
            section.PageSetup.Orientation = Orientation.Landscape;

            ///подсчет кол-ва проводников
            int numOfFeedersWires = 0; ///число проводов на фидерах
            // Conductors of all feeders are counted with duplicates, unlike in
            // GetUniqueConductors, so a conductor used on two feeders gets two columns.
            foreach (var feed in variant.Feeders)
            {
                numOfFeedersWires += feed.Conductors.Count;
            }
            int numOfbranches = variant.Branches.Count; ///число проводов на отпайках
            int numOfWires = numOfFeedersWires + numOfbranches; ///общее число проводов

            pdf.WriteHeader("Характеристики подвешиваемых проводников", 2);
            pdf.WriteLn("");
            var PDFTabel = section.AddTable();
            PDFTabel.Borders.Style = BorderStyle.Single;

            PDFTabel.AddColumn(Unit.FromMillimeter(75));
            PDFTabel.AddColumn(Unit.FromMillimeter(20));

            // The per-conductor columns share 269 − 75 − 20 = 174 mm, so with six conductors each
            // is 29 mm wide.
            Unit width = (Unit.FromMillimeter(269) - PDFTabel.Columns[0].Width - PDFTabel.Columns[1].Width) / numOfWires;
            for (int i = 0; i < numOfWires; i++)
            {
                PDFTabel.AddColumn(width);
            }

            // The explicit new Row becomes row 0, the group header. The 25 rows added next make
            // indexes 0–25 available, and 25 is the last index written below.
            var row = new Row();
            PDFTabel.Rows.Add(row);

            for (int i = 0; i < 25; i++)
            {
                PDFTabel.AddRow();
            }    
            
            ///записываем параметры проводников
            PDFTabel.Rows[1].Cells[0].AddParagraph("Марка");
            PDFTabel.Rows[2].Cells[0].AddParagraph("Диаметр с изоляцией, мм");
            PDFTabel.Rows[2].Cells[1].AddParagraph("d");
            PDFTabel.Rows[3].Cells[0].AddParagraph("Масса, кг/км");
            PDFTabel.Rows[3].Cells[1].AddParagraph("m");
            PDFTabel.Rows[4].Cells[0].AddParagraph("Суммарное сечение несущих жил, мм²");
            PDFTabel.Rows[4].Cells[1].AddParagraph("S");
            PDFTabel.Rows[5].Cells[0].AddParagraph("Модуль упругости (ПУЭ, табл.2.5.8), Н/мм²");
            PDFTabel.Rows[5].Cells[1].AddParagraph("E");
            PDFTabel.Rows[6].Cells[0].AddParagraph("Температурный к-т линейного удлиннения (ПУЭ 2.5.84, табл.2.5.8), 1/°C");
            PDFTabel.Rows[6].Cells[1].AddParagraph("α");
            PDFTabel.Rows[7].Cells[0].AddParagraph("Коэффициент лобового сопротивления без гололеда (ПУЭ 2.5.52)");
            PDFTabel.Rows[7].Cells[1].AddParagraph("C").AddFormattedText("x").Subscript = true;
            PDFTabel.Rows[8].Cells[0].AddParagraph("Коэффициент лобового сопротивления для проводов и тросов покрытых гололедом (ПУЭ 2.5.52)");
            PDFTabel.Rows[8].Cells[1].AddParagraph("C").AddFormattedText("xг").Subscript = true;
            // Rows 9, 17 and 22 are left empty as spacers between the groups of parameters.
            PDFTabel.Rows[10].Cells[0].AddParagraph("Допустимые тяжения, кН, и напряжения, Н/мм²:").Format.Font.Bold = true;
            // Entries with subscripts such as T_[max] go through pdf.WriteToCell rather than
            // AddParagraph. Their symbol cells hold tension and stress on two lines, like the
            // value cells below.
            pdf.WriteToCell(PDFTabel.Rows[11].Cells[0], $"При наибольшей нагрузке и низшей температуре");
            pdf.WriteToCell(PDFTabel.Rows[11].Cells[1], $"T_[max]\nσ_[max]");
            pdf.WriteToCell(PDFTabel.Rows[12].Cells[0], $"При среднегодовой температуре (ПУЭ 2.5.83, табл. 2.5.7)");
            pdf.WriteToCell(PDFTabel.Rows[12].Cells[1], $"T_[max_сг]\nσ_[max_сг]");
            pdf.WriteToCell(PDFTabel.Rows[13].Cells[0], $"При среднегодовой температуре, при котором не требуется защита от вибрации (ПУЭ 2.5.85, табл. 2.5.10)");
            pdf.WriteToCell(PDFTabel.Rows[13].Cells[1], $"T_[max_сг_вибр]\nσ_[max_сг_вибр]");
            pdf.WriteToCell(PDFTabel.Rows[14].Cells[0], $"Лимит, заданный проектировщиком");
            pdf.WriteToCell(PDFTabel.Rows[14].Cells[1], $"T_[н]\nσ_[н]");
            pdf.WriteToCell(PDFTabel.Rows[15].Cells[0], $"Итоговое допустимое тяжение в режимах наибольшей нагрузки и низшей температуры,\nmin(T_[max], T_[н])");
            pdf.WriteToCell(PDFTabel.Rows[15].Cells[1], $"T_[p_доп]\nσ_[p_доп]");
            pdf.WriteToCell(PDFTabel.Rows[16].Cells[0], $"Итоговое допустимое тяжение в режиме среднегодовой температуры,\nmin(T_[max_сг], T_[max_сг_вибр], T_[н])");
            pdf.WriteToCell(PDFTabel.Rows[16].Cells[1], $"T_[сг_доп]\nσ_[сг_доп]");

            PDFTabel.Rows[18].Cells[0].AddParagraph("Высота подвески на опоре, м");
            PDFTabel.Rows[18].Cells[1].AddParagraph("h");
            PDFTabel.Rows[19].Cells[0].AddParagraph("Допустимый габарит до земли в населенной местности, м");
            PDFTabel.Rows[19].Cells[1].AddParagraph("Г");
            PDFTabel.Rows[20].Cells[0].AddParagraph("Допустимый габарит до земли в ненаселенной местности, м");
            PDFTabel.Rows[20].Cells[1].AddParagraph("Г");
            PDFTabel.Rows[21].Cells[0].AddParagraph("Пролет ответвления, м");
            PDFTabel.Rows[23].Cells[0].AddParagraph("Требования к арматуре в нормальном режиме работы ВЛ:").Format.Font.Bold = true;
            // The required fitting strengths are labelled with the two env factors. The value
            // cells in rows 24 and 25 apply the same product to each conductor's T_p_доп.
            pdf.WriteToCell(PDFTabel.Rows[24].Cells[0], $"МРН анкерного зажима не менее, кН\nT_[p_доп]∙γ_[м_анк]∙γ_[d_арм] = T_[p_доп]∙{env.γ_м_анк}∙{env.γ_d_арм}");
            pdf.WriteToCell(PDFTabel.Rows[25].Cells[0], $"МРН крюков и штырей (Fx -вдоль оси ВЛ) не менее, кН\nT_[p_доп]∙γ_[м_крюк]∙γ_[d_арм] = T_[p_доп]∙{env.γ_м_крюк}∙{env.γ_d_арм}");

            // Row 0 groups the conductor columns: cell 2 spans all main-line columns, and branch
            // columns get their own group cell only when branches exist.
            PDFTabel.Rows[0].Cells[2].MergeRight = numOfFeedersWires - 1;
            PDFTabel.Rows[0].Cells[2].AddParagraph("Проводники магистрали");
            if (numOfbranches > 0)
            {
                PDFTabel.Rows[0].Cells[numOfFeedersWires + 2].MergeRight = numOfbranches - 1;
                PDFTabel.Rows[0].Cells[numOfFeedersWires + 2].AddParagraph("Ответвления к вводам");
            }
            
            // n is the running conductor index, and its column is n + 2, after the two label
            // columns. It carries on from the feeders into the branches.
            int n = 0;
            foreach (var feeder in variant.Feeders)
            {
                foreach (var wire in feeder.Conductors)
                {
                    PDFTabel.Rows[1].Cells[n + 2].AddParagraph(wire.Name).Format.Font.Bold = true;
                    // Values are converted for display: diameter ×1000 to mm, mass ×1000 to kg/km,
                    // section ×10⁶ to mm², and E ÷10⁶ to N/mm².
                    PDFTabel.Rows[2].Cells[n + 2].AddParagraph((wire.Diam * 1000).ToString());
                    PDFTabel.Rows[3].Cells[n + 2].AddParagraph((wire.Mass * 1000).ToString());
                    PDFTabel.Rows[4].Cells[n + 2].AddParagraph((wire.S * 1000000).ToString());
                    PDFTabel.Rows[5].Cells[n + 2].AddParagraph((wire.E / 1000000).ToString());
                    PDFTabel.Rows[6].Cells[n + 2].AddParagraph(wire.α.ToString());
                    PDFTabel.Rows[7].Cells[n + 2].AddParagraph(wire.Cx.ToString());
                    PDFTabel.Rows[8].Cells[n + 2].AddParagraph(wire.Cxг.ToString());
                    // Tensions are shown in kN and stresses in N/mm² rounded to one decimal, on
                    // two lines: 12 000 N and 171.43 MPa show as 12 and 171.4.
                    PDFTabel.Rows[11].Cells[n + 2].AddParagraph($"{wire.Tmax / 1000}\n{Math.Round(wire.σ_max / 1000000, 1)}");
                    PDFTabel.Rows[12].Cells[n + 2].AddParagraph($"{wire.T_max_сг / 1000}\n{Math.Round(wire.σ_max_сг / 1000000, 1)}");
                    PDFTabel.Rows[13].Cells[n + 2].AddParagraph($"{wire.T_max_сг_вибр / 1000}\n{Math.Round(wire.σ_max_сг_вибр / 1000000, 1)}");
                    PDFTabel.Rows[14].Cells[n + 2].AddParagraph($"{wire.Tн / 1000}\n{Math.Round(wire.σ_н / 1000000, 1)}");
                    PDFTabel.Rows[15].Cells[n + 2].AddParagraph($"{wire.T_p_доп / 1000}\n{Math.Round(wire.σ_p_доп / 1000000, 1)}");
                    PDFTabel.Rows[16].Cells[n + 2].AddParagraph($"{wire.T_сг_доп / 1000}\n{Math.Round(wire.σ_сг_доп / 1000000, 1)}");
                    PDFTabel.Rows[18].Cells[n + 2].AddParagraph(wire.H.ToString());
                    PDFTabel.Rows[19].Cells[n + 2].AddParagraph(wire.Clearance_pop.ToString());
                    PDFTabel.Rows[20].Cells[n + 2].AddParagraph(wire.Clearance_unpop.ToString());
                    PDFTabel.Rows[21].Cells[n + 2].AddParagraph("-");
                    // Minimum strengths are given in kN at one decimal. For example, T_p_доп =
                    // 8000 N with factors 2.5 and 1 gives 8000·2.5·1/1000 = 20 kN.
                    PDFTabel.Rows[24].Cells[n + 2].AddParagraph(Math.Round(wire.T_p_доп * env.γ_м_анк * env.γ_d_арм / 1000, 1).ToString());
                    PDFTabel.Rows[25].Cells[n + 2].AddParagraph(Math.Round(wire.T_p_доп * env.γ_м_крюк * env.γ_d_арм / 1000, 1).ToString());

                    n++;
                }
            }
            foreach (var branch in variant.Branches)
            {
                PDFTabel.Rows[1].Cells[n + 2].AddParagraph(branch.Name).Format.Font.Bold = true;
                PDFTabel.Rows[2].Cells[n + 2].AddParagraph((branch.Diam * 1000).ToString());
                PDFTabel.Rows[3].Cells[n + 2].AddParagraph((branch.Mass * 1000).ToString());
                PDFTabel.Rows[4].Cells[n + 2].AddParagraph((branch.S * 1000000).ToString());
                PDFTabel.Rows[5].Cells[n + 2].AddParagraph((branch.E / 1000000).ToString());
                PDFTabel.Rows[6].Cells[n + 2].AddParagraph(branch.α.ToString());
                PDFTabel.Rows[7].Cells[n + 2].AddParagraph(branch.Cx.ToString());
                PDFTabel.Rows[8].Cells[n + 2].AddParagraph(branch.Cxг.ToString());
                PDFTabel.Rows[11].Cells[n + 2].AddParagraph($"{branch.Tmax / 1000}\n{Math.Round(branch.σ_max / 1000000, 1)}");
                PDFTabel.Rows[12].Cells[n + 2].AddParagraph($"{branch.T_max_сг / 1000}\n{Math.Round(branch.σ_max_сг / 1000000, 1)}");
                PDFTabel.Rows[13].Cells[n + 2].AddParagraph($"{branch.T_max_сг_вибр / 1000}\n{Math.Round(branch.σ_max_сг_вибр / 1000000, 1)}");
                // For branches, the designer-limit row shows only the tension, without a stress
                // line.
                PDFTabel.Rows[14].Cells[n + 2].AddParagraph($"{branch.Tн / 1000}");
                PDFTabel.Rows[15].Cells[n + 2].AddParagraph($"{branch.T_p_доп / 1000}\n{Math.Round(branch.σ_p_доп / 1000000, 1)}");
                PDFTabel.Rows[16].Cells[n + 2].AddParagraph($"{branch.T_сг_доп / 1000}\n{Math.Round(branch.σ_сг_доп / 1000000, 1)}");
                PDFTabel.Rows[18].Cells[n + 2].AddParagraph(branch.H.ToString());
                PDFTabel.Rows[19].Cells[n + 2].AddParagraph("-");
                PDFTabel.Rows[20].Cells[n + 2].AddParagraph("-");
                // Branches show their span in row 21 and dashes in the ground-clearance rows, the
                // reverse of the main-line conductors.
                PDFTabel.Rows[21].Cells[n + 2].AddParagraph(branch.Span.ToString());
                PDFTabel.Rows[24].Cells[n + 2].AddParagraph(Math.Round(branch.T_p_доп * env.γ_м_анк * env.γ_d_арм / 1000, 1).ToString());
                PDFTabel.Rows[25].Cells[n + 2].AddParagraph(Math.Round(branch.T_p_доп * env.γ_м_крюк * env.γ_d_арм / 1000, 1).ToString());

                n++;
            }
        }

        /// <summary>
        /// расчет провода
        /// </summary>
        public static Result CalculateConductor(Conductor conductor, double Lпр, double L, LineEnvironment cc,
            double γ_nw, double γ_nг, List<double> temperatures, OutPDF pdf, bool writeToPDF)
        {
            // f_max is only reported. It is the suspension height minus the required clearance for
            // the climate's terrain type, for example 8 − 6 = 2 m.
            if (writeToPDF)
            {
                var f_max = Math.Round(conductor.H - conductor.GetClearance(cc.typeOfTerrain), 1);
                pdf.WriteHeader(conductor.Name, 2);
                pdf.WriteLn($"f_[max] = h - Г = {conductor.H} - {conductor.GetClearance(cc.typeOfTerrain)} = {f_max} м - Допустимая стрела провеса");
                pdf.WriteLn($"a_[w0] = {conductor.a_w(cc.W0)} - Коэффициент, учитывающий неравномерность ветрового давления по пролету ВЛ (ПУЭ 2.5.52).");
                pdf.WriteLn($"a_[wг] = {conductor.a_w(cc.Wг)} - Коэффициент, учитывающий неравномерность ветрового давления по пролету ВЛ (ПУЭ 2.5.52).");
            }

            // Normative loads per metre are computed for ice, for wind without ice and for wind
            // with ice. Both wind loads are evaluated for the ruling span Lпр, not the actual span
            // L.
            var P_g_n = conductor.Pгн(cc);
            var P_w0_n = conductor.Pw0н(cc, Lпр);
            var P_wg_n = conductor.Pwгн(cc, Lпр);

            if (writeToPDF)
            {
                pdf.WriteHeader("Нормативные нагрузки:", 3);
                pdf.WriteLn($"2) От гололеда (ПУЭ 2.5.53):");
                pdf.WriteLn($"\tP^[н]_[г] = π∙k_[i]∙k_[d]∙b_[э]∙(d + k_[i]∙k_[d]∙b_[э])∙ρ∙g = π∙{cc.k_i}∙{cc.k_d}∙{cc.Bэ}∙({conductor.Diam} + {cc.k_i}∙{cc.k_d}∙{cc.Bэ})∙{cc.ρ}∙{cc.g} = {Math.Round(P_g_n, Precision)} Н/м.");
                pdf.WriteLn($"4) От ветра без гололеда (ПУЭ 2.5.52):");
                pdf.WriteLn($"\tP^[н]_[w0] = a_[w0]∙k_[l]∙k_[w]∙C_[x]∙W_[0]∙d∙sin²φ = {conductor.a_w(cc.W0)}∙{conductor.k_l(Lпр)}∙{cc.k_w}∙{conductor.Cx}∙{cc.W0}∙{conductor.Diam}∙sin²(π/2) = {Math.Round(P_w0_n, Precision)} Н/м.");
                pdf.WriteLn($"5) От ветра при гололеде (ПУЭ 2.5.52):");
                pdf.WriteLn($"\tP^[н]_[wг] = a_[wг]∙k_[l]∙k_[w]∙C_[xг]∙W_[г]∙(d + 2∙k_[i]∙k_[d]∙b_[у])∙sin²φ = {conductor.a_w(cc.Wг)}∙{conductor.k_l(Lпр)}∙{cc.k_w}∙{conductor.Cxг}∙{cc.Wг}∙({conductor.Diam} + 2∙{cc.k_i}∙{cc.k_d}∙{cc.Bу})∙sin²(π/2) = {Math.Round(P_wg_n, Precision)} Н/м.");
            }

            // Design loads: P_1 is the own weight, P_g the ice with its factors, and P3 their sum.
            // P6 and P7 combine the horizontal wind with the vertical load as vector sums, so P_1
            // = 3 N/m and P_w0 = 4 N/m give P6 = 5 N/m.
            var P_1 = conductor.Mass * cc.g;
            var P_g = P_g_n * γ_nг * cc.γ_pг * cc.γ_fг * cc.γ_d;
            var P3 = P_1 + P_g;
            var P_w0 = P_w0_n * γ_nw * cc.γ_pw * cc.γ_fw;
            var P_wg = P_wg_n * γ_nw * cc.γ_pw * cc.γ_fw;
            var P6 = Math.Sqrt(Math.Pow(P_1, 2) + Math.Pow(P_w0, 2));
            var P7 = Math.Sqrt(Math.Pow(P3, 2) + Math.Pow(P_wg, 2));

            if (writeToPDF)
            {
                pdf.WriteHeader("Расчетные нагрузки:", 3);
                pdf.WriteLn("1) От собственного веса:");
                pdf.WriteLn($"\tP_[1] = m∙g = {conductor.Mass}∙{cc.g} = {Math.Round(P_1, Precision)} Н/м.");
                pdf.WriteLn("2) Расчетная линейная гололедная нагрузка (ПУЭ 2.5.55):");
                pdf.WriteLn($"\tP_[г] = P^[н]_[г]∙γ_[nг]∙γ_[pг]∙γ_[fг]∙γ_[d] = {Math.Round(P_g_n, Precision)}∙{γ_nг}∙{cc.γ_pг}∙{cc.γ_fг}∙{cc.γ_d} = {Math.Round(P_g, Precision)} Н/м.");
                pdf.WriteLn("3) От веса провода/кабеля, покрытого гололедом:");
                pdf.WriteLn($"\tP_[3] = P_[1]+P_[г] = {Math.Round(P_1, Precision)}+{Math.Round(P_g, Precision)} = {Math.Round(P3, Precision)} Н/м.");
                pdf.WriteLn($"4) Расчетная ветровая нагрузка без гололеда (ПУЭ 2.5.54):");
                pdf.WriteLn($"\tP_[w0] = P^[н]_[w0]∙γ_[nw]∙γ_[pw]∙γ_[fw] = {Math.Round(P_w0_n, Precision)}∙{γ_nw}∙{cc.γ_pw}∙{cc.γ_fw} = {Math.Round(P_w0, Precision)} Н/м.");
                pdf.WriteLn($"5) Расчетная ветровая нагрузка при гололеде(ПУЭ 2.5.54):");
                pdf.WriteLn($"\tP_[wг] = P_[wгн]∙γ_[nw]∙γ_[pw]∙γ_[fw] = {Math.Round(P_wg_n, Precision)}∙{γ_nw}∙{cc.γ_pw}∙{cc.γ_fw} = {Math.Round(P_wg, Precision)} Н/м.");
                pdf.WriteLn($"6) От веса провода и давления ветра на провод, свободный от гололеда:");
                pdf.WriteLn($"\tP_[6] = √(P_[1]^[2]+P_[w0]^[2]) = √({Math.Round(P_1, Precision)}^[2]+{Math.Round(P_w0, Precision)}^[2]) = {Math.Round(P6, Precision)} Н/м.");
                pdf.WriteLn($"7) От веса провода с гололедом и давления ветра на него:");
                pdf.WriteLn($"\tP_[7] = √(P_[3]^[2]+P_[wг]^[2]) = √({Math.Round(P3, Precision)}^[2]+{Math.Round(P_wg, Precision)}^[2]) = {Math.Round(P7, Precision)} Н/м.");
            }

            // Specific loads are the loads divided by the section S, in N/m per m². The report
            // divides them by 10⁶ to show N/(m∙mm²): P_1 = 5 N/m and S = 50·10⁻⁶ m² give gamma1 =
            // 10⁵, shown as 0.1.
            var gamma1 = P_1 / conductor.S;
            var gamma_g = P_g / conductor.S;
            var gamma3 = P3 / conductor.S;
            var gammaW0 = P_w0 / conductor.S;
            var gammaWG = P_wg / conductor.S;
            var gamma6 = P6 / conductor.S;
            var gamma7 = P7 / conductor.S;

            if (writeToPDF)
            {
                pdf.WriteHeader("Удельные нагрузки:", 3);
                pdf.WriteLn($"1) γ_[1] = P_[1]/S = {Math.Round(P_1, Precision)}/{conductor.S * 1000000} = {Math.Round(gamma1 / 1000000, Precision)} Н/(м∙мм^[2])");
                pdf.WriteLn($"2) γ_[г] = P_[г]/S = {Math.Round(P_g, Precision)}/{conductor.S * 1000000} = {Math.Round(gamma_g / 1000000, Precision)} Н/(м∙мм^[2])");
                pdf.WriteLn($"3) γ_[3] = P_[3]/S = {Math.Round(P3, Precision)}/{conductor.S * 1000000} = {Math.Round(gamma3 / 1000000, Precision)} Н/(м∙мм^[2])");
                pdf.WriteLn($"4) γ_[w0] = P_[w0]/S = {Math.Round(P_w0, Precision)}/{conductor.S * 1000000} = {Math.Round(gammaW0 / 1000000, Precision)} Н/(м∙мм^[2])");
                pdf.WriteLn($"5) γ_[wг] = P_[wг]/S = {Math.Round(P_wg, Precision)}/{conductor.S * 1000000} = {Math.Round(gammaWG / 1000000, Precision)} Н/(м∙мм^[2])");
                pdf.WriteLn($"6) γ_[6] = P_[6]/S = {Math.Round(P6, Precision)}/{conductor.S * 1000000} = {Math.Round(gamma6 / 1000000, Precision)} Н/(м∙мм^[2])");
                pdf.WriteLn($"7) γ_[7] = P_[7]/S = {Math.Round(P7, Precision)}/{conductor.S * 1000000} = {Math.Round(gamma7 / 1000000, Precision)} Н/(м∙мм^[2])");
            }

            double tPmax; ///температура шестого или седьмого режима в зависимости от того какой из них расчетный
            double gammaMax;
            // The highest-load state is whichever of state 6 (wind without ice, at tw0) and state
            // 7 (wind on ice, at tг) has the larger specific load. On equal loads, state 7 is
            // taken.
            if (gamma6 > gamma7) ///определяет какой режим в любом случае будет исходным 6 или 7
            {
                if (writeToPDF)
                {
                    pdf.WriteHeader("Определим какой из режимов 6 или 7 будет режимом наибольшей нагрузки:", 3);
                }
                tPmax = cc.tw0;
                gammaMax = gamma6;
                if (writeToPDF)
                {
                    pdf.WriteLn($"γ_[6] > γ_[7]");
                    pdf.WriteLn($"t_[pmax] = t_[w0] = {cc.tw0} °C");
                    pdf.WriteLn($"γ_[pmax] = γ_[6] = {Math.Round(gamma6 / 1000000, Precision)} Н/(м∙мм^[2])");
                }
            }
            else
            {
                if (writeToPDF)
                {
                    pdf.WriteHeader("Определим какой из режимов 6 или 7 будет режимом наибольшей нагрузки:", 3);
                }
                tPmax = cc.tг;
                gammaMax = gamma7;
                if (writeToPDF)
                {
                    pdf.WriteLn($"γ_[7] > γ_[6]");
                    pdf.WriteLn($"t_[pmax] = t_[г] = {cc.tг} °C");
                    pdf.WriteLn($"γ_[pmax] = γ_[7] = {Math.Round(gamma7 / 1000000, Precision)} Н/(м∙мм^[2])");
                }
            }

            if (writeToPDF)
            {
                pdf.WriteHeader("Допустимое тяжение в режимах наибольшей нагрузки и низшей температуры:", 3);
                pdf.WriteLn($"T_[p_доп] = min(T_[max], T_[н]) = min({conductor.Tmax}, {conductor.Tн}) = {conductor.T_p_доп} Н.");
                pdf.WriteLn($"σ_[p_доп] = T_[p_доп]/S = {conductor.T_p_доп}/{conductor.S * 1000000} = {Math.Round(conductor.σ_p_доп / 1000000, Precision)} Н/мм^[2].");
                pdf.WriteHeader("Допустимое тяжение в режиме среднегодовой температуры", 3);
                pdf.WriteLn($"T_[сг_доп] = min(T_[max_сг_вибр], T_[max_сг], T_[н]) = min({conductor.T_max_сг_вибр}, {conductor.T_max_сг}, {conductor.Tн}) = {conductor.T_сг_доп} Н.");
                pdf.WriteLn($"σ_[сг_доп] = T_[сг_доп]/S = {conductor.T_сг_доп}/{conductor.S * 1000000} = {Math.Round(conductor.σ_сг_доп / 1000000, Precision)} Н/мм^[2].");
            }

            string nameOfInitMode = string.Empty;
            ///Расчетный режим для условий, связанных с вибрацией - среднегодовая температура
            ///Проводим нормативные уравнения для расчетных условий по ПУЭ 2.5.71
            Conductor.Mode = Conductor.InitialMode.unknown;

            // Conductor.Mode is static and shared by every conductor, and it was just reset to
            // unknown, so no mode from an earlier call carries over. FindRoot is given a known
            // state (span, temperature, specific load, stress) plus a target temperature and
            // specific load. The first try uses tmin at σ_p_доп as the known state.
            var sigma_сг_2 = conductor.FindRoot(Lпр, cc.tmin, gamma1, conductor.σ_p_доп, cc.tсг, gamma1); ///Расчетный режим с низкой температурой
            var sigmap_2 = conductor.FindRoot(Lпр, cc.tmin, gamma1, conductor.σ_p_доп, tPmax, gammaMax); ///Расчетный режим с низкой температурой

            if (writeToPDF)
            {
                pdf.WriteHeader("Выбор исходного режима", 3);
                pdf.WriteLn("Условия для выбора:");
                pdf.WriteLn($"σ_[сг] ≤ σ_[сг_доп];\tσ_[сг] ≤ {Math.Round(conductor.σ_сг_доп / 1000000, Precision)} Н/мм^[2]");
                pdf.WriteLn($"σ_[pmax] ≤ σ_[p_доп];\tσ_[pmax] ≤ {Math.Round(conductor.σ_p_доп / 1000000, Precision)} Н/мм^[2]");
                pdf.WriteLn("\nПредполагаем режим низшей температуры в качестве исходного:");
                pdf.WriteLn($"t_[0] = t_[min] = {cc.tmin} °C");
                pdf.WriteLn($"σ_[0] = σ_[p_доп] = {Math.Round(conductor.σ_p_доп / 1000000, Precision)} Н/мм^[2]");
                pdf.WriteLn($"γ_[0] = γ_[1] = {Math.Round(gamma1 / 1000000, Precision)} Н/(м∙мм^[2])");
                pdf.WriteLn("Из уравнения состояния провода находим σ_[сг]:");
                pdf.WriteLn($"t = t_[сг] = {cc.tсг} °C");
                pdf.WriteLn($"γ = γ_[1] = {Math.Round(gamma1 / 1000000, Precision)} Н/(м∙мм^[2])");
                pdf.WriteLn($"σ_[сг] = {Math.Round(sigma_сг_2 / 1000000, Precision)} Н/мм^[2]");
                pdf.WriteLn("Из уравнения состояния провода находим σ_[pmax]:");
                pdf.WriteLn($"t = t_[pmax] = {tPmax} °C");
                pdf.WriteLn($"γ = γ_[pmax] = {Math.Round(gammaMax / 1000000, Precision)} Н/(м∙мм^[2])");
                pdf.WriteLn($"σ_[pmax] = {Math.Round(sigmap_2 / 1000000, Precision)} Н/мм^[2]");
            }

            ///Расчетный режим с низкой температурой - условия работы аппаратов продолжительного включения
            if (sigma_сг_2 <= conductor.σ_сг_доп && sigmap_2 <= conductor.σ_p_доп && sigma_сг_2 != 0 && sigmap_2 != 0)
            {
                // tmin is accepted when the resulting mean-temperature stress stays within
                // σ_сг_доп and the highest-load stress stays within σ_p_доп. A zero returned by
                // FindRoot counts as failing the check.
                Conductor.Mode = Conductor.InitialMode.tminMode;
                if (writeToPDF)
                {
                    pdf.WriteLn($"Условие выполняется. Исходный режим - режим низшей температуры");
                }
            }
            else
            {
                // The second try uses the highest-load state at σ_p_доп as the known state and
                // checks the stresses at tсг and tmin.
                var sigma_сг_3 = conductor.FindRoot(Lпр, tPmax, gammaMax, conductor.σ_p_доп, cc.tсг, gamma1); ///Расчетный режим с высоким тяжением
                var sigma_p_3 = conductor.FindRoot(Lпр, tPmax, gammaMax, conductor.σ_p_доп, cc.tmin, gamma1); ///Расчетный режим с высоким тяжением

                if (writeToPDF)
                {
                    pdf.WriteLn($"Условие не выполняется.");
                    pdf.WriteLn($"\nПредполагаем режим наибольшей нагрузки в качестве исходного:");
                    pdf.WriteLn($"t_[0] = t_[pmax] = {tPmax} °C");
                    pdf.WriteLn($"σ_[0] = σ_[p_доп] = {Math.Round(conductor.σ_p_доп / 1000000, Precision)} Н/мм^[2]");
                    pdf.WriteLn($"γ_[0] = γ_[pmax] = {Math.Round(gammaMax / 1000000, Precision)} Н/(м∙мм^[2])");
                    pdf.WriteLn("Из уравнения состояния провода находим σ_[сг]:");
                    pdf.WriteLn($"t = t_[сг] = {cc.tсг} °C");
                    pdf.WriteLn($"γ = γ_[1] = {Math.Round(gamma1 / 1000000, Precision)} Н/(м∙мм^[2])");
                    pdf.WriteLn($"σ_[сг] = {Math.Round(sigma_сг_3 / 1000000, Precision)} Н/мм^[2]");
                    pdf.WriteLn("Из уравнения состояния провода находим σ_[tmin]:");
                    pdf.WriteLn($"t = t_[min] = {cc.tmin} °C");
                    pdf.WriteLn($"γ = γ_[1] = {Math.Round(gamma1 / 1000000, Precision)} Н/(м∙мм^[2])");
                    pdf.WriteLn($"σ_[tmin] = {Math.Round(sigma_p_3 / 1000000, Precision)} Н/мм^[2]");
                }

                ///Расчетный режим с высоким тяжением – условия работы токоведущей арматуры в режиме наибольших ветровых нагрузок
                if (sigma_сг_3 <= conductor.σ_сг_доп && sigma_p_3 <= conductor.σ_p_доп && sigma_сг_3 != 0 && sigma_p_3 != 0)
                {
                    // The highest-load state is accepted under the same limits as the first try,
                    // now applied to the mean-temperature and tmin stresses.
                    Conductor.Mode = Conductor.InitialMode.pmaxMode;
                    if (writeToPDF)
                    {
                        pdf.WriteLn($"Условие выполняется. Исходный режим - режим наибольшей нагрузки");
                    }
                }
                else
                {
                    // The third try uses tсг at its own limit σ_сг_доп as the known state. The
                    // highest-load and tmin stresses must then both stay within σ_p_доп.
                    var sigma_pmax_4 = conductor.FindRoot(Lпр, cc.tсг, gamma1, conductor.σ_сг_доп, tPmax, gammaMax); ///Расчетный частный режим с напряжением сгаб
                    var sigma_p_4 = conductor.FindRoot(Lпр, cc.tсг, gamma1, conductor.σ_сг_доп, cc.tmin, gamma1); ///Расчетный режим с низкой температурой

                    if (writeToPDF)
                    {
                        pdf.WriteLn($"Условие не выполняется.");
                        pdf.WriteLn($"\nПредполагаем режим среднегодовой тепмпературы в качестве исходного:");
                        pdf.WriteLn($"t_[0] = t_[сг] = {cc.tсг} °C");
                        pdf.WriteLn($"σ_[0] = σ_[сг_доп] = {Math.Round(conductor.σ_сг_доп / 1000000, Precision)} Н/мм^[2]");
                        pdf.WriteLn($"γ_[0] = γ_[1] = {Math.Round(gamma1 / 1000000, Precision)} Н/(м∙мм^[2])");
                        pdf.WriteLn("Из уравнения состояния провода находим σ_[pmax]:");
                        pdf.WriteLn($"t = t_[pmax] = {tPmax} °C");
                        pdf.WriteLn($"γ = γ_[pmax] = {Math.Round(gammaMax / 1000000, Precision)} Н/(м∙мм^[2])");
                        pdf.WriteLn($"σ_[pmax] = {Math.Round(sigma_pmax_4 / 1000000, Precision)} Н/мм^[2]");
                        pdf.WriteLn("Из уравнения состояния провода находим σ_[tmin]:");
                        pdf.WriteLn($"t = t_[min] = {cc.tmin} °C");
                        pdf.WriteLn($"γ = γ_[1] = {Math.Round(gamma1 / 1000000, Precision)} Н/(м∙мм^[2])");
                        pdf.WriteLn($"σ_[tmin] = {Math.Round(sigma_p_4 / 1000000, Precision)} Н/мм^[2]");
                    }

                    ///Расчетный частный режим с напряжением сгаб – условия работы токоведущей арматуры с учетом коррозионного износа (ρ = 0)
                    if (sigma_pmax_4 <= conductor.σ_p_доп && sigma_p_4 <= conductor.σ_p_доп && sigma_pmax_4 != 0 && sigma_p_4 != 0)
                    {
                        // If this check also fails, Mode stays unknown and the switch below
                        // throws. An exception here stops the whole calculation, including the
                        // stepping searches that call this method.
                        Conductor.Mode = Conductor.InitialMode.aatMode;
                        if (writeToPDF)
                        {
                            pdf.WriteLn($"Условие выполняется. Исходный режим - режим среднегодовой тепмпературы");
                        }
                    }
                }
            }

            double tBase; ///выбор тяжения для каждого из исходных уравнений состояния
            double gammaBase;
            double sigmaBase;
            // The chosen mode fixes the known state used for every later FindRoot call, and the
            // short name passed to Result. CalculateSagsTable prints that name in its mode column.
            switch (Conductor.Mode)
            {
                case Conductor.InitialMode.tminMode:
                    tBase = cc.tmin;
                    gammaBase = gamma1;
                    sigmaBase = conductor.σ_p_доп;
                    nameOfInitMode = "tmin";
                    break;
                case Conductor.InitialMode.pmaxMode:
                    tBase = tPmax;
                    gammaBase = gammaMax;
                    sigmaBase = conductor.σ_p_доп;
                    nameOfInitMode = "Pmax";
                    break;
                case Conductor.InitialMode.aatMode:
                    tBase = cc.tсг;
                    gammaBase = gamma1;
                    sigmaBase = conductor.σ_сг_доп;
                    nameOfInitMode = "tсг";
                    break;
                default:
                    throw new Exception("Не удалось определить исходный режим");
            }

            // Both Lпр and L are passed to Result. The states below use Lпр in the state equation
            // and L for the sags.
            var result = new Result(nameOfInitMode, L, Lпр);

            ///в результат записываем различные режимы работы провода
            result.States_pue = new List<State>
                {
                    new State("ВГ (Pmax)", tPmax, gammaMax),
                    new State("В", cc.tw0, gamma6),
                    new State("(-5)Г", cc.tг, gamma3),
                    new State("tmin", cc.tmin, gamma1),
                    new State("tсг", cc.tсг, gamma1),
                    new State("tmax", cc.tmax, gamma1),
                    new State("t+15", 15, gamma1),
                };

            // For every standard state, the stress comes from the known state, the tension is σ·S
            // and the sag is γ·L²/(8σ). For example, γ = 10⁵ N/m³, L = 50 m and σ = 40 MPa give
            // 2.5·10⁸ / 3.2·10⁸ ≈ 0.78 m.
            foreach (var state in result.States_pue)
            {
                state.σ = conductor.FindRoot(Lпр, tBase, gammaBase, sigmaBase, state.t, state.γ);
                state.T = state.σ * conductor.S;
                state.f = (state.γ * Math.Pow(L, 2)) / (8 * state.σ);
            }

            ///составляем уравнения состояния для указанных температур
            result.States_mounting = new List<State>();
            // Installation states carry only the conductor's own weight, gamma1, and are named by
            // the temperature as text. An empty list leaves States_mounting empty.
            foreach (var t in temperatures)
            {
                result.States_mounting.Add(new State(t.ToString(), t, gamma1));
            }

            ///находим натяжения для отдельных уравнений состояния
            foreach (var state in result.States_mounting)
            {
                state.σ = conductor.FindRoot(Lпр, tBase, gammaBase, sigmaBase, state.t, state.γ);
                state.T = state.σ * conductor.S;
                state.f = (state.γ * Math.Pow(L, 2)) / (8 * state.σ);
            }

            if (writeToPDF)
            {
                pdf.WriteHeader("Систематический расчет", 3);
                pdf.WriteLn($"Из уравнения состояния находим характеристики {conductor.Name} в нормальном режиме для сочетаний климатических условий по ПУЭ 2.5.71:");

                // The state table is added to the document's last section. It has six columns of
                // default width, one header row and one row per standard state.
                var PDFTabel = pdf.document.LastSection.AddTable();
                PDFTabel.Borders.Style = BorderStyle.Single;
                PDFTabel.Rows.Height = Unit.FromMillimeter(6);

                var colQty = 6;
                for (int i = 0; i < colQty; i++)
                {
                    PDFTabel.AddColumn();
                }

                for (int i = 0; i < result.States_pue.Count + 1; i++)
                {
                    PDFTabel.AddRow();
                }

                PDFTabel.Rows[0].Cells[0].AddParagraph("Сочетание климатических условий");
                PDFTabel.Rows[0].Cells[1].AddParagraph("t, °C");
                PDFTabel.Rows[0].Cells[2].AddParagraph("γ, Н/(м∙мм²)");
                PDFTabel.Rows[0].Cells[3].AddParagraph("σ, Н/мм²");
                PDFTabel.Rows[0].Cells[4].AddParagraph("T, Н");
                PDFTabel.Rows[0].Cells[5].AddParagraph("f, м");

                int rowIndex = 1;
                foreach (var state in result.States_pue)
                {
                    PDFTabel.Rows[rowIndex].Cells[0].AddParagraph(state.ModeName);
                    PDFTabel.Rows[rowIndex].Cells[1].AddParagraph(state.t.ToString());
                    PDFTabel.Rows[rowIndex].Cells[2].AddParagraph(Math.Round(state.γ / 1000000, Precision).ToString());
                    PDFTabel.Rows[rowIndex].Cells[3].AddParagraph(Math.Round(state.σ / 1000000, Precision).ToString());
                    PDFTabel.Rows[rowIndex].Cells[4].AddParagraph(Math.Round(state.T, Precision).ToString());
                    PDFTabel.Rows[rowIndex].Cells[5].AddParagraph(Math.Round(state.f, Precision).ToString());
                    rowIndex++;
                }
            }
            return result;
        }
        
        /// <summary>
        /// метод для табличного расчета тяжений при нормативных параметрах климата
        /// </summary>
        public static Result GetTensions(Branch branch, LineEnvironment env, OutPDF pdf, bool writeToPDF)
        {
            // Branch conductors are calculated with their own span as both the ruling and the
            // actual span, with both responsibility factors fixed at 1 and no installation
            // temperatures.
            return CalculateConductor(branch, branch.Span, branch.Span, env, 1, 1, new List<double>(), pdf, writeToPDF);
        }

        /// <summary>
        /// метод для создания в PDF таблицы тяжений и стрел провеса
        /// </summary>
        private static Table CreatePDFTable(LineEnvironment climat, int colsQty, int rowsQty, List<double> temperatures, bool writeSags, OutPDF pdf)
        {
            // The table goes into the last section, which CalculateSagsTable has just added for
            // the current conductor.
            var resultTable = pdf.document.LastSection.AddTable();

            resultTable.Borders.Style = BorderStyle.Single;
            Column column0 = resultTable.AddColumn(Unit.FromMillimeter(15));
            Column column1 = resultTable.AddColumn(Unit.FromMillimeter(15));
            // The span and mode columns are 15 mm each, and the rest share the remaining width.
            // With 23 columns that is (269 − 30)/21 ≈ 11.38 mm each.
            Unit rest = (Unit.FromMillimeter(269) - column0.Width - column1.Width) / (colsQty - 2);
            for (int i = 2; i < colsQty; i++)
            {
                resultTable.AddColumn(rest);
            }

            for (int i = 0; i < rowsQty; i++)
            {
                resultTable.AddRow();
            }

            resultTable.Rows[0].Height = Unit.FromMillimeter(6);
            // Header layout: cell 0 spans both header rows, cells 1–7 of row 0 share the tension
            // caption, and cells 8 to the last share the caption of the temperature part. With 23
            // columns, MergeRight = 14 covers cells 8–22.
            resultTable.Rows[0].Cells[0].MergeDown = 1;
            resultTable.Rows[0].Cells[0].AddParagraph("Пролет, м");
            resultTable.Rows[0].Cells[1].MergeRight = 6;
            resultTable.Rows[0].Cells[1].AddParagraph("Тяжение проводника, Н").Format.Alignment = ParagraphAlignment.Center;
            resultTable.Rows[0].Cells[8].MergeRight = colsQty - 9;
            
            if (writeSags)
            {
                resultTable.Rows[0].Cells[8].AddParagraph("Стрелы провеса, м, при температуре, °C").Format.Alignment = ParagraphAlignment.Center;
            }
            else
            {
                resultTable.Rows[0].Cells[8].AddParagraph("Тяжение проводника, Н, при температуре, °C").Format.Alignment = ParagraphAlignment.Center;
            }

            resultTable.Rows[1].Cells[1].AddParagraph("Режим");
            resultTable.Rows[1].Cells[2].AddParagraph("ВГ");
            resultTable.Rows[1].Cells[3].AddParagraph("В");
            resultTable.Rows[1].Cells[4].AddParagraph($"{climat.tг}Г");
            // The format +#;-#;0 writes positives with a plus, negatives with a minus and zero as
            // 0. So tmin = −40 shows "-40" and tmax = 40 shows "+40".
            resultTable.Rows[1].Cells[5].AddParagraph($"tmin\n{climat.tmin:+#;-#;0}");
            resultTable.Rows[1].Cells[6].AddParagraph($"tсг\n{climat.tсг:+#;-#;0}");
            resultTable.Rows[1].Cells[7].AddParagraph($"tmax\n{climat.tmax:+#;-#;0}");
            // Cell 8 heads the tmin column with the bare value, without the sign format.
            resultTable.Rows[1].Cells[8].AddParagraph($"{climat.tmin}");

            // Temperature k heads cell k + 9, where CalculateSagsTable writes mounting state k.
            // The last two cells head the tmax and ice columns.
            for (int i = 0; i < temperatures.Count(); i++)
            {
                resultTable.Rows[1].Cells[i + 9].AddParagraph($"{temperatures[i]:+#;-#;0}");
            }

            resultTable.Rows[1].Cells[temperatures.Count() + 9].AddParagraph($"{climat.tmax:+#;-#;0}");
            resultTable.Rows[1].Cells[temperatures.Count() + 10].AddParagraph($"{climat.tг:+#;-#;0}Г");

            return resultTable;
        }

        /// <summary>
        /// этод метод для отбора неповторяющихся имен, для того чтобы одни и те же провода 
        /// из разных фидеров не рассчитывались несколько раз одинаково
        /// </summary>
        private static List<Conductor> GetUniqueConductors(Variant variant)
        {
            // Keeps the first conductor of each Name, Tн and H combination, in feeder order. The
            // same name at a different height, or with a different Tн, stays as a separate entry.
            var result = new List<Conductor>();
            
            foreach (var feeder in variant.Feeders)
            {
                foreach (var Cond in feeder.Conductors) //итерация по всем нужным проводникам
                {
                    ///если находим одинаковые в result строки (уже найденные проводники), то не добавляем в result
                    var equalSeekers = result.Where(n => n.Name == Cond.Name && n.Tн == Cond.Tн && n.H == Cond.H);
                    // Each candidate is checked against the whole list built so far, and it is
                    // added only when no earlier entry matches all three fields.
                    var count = equalSeekers.Count();

                    if (count == 0)
                    {
                        result.Add(Cond);
                    }
                }
            }
            return result;
        }
    }
}

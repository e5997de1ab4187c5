/*
 * Shows a bill of materials as a read-only grid and exports it to a drawing through the CAD
 * facade, to an ODT document or to an XLSX workbook. On load, and again on every change to the
 * start-number box, PopulateDataGridView renumbers the bill from that number and rebuilds all
 * rows. Each section becomes a gray header row followed by its parts, then by each subsection's
 * header and parts. The exports are handed the bill itself, not the grid, so the grid serves only
 * as a preview and as the emptiness check before exporting. One bold font is created on first use,
 * reused across rebuilds and disposed with the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using QuaraVel.Core.Entities;
using QuaraVel.Application.Resources;

namespace LorroRio.Views
{
    /// <summary>
    /// Defines the <see cref="Form2_Specification" />
    /// </summary>
    public class Form2_Specification : Form
    {
        /// <summary>
        /// Defines the headerName
        /// </summary>
        private string headerName = string.Empty;
        /// <summary>
        /// Set once in the constructor and read by every rebuild and export; it carries the
        /// numbering applied by the most recent PopulateDataGridView.
        /// </summary>
        private readonly BillOfMaterials bom;
        private readonly ICadFacade cadFacade;
        // One bold font for the section rows of every rebuild, disposed with the form.
        private Font boldFont;

        /// <summary>
        /// Designer-managed controls; the nine column fields below are added to the grid in this
        /// order, which is the cell order PopulateDataGridView fills.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DataGridView dataGridView1;
        private SplitContainer splitContainer1;
        private Button btn_Export_odt;
        private MaskedTextBox maskedTextBox1;
        private Label label1;
        private Button btn_Close;
        private SaveFileDialog saveFileDialog1;
        private Button btn_ExportToDWG;
        private Button btn_Export_xlsx;
        private Label label2;
        private DataGridViewTextBoxColumn position;
        private DataGridViewTextBoxColumn name;
        private DataGridViewTextBoxColumn type;
        private DataGridViewTextBoxColumn code;
        private DataGridViewTextBoxColumn manufacturer;
        private DataGridViewTextBoxColumn unit;
        private DataGridViewTextBoxColumn amount;
        private DataGridViewTextBoxColumn weight;
        private DataGridViewTextBoxColumn note;
        private Button btn_Export_xlsx_prices;

        /// <summary>
        /// Initializes a new instance of the <see cref="Form2_Specification"/> class.
        /// </summary>
        /// <param name="bom">The bom<see cref="BillOfMaterials"/></param>
        public Form2_Specification(BillOfMaterials bom, ICadFacade cadFacade)
        {
            this.InitializeComponent();
            // Columns are looked up by the Name strings set in InitializeComponent; if a name
            // there changes, this indexer returns null and the constructor throws.
            this.dataGridView1.Columns["position"].HeaderText = Res_Strings.sp_position;
            this.dataGridView1.Columns["name"].HeaderText = Res_Strings.sp_name;
            this.dataGridView1.Columns["type"].HeaderText = Res_Strings.sp_type;
            this.dataGridView1.Columns["code"].HeaderText = Res_Strings.sp_code;
            this.dataGridView1.Columns["manufacturer"].HeaderText = Res_Strings.sp_manufacturer;
            this.dataGridView1.Columns["unit"].HeaderText = Res_Strings.sp_unit;
            this.dataGridView1.Columns["amount"].HeaderText = Res_Strings.sp_quantity;
            this.dataGridView1.Columns["weight"].HeaderText = Res_Strings.sp_weight;
            this.dataGridView1.Columns["note"].HeaderText = Res_Strings.sp_note;
            // Stored after InitializeComponent but before Load fires, which is the first reader of
            // the bill.
            this.bom = bom;
            this.cadFacade = cadFacade;
        }

        /// <summary>
        /// The Form2_Specification_Load
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void Form2_Specification_Load(object sender, EventArgs e)
        {
            // The first fill of the grid happens here rather than in the constructor, once the
            // form is about to be shown.
            this.PopulateDataGridView();
        }

        /// <summary>
        /// The PopulateDataGridView
        /// </summary>
        private void PopulateDataGridView()
        {
            this.dataGridView1.Rows.Clear();
            this.dataGridView1.RowsDefaultCellStyle.WrapMode = DataGridViewTriState.True;
            // An empty box falls back to "1", so numbering starts at 1 by default; any other text
            // that is not an integer makes Convert.ToInt32 throw a FormatException.
            string text = this.maskedTextBox1.Text != string.Empty ? this.maskedTextBox1.Text : "1";
            int beginNumber = Convert.ToInt32(text);
            // Must run before the loop, because the position cells read section.Number and each
            // part's dictionary value, which this call sets; typing 5 gives Numerate(5) before any
            // row is built.
            this.bom.Numerate(beginNumber);
            // Sections are shown in ascending Order, and only two levels are walked: top sections
            // and their direct subsections.
            foreach (Section section in this.bom.Headers.OrderBy(n => n.Order))
            {
                DataGridViewRow dataGridViewRow = new DataGridViewRow();
                dataGridViewRow.CreateCells(this.dataGridView1);
                dataGridViewRow.DefaultCellStyle.BackColor = Color.LightGray;
                dataGridViewRow.DefaultCellStyle.ForeColor = Color.Black;
                dataGridViewRow.Cells[0].Value = section.Number;
                dataGridViewRow.Cells[1].Value = section.Name;
                // Only top-level section names are bold; the font is derived from the form's font
                // on the first rebuild and reused afterwards.
                dataGridViewRow.Cells[1].Style.Font = this.boldFont ?? (this.boldFont = new Font(this.Font, FontStyle.Bold));
                this.dataGridView1.Rows.Add(dataGridViewRow);
                // Parts are sorted by ID_element, and the dictionary value of each part is its
                // position string.
                foreach (KeyValuePair<Part, string> keyValuePair in section.Parts.OrderBy(n => n.Key.ID_element))
                {
                    // Values follow the column order position, name, type, code, manufacturer,
                    // unit, amount, weight and note; ID_element fills the type column.
                    this.dataGridView1.Rows.Add(new object[]
                    {
                        keyValuePair.Value,
                        keyValuePair.Key.LongName,
                        keyValuePair.Key.ID_element,
                        keyValuePair.Key.Code,
                        keyValuePair.Key.Supplier,
                        keyValuePair.Key.Unit,
                        keyValuePair.Key.QuantityToString,
                        keyValuePair.Key.WeightToString,
                        keyValuePair.Key.Comment
                    });
                }
                // Subsection rows get the same gray style as section rows but keep the regular
                // font, so the two levels are told apart by weight.
                foreach (Section subsection in section.Headers.OrderBy(n => n.Order))
                {
                    DataGridViewRow subsectionRow = new DataGridViewRow();
                    subsectionRow.CreateCells(this.dataGridView1);
                    subsectionRow.DefaultCellStyle.BackColor = Color.LightGray;
                    subsectionRow.DefaultCellStyle.ForeColor = Color.Black;
                    subsectionRow.Cells[0].Value = subsection.Number;
                    subsectionRow.Cells[1].Value = subsection.Name;
                    this.dataGridView1.Rows.Add(subsectionRow);
                    foreach (KeyValuePair<Part, string> keyValuePair in subsection.Parts.OrderBy(n => n.Key.ID_element))
                    {
                        this.dataGridView1.Rows.Add(new object[]
                        {
                            keyValuePair.Value,
                            keyValuePair.Key.LongName,
                            keyValuePair.Key.ID_element,
                            keyValuePair.Key.Code,
                            keyValuePair.Key.Supplier,
                            keyValuePair.Key.Unit,
                            keyValuePair.Key.QuantityToString,
                            keyValuePair.Key.WeightToString,
                            keyValuePair.Key.Comment
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The MaskedTextBox1_TextChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void MaskedTextBox1_TextChanged(object sender, EventArgs e)
        {
            // Every edit of the box clears the grid, renumbers the bill and rebuilds all rows.
            this.PopulateDataGridView();
        }

        /// <summary>
        /// The Btn_Close_Click
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void Btn_Close_Click(object sender, EventArgs e)
        {
            // The button is also the form's CancelButton with DialogResult Cancel, so Escape
            // closes the form the same way.
            Close();
        }

        private void Btn_ExportToDWG_Click(object sender, EventArgs e)
        {
            // Section rows count too, and adding rows is disabled, so zero means the bill produced
            // no section at all.
            if (this.dataGridView1.Rows.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(Res_Strings.mess_noElementsForBOM, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // The facade draws from the bill as last numbered, and the form closes without a
            // message.
            cadFacade.DrawSpecification(this.bom);
            this.Close();
        }

        private void Btn_Export_odt_Click(object sender, EventArgs e)
        {
            if (this.dataGridView1.Rows.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(Res_Strings.mess_noElementsForBOM, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            this.saveFileDialog1.Filter = "Writer (*.odt)|*.odt";
            this.saveFileDialog1.FileName = Res_Strings.BOM + ".odt";
            // The save dialog opens in the folder of the active drawing.
            this.saveFileDialog1.InitialDirectory = cadFacade.GetActiveDrawingDirectory();
            if (this.saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The write check runs only for an existing file; a new path goes straight to
                // export.
                if (System.IO.File.Exists(this.saveFileDialog1.FileName) && !IOHelper.CanWrite(this.saveFileDialog1.FileName))
                {
                    System.Windows.Forms.MessageBox.Show(Res_Strings.fileAccessDenied, Res_Strings.Export, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // The form is hidden during the export and the "done" message, and closed only
                // after the user dismisses that message.
                Hide();
                ExportToODF.Specification_to_ODT(this.saveFileDialog1.FileName, this.bom);
                System.Windows.Forms.MessageBox.Show("Готово!", Res_Strings.Export, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Close();
            }
        }

        private void Btn_Export_xlsx_Click(object sender, EventArgs e)
        {
            ExportToExcelHandler(false);
        }

        private void Btn_Export_xlsx_prices_Click(object sender, EventArgs e)
        {
            ExportToExcelHandler(true);
        }

        /// <summary>
        /// Shared by both Excel buttons; the flag is only passed through to SpecificationToXLSX.
        /// </summary>
        private void ExportToExcelHandler(bool includePriceLists)
        {
            if (this.dataGridView1.Rows.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(Res_Strings.mess_noElementsForBOM, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            this.saveFileDialog1.Filter = "Excel (*.xlsx)|*.xlsx";
            this.saveFileDialog1.FileName = Res_Strings.BOM + ".xlsx";
            this.saveFileDialog1.InitialDirectory = cadFacade.GetActiveDrawingDirectory();
            if (this.saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                if (System.IO.File.Exists(this.saveFileDialog1.FileName) && !IOHelper.CanWrite(this.saveFileDialog1.FileName))
                {
                    System.Windows.Forms.MessageBox.Show(Res_Strings.fileAccessDenied, Res_Strings.Export, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                ExportToExcel.SpecificationToXLSX(this.saveFileDialog1.FileName, this.bom, includePriceLists);
                // The saved workbook is started right after writing, before this form closes.
                Process.Start(this.saveFileDialog1.FileName);
                Close();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // Null when the grid was never populated, hence the null-conditional call; it is
                // disposed only on the disposing path, like the designer components.
                this.boldFont?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The column Name strings set here are the keys the constructor uses to localize the
        /// headers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form2_Specification));
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.splitContainer1 = new SplitContainer();
            this.dataGridView1 = new DataGridView();
            this.position = new DataGridViewTextBoxColumn();
            this.name = new DataGridViewTextBoxColumn();
            this.type = new DataGridViewTextBoxColumn();
            this.code = new DataGridViewTextBoxColumn();
            this.manufacturer = new DataGridViewTextBoxColumn();
            this.unit = new DataGridViewTextBoxColumn();
            this.amount = new DataGridViewTextBoxColumn();
            this.weight = new DataGridViewTextBoxColumn();
            this.note = new DataGridViewTextBoxColumn();
            this.label1 = new Label();
            this.maskedTextBox1 = new MaskedTextBox();
            this.label2 = new Label();
            this.btn_Export_xlsx = new Button();
            this.btn_ExportToDWG = new Button();
            this.btn_Close = new Button();
            this.btn_Export_odt = new Button();
            this.saveFileDialog1 = new SaveFileDialog();
            this.btn_Export_xlsx_prices = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
            this.splitContainer1.Panel2.Controls.Add(this.btn_Export_xlsx_prices);
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            this.splitContainer1.Panel2.Controls.Add(this.maskedTextBox1);
            this.splitContainer1.Panel2.Controls.Add(this.label2);
            this.splitContainer1.Panel2.Controls.Add(this.btn_Export_xlsx);
            this.splitContainer1.Panel2.Controls.Add(this.btn_ExportToDWG);
            this.splitContainer1.Panel2.Controls.Add(this.btn_Close);
            this.splitContainer1.Panel2.Controls.Add(this.btn_Export_odt);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = SystemColors.Control;
            dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
                this.position,
                this.name,
                this.type,
                this.code,
                this.manufacturer,
                this.unit,
                this.amount,
                this.weight,
                this.note});
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            // 
            // position
            // 
            this.position.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.position, "position");
            this.position.Name = "position";
            this.position.ReadOnly = true;
            // 
            // name
            // 
            this.name.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.name.FillWeight = 240.8059F;
            resources.ApplyResources(this.name, "name");
            this.name.Name = "name";
            this.name.ReadOnly = true;
            // 
            // type
            // 
            this.type.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.type.FillWeight = 45.6354F;
            resources.ApplyResources(this.type, "type");
            this.type.Name = "type";
            this.type.ReadOnly = true;
            // 
            // code
            // 
            this.code.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.code, "code");
            this.code.Name = "code";
            this.code.ReadOnly = true;
            // 
            // manufacturer
            // 
            this.manufacturer.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.manufacturer, "manufacturer");
            this.manufacturer.Name = "manufacturer";
            this.manufacturer.ReadOnly = true;
            // 
            // unit
            // 
            this.unit.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.unit.FillWeight = 52.64495F;
            resources.ApplyResources(this.unit, "unit");
            this.unit.Name = "unit";
            this.unit.ReadOnly = true;
            // 
            // amount
            // 
            this.amount.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.amount.FillWeight = 60.91371F;
            resources.ApplyResources(this.amount, "amount");
            this.amount.Name = "amount";
            this.amount.ReadOnly = true;
            // 
            // weight
            // 
            this.weight.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.weight, "weight");
            this.weight.Name = "weight";
            this.weight.ReadOnly = true;
            // 
            // note
            // 
            this.note.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.note, "note");
            this.note.Name = "note";
            this.note.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // maskedTextBox1
            // 
            resources.ApplyResources(this.maskedTextBox1, "maskedTextBox1");
            this.maskedTextBox1.Name = "maskedTextBox1";
            this.maskedTextBox1.TextChanged += new EventHandler(this.MaskedTextBox1_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btn_Export_xlsx
            // 
            resources.ApplyResources(this.btn_Export_xlsx, "btn_Export_xlsx");
            this.btn_Export_xlsx.Image = Res_Images.xlsx_32;
            this.btn_Export_xlsx.Name = "btn_Export_xlsx";
            this.btn_Export_xlsx.UseVisualStyleBackColor = true;
            this.btn_Export_xlsx.Click += new EventHandler(this.Btn_Export_xlsx_Click);
            // 
            // btn_ExportToDWG
            // 
            resources.ApplyResources(this.btn_ExportToDWG, "btn_ExportToDWG");
            this.btn_ExportToDWG.Image = Res_Images.dwg_32;
            this.btn_ExportToDWG.Name = "btn_ExportToDWG";
            this.btn_ExportToDWG.UseVisualStyleBackColor = true;
            this.btn_ExportToDWG.Click += new EventHandler(this.Btn_ExportToDWG_Click);
            // 
            // btn_Close
            // 
            resources.ApplyResources(this.btn_Close, "btn_Close");
            this.btn_Close.DialogResult = DialogResult.Cancel;
            this.btn_Close.Image = Res_Images.cancel_24;
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.UseVisualStyleBackColor = true;
            this.btn_Close.Click += new EventHandler(this.Btn_Close_Click);
            // 
            // btn_Export_odt
            // 
            resources.ApplyResources(this.btn_Export_odt, "btn_Export_odt");
            this.btn_Export_odt.Image = Res_Images.odt_32;
            this.btn_Export_odt.Name = "btn_Export_odt";
            this.btn_Export_odt.UseVisualStyleBackColor = true;
            this.btn_Export_odt.Click += new EventHandler(this.Btn_Export_odt_Click);
            // 
            // btn_Export_xlsx_prices
            // 
            resources.ApplyResources(this.btn_Export_xlsx_prices, "btn_Export_xlsx_prices");
            this.btn_Export_xlsx_prices.Image = Res_Images.xlsx_32;
            this.btn_Export_xlsx_prices.Name = "btn_Export_xlsx_prices";
            this.btn_Export_xlsx_prices.UseVisualStyleBackColor = true;
            this.btn_Export_xlsx_prices.Click += new EventHandler(this.Btn_Export_xlsx_prices_Click);
            // 
            // Form2_Specification
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btn_Close;
            this.Controls.Add(this.splitContainer1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form2_Specification";
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.Form2_Specification_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

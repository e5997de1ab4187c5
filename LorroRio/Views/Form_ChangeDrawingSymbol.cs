using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LorroRio.Views
{
    /// <summary>
    /// Выбор блока чертежа, которым будет обозначена конструкция.
    /// </summary>
    public class Form_ChangeDrawingSymbol : Form
    {
        private ListBox listBox1;
        private Button btn_OK;
        private Button btn_Cancel;

        /// <summary>
        /// Gets the name of the chosen block; null until the user confirms a choice.
        /// </summary>
        public string BlockName { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Form_ChangeDrawingSymbol"/> class.
        /// </summary>
        /// <param name="blockNames">Имена блоков активного чертежа.</param>
        public Form_ChangeDrawingSymbol(List<string> blockNames)
        {
            this.listBox1 = new ListBox { Dock = DockStyle.Fill, Sorted = true };
            this.listBox1.Items.AddRange(blockNames.ToArray());
            this.listBox1.DoubleClick += this.Btn_OK_Click;

            this.btn_OK = new Button { Text = "OK", Dock = DockStyle.Right };
            this.btn_OK.Click += this.Btn_OK_Click;
            this.btn_Cancel = new Button { Text = "Отмена", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };

            var panel = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            panel.Controls.Add(this.btn_OK);
            panel.Controls.Add(this.btn_Cancel);

            this.Controls.Add(this.listBox1);
            this.Controls.Add(panel);
            this.AcceptButton = this.btn_OK;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(300, 400);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Выберите условное обозначение";
        }

        private void Btn_OK_Click(object sender, EventArgs e)
        {
            // Without a selected block the dialog stays open.
            if (this.listBox1.SelectedItem == null) { return; }
            BlockName = this.listBox1.SelectedItem.ToString();
            DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}

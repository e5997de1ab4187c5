/*
 * Shows the user's parts table read-only, with the e-mail from the preferences. Send posts the
 * table through IOHelper.SendUserParts and closes with OK, while Cancel or Esc closes with Cancel
 * and sends nothing.
 */
using System;
using System.Data;
using System.Windows.Forms;
using QuaraVel.Core.Repositories;

namespace LorroRio.Views
{
    /// <summary>
    /// Показывает комплектующие пользователя и e-mail отправителя и по подтверждению отправляет
    /// их в общую базу.
    /// </summary>
    public class Form_SendUserParts : Form
    {
        /// <summary>
        /// Kept for the Send click, which posts the same table the grid shows.
        /// </summary>
        private readonly DataTable userParts;
        private DataGridView dataGridView1;
        private TextBox textBox_Email;
        private Button btn_Send;
        private Button btn_Cancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="Form_SendUserParts"/> class.
        /// </summary>
        /// <param name="userParts">Таблица комплектующих пользователя.</param>
        /// <param name="preferencesRepository">Настройки, из которых берётся e-mail.</param>
        public Form_SendUserParts(DataTable userParts, IPreferencesRepository preferencesRepository)
        {
            this.userParts = userParts;

            // The grid binds straight to the table and is read-only with no adding or deleting of
            // rows, so the grid cannot change what is sent.
            this.dataGridView1 = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                DataSource = userParts
            };

            // The e-mail is only shown: IOHelper.SendUserParts posts the one from the preferences.
            this.textBox_Email = new TextBox
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                Text = preferencesRepository.GetPreferences().Email
            };
            var emailLabel = new Label { Text = "E-mail:", Dock = DockStyle.Left, Width = 50, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };

            this.btn_Send = new Button { Text = "Отправить", Dock = DockStyle.Right, Width = 90 };
            this.btn_Send.Click += this.Btn_Send_Click;
            this.btn_Cancel = new Button { Text = "Отмена", Dock = DockStyle.Right, Width = 90, DialogResult = DialogResult.Cancel };

            // Docking starts from the last added control: Cancel sits at the far right, Send to
            // its left, the label at the left edge, and the e-mail box fills the rest.
            var panel = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            panel.Controls.Add(this.textBox_Email);
            panel.Controls.Add(emailLabel);
            panel.Controls.Add(this.btn_Send);
            panel.Controls.Add(this.btn_Cancel);

            // The grid is added first and so is docked last, taking the space left above the
            // bottom panel.
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(panel);
            // No AcceptButton is set, so pressing Enter does not send.
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(700, 400);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Отправка комплектующих в общую базу";
        }

        private void Btn_Send_Click(object sender, EventArgs e)
        {
            // If the send throws, the lines after it do not run and the form stays open.
            IOHelper.SendUserParts(this.userParts);
            DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}

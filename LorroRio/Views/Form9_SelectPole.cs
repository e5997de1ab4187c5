/*
 * Lets the user pick a pole from a WPF palette hosted inside a WinForms form and hands the choice
 * back to the caller. On load it builds the palette's view model and subscribes to its two
 * selection events, one for the standard list and one for the user database. Whichever event fires
 * first with a string sender stores that string in SelectedPole, records its source in
 * TakenFromUserDB, sets DialogResult to OK and closes the form. A caller should read both
 * properties only after ShowDialog returns OK, since closing the window any other way leaves them
 * unset.
 */
using System;
using System.Windows.Forms;
using LorroRio.ViewModels;

namespace LorroRio.Views
{
    /// <summary>
    /// Defines the <see cref="Form9_SelectPole" />
    /// </summary>
    public class Form9_SelectPole : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Integration.ElementHost elementHost1;

        /// <summary>
        /// Gets the SelectedPole
        /// </summary>
        public string SelectedPole { get; private set; }

        /// <summary>
        /// Gets a value indicating whether TakenFromUserDB
        /// </summary>
        public bool TakenFromUserDB { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Form9_SelectPole"/> class.
        /// </summary>
        public Form9_SelectPole()
        {
            this.InitializeComponent();

        }

        private void Form9_SelectPole_Load(object sender, EventArgs e)
        {
            // The palette is built on Load, not in the constructor, so each time the form loads it
            // gets a fresh view model and fresh subscriptions.
            var viewModel = new PaletteInsertStructureViewModel(true);
            PaletteInsertStructure palette = new PaletteInsertStructure(viewModel);
            this.elementHost1.Child = palette;
            viewModel.DwgObjectSelected += StructureSelected;
            viewModel.UserDwgObjectSelected += UserStructureSelected;
        }

        /// <summary>
        /// The StructureSelected
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void StructureSelected(object sender, EventArgs e)
        {
            // The chosen pole name arrives as the sender rather than in the event arguments; a
            // sender that is not a string is ignored and the form stays open.
            if (sender is string str)
            {
                SelectedPole = str;
                this.TakenFromUserDB = false;
                // DialogResult is set before Close so that the caller's ShowDialog returns OK.
                DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void UserStructureSelected(object sender, EventArgs e)
        {
            if (sender is string str)
            {
                SelectedPole = str;
                // This handler differs from StructureSelected only in marking the choice as coming
                // from the user database.
                this.TakenFromUserDB = true;
                DialogResult = DialogResult.OK;
                this.Close();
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
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(320, 534);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // Form9_SelectPole
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(320, 534);
            this.Controls.Add(this.elementHost1);
            this.Name = "Form9_SelectPole";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Выберите опору";
            this.Load += new EventHandler(this.Form9_SelectPole_Load);
            this.ResumeLayout(false);
        }
    }
}

/*
 * Shows a borderless About dialog. The form's background colour is also its transparency key, so
 * the background image sets the visible shape. On load it fills the version and product labels.
 * The web label opens the vendor site and changes colour on hover. The OK picture, the OK button
 * and the Cancel button each close the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MineRia
{
	public partial class FormAbout : Form
	{
        public FormAbout()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void SetEllipseRegion()
		{
			Rectangle r = this.ClientRectangle;

			using (System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath())
			{
				gp.AddEllipse(r);
				this.Region = new Region(gp);
			}
		}

		/// <summary>
		/// Set this before the form is shown, because FormAbout_Load reads the backing field only
		/// once.
		/// </summary>
		public string ProductName
		{
			get { return m_strAltProduct; }
			set { m_strAltProduct = value; }
		}

        private void FormAbout_Load(object sender, EventArgs e)
        {
            // The label starts with designer text and the version is appended to it, giving text
            // such as "VER " followed by the version.
            labelVersion.Text += Application.ProductVersion;
            // An empty or null override falls back to the application's product name.
            labelProductName.Text = string.IsNullOrEmpty(m_strAltProduct) ? Application.ProductName : m_strAltProduct;
        }

        private void linkLabelMineRia_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendorcompany.example");
        }

        private void labelWeb_Click(object sender, EventArgs e)
        {
            // Passing the address to Process.Start opens it in the shell's default handler for
            // that scheme.
            System.Diagnostics.Process.Start("http://www.vendorcompany.example");
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void labelWeb_MouseEnter(object sender, EventArgs e)
        {
            labelWeb.ForeColor = System.Drawing.Color.SteelBlue;
        }

        private void labelWeb_MouseLeave(object sender, EventArgs e)
        {
            labelWeb.ForeColor = System.Drawing.Color.White;
        }
	}
}

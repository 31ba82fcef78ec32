/*
 * A dialog that lists the product, company, contact, release, user and permitted-use facts from
 * HelpCalcs in a single label; its Close button only closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorviMex
{
    /// <summary>
    /// Shows the product and licence facts that HelpCalcs holds.
    /// </summary>
    public class Form_ProductInfo : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lb_Info;
        private System.Windows.Forms.Button btn_Close;

        internal Form_ProductInfo()
        {
            InitializeComponent();
            // The text is fixed at construction, so later changes to HelpCalcs do not show in an
            // open form. Lines end with CRLF, and the permitted use starts on a line of its own.
            this.lb_Info.Text =
                  "Product        : " + HelpCalcs.ProductName
                + "\r\nCompany        : " + HelpCalcs.Company
                + "\r\nContact        : " + HelpCalcs.Contact
                + "\r\nRelease        : " + HelpCalcs.Release
                + "\r\nUser           : " + HelpCalcs.user_Name
                + "\r\nOrganization   : " + HelpCalcs.user_Organisation
                + "\r\nEmail          : " + HelpCalcs.user_Email
                + "\r\nPermitted Use: \r\n" + HelpCalcs.PermittedUse;
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lb_Info = new System.Windows.Forms.Label();
            this.btn_Close = new System.Windows.Forms.Button();
            this.SuspendLayout();

            // lb_Info
            this.lb_Info.Location = new System.Drawing.Point(12, 12);
            this.lb_Info.Name = "lb_Info";
            this.lb_Info.Size = new System.Drawing.Size(560, 200);

            // btn_Close
            this.btn_Close.Location = new System.Drawing.Point(12, 220);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(132, 23);
            this.btn_Close.Text = "Close";
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);

            // Form_ProductInfo
            this.ClientSize = new System.Drawing.Size(584, 255);
            this.Controls.Add(this.lb_Info);
            this.Controls.Add(this.btn_Close);
            this.Name = "Form_ProductInfo";
            this.Text = "Product Information";
            this.ResumeLayout(false);
        }
    }
}

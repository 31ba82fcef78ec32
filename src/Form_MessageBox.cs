/*
 * A small fixed-layout dialog. The caller supplies the title, the message and two label prefixes,
 * and the constructor completes the prefixes with the product name and row limit held in
 * HelpCalcs. Its Close button only closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorviMex
{
    /// <summary>
    /// Shows a message with the current product and the permitted maximum number of table rows.
    /// </summary>
    public class Form_MessageBox : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lb_Message;
        private System.Windows.Forms.Label lb_Current;
        private System.Windows.Forms.Label lb_Permitted;
        private System.Windows.Forms.Button btn_Close;

        internal Form_MessageBox(string Message, string Title, string CurrentLabel, string PermittedLabel)
        {
            InitializeComponent();
            this.Text = Title;
            this.lb_Message.Text = Message;
            // No separator is added here, so CurrentLabel must end with its own. The permitted
            // line gets ": " inserted, giving for example "Maximum permitted: 5000".
            this.lb_Current.Text = CurrentLabel + HelpCalcs.ProductName;
            this.lb_Permitted.Text = PermittedLabel + ": " + HelpCalcs.maxTableRows;
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lb_Message = new System.Windows.Forms.Label();
            this.lb_Current = new System.Windows.Forms.Label();
            this.lb_Permitted = new System.Windows.Forms.Label();
            this.btn_Close = new System.Windows.Forms.Button();
            this.SuspendLayout();

            // lb_Message
            this.lb_Message.Location = new System.Drawing.Point(12, 12);
            this.lb_Message.Name = "lb_Message";
            this.lb_Message.Size = new System.Drawing.Size(460, 40);

            // lb_Current
            this.lb_Current.Location = new System.Drawing.Point(12, 60);
            this.lb_Current.Name = "lb_Current";
            this.lb_Current.Size = new System.Drawing.Size(460, 20);

            // lb_Permitted
            this.lb_Permitted.Location = new System.Drawing.Point(12, 85);
            this.lb_Permitted.Name = "lb_Permitted";
            this.lb_Permitted.Size = new System.Drawing.Size(460, 20);

            // btn_Close
            this.btn_Close.Location = new System.Drawing.Point(12, 115);
            this.btn_Close.Name = "btn_Close";
            this.btn_Close.Size = new System.Drawing.Size(132, 23);
            this.btn_Close.Text = "Close";
            this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);

            // Form_MessageBox
            this.ClientSize = new System.Drawing.Size(484, 150);
            this.Controls.Add(this.lb_Message);
            this.Controls.Add(this.lb_Current);
            this.Controls.Add(this.lb_Permitted);
            this.Controls.Add(this.btn_Close);
            this.Name = "Form_MessageBox";
            this.ResumeLayout(false);
        }
    }
}

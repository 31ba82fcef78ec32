/*
 * A license dialog that shows the current license state and offers two server round trips through
 * CryptoLicensing. One checks a serial number against the license service and shows the service's
 * reply. The other registers the license and, on success, saves the typed license code to the
 * current user's registry. It then re-checks the license through HelpCalcs. Both handlers run the
 * same input checks in the same order and report every outcome through the lb_Info label.
 */
using System;
using System.Windows.Forms;
using LogicNP.CryptoLicensing;
using System.Threading;
using System.Text.RegularExpressions;

namespace NorviMex 
{
	internal class Form_GetLicense : Form
	{
		/// <summary>
		/// Copied from HelpCalcs once in the constructor; later changes to HelpCalcs are not seen
		/// by an open form.
		/// </summary>
		private string mValidationKey;
		private string mCurrentLicenseCode;
		private string mLicenseServiceURL;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lb_First_Name;
		private System.Windows.Forms.Label lb_Email;
		private System.Windows.Forms.Label lb_Last_Name;
		private System.Windows.Forms.TextBox txt_Client_First_Name;
		private System.Windows.Forms.TextBox txt_Client_Last_Name;
		private System.Windows.Forms.TextBox txt_Client_Email;
		private System.Windows.Forms.Label lb_License_Code;
		private System.Windows.Forms.TextBox txt_License_Code;
		private System.Windows.Forms.Label lb_Client_Input;
		private System.Windows.Forms.Button btn_Register_License;
		private System.Windows.Forms.Button btn_License_Registration;
		private System.Windows.Forms.Label lb_Last_Name_Hint;
		private System.Windows.Forms.Label lb_License_Code_Hint;
		private System.Windows.Forms.Label lb_Info;
		private System.Windows.Forms.Button btn_Close;
		private System.Windows.Forms.Label lb_Email_Hint;
		private System.Windows.Forms.Label lb_Client_Category_Input;
		private System.Windows.Forms.Label lb_If_License_Exists;
		private System.Windows.Forms.TextBox txt_Serial_No;
		private System.Windows.Forms.Label lb_Serial_No;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.TextBox textBox4;
		private System.Windows.Forms.TextBox textBox5;
		private System.Windows.Forms.TextBox textBox6;
		private System.Windows.Forms.Label lb_Serial_No_Hint;
		private System.Windows.Forms.Label lb_First_Name_Hint;
		private System.Windows.Forms.PictureBox pictureBox_Logo;
		private System.Windows.Forms.Label lb_Web_Site_Info;
		private System.Windows.Forms.LinkLabel link_Produkt_Web_Site;

		/// <summary>
		/// Picks the status line from the two flags. license is read only when IfLicenseValid is
		/// true, so a caller passing false may pass null.
		/// </summary>
		internal Form_GetLicense(CryptoLicense license, bool IfLicenseValid, bool IfLicensePermanent)
		{
			#region [CUSTOMIZE] Set Form Properties
			mValidationKey = HelpCalcs.validation_key;
			mCurrentLicenseCode = HelpCalcs.current_license_code;
			mLicenseServiceURL = HelpCalcs.license_service_URL;
			#endregion

			// Must run before the status label is set below, because the label fields are null
			// until InitializeComponent creates them.
			InitializeComponent();

			if (IfLicenseValid == false)
			{ lb_If_License_Exists.Text = "The Evaluation license has expired."; }
			else
			{
				if (IfLicensePermanent == false)
				{ lb_If_License_Exists.Text = "The remaining days of the current Evaluation license: " + license.RemainingUsageDays; }
				else
				{ lb_If_License_Exists.Text = "The remaining days of the current Professional license: " + license.RemainingUsageDays; }
			}

		}

		private void Form1_Load(object sender, EventArgs e)
		{
		}

		private void tabPage2_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Validates the inputs, then asks the web service about the serial number and shows
		/// whatever string it returns. Nothing is stored locally.
		/// </summary>
		private void btn_Register_License_Click(object sender, EventArgs e)
		{
			string str_f_name = txt_Client_First_Name.Text;
			string str_l_name = txt_Client_Last_Name.Text;
			string str_email = txt_Client_Email.Text;
			string str_serial_no = txt_Serial_No.Text;

			// Checks run first name, last name, serial, then email; the first failure sets lb_Info
			// and returns, so only one message is shown at a time.
			if (str_f_name == null || str_f_name == "")
			{
				lb_Info.Text = "First Name is missing.";
				lb_Info.Visible = true;
				return;
			}
			else
			{
				// The pattern is unanchored, so IsMatch succeeds if any single letter, apostrophe
				// or hyphen appears anywhere; "J0hn" passes and "123" fails.
				bool IfFNameValid = System.Text.RegularExpressions.Regex.IsMatch(str_f_name, "[A-Za-z'\\-]+");
				if (!IfFNameValid)
				{
					lb_Info.Text = "First Name is not valid.";
					lb_Info.Visible = true;
					return;
				}
			}

			if (str_l_name == null || str_l_name == "")
			{
				lb_Info.Text = "Last Name is missing.";
				lb_Info.Visible = true;
				return;
			}
			else
			{
				bool IfLNameValid = System.Text.RegularExpressions.Regex.IsMatch(str_l_name, "[A-Za-z'\\-]+");
				if (!IfLNameValid)
				{
					lb_Info.Text = "Last Name is not valid.";
					lb_Info.Visible = true;
					return;
				}
			}

			if (str_serial_no == null || str_serial_no == "")
			{
				lb_Info.Text = "Serial_No is missing.";
				lb_Info.Visible = true;
				return;
			}

			// Email is optional; an empty value skips the format check and is sent as an encrypted
			// empty string.
			if(str_email == null)
			{
				str_email = "";
			}

			if(str_email != "")
			{
				bool IfEmailValid = System.Text.RegularExpressions.Regex.IsMatch(str_email, @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?");
				if (!IfEmailValid)
				{
					lb_Info.Text = "Email Address is not valid.";
					lb_Info.Visible = true;
					return;
				}
			}

			lb_Info.Text = "Checking ...";

			// Update and DoEvents repaint the form so the status text appears before the blocking
			// web call starts.
			Update();
			Application.DoEvents();
			btn_Register_License.Enabled = false;

			CryptoLicense License = new CryptoLicense();
			License.ValidationKey = mValidationKey;
			License.LicenseServiceURL = mLicenseServiceURL;
			string returnStr = "";
			string str_CompName = System.Environment.MachineName;
			string str_EndUserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
			string str_LicenseProfile = HelpCalcs.licenseProfile;
			string str_Product_Category = HelpCalcs.ProductCategory;

			try
			{
				// Names and values are paired by array position. Each value is encrypted with this
				// instance's validation key except ReturnedSerialNo, which is sent empty.
				returnStr = License.QueryWebService(
					"QueryUninstalledSerialNumbers",
					new string[] { "LicenseProfile", "ProductCategory", "LicenseeSerialNo", "LicenseeFirstName", "LicenseeFamilyName", "LicenseeEmailAddress", "LicenseeMachineCode", "LicenseeComputerName", "LicenseeEndUserName", "ReturnedSerialNo" },
					new string[] { License.EncryptString(str_LicenseProfile), License.EncryptString(str_Product_Category), License.EncryptString(str_serial_no), License.EncryptString(str_f_name), License.EncryptString(str_l_name), License.EncryptString(str_email), License.EncryptString(License.GetLocalMachineCodeAsString()), License.EncryptString(str_CompName), License.EncryptString(str_EndUserName), "" });

				lb_Info.Text = returnStr;
				lb_Info.Visible = true;
				// Sleep blocks the UI thread, so the button stays disabled and no input is handled
				// for five seconds after the reply appears.
				Thread.Sleep(5000);

				btn_Register_License.Enabled = true;
			}
			catch (Exception exn)
			{
				lb_Info.Text = "Connection Error: " + exn.Message;
				lb_Info.Visible = true;
			}
		}

		private void lb_Info_Serial_No_Click(Label d)
		{
			d.Refresh();
		}

		private void textBox_Input_License_Code_TextChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Repeats the checks above and also requires a license code. It calls "Register" and, only
		/// on a "Success" reply, stores the code in the registry. It then keeps the code only if
		/// HelpCalcs reports a valid permanent license.
		/// </summary>
		private void btn_License_Registeration_Click(object sender, EventArgs e)
		{
			string str_f_name = txt_Client_First_Name.Text;
			string str_l_name = txt_Client_Last_Name.Text;
			string str_email = txt_Client_Email.Text;
			string str_serial_no = txt_Serial_No.Text;

			if (str_f_name == null || str_f_name == "")
			{
				lb_Info.Text = "First Name is missing.";
				lb_Info.Visible = true;
				return;
			}
			else
			{
				bool IfFNameValid = System.Text.RegularExpressions.Regex.IsMatch(str_f_name, "[A-Za-z'\\-]+");
				if (!IfFNameValid)
				{
					lb_Info.Text = "First Name is not valid.";
					lb_Info.Visible = true;
					return;
				}
			}

			if (str_l_name == null || str_l_name == "")
			{
				lb_Info.Text = "Last Name is missing.";
				lb_Info.Visible = true;
				return;
			}
			else
			{
				bool IfLNameValid = System.Text.RegularExpressions.Regex.IsMatch(str_l_name, "[A-Za-z'\\-]+");
				if (!IfLNameValid)
				{
					lb_Info.Text = "Last Name is not valid.";
					lb_Info.Visible = true;
					return;
				}
			}

			if (str_serial_no == null || str_serial_no == "")
			{
				lb_Info.Text = "Serial_No is missing.";
				lb_Info.Visible = true;
				return;
			}

			if (str_email == null)
			{
				str_email = "";
			}

			if (str_email != "")
			{
				bool IfEmailValid = System.Text.RegularExpressions.Regex.IsMatch(str_email, @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?");
				if (!IfEmailValid)
				{
					lb_Info.Text = "Email Address is not valid.";
					lb_Info.Visible = true;
					return;
				}
			}

			string license_code = txt_License_Code.Text;

			if (license_code == null || license_code == "")
			{
				lb_Info.Text = "License Creation Code is missing.";
				lb_Info.Visible = true;
				return;
			}

			string validationKey = mValidationKey;

			try
			{
				lb_Info.Text = "Submitting";

				Update();
				Application.DoEvents();
				btn_License_Registration.Enabled = false;

				CryptoLicense License = new CryptoLicense();
				License.ValidationKey = validationKey;
				License.LicenseServiceURL = mLicenseServiceURL;
				string returnStr = "";
				string str_CompName = System.Environment.MachineName;
				string str_EndUserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
				string str_LicenseProfile = HelpCalcs.licenseProfile;
				string str_Product_Category = HelpCalcs.ProductCategory;

				returnStr = License.QueryWebService(
					"Register",
					new string[] { "LicenseeFirstName", "LicenseeFamilyName", "ProductCategory", "LicenseeEmailAddress", "LicenseeCreationCode", "ComputerName", "EndUserName", "MachineCode", "SubscriptionCode" },
					new string[] { License.EncryptString(str_serial_no), License.EncryptString(str_f_name), License.EncryptString(str_Product_Category), License.EncryptString(str_l_name), License.EncryptString(str_email), License.EncryptString(str_CompName), License.EncryptString(str_EndUserName), License.EncryptString(License.GetLocalMachineCodeAsString()), "" });

				// The comparison is exact and case-sensitive; any other reply, including
				// "success", counts as failure.
				if (returnStr != "Success")
				{
					lb_Info.Text = "Registration failed: ";
					lb_Info.Visible = true;
					// Clears any license held in the current user's registry storage, so a failed
					// registration leaves no stored code behind.
					License.StorageMode = LogicNP.CryptoLicensing.LicenseStorageMode.CurrentUserRegistry;
					License.Remove();
					License.Dispose();

					Thread.Sleep(3000);
					btn_License_Registration.Enabled = true;
					return;
				}
				License.Dispose();

				// A fresh instance is used for storage; only StorageMode and LicenseCode are set
				// on it before Save.
				License = new CryptoLicense();

				License.StorageMode = LogicNP.CryptoLicensing.LicenseStorageMode.CurrentUserRegistry;
				License.LicenseCode = license_code;
				License.Save();

				// Reads the result through HelpCalcs' flags after the call. The form's own
				// CryptoLicense instance is not inspected.
				HelpCalcs.CheckLicense(false, true);
				if (HelpCalcs.IfLicenseIsValid && HelpCalcs.IfLicenseIsPermanent )
				{
					lb_Info.Text = "Your license is Ok.";
					lb_Info.Visible = true;
					// Both buttons stay disabled once a valid permanent license is confirmed; only
					// Close remains usable.
					btn_Register_License.Enabled = false;
					btn_License_Registration.Enabled = false;
				}
				else
				{
					lb_Info.Text = "Neither Serial nor License Code match.";
					lb_Info.Visible = true;
					
					// Removes the code just saved, so an unaccepted code does not stay in the
					// registry.
					License.Remove();
					License.Dispose();

					Thread.Sleep(3000);
					btn_License_Registration.Enabled = true;
				}
			}
			catch (Exception exn)
			{
				// Covers failures from the web call, Save, Remove and CheckLicense. Button states
				// stay as they were when the exception occurred.
				lb_Info.Text = "License Error: " + exn.Message;
				lb_Info.Visible = true;
			}
		}

		private void btn_Close_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void lb_Client_Input_Click(object sender, EventArgs e)
		{

		}

		private void lb_Client_Category_Input_Click(object sender, EventArgs e)
		{

		}

		private void lb_If_License_Exists_Click(object sender, EventArgs e)
		{

		}

		private void lb_License_Code_Click(object sender, EventArgs e)
		{

		}

		private void link_Produkt_Web_Site_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string target = "https://dalsato.com/beratung-und-entwicklung/wirtschaftsstatistische-referenzanalyse";
			try
			{
				System.Diagnostics.Process.Start(target);
			}
			catch (System.ComponentModel.Win32Exception noBrowser)
			{
				// Only this one error code shows a message; any other Win32Exception is caught and
				// ignored.
				if (noBrowser.ErrorCode == -2147467259)
					MessageBox.Show(noBrowser.Message);
			}
			catch (System.Exception other)
			{
				MessageBox.Show(other.Message);
			}
		}

		/// <summary>
		/// Releases the designer's component container along with the form's own resources when
		/// disposing explicitly.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the controls, sets their layout and hooks up the handlers. The two action
		/// buttons, Close and the link label are connected here, so renaming a handler means
		/// updating its subscription as well.
		/// </summary>
		private void InitializeComponent()
		{
			this.lb_First_Name = new System.Windows.Forms.Label();
			this.lb_Email = new System.Windows.Forms.Label();
			this.lb_Last_Name = new System.Windows.Forms.Label();
			this.txt_Client_First_Name = new System.Windows.Forms.TextBox();
			this.txt_Client_Last_Name = new System.Windows.Forms.TextBox();
			this.txt_Client_Email = new System.Windows.Forms.TextBox();
			this.lb_License_Code = new System.Windows.Forms.Label();
			this.txt_License_Code = new System.Windows.Forms.TextBox();
			this.lb_Client_Input = new System.Windows.Forms.Label();
			this.btn_Register_License = new System.Windows.Forms.Button();
			this.btn_License_Registration = new System.Windows.Forms.Button();
			this.lb_Last_Name_Hint = new System.Windows.Forms.Label();
			this.lb_License_Code_Hint = new System.Windows.Forms.Label();
			this.lb_Info = new System.Windows.Forms.Label();
			this.btn_Close = new System.Windows.Forms.Button();
			this.lb_Email_Hint = new System.Windows.Forms.Label();
			this.lb_Client_Category_Input = new System.Windows.Forms.Label();
			this.lb_If_License_Exists = new System.Windows.Forms.Label();
			this.txt_Serial_No = new System.Windows.Forms.TextBox();
			this.lb_Serial_No = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.textBox4 = new System.Windows.Forms.TextBox();
			this.textBox5 = new System.Windows.Forms.TextBox();
			this.textBox6 = new System.Windows.Forms.TextBox();
			this.lb_Serial_No_Hint = new System.Windows.Forms.Label();
			this.lb_First_Name_Hint = new System.Windows.Forms.Label();
			this.pictureBox_Logo = new System.Windows.Forms.PictureBox();
			this.lb_Web_Site_Info = new System.Windows.Forms.Label();
			this.link_Produkt_Web_Site = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_Logo)).BeginInit();
			this.SuspendLayout();
			// 
			// lb_First_Name
			// 
			this.lb_First_Name.AutoSize = true;
			this.lb_First_Name.Location = new System.Drawing.Point(64, 144);
			this.lb_First_Name.Name = "lb_First_Name";
			this.lb_First_Name.Size = new System.Drawing.Size(39, 13);
			this.lb_First_Name.TabIndex = 0;
			this.lb_First_Name.Text = "First Name";
			this.lb_First_Name.Click += new System.EventHandler(this.tabPage2_Click);
			// 
			// lb_Email
			// 
			this.lb_Email.AutoSize = true;
			this.lb_Email.Location = new System.Drawing.Point(33, 225);
			this.lb_Email.Name = "lb_Email";
			this.lb_Email.Size = new System.Drawing.Size(66, 13);
			this.lb_Email.TabIndex = 1;
			this.lb_Email.Text = "Email Address";
			// 
			// lb_Last_Name
			// 
			this.lb_Last_Name.AutoSize = true;
			this.lb_Last_Name.Location = new System.Drawing.Point(67, 171);
			this.lb_Last_Name.Name = "lb_Last_Name";
			this.lb_Last_Name.Size = new System.Drawing.Size(36, 13);
			this.lb_Last_Name.TabIndex = 1;
			this.lb_Last_Name.Text = "Last Name";
			// 
			// txt_Client_First_Name
			// 
			this.txt_Client_First_Name.Location = new System.Drawing.Point(123, 141);
			this.txt_Client_First_Name.Name = "txt_Client_First_Name";
			this.txt_Client_First_Name.Size = new System.Drawing.Size(173, 20);
			this.txt_Client_First_Name.TabIndex = 2;
			// 
			// txt_Client_Last_Name
			// 
			this.txt_Client_Last_Name.Location = new System.Drawing.Point(123, 168);
			this.txt_Client_Last_Name.Name = "txt_Client_Last_Name";
			this.txt_Client_Last_Name.Size = new System.Drawing.Size(173, 20);
			this.txt_Client_Last_Name.TabIndex = 2;
			// 
			// txt_Client_Email
			// 
			this.txt_Client_Email.Location = new System.Drawing.Point(123, 222);
			this.txt_Client_Email.Name = "txt_Client_Email";
			this.txt_Client_Email.Size = new System.Drawing.Size(173, 20);
			this.txt_Client_Email.TabIndex = 2;
			// 
			// lb_License_Code
			// 
			this.lb_License_Code.AutoSize = true;
			this.lb_License_Code.Location = new System.Drawing.Point(28, 316);
			this.lb_License_Code.Name = "lb_License_Code";
			this.lb_License_Code.Size = new System.Drawing.Size(71, 13);
			this.lb_License_Code.TabIndex = 3;
			this.lb_License_Code.Text = "License Code";
			// 
			// txt_License_Code
			// 
			this.txt_License_Code.Location = new System.Drawing.Point(123, 316);
			this.txt_License_Code.Multiline = true;
			this.txt_License_Code.Name = "txt_License_Code";
			this.txt_License_Code.Size = new System.Drawing.Size(486, 60);
			this.txt_License_Code.TabIndex = 4;
			this.txt_License_Code.TabStop = false;
			this.txt_License_Code.TextChanged += new System.EventHandler(this.textBox_Input_License_Code_TextChanged);
			// 
			// lb_Client_Input
			// 
			this.lb_Client_Input.AutoSize = true;
			this.lb_Client_Input.Location = new System.Drawing.Point(119, 121);
			this.lb_Client_Input.Name = "lb_Client_Input";
			this.lb_Client_Input.Size = new System.Drawing.Size(310, 13);
			this.lb_Client_Input.TabIndex = 5;
			this.lb_Client_Input.Text = "Please enter your data and the serial number:";
			this.lb_Client_Input.Click += new System.EventHandler(this.lb_Client_Input_Click);
			// 
			// btn_Register_License
			// 
			this.btn_Register_License.Location = new System.Drawing.Point(123, 249);
			this.btn_Register_License.Name = "btn_Register_License";
			this.btn_Register_License.Size = new System.Drawing.Size(136, 23);
			this.btn_Register_License.TabIndex = 6;
			this.btn_Register_License.Text = "Check Serial Number";
			this.btn_Register_License.UseVisualStyleBackColor = true;
			this.btn_Register_License.Click += new System.EventHandler(this.btn_Register_License_Click);
			// 
			// btn_License_Registration
			// 
			this.btn_License_Registration.Location = new System.Drawing.Point(123, 391);
			this.btn_License_Registration.Name = "btn_License_Registration";
			this.btn_License_Registration.Size = new System.Drawing.Size(173, 23);
			this.btn_License_Registration.TabIndex = 7;
			this.btn_License_Registration.Text = "Register License";
			this.btn_License_Registration.UseVisualStyleBackColor = true;
			this.btn_License_Registration.Click += new System.EventHandler(this.btn_License_Registeration_Click);
			// 
			// lb_Last_Name_Hint
			// 
			this.lb_Last_Name_Hint.AutoSize = true;
			this.lb_Last_Name_Hint.Location = new System.Drawing.Point(308, 172);
			this.lb_Last_Name_Hint.Name = "lb_Last_Name_Hint";
			this.lb_Last_Name_Hint.Size = new System.Drawing.Size(264, 13);
			this.lb_Last_Name_Hint.TabIndex = 8;
			this.lb_Last_Name_Hint.Text = "(required)";
			// 
			// lb_License_Code_Hint
			// 
			this.lb_License_Code_Hint.AutoSize = true;
			this.lb_License_Code_Hint.Location = new System.Drawing.Point(121, 298);
			this.lb_License_Code_Hint.Name = "lb_License_Code_Hint";
			this.lb_License_Code_Hint.Size = new System.Drawing.Size(531, 13);
			this.lb_License_Code_Hint.TabIndex = 9;
			this.lb_License_Code_Hint.Text = "Enter the license creation code you received:";
			// 
			// lb_Info
			// 
			this.lb_Info.AutoSize = true;
			this.lb_Info.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lb_Info.ForeColor = System.Drawing.Color.Red;
			this.lb_Info.Location = new System.Drawing.Point(123, 59);
			this.lb_Info.Name = "lb_Info";
			this.lb_Info.Size = new System.Drawing.Size(57, 13);
			this.lb_Info.TabIndex = 12;
			this.lb_Info.Text = "lb_Info";
			this.lb_Info.Visible = false;
			// 
			// btn_Close
			// 
			this.btn_Close.Location = new System.Drawing.Point(593, 407);
			this.btn_Close.Name = "btn_Close";
			this.btn_Close.Size = new System.Drawing.Size(75, 23);
			this.btn_Close.TabIndex = 13;
			this.btn_Close.Text = "Close";
			this.btn_Close.UseVisualStyleBackColor = true;
			this.btn_Close.Click += new System.EventHandler(this.btn_Close_Click);
			// 
			// lb_Email_Hint
			// 
			this.lb_Email_Hint.AutoSize = true;
			this.lb_Email_Hint.Location = new System.Drawing.Point(311, 226);
			this.lb_Email_Hint.Name = "lb_Email_Hint";
			this.lb_Email_Hint.Size = new System.Drawing.Size(66, 13);
			this.lb_Email_Hint.TabIndex = 14;
			this.lb_Email_Hint.Text = "(optional)";
			// 
			// lb_Client_Category_Input
			// 
			this.lb_Client_Category_Input.AutoSize = true;
			this.lb_Client_Category_Input.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lb_Client_Category_Input.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lb_Client_Category_Input.Location = new System.Drawing.Point(120, 36);
			this.lb_Client_Category_Input.Name = "lb_Client_Category_Input";
			this.lb_Client_Category_Input.Size = new System.Drawing.Size(426, 13);
			this.lb_Client_Category_Input.TabIndex = 15;
			this.lb_Client_Category_Input.Text = "Please contact us to obtain a serial number and a license code.";
			this.lb_Client_Category_Input.Click += new System.EventHandler(this.lb_Client_Category_Input_Click);
			// 
			// lb_If_License_Exists
			// 
			this.lb_If_License_Exists.AutoSize = true;
			this.lb_If_License_Exists.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lb_If_License_Exists.Location = new System.Drawing.Point(122, 11);
			this.lb_If_License_Exists.Name = "lb_If_License_Exists";
			this.lb_If_License_Exists.Size = new System.Drawing.Size(138, 13);
			this.lb_If_License_Exists.TabIndex = 16;
			this.lb_If_License_Exists.Text = "License status";
			// 
			// txt_Serial_No
			// 
			this.txt_Serial_No.Location = new System.Drawing.Point(123, 194);
			this.txt_Serial_No.Name = "txt_Serial_No";
			this.txt_Serial_No.Size = new System.Drawing.Size(173, 20);
			this.txt_Serial_No.TabIndex = 2;
			// 
			// lb_Serial_No
			// 
			this.lb_Serial_No.AutoSize = true;
			this.lb_Serial_No.Location = new System.Drawing.Point(27, 197);
			this.lb_Serial_No.Name = "lb_Serial_No";
			this.lb_Serial_No.Size = new System.Drawing.Size(81, 13);
			this.lb_Serial_No.TabIndex = 1;
			this.lb_Serial_No.Text = "Serial Number";
			this.lb_Serial_No.Click += new System.EventHandler(this.lb_If_License_Exists_Click);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(123, 206);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(173, 20);
			this.textBox1.TabIndex = 2;
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(122, 166);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(173, 20);
			this.textBox2.TabIndex = 2;
			// 
			// textBox3
			// 
			this.textBox3.Location = new System.Drawing.Point(122, 166);
			this.textBox3.Name = "textBox3";
			this.textBox3.Size = new System.Drawing.Size(173, 20);
			this.textBox3.TabIndex = 2;
			// 
			// textBox4
			// 
			this.textBox4.Location = new System.Drawing.Point(123, 306);
			this.textBox4.Multiline = true;
			this.textBox4.Name = "textBox4";
			this.textBox4.Size = new System.Drawing.Size(486, 60);
			this.textBox4.TabIndex = 4;
			this.textBox4.TabStop = false;
			this.textBox4.TextChanged += new System.EventHandler(this.textBox_Input_License_Code_TextChanged);
			// 
			// textBox5
			// 
			this.textBox5.Location = new System.Drawing.Point(123, 206);
			this.textBox5.Name = "textBox5";
			this.textBox5.Size = new System.Drawing.Size(173, 20);
			this.textBox5.TabIndex = 2;
			// 
			// textBox6
			// 
			this.textBox6.Location = new System.Drawing.Point(122, 166);
			this.textBox6.Name = "textBox6";
			this.textBox6.Size = new System.Drawing.Size(173, 20);
			this.textBox6.TabIndex = 2;
			// 
			// lb_Serial_No_Hint
			// 
			this.lb_Serial_No_Hint.AutoSize = true;
			this.lb_Serial_No_Hint.Location = new System.Drawing.Point(309, 199);
			this.lb_Serial_No_Hint.Name = "lb_Serial_No_Hint";
			this.lb_Serial_No_Hint.Size = new System.Drawing.Size(191, 13);
			this.lb_Serial_No_Hint.TabIndex = 14;
			this.lb_Serial_No_Hint.Text = "(required)";
			// 
			// lb_First_Name_Hint
			// 
			this.lb_First_Name_Hint.AutoSize = true;
			this.lb_First_Name_Hint.Location = new System.Drawing.Point(308, 145);
			this.lb_First_Name_Hint.Name = "lb_First_Name_Hint";
			this.lb_First_Name_Hint.Size = new System.Drawing.Size(117, 13);
			this.lb_First_Name_Hint.TabIndex = 8;
			this.lb_First_Name_Hint.Text = "(required)";
			// 
			// pictureBox_Logo
			// 
			this.pictureBox_Logo.Image = global::NorviMex.Properties.Resources.NorviMexTiger_80x80;
			this.pictureBox_Logo.Location = new System.Drawing.Point(19, 11);
			this.pictureBox_Logo.Name = "pictureBox_Logo";
			this.pictureBox_Logo.Size = new System.Drawing.Size(80, 80);
			this.pictureBox_Logo.TabIndex = 17;
			this.pictureBox_Logo.TabStop = false;
			// 
			// lb_Web_Site_Info
			// 
			this.lb_Web_Site_Info.AutoSize = true;
			this.lb_Web_Site_Info.Location = new System.Drawing.Point(119, 91);
			this.lb_Web_Site_Info.Name = "lb_Web_Site_Info";
			this.lb_Web_Site_Info.Size = new System.Drawing.Size(191, 13);
			this.lb_Web_Site_Info.TabIndex = 5;
			this.lb_Web_Site_Info.Text = "More information about the product:";
			this.lb_Web_Site_Info.Click += new System.EventHandler(this.lb_Client_Input_Click);
			// 
			// link_Produkt_Web_Site
			// 
			this.link_Produkt_Web_Site.AutoSize = true;
			this.link_Produkt_Web_Site.Location = new System.Drawing.Point(323, 91);
			this.link_Produkt_Web_Site.Name = "link_Produkt_Web_Site";
			this.link_Produkt_Web_Site.Size = new System.Drawing.Size(194, 13);
			this.link_Produkt_Web_Site.TabIndex = 18;
			this.link_Produkt_Web_Site.TabStop = true;
			this.link_Produkt_Web_Site.Text = "Product web site";
			this.link_Produkt_Web_Site.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.link_Produkt_Web_Site_LinkClicked);
			// 
			// Form_GetLicense
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(690, 443);
			this.Controls.Add(this.link_Produkt_Web_Site);
			this.Controls.Add(this.pictureBox_Logo);
			this.Controls.Add(this.lb_If_License_Exists);
			this.Controls.Add(this.lb_Client_Category_Input);
			this.Controls.Add(this.lb_Serial_No_Hint);
			this.Controls.Add(this.lb_Email_Hint);
			this.Controls.Add(this.btn_Close);
			this.Controls.Add(this.lb_Info);
			this.Controls.Add(this.lb_License_Code_Hint);
			this.Controls.Add(this.lb_First_Name_Hint);
			this.Controls.Add(this.lb_Last_Name_Hint);
			this.Controls.Add(this.btn_License_Registration);
			this.Controls.Add(this.btn_Register_License);
			this.Controls.Add(this.lb_Web_Site_Info);
			this.Controls.Add(this.lb_Client_Input);
			this.Controls.Add(this.txt_License_Code);
			this.Controls.Add(this.lb_License_Code);
			this.Controls.Add(this.txt_Client_Email);
			this.Controls.Add(this.txt_Serial_No);
			this.Controls.Add(this.txt_Client_Last_Name);
			this.Controls.Add(this.txt_Client_First_Name);
			this.Controls.Add(this.lb_Serial_No);
			this.Controls.Add(this.lb_Last_Name);
			this.Controls.Add(this.lb_Email);
			this.Controls.Add(this.lb_First_Name);
			this.Name = "Form_GetLicense";
			this.Text = "Get License";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_Logo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

	}
}

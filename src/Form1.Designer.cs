using System;
using System.Data;
using System.Windows.Forms;

namespace VATRateChange
{
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btn_Cancel;
		private System.Windows.Forms.Button btn_Ok;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;

		public System.Data.SqlClient.SqlConnection Conn = null;
		public System.Data.SqlClient.SqlConnection tmpConn = null;
		private System.Windows.Forms.TextBox txt_Server;

		private string ConnStr = null;
		private System.Windows.Forms.TextBox txt_DB;
		private System.Windows.Forms.ComboBox cmb_NewVAT;
		private System.Windows.Forms.ComboBox cmb_OldVAT;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox chk_DefaultVAT;
		private System.Windows.Forms.CheckBox chk_RecurringVAT;
		private System.Windows.Forms.CheckBox chk_ProformaVAT;
		private System.Windows.Forms.Label lbl_header;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox txt_Password;
		private System.Windows.Forms.ComboBox cmb_Authentication;
		private System.Windows.Forms.TextBox txt_Username;
		private System.Windows.Forms.Label lbl_Authentication;
		private System.Windows.Forms.Label lbl_Password;
		private System.Windows.Forms.Label lbl_Username;
		private System.Windows.Forms.ComboBox cmb_Protocol;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private int intOldVATID = 0;
		private string strOldVATCode = "";
		private double dblOldVATRate = 0.00;
		private int intNewVATID = 0;
		private string strNewVATCode = "";
		private double dblNewVATRate = 0.00;

		public Form1()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.btn_Cancel = new System.Windows.Forms.Button();
			this.btn_Ok = new System.Windows.Forms.Button();
			this.txt_DB = new System.Windows.Forms.TextBox();
			this.txt_Server = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.cmb_NewVAT = new System.Windows.Forms.ComboBox();
			this.cmb_OldVAT = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.chk_DefaultVAT = new System.Windows.Forms.CheckBox();
			this.chk_RecurringVAT = new System.Windows.Forms.CheckBox();
			this.chk_ProformaVAT = new System.Windows.Forms.CheckBox();
			this.lbl_header = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.txt_Password = new System.Windows.Forms.TextBox();
			this.cmb_Authentication = new System.Windows.Forms.ComboBox();
			this.txt_Username = new System.Windows.Forms.TextBox();
			this.lbl_Authentication = new System.Windows.Forms.Label();
			this.lbl_Password = new System.Windows.Forms.Label();
			this.lbl_Username = new System.Windows.Forms.Label();
			this.cmb_Protocol = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// btn_Cancel
			// 
			this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btn_Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btn_Cancel.Location = new System.Drawing.Point(280, 440);
			this.btn_Cancel.Name = "btn_Cancel";
			this.btn_Cancel.Size = new System.Drawing.Size(112, 29);
			this.btn_Cancel.TabIndex = 12;
			this.btn_Cancel.Text = "&Cancel";
			this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
			// 
			// btn_Ok
			// 
			this.btn_Ok.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btn_Ok.Location = new System.Drawing.Point(168, 440);
			this.btn_Ok.Name = "btn_Ok";
			this.btn_Ok.Size = new System.Drawing.Size(101, 29);
			this.btn_Ok.TabIndex = 11;
			this.btn_Ok.Text = "&OK";
			this.btn_Ok.Click += new System.EventHandler(this.btn_Ok_Click);
			// 
			// txt_DB
			// 
			this.txt_DB.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.txt_DB.Location = new System.Drawing.Point(157, 49);
			this.txt_DB.Name = "txt_DB";
			this.txt_DB.Size = new System.Drawing.Size(213, 24);
			this.txt_DB.TabIndex = 1;
			// 
			// txt_Server
			// 
			this.txt_Server.Location = new System.Drawing.Point(157, 19);
			this.txt_Server.Name = "txt_Server";
			this.txt_Server.Size = new System.Drawing.Size(213, 24);
			this.txt_Server.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(18, 51);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 17);
			this.label2.TabIndex = 8;
			this.label2.Text = "Database Name";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(18, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(87, 17);
			this.label1.TabIndex = 6;
			this.label1.Text = "Server Name";
			// 
			// cmb_NewVAT
			// 
			this.cmb_NewVAT.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmb_NewVAT.Items.AddRange(new object[] {
            "A",
            "B",
            "C",
            "D",
            "E",
            "F",
            "G",
            "H",
            "I",
            "J",
            "K",
            "L",
            "M",
            "N",
            "O",
            "P",
            "Q",
            "R",
            "S",
            "T",
            "U",
            "V",
            "W",
            "X",
            "Y",
            "Z"});
			this.cmb_NewVAT.Location = new System.Drawing.Point(157, 339);
			this.cmb_NewVAT.Name = "cmb_NewVAT";
			this.cmb_NewVAT.Size = new System.Drawing.Size(68, 25);
			this.cmb_NewVAT.TabIndex = 10;
			// 
			// cmb_OldVAT
			// 
			this.cmb_OldVAT.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmb_OldVAT.Items.AddRange(new object[] {
            "A",
            "B",
            "C",
            "D",
            "E",
            "F",
            "G",
            "H",
            "I",
            "J",
            "K",
            "L",
            "M",
            "N",
            "O",
            "P",
            "Q",
            "R",
            "S",
            "T",
            "U",
            "V",
            "W",
            "X",
            "Y",
            "Z"});
			this.cmb_OldVAT.Location = new System.Drawing.Point(157, 304);
			this.cmb_OldVAT.Name = "cmb_OldVAT";
			this.cmb_OldVAT.Size = new System.Drawing.Size(70, 25);
			this.cmb_OldVAT.TabIndex = 9;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.Location = new System.Drawing.Point(11, 341);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(98, 17);
			this.label4.TabIndex = 24;
			this.label4.Text = "New VAT Code";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(11, 306);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(92, 17);
			this.label3.TabIndex = 23;
			this.label3.Text = "Old VAT Code";
			// 
			// chk_DefaultVAT
			// 
			this.chk_DefaultVAT.Location = new System.Drawing.Point(157, 211);
			this.chk_DefaultVAT.Name = "chk_DefaultVAT";
			this.chk_DefaultVAT.Size = new System.Drawing.Size(213, 30);
			this.chk_DefaultVAT.TabIndex = 6;
			this.chk_DefaultVAT.Text = "Default VAT Rate ";
			// 
			// chk_RecurringVAT
			// 
			this.chk_RecurringVAT.Location = new System.Drawing.Point(157, 239);
			this.chk_RecurringVAT.Name = "chk_RecurringVAT";
			this.chk_RecurringVAT.Size = new System.Drawing.Size(213, 30);
			this.chk_RecurringVAT.TabIndex = 7;
			this.chk_RecurringVAT.Text = "Recurring Transactions";
			// 
			// chk_ProformaVAT
			// 
			this.chk_ProformaVAT.Location = new System.Drawing.Point(157, 270);
			this.chk_ProformaVAT.Name = "chk_ProformaVAT";
			this.chk_ProformaVAT.Size = new System.Drawing.Size(213, 29);
			this.chk_ProformaVAT.TabIndex = 8;
			this.chk_ProformaVAT.Text = "Unpaid Proformas";
			// 
			// lbl_header
			// 
			this.lbl_header.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbl_header.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_header.ForeColor = System.Drawing.Color.Red;
			this.lbl_header.Location = new System.Drawing.Point(8, 10);
			this.lbl_header.Name = "lbl_header";
			this.lbl_header.Size = new System.Drawing.Size(364, 36);
			this.lbl_header.TabIndex = 31;
			this.lbl_header.Text = "Please take a backup of your DRIVE database before running this utility. ";
			this.lbl_header.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lbl_header);
			this.groupBox1.Location = new System.Drawing.Point(11, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(381, 49);
			this.groupBox1.TabIndex = 32;
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.cmb_Protocol);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.txt_Password);
			this.groupBox2.Controls.Add(this.cmb_Authentication);
			this.groupBox2.Controls.Add(this.txt_Username);
			this.groupBox2.Controls.Add(this.lbl_Authentication);
			this.groupBox2.Controls.Add(this.lbl_Password);
			this.groupBox2.Controls.Add(this.lbl_Username);
			this.groupBox2.Controls.Add(this.txt_DB);
			this.groupBox2.Controls.Add(this.txt_Server);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.chk_DefaultVAT);
			this.groupBox2.Controls.Add(this.chk_RecurringVAT);
			this.groupBox2.Controls.Add(this.chk_ProformaVAT);
			this.groupBox2.Controls.Add(this.cmb_NewVAT);
			this.groupBox2.Controls.Add(this.cmb_OldVAT);
			this.groupBox2.Location = new System.Drawing.Point(11, 49);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(381, 378);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			// 
			// txt_Password
			// 
			this.txt_Password.Location = new System.Drawing.Point(157, 142);
			this.txt_Password.Name = "txt_Password";
			this.txt_Password.Size = new System.Drawing.Size(213, 24);
			this.txt_Password.TabIndex = 4;
			// 
			// cmb_Authentication
			// 
			this.cmb_Authentication.FormattingEnabled = true;
			this.cmb_Authentication.Items.AddRange(new object[] {
            "Windows Authentication",
            "SQL Server Authentication"});
			this.cmb_Authentication.Location = new System.Drawing.Point(157, 78);
			this.cmb_Authentication.Name = "cmb_Authentication";
			this.cmb_Authentication.Size = new System.Drawing.Size(213, 25);
			this.cmb_Authentication.TabIndex = 2;
			this.cmb_Authentication.Text = "Windows Authentication";
			// 
			// txt_Username
			// 
			this.txt_Username.Location = new System.Drawing.Point(157, 111);
			this.txt_Username.Name = "txt_Username";
			this.txt_Username.Size = new System.Drawing.Size(213, 24);
			this.txt_Username.TabIndex = 3;
			// 
			// lbl_Authentication
			// 
			this.lbl_Authentication.AutoSize = true;
			this.lbl_Authentication.Location = new System.Drawing.Point(18, 83);
			this.lbl_Authentication.Name = "lbl_Authentication";
			this.lbl_Authentication.Size = new System.Drawing.Size(96, 17);
			this.lbl_Authentication.TabIndex = 90;
			this.lbl_Authentication.Text = "Authentication";
			// 
			// lbl_Password
			// 
			this.lbl_Password.AutoSize = true;
			this.lbl_Password.Location = new System.Drawing.Point(18, 147);
			this.lbl_Password.Name = "lbl_Password";
			this.lbl_Password.Size = new System.Drawing.Size(66, 17);
			this.lbl_Password.TabIndex = 92;
			this.lbl_Password.Text = "Password";
			// 
			// lbl_Username
			// 
			this.lbl_Username.AutoSize = true;
			this.lbl_Username.Location = new System.Drawing.Point(18, 116);
			this.lbl_Username.Name = "lbl_Username";
			this.lbl_Username.Size = new System.Drawing.Size(74, 17);
			this.lbl_Username.TabIndex = 91;
			this.lbl_Username.Text = "User Name";
			// 
			// cmb_Protocol
			// 
			this.cmb_Protocol.FormattingEnabled = true;
			this.cmb_Protocol.Items.AddRange(new object[] {
            "Named Pipes",
            "TCP/IP"});
			this.cmb_Protocol.Location = new System.Drawing.Point(156, 172);
			this.cmb_Protocol.Name = "cmb_Protocol";
			this.cmb_Protocol.Size = new System.Drawing.Size(213, 25);
			this.cmb_Protocol.TabIndex = 5;
			this.cmb_Protocol.Text = "Named Pipes";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(17, 177);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(114, 17);
			this.label5.TabIndex = 94;
			this.label5.Text = "Network Protocol";
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 17);
			this.ClientSize = new System.Drawing.Size(402, 478);
			this.Controls.Add(this.btn_Ok);
			this.Controls.Add(this.btn_Cancel);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "VAT Rate Change";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());

		}

		private void btn_Ok_Click(object sender, System.EventArgs e)
		{
			bool blnBillsGenerated = false;
			this.Cursor = Cursors.WaitCursor;
			// 1. ------- Validations

			if(ValidAll() == false)
			{
				this.Cursor = Cursors.Default;
				return;
			}

			if ( IsVATExist(cmb_OldVAT.Text.Trim()) == false ) 
			{
				MessageBox.Show("Old VAT Code does not exist in the Database", "Information");
				this.Cursor = Cursors.Default;
				return;
			}

			if ( IsVATExist(cmb_NewVAT.Text.Trim()) == false ) 
			{
				MessageBox.Show("New VAT Code does not exist in the Database", "Information");
				this.Cursor = Cursors.Default;
				return;
			}

			if (chk_DefaultVAT.Checked == false &
				chk_RecurringVAT.Checked == false &
				chk_ProformaVAT.Checked == false) 
			{
				MessageBox.Show("Please select at least one option", "Information");
				this.Cursor = Cursors.Default;
				return;
			}

			if ( cmb_OldVAT.Text.Trim() == cmb_NewVAT.Text.Trim() ) 
			{
				MessageBox.Show("Old VAT Code and New VAT Code must be different ", "Information");
				this.Cursor = Cursors.Default;
				return;
			}

			// 2. ------- Assignment and Message

			if (MessageBox.Show("Are you sure you want to continue ?","Confirmation",MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				OldVATDetails(cmb_OldVAT.Text.Trim());
				NewVATDetails(cmb_NewVAT.Text.Trim());

				strOldVATCode = cmb_OldVAT.Text.Trim();
				strNewVATCode = cmb_NewVAT.Text.Trim();

				// 3. ------- Process

				if (chk_DefaultVAT.Checked == true) 
				{
					UpdateClientDefaultVAT(intOldVATID,intNewVATID,strNewVATCode,dblNewVATRate);
					UpdateDefaultJobDefaultVAT(intOldVATID,intNewVATID,strNewVATCode,dblNewVATRate);
					UpdateJobDefaultVAT(intOldVATID,intNewVATID,strNewVATCode,dblNewVATRate);
					UpdateNominalAnalysisDefaultVAT(intOldVATID,intNewVATID);
					UpdateSupplierDefaultVAT(intOldVATID,intNewVATID,strNewVATCode,dblNewVATRate);
					UpdateWIPAnalysisDefaultVAT(strOldVATCode,strNewVATCode,dblNewVATRate);
					UpdateClientMandatoryDefaultVAT(intOldVATID,intNewVATID);
					UpdateJobMandatoryDefaultVAT(intOldVATID,intNewVATID);
					UpdateRecurringJobDefaultVAT(intOldVATID, intNewVATID, strNewVATCode, dblNewVATRate);
					UpdateSupplierMandatoryDefaultVAT(intOldVATID,intNewVATID);
				}

				if (chk_RecurringVAT.Checked == true) 
				{
					FetchInvoiceAndUpdateVAT();
				}

				if (chk_ProformaVAT.Checked == true) 
				{
					blnBillsGenerated = true;
					FetchUnpaidProforma() ;
				}

				if(blnBillsGenerated == true)
					MessageBox.Show("You must run recalculation to update balance");
				else
					MessageBox.Show("VAT Rate Changed Successfully");

				this.Close();
			}
			else
				this.Close();
		}

		private void btn_Cancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		#region Private methods

		private bool ValidAll() 
		{
			if (txt_Server.Text.Trim() == "") 
			{
				MessageBox.Show("Select DRIVE Database Server Name", "Information");
				txt_Server.Focus();
				txt_Server.Select();
				return false;
			}


			if (txt_DB.Text.Trim() == "") 
			{
				MessageBox.Show("Select DRIVE Database Name", "Information");
				txt_DB.Focus();
				txt_DB.Select();
				return false;
			}

			if (ConnectDRIVEDatabase() == false)
				return false;

			return true;
		}

		private bool ConnectDRIVEDatabase() 
		{
			bool boolOpen = true;

			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection();

			if(cmb_Authentication.Text == "Windows Authentication")
			{
				try
				{
					if(cmb_Protocol.Text == "Named Pipes")
						ConnStr = "Server = np:" + txt_Server.Text.Trim() + "; Database = " + txt_DB.Text.Trim() + "; Trusted_Connection = True;";    	//Win NT & 2000
					else
						ConnStr = "Server = tcp:" + txt_Server.Text.Trim() + "; Database = " + txt_DB.Text.Trim() + "; Trusted_Connection = True;";    	//Win 2003

					objSQlConn.ConnectionString = ConnStr;
					objSQlConn.Open();
					objSQlConn.Close();
				}
				catch(Exception) 
				{
					boolOpen = false;
				}
			}
			else
			{
				try 
				{
					if(cmb_Protocol.Text == "Named Pipes")
						ConnStr = "Server = np:" + txt_Server.Text.Trim() + "; Database = " + txt_DB.Text.Trim() + "; User ID = " + txt_Username.Text.Trim() 
							+ "; Password = " + txt_Password.Text.Trim() + "; Trusted_Connection = False; PersistSecurityInfo = True;";
					else
						ConnStr = "Server = tcp:" + txt_Server.Text.Trim() + "; Database = " + txt_DB.Text.Trim() + "; User ID = " + txt_Username.Text.Trim() 
							+ "; Password = " + txt_Password.Text.Trim() + "; Trusted_Connection = False; PersistSecurityInfo = True;";

					objSQlConn.ConnectionString = ConnStr;
					objSQlConn.Open();
					objSQlConn.Close();
				}
				catch(Exception) 
				{
					boolOpen = false;
				}
			}
			return (boolOpen);
		}

		private bool IsVATExist(string strCode) 
		{
			bool blnVATExist = false;
			Cursor.Current = Cursors.WaitCursor;

			string strSql = "Select count(*) as CNT From VATRate where Code=@Code";

			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			objSQlConn.Close();
			objSQlConn.Open();
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand(strSql,objSQlConn);
			objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Code",System.Data.SqlDbType.VarChar));
			objSQlComm.Parameters["@Code"].Value = strCode;
			try 
			{
				System.Data.SqlClient.SqlDataReader objSQLReader = null;
				objSQLReader = objSQlComm.ExecuteReader();
				if (objSQLReader.Read()==true) 
				{
					if (Convert.ToInt32(objSQLReader["CNT"].ToString()) >0)
						blnVATExist = true;
				}

				objSQlComm.Dispose();
				objSQlConn.Close();
				objSQlConn.Dispose();
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.ToString()); 
				objSQlComm.Dispose();
				objSQlConn.Close();
				objSQlConn.Dispose();
				return false;
			}
			return blnVATExist;
		}

		private bool IsVATExistMasterControl(int intTranID,string strType) 
		{
			bool blnVATExist = false;
			Cursor.Current = Cursors.WaitCursor;
			string strSql = "";

			if(strType == "RecurringBill")
				strSql = "Select Count(*) as CNT from RecurringJournal where TranID=" + intTranID.ToString() + " and trantype='Sales Invoice' and  transubtype='Master Control' and VATID<>0 ";

			if(strType == "ProformaBill")
				strSql = "Select Count(*) as CNT from Journal where TranID=" + intTranID.ToString() + " and trantype='Sales Invoice' and  transubtype='Master Control' and VATID<>0 ";

			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			objSQlConn.Close();
			objSQlConn.Open();
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand(strSql,objSQlConn);
			try 
			{
				System.Data.SqlClient.SqlDataReader objSQLReader = null;
				objSQLReader = objSQlComm.ExecuteReader();
				if (objSQLReader.Read()==true) 
				{
					if (Convert.ToInt32(objSQLReader["CNT"].ToString()) >0)
						blnVATExist = true;
				}

				objSQlComm.Dispose();
				objSQlConn.Close();
				objSQlConn.Dispose();
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.ToString()); 
				objSQlComm.Dispose();
				objSQlConn.Close();
				objSQlConn.Dispose();
				return false;
			}
			return blnVATExist;
		}

		private void NewVATDetails(string strNewVATCode) 
		{
			string strSql = "Select * From VATRate where Code=@Code";
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			objSQlConn.Close();
			objSQlConn.Open();
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand(strSql,objSQlConn);
			objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Code",System.Data.SqlDbType.VarChar));
			objSQlComm.Parameters["@Code"].Value = strNewVATCode;
			try 
			{
				System.Data.SqlClient.SqlDataReader objSQLReader = null;
				objSQLReader = objSQlComm.ExecuteReader();
				if (objSQLReader.Read()==true) 
				{
					intNewVATID = Convert.ToInt32(objSQLReader["ID"].ToString());
					dblNewVATRate = Convert.ToDouble(objSQLReader["Rate"].ToString());
				}
				objSQlComm.Dispose();
				objSQlConn.Close();
				objSQlConn.Dispose();
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.ToString()); 
				objSQlComm.Dispose();
				objSQlConn.Close();
				objSQlConn.Dispose();
			}
		}

		private void OldVATDetails(string strOldVATCode) 
		{
			string strSql = "Select * From VATRate where Code=@Code";
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			objSQlConn.Close();
			objSQlConn.Open();
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand(strSql,objSQlConn);
			objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Code",System.Data.SqlDbType.VarChar));
			objSQlComm.Parameters["@Code"].Value = strOldVATCode;
			try 
			{
				System.Data.SqlClient.SqlDataReader objSQLReader = null;
				objSQLReader = objSQlComm.ExecuteReader();
				if (objSQLReader.Read()==true) 
				{
					intOldVATID = Convert.ToInt32(objSQLReader["ID"].ToString());
					dblOldVATRate = Convert.ToDouble(objSQLReader["Rate"].ToString());
				}
				objSQlComm.Dispose();
				objSQlConn.Close();
				objSQlConn.Dispose();
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.ToString()); 
				objSQlComm.Dispose();
				objSQlConn.Close();
				objSQlConn.Dispose();
			}
		}

		private void FetchClientDefaultVAT(string strConnstr, int intOldVATID,int intNewVATID,string strNewVATCode,double dblNewVATRate)
		{		
			Cursor.Current = Cursors.WaitCursor;
			DataTable dtblClient =  new DataTable();
			int intID=0;
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(strConnstr);
			if (objSQlConn.State == ConnectionState.Closed) 
			{
				objSQlConn.Open();
			}
				
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			objSQlComm.Connection = objSQlConn;

			string strSql = "Select * from Client where VATID=" + intOldVATID.ToString() ;
			objSQlComm.CommandText = strSql;
			try 
			{
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter();       
				myDataAdapter.SelectCommand = objSQlComm;
				myDataAdapter.Fill(dtblClient);
				foreach(DataRow mydatarow in dtblClient.Rows)
				{
					intID = Convert.ToInt32(mydatarow["ID"].ToString().Trim());
					UpdateClientDefaultVAT(objSQlComm, intID, intNewVATID,strNewVATCode,dblNewVATRate);
				}
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.Message ); 
				return;
			}

			objSQlComm.Dispose();
			objSQlConn.Close();
			objSQlConn.Dispose();
			Cursor.Current = Cursors.Default;
		}

		private void UpdateClientDefaultVAT(System.Data.SqlClient.SqlCommand objSQlComm, int intID,int intNewVATID,string strVATCODE,double dblVATRATE)
		{
			try
			{
				objSQlComm.Parameters.Clear();
				string strSql ="Update Client Set VATID=@VATID,VATCODE=@VATCODE,VATRATE=@VATRATE where ID=@ID " ;

				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCODE",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCODE"].Value = strVATCODE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRATE",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRATE"].Value = dblVATRATE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@ID"].Value = intID;
				objSQlComm.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void FetchDefaultJobVAT(string strConnstr, int intOldVATID,int intNewVATID,string strNewVATCode,double dblNewVATRate)
		{		
			Cursor.Current = Cursors.WaitCursor;
			DataTable dtblDefaultJob =  new DataTable();
			int intID=0;
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(strConnstr);
			if (objSQlConn.State == ConnectionState.Closed) 
			{
				objSQlConn.Open();
			}
				
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			objSQlComm.Connection = objSQlConn;

			string strSql = "Select * from DefaultJob where VATID=" + intOldVATID.ToString() ;
			objSQlComm.CommandText = strSql;
			try 
			{
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter();       
				myDataAdapter.SelectCommand = objSQlComm;
				myDataAdapter.Fill(dtblDefaultJob);
				foreach(DataRow mydatarow in dtblDefaultJob.Rows)
				{
					intID = Convert.ToInt32(mydatarow["ID"].ToString().Trim());
					UpdateDefaultJOBVAT(objSQlComm, intID, intNewVATID,strNewVATCode,dblNewVATRate);
				}
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.Message ); 
				return;
			}

			objSQlComm.Dispose();
			objSQlConn.Close();
			objSQlConn.Dispose();
			Cursor.Current = Cursors.Default;
		}

		private void UpdateDefaultJOBVAT(System.Data.SqlClient.SqlCommand objSQlComm, int intID,int intNewVATID,string strVATCODE,double dblVATRATE)
		{
			try
			{
				objSQlComm.Parameters.Clear();
				string strSql ="Update DefaultJob Set VATID=@VATID,VATCODE=@VATCODE,VATRATE=@VATRATE where ID=@ID " ;

				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCODE",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCODE"].Value = strVATCODE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRATE",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRATE"].Value = dblVATRATE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@ID"].Value = intID;
				objSQlComm.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void FetchJobDefaultVAT(string strConnstr, int intOldVATID,int intNewVATID,string strNewVATCode,double dblNewVATRate)
		{		
			Cursor.Current = Cursors.WaitCursor;
			DataTable dtblJob =  new DataTable();
			int intID=0;
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(strConnstr);
			if (objSQlConn.State == ConnectionState.Closed) 
			{
				objSQlConn.Open();
			}
				
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			objSQlComm.Connection = objSQlConn;

			string strSql = "Select * from JOB where VATID=" + intOldVATID.ToString() ;
			objSQlComm.CommandText = strSql;
			try 
			{
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter();       
				myDataAdapter.SelectCommand = objSQlComm;
				myDataAdapter.Fill(dtblJob);
				foreach(DataRow mydatarow in dtblJob.Rows)
				{
					intID = Convert.ToInt32(mydatarow["ID"].ToString().Trim());
					UpdateJobDefaultVAT(objSQlComm, intID, intNewVATID,strNewVATCode,dblNewVATRate);
				}
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.Message ); 
				return;
			}

			objSQlComm.Dispose();
			objSQlConn.Close();
			objSQlConn.Dispose();
			Cursor.Current = Cursors.Default;
		}

		private void UpdateJobDefaultVAT(System.Data.SqlClient.SqlCommand objSQlComm, int intID,int intNewVATID,string strVATCODE,double dblVATRATE)
		{
			try
			{
				objSQlComm.Parameters.Clear();
				string strSql ="Update JOB Set VATID=@VATID,VATCODE=@VATCODE,VATRATE=@VATRATE where ID=@ID " ;

				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCODE",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCODE"].Value = strVATCODE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRATE",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRATE"].Value = dblVATRATE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@ID"].Value = intID;
				objSQlComm.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void FetchSupplierDefaultVAT(string strConnstr, int intOldVATID,int intNewVATID,string strNewVATCode,double dblNewVATRate)
		{		
			Cursor.Current = Cursors.WaitCursor;
			DataTable dtblSupplier =  new DataTable();
			int intID=0;
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(strConnstr);
			if (objSQlConn.State == ConnectionState.Closed) 
			{
				objSQlConn.Open();
			}
				
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			objSQlComm.Connection = objSQlConn;

			string strSql = "Select * from Supplier where VATID=" + intOldVATID.ToString() ;
			objSQlComm.CommandText = strSql;
			try 
			{
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter();       
				myDataAdapter.SelectCommand = objSQlComm;
				myDataAdapter.Fill(dtblSupplier);
				foreach(DataRow mydatarow in dtblSupplier.Rows)
				{
					intID = Convert.ToInt32(mydatarow["ID"].ToString().Trim());
					UpdateSupplierDefaultVAT(objSQlComm, intID, intNewVATID,strNewVATCode,dblNewVATRate);
				}
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.Message ); 
				return;
			}

			objSQlComm.Dispose();
			objSQlConn.Close();
			objSQlConn.Dispose();
			Cursor.Current = Cursors.Default;
		}

		private void UpdateSupplierDefaultVAT(System.Data.SqlClient.SqlCommand objSQlComm, int intID,int intNewVATID,string strVATCODE,double dblVATRATE)
		{
			try
			{
				objSQlComm.Parameters.Clear();
				string strSql ="Update Supplier Set VATID=@VATID,VATCODE=@VATCODE,VATRATE=@VATRATE where ID=@ID " ;

				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCODE",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCODE"].Value = strVATCODE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRATE",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRATE"].Value = dblVATRATE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@ID"].Value = intID;
				objSQlComm.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void FetchNominalDefaultVAT(string strConnstr, int intOldVATID,int intNewVATID)
		{		
			Cursor.Current = Cursors.WaitCursor;
			DataTable dtblNominal =  new DataTable();
			int intID=0;
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(strConnstr);
			if (objSQlConn.State == ConnectionState.Closed) 
			{
				objSQlConn.Open();
			}
				
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			objSQlComm.Connection = objSQlConn;

			string strSql = "Select * from NominalAnalysis where DefVATID=" + intOldVATID.ToString() ;
			objSQlComm.CommandText = strSql;
			try 
			{
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter();       
				myDataAdapter.SelectCommand = objSQlComm;
				myDataAdapter.Fill(dtblNominal);
				foreach(DataRow mydatarow in dtblNominal.Rows)
				{
					intID = Convert.ToInt32(mydatarow["ID"].ToString().Trim());
					UpdateNominalDefaultVAT(objSQlComm, intID, intNewVATID);
				}
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.Message ); 
				return;
			}

			objSQlComm.Dispose();
			objSQlConn.Close();
			objSQlConn.Dispose();
			Cursor.Current = Cursors.Default;
		}
		
		private void UpdateNominalDefaultVAT(System.Data.SqlClient.SqlCommand objSQlComm, int intID,int intNewVATID)
		{
			try
			{
				objSQlComm.Parameters.Clear();
				string strSql ="Update NominalAnalysis Set DefVATID=@DefVATID where ID=@ID " ;

				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@DefVATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@DefVATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@ID"].Value = intID;
				objSQlComm.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void FetchWIPAnalysisDefaultVAT(string strConnstr, string strOldVATCode,string strNewVATCode,double dblNewVATRate)
		{		
			Cursor.Current = Cursors.WaitCursor;
			DataTable dtblWIPAnalysis =  new DataTable();
			int intID=0;
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(strConnstr);
			if (objSQlConn.State == ConnectionState.Closed) 
			{
				objSQlConn.Open();
			}
				
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			objSQlComm.Connection = objSQlConn;

			string strSql = "Select * from WIPAnalysis where Type='Outlay' and VATCode=@OldVATCode";
			objSQlComm.CommandText = strSql;
			objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@OldVATCode",System.Data.SqlDbType.VarChar));
			objSQlComm.Parameters["@OldVATCode"].Value = strOldVATCode;
			try 
			{
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter();       
				myDataAdapter.SelectCommand = objSQlComm;
				myDataAdapter.Fill(dtblWIPAnalysis);
				foreach(DataRow mydatarow in dtblWIPAnalysis.Rows)
				{
					intID = Convert.ToInt32(mydatarow["ID"].ToString().Trim());
					UpdateWIPAnalysisDefaultVAT(objSQlComm, intID,strNewVATCode,dblNewVATRate);
				}
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.Message ); 
				return;
			}

			objSQlComm.Dispose();
			objSQlConn.Close();
			objSQlConn.Dispose();
			Cursor.Current = Cursors.Default;
		}
		
		private void UpdateWIPAnalysisDefaultVAT(System.Data.SqlClient.SqlCommand objSQlComm, int intID, string strNewVATCode,double dblNewVATRate)
		{
			try
			{
				objSQlComm.Parameters.Clear();
				string strSql ="Update WIPAnalysis Set VATCode=@VATCode,VATRate=@VATRate where ID=@ID " ;

				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCode",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCode"].Value = strNewVATCode;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRate",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRate"].Value = dblNewVATRate;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@ID"].Value = intID;
				objSQlComm.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void FetchInvoiceAndUpdateVAT()
		{		
			Cursor.Current = Cursors.WaitCursor;
			DataTable dtblInvoice =  new DataTable();
			int intTranID=0;
			string strSql = "Select Distinct TranID from RecurringJournal where TranType='Sales Invoice' and VATRate=" + dblOldVATRate.ToString(System.Globalization.CultureInfo.InvariantCulture) ;

			try 
			{
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter(strSql,ConnStr);       
				myDataAdapter.Fill(dtblInvoice);
				foreach(DataRow mydatarow in dtblInvoice.Rows)
				{
					intTranID = Convert.ToInt32(mydatarow["TranID"].ToString().Trim());
					FetchInvoiceAndUpdateVAT(intTranID,strNewVATCode);
				}
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.Message ); 
				return;
			}
			Cursor.Current = Cursors.Default;
		}
		
		private void FetchInvoiceAndUpdateVAT(int intTranID,string strNewVATCode)
		{
			Cursor.Current = Cursors.WaitCursor;
			DataTable dtblAnalysis =  new DataTable();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			if (objSQlConn.State == ConnectionState.Closed) 
			{
				objSQlConn.Open();
			}
			
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			objSQlComm.Connection = objSQlConn;
			int intID=0;
			int intVatRefID=0;
			string strTranSubType="";
			double dblNetAmount=0;
			double dblVATAmount=0;
			double dblGrossAmount=0;

			string strSql = "Select ID,VatRefID,TranSubType,Debit,Credit,NetAmount,VatAmount,GrossAmount,VATID,VATCode,VATRate from RecurringJournal ";
				strSql = strSql + "where TranID=" + intTranID.ToString() + " and TranType='Sales Invoice' and TranSubType='Analysis' and VATRate=" + dblOldVATRate.ToString(System.Globalization.CultureInfo.InvariantCulture);
			try 
			{
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter(strSql,objSQlConn);       
				myDataAdapter.Fill(dtblAnalysis);
				foreach(DataRow mydatarow in dtblAnalysis.Rows)
				{
					intID = 0;intVatRefID = 0;strTranSubType = "";dblNetAmount = 0;dblVATAmount=0;dblGrossAmount=0;

					intID = Convert.ToInt32(mydatarow["ID"].ToString().Trim());
					intVatRefID = Convert.ToInt32(mydatarow["VatRefID"].ToString().Trim());
					strTranSubType = mydatarow["TranSubType"].ToString().Trim();
					dblNetAmount = Convert.ToDouble(mydatarow["NetAmount"].ToString().Trim());

					dblVATAmount = Math.Round((dblNetAmount * (dblNewVATRate / 100)),2);											
					dblGrossAmount = dblNetAmount + dblVATAmount;				
					
					UpdateJournal(objSQlComm,intID,strTranSubType,dblNetAmount,dblVATAmount,dblGrossAmount,intNewVATID,strNewVATCode,dblNewVATRate);
					if(intVatRefID != 0)
						UpdateJournal(objSQlComm,intVatRefID,"",dblVATAmount,dblVATAmount,dblVATAmount,intNewVATID,strNewVATCode,dblNewVATRate);
				}

				if(IsVATExistMasterControl(intTranID,"RecurringBill") == true)
					UpdateJournalMasterControlAndControl(objSQlComm,intTranID,intNewVATID,strNewVATCode,dblNewVATRate);
				else
					UpdateJournalMasterControlAndControl(objSQlComm,intTranID,0,"",0);
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.Message ); 
				objSQlComm.Dispose();
				objSQlConn.Close();
				return;
			}
			Cursor.Current = Cursors.Default;
			objSQlConn.Close();
		}

		private void UpdateJournal(System.Data.SqlClient.SqlCommand objSQlComm, int intID,string strTranSubType,double dblNetAmt,double dblVATAmt,double dblGrossAmt,int intVATID,string strVATCode,double VATRate) 
		{
			try
			{
				objSQlComm.Parameters.Clear();
				string strSql ="Update RecurringJournal Set debit=@debit,Credit=@credit,NetAmount=@NetAmount,VATAmount=@VATAmount,GrossAmount=@GrossAmount,VATID=@VATID,VATCode=@VATCode,VATRate=@VATRate where ID = @ID";
				objSQlComm.CommandText = strSql;

				if(strTranSubType == "Master Control" | strTranSubType == "Control")
				{
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Debit",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@Debit"].Value = dblGrossAmt;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Credit",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@Credit"].Value = 0;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@NetAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@NetAmount"].Value = dblNetAmt;
				}
				else
				{
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Debit",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@Debit"].Value = 0;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Credit",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@Credit"].Value = dblNetAmt;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@NetAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@NetAmount"].Value = dblNetAmt;
				}
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATAmount",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATAmount"].Value = dblVATAmt;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@GrossAmount",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@GrossAmount"].Value = dblGrossAmt;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCode",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCode"].Value = strVATCode;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRate",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRate"].Value = VATRate;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@ID"].Value = intID;
				objSQlComm.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void UpdateJournalMasterControlAndControl(System.Data.SqlClient.SqlCommand objSQlComm,int intTranID,int intVATID,string strVATCode,double VATRate) 
		{
			try
			{
				double dblVatAmount = 0;
				string strSql = "";
				objSQlComm.Parameters.Clear();

				strSql = "Select Sum(VatAmount) as VATAmount from RecurringJournal where TranID=" + intTranID.ToString() + " and TranType='Sales Invoice' and TranSubType='VAT' ";
				objSQlComm.CommandText = strSql;

				System.Data.SqlClient.SqlDataReader myVATReader =null;
				myVATReader = objSQlComm.ExecuteReader();
				if(myVATReader.Read() == true)
					dblVatAmount = Convert.ToDouble(myVATReader["VATAmount"].ToString());
				myVATReader.Close();

				objSQlComm.Parameters.Clear();
				strSql ="Update RecurringJournal Set Debit=Netamount+@VATAmount,VATAmount=@VATAmount,GrossAmount=Netamount+@VATAmount,VATID=@VATID,VATCode=@VATCode,VATRate=@VATRate ";
				strSql = strSql + "where TranID=" + intTranID.ToString() + " and TranType='Sales Invoice' and TranSubType in ('Master Control','Control')";
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATAmount",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATAmount"].Value = dblVatAmount;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCode",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCode"].Value = strVATCode;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRate",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRate"].Value = VATRate;

				objSQlComm.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void FetchUnpaidProforma()
		{		
			Cursor.Current = Cursors.WaitCursor;
			DataTable dtblProforma =  new DataTable();
			int intTranID=0;
			string strSql = "Select Distinct J1.TranID from Journal J1, Journal J2 where " ;
			strSql = strSql + "J2.TranID=J1.TranID and J1.TranType='Sales Invoice' and J1.TranSubType='Analysis' and J2.ProformaBill='Yes' ";
			strSql = strSql + "and J2.AllocAmount=0 and J2.TranSubType='Master Control' and J1.VATRate=" + dblOldVATRate.ToString(System.Globalization.CultureInfo.InvariantCulture);

			try 
			{
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter(strSql,ConnStr);       
				myDataAdapter.Fill(dtblProforma);
				foreach(DataRow mydatarow in dtblProforma.Rows)
				{
					intTranID = Convert.ToInt32(mydatarow["TranID"].ToString().Trim());
					FetchUnpaidProforma(intTranID,strNewVATCode);
				}
			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.Message ); 
				return;
			}
			Cursor.Current = Cursors.Default;
		}
		
		private void FetchUnpaidProforma(int intTranID,string strNewVATCode)
		{
			Cursor.Current = Cursors.WaitCursor;
			DataTable dtblProforma =  new DataTable();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			if (objSQlConn.State == ConnectionState.Closed) 
			{
				objSQlConn.Open();
			}
			
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			objSQlComm.Connection = objSQlConn;
			int intID=0;
			int intVatRefID=0;
			string strTranSubType="";
			double dblNetAmount=0;
			double dblVATAmount=0;
			double dblGrossAmount=0;

			string strSql = "Select * from Journal ";
			strSql = strSql + "where TranID=" + intTranID.ToString() + " and TranType='Sales Invoice' and TranSubType in('Analysis','VAT') and ProformaBill='Yes' and VATRate=" + dblOldVATRate.ToString(System.Globalization.CultureInfo.InvariantCulture);

			try 
			{
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter(strSql,objSQlConn);       
				myDataAdapter.Fill(dtblProforma);
				foreach(DataRow mydatarow in dtblProforma.Rows)
				{
					intID = 0;intVatRefID = 0;strTranSubType = "";dblNetAmount = 0;dblVATAmount=0;dblGrossAmount=0;

					intID = Convert.ToInt32(mydatarow["ID"].ToString().Trim());
					intVatRefID = Convert.ToInt32(mydatarow["VatRefID"].ToString().Trim());
					strTranSubType = mydatarow["TranSubType"].ToString().Trim();
					dblNetAmount = Convert.ToDouble(mydatarow["NetAmount"].ToString().Trim());
					dblVATAmount = Math.Round((dblNetAmount * (dblNewVATRate / 100)),2);											
					dblGrossAmount = dblNetAmount + dblVATAmount;				
					
					UpdateUnpaidProformaJournal(objSQlComm,intID,strTranSubType,dblNetAmount,dblVATAmount,dblGrossAmount,intNewVATID,strNewVATCode,dblNewVATRate);
				}

				if(IsVATExistMasterControl(intTranID,"ProformaBill") == true)
					UpdateUnpaidProformaMasterControlAndControl(objSQlComm,intTranID,intNewVATID,strNewVATCode,dblNewVATRate);
				else
					UpdateUnpaidProformaMasterControlAndControl(objSQlComm,intTranID,0,"",0);

				UpdateUnpaidProformaWIP(objSQlComm,intTranID);

			}
			catch (System.Data.SqlClient.SqlException se) 
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(se.Message ); 
				objSQlComm.Dispose();
				objSQlConn.Close();
				return;
			}
			Cursor.Current = Cursors.Default;
			objSQlConn.Close();
		}

		private double GetInvoiceNetAmount(System.Data.SqlClient.SqlCommand objSQlComm,int intTranID)
		{
			double dblNetAmt = 0;
			string strSql = "";
			objSQlComm.Parameters.Clear();
			strSql = "Select NetAmount from Journal where TranID=" + intTranID.ToString() + " and TranType='Sales Invoice' and TranSubType='Master Control' ";
			objSQlComm.CommandText = strSql;

			System.Data.SqlClient.SqlDataReader myVATReader =null;
			myVATReader = objSQlComm.ExecuteReader();
			if(myVATReader.Read() == true)
				dblNetAmt = Convert.ToDouble(myVATReader["NetAmount"].ToString());
			myVATReader.Close();
			return dblNetAmt;
		}

		private void UpdateUnpaidProformaJournal(System.Data.SqlClient.SqlCommand objSQlComm, int intID,string strTranSubType,double dblNetAmt,double dblVATAmt,double dblGrossAmt,int intNewVATID,string strNewVATCode,double dblNewVATRate) 
		{
			try
			{
				objSQlComm.Parameters.Clear();
				string strSql ="Update Journal Set debit=@debit,Credit=@credit,NetAmount=@NetAmount,VATAmount=@VATAmount,GrossAmount=@GrossAmount,";
				strSql = strSql + "VATID=@VATID,VATCode=@VATCode,VATRate=@VATRate,Convdebit=@Convdebit,ConvCredit=@ConvCredit,ConvNetAmount=@ConvNetAmount,";
				strSql = strSql + "ConvVATAmount=@ConvVATAmount,ConvGrossAmount=@ConvGrossAmount where ID = @ID";
				objSQlComm.CommandText = strSql;

				if(strTranSubType == "Analysis" || strTranSubType == "VAT")
				{
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Debit",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@Debit"].Value = 0;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Convdebit",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@Convdebit"].Value = 0;
					if(strTranSubType == "VAT")
					{
						objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Credit",System.Data.SqlDbType.Decimal));
						objSQlComm.Parameters["@Credit"].Value = dblVATAmt;
						objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ConvCredit",System.Data.SqlDbType.Decimal));
						objSQlComm.Parameters["@ConvCredit"].Value = dblVATAmt;
					}
					else
					{
						objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Credit",System.Data.SqlDbType.Decimal));
						objSQlComm.Parameters["@Credit"].Value = dblNetAmt;
						objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ConvCredit",System.Data.SqlDbType.Decimal));
						objSQlComm.Parameters["@ConvCredit"].Value = dblNetAmt;
					}
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@NetAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@NetAmount"].Value = dblNetAmt;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ConvNetAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@ConvNetAmount"].Value = dblNetAmt;

					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@VATAmount"].Value = dblVATAmt;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@GrossAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@GrossAmount"].Value = dblGrossAmt;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ConvVATAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@ConvVATAmount"].Value = dblVATAmt;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ConvGrossAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@ConvGrossAmount"].Value = dblGrossAmt;

					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
					objSQlComm.Parameters["@VATID"].Value = intNewVATID;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCode",System.Data.SqlDbType.VarChar));
					objSQlComm.Parameters["@VATCode"].Value = strNewVATCode;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRate",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@VATRate"].Value = dblNewVATRate;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ID",System.Data.SqlDbType.Int));
					objSQlComm.Parameters["@ID"].Value = intID;
					objSQlComm.ExecuteNonQuery();
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void UpdateUnpaidProformaMasterControlAndControl(System.Data.SqlClient.SqlCommand objSQlComm,int intTranID,int intVATID,string strVATCode,double VATRate) 
		{
			try
			{
				double dblVatAmount = 0;
				string strSql = "";
				objSQlComm.Parameters.Clear();
				strSql = "Select Sum(VatAmount) as VATAmount from Journal where TranID=" + intTranID.ToString() + " and TranType='Sales Invoice' and TranSubType='VAT' ";
				objSQlComm.CommandText = strSql;

				System.Data.SqlClient.SqlDataReader myVATReader =null;
				myVATReader = objSQlComm.ExecuteReader();
				if(myVATReader.Read() == true)
					dblVatAmount = Convert.ToDouble(myVATReader["VATAmount"].ToString());
				myVATReader.Close();

				objSQlComm.Parameters.Clear();
				strSql ="Update Journal Set Debit=Netamount+@VATAmount,VATAmount=@VATAmount,GrossAmount=Netamount+@VATAmount,";
				strSql = strSql + "ConvDebit=ConvNetamount+@VATAmount,ConvVATAmount=@VATAmount,ConvGrossAmount=ConvNetamount+@VATAmount,";
				strSql = strSql + "VATID=@VATID,VATCode=@VATCode,VATRate=@VATRate where TranID=" + intTranID.ToString() + " and TranType='Sales Invoice'";
				strSql = strSql + "and TranSubType = 'Master Control' ";
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATAmount",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATAmount"].Value = dblVatAmount;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCode",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCode"].Value = strVATCode;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRate",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRate"].Value = VATRate;

				objSQlComm.ExecuteNonQuery();

				// -----------------------------

				objSQlComm.Parameters.Clear();

				// Drop temp table
				try
				{
					strSql ="DROP Table TempVATPatch ";
					objSQlComm.CommandText = strSql;
					objSQlComm.ExecuteNonQuery();
				}
				catch{}

				strSql=	"Select TranID, CostCentreID, SUM(Credit) AS Gross INTO TempVATPatch FROM Journal  ";
				strSql = strSql + "WHERE TranType='Sales Invoice' AND TranSubType IN ('VAT','Analysis') AND TranID=" + intTranID.ToString() + " ";
				strSql = strSql + "GROUP BY TranID, CostCentreID ";
				objSQlComm.CommandText = strSql;
				objSQlComm.ExecuteNonQuery();

				strSql=	"Update Journal Set GrossAmount=TempVATPatch.Gross ";
				strSql = strSql + "FROM Journal, TempVATPatch where Journal.TranID = TempVATPatch.TranID AND Journal.CostCentreID=TempVATPatch.CostCentreID and Journal.TranType='Sales Invoice' ";
				strSql = strSql + "and Journal.TranSubType = 'Control' ";
				objSQlComm.CommandText = strSql;
				objSQlComm.ExecuteNonQuery();

				strSql=	"Update Journal Set VATAmount=GrossAmount-NetAmount, Debit=GrossAmount, ConvDebit=GrossAmount, ConvGrossAmount=GrossAmount, COnvVATAmount=GrossAmount-NetAmount ";
				strSql = strSql + "WHERE TranID=" + intTranID.ToString() + " AND TranType='Sales Invoice' ";
				strSql = strSql + "and TranSubType = 'Control' ";
				objSQlComm.CommandText = strSql;
				objSQlComm.ExecuteNonQuery();

				// Drop temp table
				try
				{
					strSql ="DROP Table TempVATPatch ";
					objSQlComm.CommandText = strSql;
					objSQlComm.ExecuteNonQuery();
				}
				catch{}

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void UpdateUnpaidProformaControl(System.Data.SqlClient.SqlCommand objSQlComm,int intTranID,double dblTNAmt,double dblNAmt, int intVATID,string strVATCode,double VATRate) 
		{
			try
			{
				double dblVatAmount = 0;
				string strSql = "";
				objSQlComm.Parameters.Clear();
				strSql = "Select Sum(VatAmount) as VATAmount from Journal where TranID=" + intTranID.ToString() + " and TranType='Sales Invoice' and TranSubType='VAT' ";
				objSQlComm.CommandText = strSql;

				System.Data.SqlClient.SqlDataReader myVATReader =null;
				myVATReader = objSQlComm.ExecuteReader();
				if(myVATReader.Read() == true)
					dblVatAmount = Convert.ToDouble(myVATReader["VATAmount"].ToString());
				myVATReader.Close();

				objSQlComm.Parameters.Clear();
				strSql ="Update Journal Set Debit=Netamount+@VATAmount,VATAmount=@VATAmount,GrossAmount=Netamount+@VATAmount,";
				strSql = strSql + "ConvDebit=ConvNetamount+@VATAmount,ConvVATAmount=@VATAmount,ConvGrossAmount=ConvNetamount+@VATAmount,";
				strSql = strSql + "VATID=@VATID,VATCode=@VATCode,VATRate=@VATRate where TranID=" + intTranID.ToString() + " and TranType='Sales Invoice'";
				strSql = strSql + "and TranSubType in ('Control') and NetAmount=" + dblNAmt.ToString(System.Globalization.CultureInfo.InvariantCulture);
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATAmount",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATAmount"].Value = Math.Round((dblVatAmount * dblNAmt / dblTNAmt),2);
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCode",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCode"].Value = strVATCode;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRate",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRate"].Value = VATRate;

				objSQlComm.ExecuteNonQuery();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void UpdateUnpaidProformaWIP(System.Data.SqlClient.SqlCommand objSQlComm, int intTranID)
		{
			try
			{
				int intJournalID = 0;
				double dblFactor = 0;				
				string strSql = "";
				
				objSQlComm.Parameters.Clear();
				strSql = "Select ID,GrossAmount/NetAmount AS Factor from Journal where TranID=" + intTranID.ToString() + " and TranType='Sales Invoice' and TranSubType='Master Control' AND NetAmount > 0 ";
				
				objSQlComm.CommandText = strSql;

				System.Data.SqlClient.SqlDataReader myVATReader =null;
				myVATReader = objSQlComm.ExecuteReader();
				if(myVATReader.Read() == true)
				{
					intJournalID = Convert.ToInt32(myVATReader["ID"].ToString());
					dblFactor = Convert.ToDouble(myVATReader["Factor"].ToString());
					UpdateUnpaidProformaWIP(intJournalID,dblFactor);
				}
				myVATReader.Close();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
			}
		}

		private void UpdateUnpaidProformaWIP(int intJournalID,double dblFactor)
		{
			System.Data.SqlClient.SqlCommand objSQlComm= new System.Data.SqlClient.SqlCommand();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			try
			{
				int intID = 0;
				double dblNetAmount = 0;
				double dblVATAmnt = 0;		
				double dblGrossAmount = 0;		
				string strSql = "";
				DataTable dtblWIP =  new DataTable();

				if (objSQlConn.State == ConnectionState.Closed) 
				{
					objSQlConn.Open();
				}
				
				objSQlComm.Connection = objSQlConn;
				
				strSql = "Select * from WIP where JournalID=" + intJournalID.ToString() + " and TranType='Bill' and TranSubType='Bills Raised' ";
				objSQlComm.CommandText = strSql;
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter(strSql,objSQlConn);       
				myDataAdapter.Fill(dtblWIP);
				
				foreach(DataRow mydatarow in dtblWIP.Rows)
				{
					intID = Convert.ToInt32(mydatarow["ID"].ToString().Trim());
					dblNetAmount = Convert.ToDouble(mydatarow["NetAmount"].ToString().Trim());					
					dblGrossAmount = Math.Round((dblNetAmount * dblFactor),2);								
					dblVATAmnt = dblGrossAmount - dblNetAmount;									

					strSql = "Update WIP Set Netamount=@Netamount,VATAmount=@VATAmount,GrossAmount=@GrossAmount, ";
					strSql = strSql + "ConvNetamount=@ConvNetamount,ConvVATAmount=@ConvVATAmount,ConvGrossAmount=@ConvGrossAmount ";
					strSql = strSql + "where ID=" + intID.ToString() + " and TranType='Bill'";
					strSql = strSql + "and TranSubType ='Bills Raised'";

					objSQlComm.CommandText = strSql;
					objSQlComm.Parameters.Clear();

					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Netamount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@Netamount"].Value = dblNetAmount;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@VATAmount"].Value = dblVATAmnt;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@GrossAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@GrossAmount"].Value = dblGrossAmount;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ConvNetamount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@ConvNetamount"].Value = dblNetAmount;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ConvVATAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@ConvVATAmount"].Value = dblVATAmnt;
					objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ConvGrossAmount",System.Data.SqlDbType.Decimal));
					objSQlComm.Parameters["@ConvGrossAmount"].Value = dblGrossAmount;


					objSQlComm.ExecuteNonQuery();
				}		
				objSQlConn.Close();
				objSQlComm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
				objSQlConn.Close();
			}
		}

		private void UpdateClientDefaultVAT(int intOldVATID,int intNewVATID,string strVATCODE,double dblVATRATE)
		{
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			try
			{
				if (objSQlConn.State == ConnectionState.Closed) 
				{
					objSQlConn.Open();
				}
				objSQlComm.Connection = objSQlConn;

				objSQlComm.Parameters.Clear();
				string strSql ="Update Client Set VATID=@VATID,VATCODE=@VATCODE,VATRATE=@VATRATE where VATID=@OldVATID " ;
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCODE",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCODE"].Value = strVATCODE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRATE",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRATE"].Value = dblVATRATE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@OldVATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@OldVATID"].Value = intOldVATID;
				objSQlComm.ExecuteNonQuery();
				objSQlConn.Close();
				objSQlComm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
				objSQlConn.Close();
			}
		}

		private void UpdateDefaultJobDefaultVAT(int intOldVATID,int intNewVATID,string strVATCODE,double dblVATRATE)
		{
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			try
			{
				if (objSQlConn.State == ConnectionState.Closed) 
				{
					objSQlConn.Open();
				}
				objSQlComm.Connection = objSQlConn;

				objSQlComm.Parameters.Clear();
				string strSql ="Update DefaultJob Set VATID=@VATID,VATCODE=@VATCODE,VATRATE=@VATRATE where VATID=@OldVATID " ;
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCODE",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCODE"].Value = strVATCODE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRATE",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRATE"].Value = dblVATRATE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@OldVATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@OldVATID"].Value = intOldVATID;
				objSQlComm.ExecuteNonQuery();
				objSQlConn.Close();
				objSQlComm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
				objSQlConn.Close();
			}
		}

		private void UpdateJobDefaultVAT(int intOldVATID,int intNewVATID,string strVATCODE,double dblVATRATE)
		{
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			try
			{
				if (objSQlConn.State == ConnectionState.Closed) 
				{
					objSQlConn.Open();
				}
				objSQlComm.Connection = objSQlConn;

				objSQlComm.Parameters.Clear();
				string strSql ="Update Job Set VATID=@VATID,VATCODE=@VATCODE,VATRATE=@VATRATE where VATID=@OldVATID " ;
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCODE",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCODE"].Value = strVATCODE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRATE",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRATE"].Value = dblVATRATE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@OldVATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@OldVATID"].Value = intOldVATID;
				objSQlComm.ExecuteNonQuery();
				objSQlConn.Close();
				objSQlComm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
				objSQlConn.Close();
			}
		}

		private void UpdateSupplierDefaultVAT(int intOldVATID,int intNewVATID,string strVATCODE,double dblVATRATE)
		{
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			try
			{
				if (objSQlConn.State == ConnectionState.Closed) 
				{
					objSQlConn.Open();
				}
				objSQlComm.Connection = objSQlConn;

				objSQlComm.Parameters.Clear();
				string strSql ="Update Supplier Set VATID=@VATID,VATCODE=@VATCODE,VATRATE=@VATRATE where VATID=@OldVATID " ;
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCODE",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCODE"].Value = strVATCODE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRATE",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRATE"].Value = dblVATRATE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@OldVATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@OldVATID"].Value = intOldVATID;
				objSQlComm.ExecuteNonQuery();
				objSQlConn.Close();
				objSQlComm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
				objSQlConn.Close();
			}
		}

		private void UpdateNominalAnalysisDefaultVAT(int intOldVATID,int intNewVATID)
		{
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			try
			{
				if (objSQlConn.State == ConnectionState.Closed) 
				{
					objSQlConn.Open();
				}
				objSQlComm.Connection = objSQlConn;

				objSQlComm.Parameters.Clear();
				string strSql ="Update NominalAnalysis Set DefVATID=@VATID where DefVATID=@OldVATID " ;
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@OldVATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@OldVATID"].Value = intOldVATID;
				objSQlComm.ExecuteNonQuery();
				objSQlConn.Close();
				objSQlComm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
				objSQlConn.Close();
			}
		}

		private void UpdateWIPAnalysisDefaultVAT(string strOldVATCode,string strVATCODE,double dblVATRATE)
		{
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			try
			{
				if (objSQlConn.State == ConnectionState.Closed) 
				{
					objSQlConn.Open();
				}
				objSQlComm.Connection = objSQlConn;

				objSQlComm.Parameters.Clear();
				string strSql ="Update WIPAnalysis Set VATCODE=@VATCODE,VATRATE=@VATRATE where VATCODE=@OldVATCODE " ;
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCODE",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCODE"].Value = strVATCODE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRATE",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRATE"].Value = dblVATRATE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@OldVATCODE",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@OldVATCODE"].Value = strOldVATCode;
				objSQlComm.ExecuteNonQuery();
				objSQlConn.Close();
				objSQlComm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
				objSQlConn.Close();
			}
		}

		private void UpdateClientMandatoryDefaultVAT(int intOldVATID,int intNewVATID)
		{
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			try
			{
				if (objSQlConn.State == ConnectionState.Closed) 
				{
					objSQlConn.Open();
				}
				objSQlComm.Connection = objSQlConn;

				objSQlComm.Parameters.Clear();
				string strSql ="Update ClientMandatory Set VATID=@VATID where VATID=@OldVATID " ;
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@OldVATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@OldVATID"].Value = intOldVATID;
				objSQlComm.ExecuteNonQuery();
				objSQlConn.Close();
				objSQlComm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
				objSQlConn.Close();
			}
		}

		private void UpdateJobMandatoryDefaultVAT(int intOldVATID,int intNewVATID)
		{
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			try
			{
				if (objSQlConn.State == ConnectionState.Closed) 
				{
					objSQlConn.Open();
				}
				objSQlComm.Connection = objSQlConn;

				objSQlComm.Parameters.Clear();
				string strSql ="Update JobMandatory Set VATID=@VATID where VATID=@OldVATID " ;
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@OldVATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@OldVATID"].Value = intOldVATID;
				objSQlComm.ExecuteNonQuery();
				objSQlConn.Close();
				objSQlComm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
				objSQlConn.Close();
			}
		}

		private void UpdateRecurringJobDefaultVAT(int intOldVATID,int intNewVATID,string strVATCODE,double dblVATRATE)
		{
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			try
			{
				if (objSQlConn.State == ConnectionState.Closed) 
				{
					objSQlConn.Open();
				}
				objSQlComm.Connection = objSQlConn;

				objSQlComm.Parameters.Clear();
				string strSql ="Update RecurringJob Set VATID=@VATID,VATCODE=@VATCODE,VATRATE=@VATRATE where VATID=@OldVATID " ;
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATCODE",System.Data.SqlDbType.VarChar));
				objSQlComm.Parameters["@VATCODE"].Value = strVATCODE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATRATE",System.Data.SqlDbType.Decimal));
				objSQlComm.Parameters["@VATRATE"].Value = dblVATRATE;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@OldVATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@OldVATID"].Value = intOldVATID;
				objSQlComm.ExecuteNonQuery();
				objSQlConn.Close();
				objSQlComm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
				objSQlConn.Close();
			}
		}

		private void UpdateSupplierMandatoryDefaultVAT(int intOldVATID,int intNewVATID)
		{
			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			try
			{
				if (objSQlConn.State == ConnectionState.Closed) 
				{
					objSQlConn.Open();
				}
				objSQlComm.Connection = objSQlConn;

				objSQlComm.Parameters.Clear();
				string strSql ="Update SupplierMandatory Set VATID=@VATID where VATID=@OldVATID " ;
				objSQlComm.CommandText = strSql;

				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@VATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@VATID"].Value = intNewVATID;
				objSQlComm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@OldVATID",System.Data.SqlDbType.Int));
				objSQlComm.Parameters["@OldVATID"].Value = intOldVATID;
				objSQlComm.ExecuteNonQuery();
				objSQlConn.Close();
				objSQlComm.Dispose();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
				objSQlComm.Dispose();
				objSQlConn.Close();
			}
		}
		#endregion

		private bool IsTableExist(string strTableName) 
		{
			System.Data.SqlClient.SqlConnection objSQlConn = new System.Data.SqlClient.SqlConnection(ConnStr);
			if (objSQlConn.State == ConnectionState.Closed) 
			{
				objSQlConn.Open();
			}

			System.Data.SqlClient.SqlCommand objSQlComm = new System.Data.SqlClient.SqlCommand();
			objSQlComm.Connection = objSQlConn;
			string strSql = "Select count(*) from " + strTableName;
			objSQlComm.CommandText = strSql;
			
			System.Data.DataTable dtblTable = new System.Data.DataTable(); 
			try
			{
				System.Data.SqlClient.SqlDataAdapter myDataAdapter = new System.Data.SqlClient.SqlDataAdapter();       
				myDataAdapter.SelectCommand = objSQlComm;
				myDataAdapter.Fill(dtblTable);
			}
			catch 
			{				 
				// Table does not exist
				return false;
			}

			objSQlComm.Dispose();
			objSQlConn.Close();
			objSQlConn.Dispose();
			return true;
		}
	}
}

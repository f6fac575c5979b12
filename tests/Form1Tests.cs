/*
 * Runs the VAT Rate Change window end to end. Each test resets the tables with Db.Reset, fills the
 * window's private controls through Window.Fill, and clicks OK through Window.ClickOk, whose timer
 * answers the message boxes. It then compares the shown messages and the Db.Rows text with fixed
 * strings. The window and Db share one database over the local SQL Server endpoint, as well as
 * WinForms Application state, so the attribute below runs tests one at a time; otherwise one
 * test's Reset could wipe rows another is still checking.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VATRateChange.Tests
{
	public class Form1Tests
	{
		const string Confirmation = "Are you sure you want to continue ?";
		/// <summary>
		/// Ends in a comma and space so each journal query can append its remaining columns,
		/// keeping the amount columns in the order the expected strings use.
		/// </summary>
		const string JournalColumns = "Select ID, Debit, Credit, NetAmount, VATAmount, GrossAmount, ";

		[Fact]
		public void MainOpensTheWindowAndCancelClosesIt()
		{
			Form1 shown = null;
			string title = null, lists = null, options = null;
			bool hasIcon = false;
			EventHandler idle = null;
			idle = (sender, e) =>
			{
				// Unsubscribes first so the checks run exactly once.
				Application.Idle -= idle;
				shown = Application.OpenForms.OfType<Form1>().Single();
				title = shown.Text;
				hasIcon = shown.Icon != null;
				lists = string.Join("|", new[] { "cmb_Authentication", "cmb_Protocol", "cmb_OldVAT", "cmb_NewVAT" }
					.Select(name => string.Join(",", Window.Control<ComboBox>(shown, name).Items.Cast<string>())));
				options = string.Join("|", new[] { "chk_DefaultVAT", "chk_RecurringVAT", "chk_ProformaVAT" }.Select(name => Window.Control<CheckBox>(shown, name).Text));
				// Cancel is expected to close the window, which ends Main's loop and lets the
				// Invoke below return.
				Window.Control<Button>(shown, "btn_Cancel").PerformClick();
			};
			Application.Idle += idle;

			// Main is private and static, so it is found by reflection and invoked with no target
			// and no arguments.
			typeof(Form1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

			// Range('A', 26) yields 65 to 90, so codes is "A,B,...,Z", the list both VAT combo
			// boxes must hold.
			string codes = string.Join(",", Enumerable.Range('A', 26).Select(c => ((char)c).ToString()));
			Assert.Equal("VAT Rate Change", title);
			Assert.True(hasIcon);
			Assert.Equal("Windows Authentication,SQL Server Authentication|Named Pipes,TCP/IP|" + codes + "|" + codes, lists);
			Assert.Equal("Default VAT Rate |Recurring Transactions|Unpaid Proformas", options);
			Assert.True(shown.IsDisposed);
		}

		/// <summary>
		/// Each row but the last breaks one input ('D' is not among the codes Reset inserts) and
		/// expects that one message. The empty message for the wrong password means no message box
		/// was seen.
		/// </summary>
		[Theory]
		[InlineData("", "Accounts", Db.Password, "A", "B", "chk_DefaultVAT", "Select DRIVE Database Server Name")]
		[InlineData("127.0.0.1", "", Db.Password, "A", "B", "chk_DefaultVAT", "Select DRIVE Database Name")]
		[InlineData("127.0.0.1", "Accounts", "wrong", "A", "B", "chk_DefaultVAT", "")]
		[InlineData("127.0.0.1", "Accounts", Db.Password, "D", "B", "chk_DefaultVAT", "Old VAT Code does not exist in the Database")]
		[InlineData("127.0.0.1", "Accounts", Db.Password, "A", "D", "chk_DefaultVAT", "New VAT Code does not exist in the Database")]
		[InlineData("127.0.0.1", "Accounts", Db.Password, "A", "B", null, "Please select at least one option")]
		[InlineData("127.0.0.1", "Accounts", Db.Password, "A", "A", "chk_DefaultVAT", "Old VAT Code and New VAT Code must be different ")]
		[InlineData("127.0.0.1", "Accounts", Db.Password, "A", "B", "chk_DefaultVAT", Confirmation)]
		public void ChecksStopBeforeAnyChange(string server, string database, string password, string oldCode, string newCode, string option, string message)
		{
			Db.Reset("Insert Into Client Values (1,1,'A',17.5);");
			var form = Window.Fill("SQL Server Authentication", "TCP/IP", server, database, password, oldCode, newCode, option == null ? new string[0] : new[] { option });

			// Joining with newlines makes a row fail if any second message appears.
			Assert.Equal(message, string.Join("\n", Window.ClickOk(form, DialogResult.No)));
			// Only the row that reaches the confirmation expects the window closed after No; the
			// others leave it open, hence the Dispose below.
			Assert.Equal(message == Confirmation, form.IsDisposed);
			// The Client row keeps VATID 1, code A and 17.50 in every case, proving no check
			// writes data.
			Assert.Equal("1 1 A 17.50", Db.Rows("Select * From Client"));
			form.Dispose();
		}

		/// <summary>
		/// Named Pipes is tried with server ".", the local server. Windows Authentication has no
		/// password of its own, though Fill still types one.
		/// </summary>
		[Theory]
		[InlineData("SQL Server Authentication", "TCP/IP", "127.0.0.1")]
		[InlineData("SQL Server Authentication", "Named Pipes", ".")]
		[InlineData("Windows Authentication", "TCP/IP", "localhost")]
		[InlineData("Windows Authentication", "Named Pipes", ".")]
		public void ConnectsWithEachAuthenticationAndProtocol(string authentication, string protocol, string server)
		{
			Db.Reset("Insert Into Client Values (1,1,'A',17.5);");
			var form = Window.Fill(authentication, protocol, server, "Accounts", Db.Password, "A", "B", "chk_DefaultVAT");

			Assert.Equal(new[] { Confirmation, "VAT Rate Changed Successfully" }, Window.ClickOk(form));
			// The A row takes code B's VATID 2 and rate 20, as inserted by Db.Reset.
			Assert.Equal("1 2 B 20.00", Db.Rows("Select * From Client"));
		}

		[Fact]
		public void DefaultVATRateMovesEveryDefaultOfTheOldCode()
		{
			// Each table gets one row on old code A and one on C. Only the A rows may move to B,
			// so the C rows show the update is limited to the old code.
			Db.Reset("Insert Into Client Values (1,1,'A',17.5), (2,3,'C',5); Insert Into DefaultJob Values (1,1,'A',17.5), (2,3,'C',5); "
				+ "Insert Into Job Values (1,1,'A',17.5), (2,3,'C',5); Insert Into Supplier Values (1,1,'A',17.5), (2,3,'C',5); "
				+ "Insert Into RecurringJob Values (1,'A',17.5), (3,'C',5); Insert Into NominalAnalysis Values (1,1), (2,3); "
				+ "Insert Into WIPAnalysis Values (1,'Outlay','A',17.5), (2,'Outlay','C',5); "
				+ "Insert Into ClientMandatory Values (1), (3); Insert Into JobMandatory Values (1), (3); Insert Into SupplierMandatory Values (1), (3);");

			Assert.Equal(new[] { Confirmation, "VAT Rate Changed Successfully" }, Window.ClickOk(Window.Fill("A", "B", "chk_DefaultVAT")));

			foreach (string table in new[] { "Client", "DefaultJob", "Job", "Supplier" })
				Assert.Equal("1 2 B 20.00; 2 3 C 5.00", Db.Rows("Select ID, VATID, VATCODE, VATRATE From " + table + " Order By ID"));
			Assert.Equal("2 B 20.00; 3 C 5.00", Db.Rows("Select * From RecurringJob Order By VATID"));
			// Row 1 moves from VATID 1 to 2; row 2 keeps 3.
			Assert.Equal("1 2; 2 3", Db.Rows("Select * From NominalAnalysis Order By ID"));
			Assert.Equal("1 Outlay B 20.00; 2 Outlay C 5.00", Db.Rows("Select * From WIPAnalysis Order By ID"));
			foreach (string table in new[] { "ClientMandatory", "JobMandatory", "SupplierMandatory" })
				Assert.Equal("2; 3", Db.Rows("Select VATID From " + table + " Order By VATID"));
		}

		[Fact]
		public void RecurringTransactionsAreRecomputedAtTheNewRate()
		{
			// invoice 1 of code A; invoice 2 whose Master Control has no single VAT code; invoice 3 of code C
			Db.Reset("Insert Into RecurringJournal Values "
				+ "(1,1,'Sales Invoice','Master Control',0,117.5,0,100,17.5,117.5,1,'A',17.5), (2,1,'Sales Invoice','Control',0,117.5,0,100,17.5,117.5,1,'A',17.5), "
				+ "(3,1,'Sales Invoice','Analysis',4,0,100,100,17.5,117.5,1,'A',17.5), (4,1,'Sales Invoice','VAT',0,0,17.5,17.5,17.5,17.5,1,'A',17.5), "
				+ "(5,2,'Sales Invoice','Master Control',0,58.75,0,50,8.75,58.75,0,'',0), "
				+ "(6,2,'Sales Invoice','Analysis',7,0,50,50,8.75,58.75,1,'A',17.5), (7,2,'Sales Invoice','VAT',0,0,8.75,8.75,8.75,8.75,1,'A',17.5), "
				+ "(8,3,'Sales Invoice','Master Control',0,105,0,100,5,105,3,'C',5), (9,3,'Sales Invoice','Analysis',10,0,100,100,5,105,3,'C',5), "
				+ "(10,3,'Sales Invoice','VAT',0,0,5,5,5,5,3,'C',5);");

			Assert.Equal(new[] { Confirmation, "VAT Rate Changed Successfully" }, Window.ClickOk(Window.Fill("A", "B", "chk_RecurringVAT")));

			// For invoice 1, net 100 at 20 gives VAT 20 and gross 120, so the control lines debit
			// 120 and the VAT line credits 20. Invoice 2's Master Control keeps VATID 0 and its
			// empty code, hence "0  0.00", but its net of 50 is still recomputed to VAT 10 and
			// gross 60. Invoice 3 on code C is untouched.
			Assert.Equal("1 120.00 0.00 100.00 20.00 120.00 2 B 20.00; 2 120.00 0.00 100.00 20.00 120.00 2 B 20.00; "
				+ "3 0.00 100.00 100.00 20.00 120.00 2 B 20.00; 4 0.00 20.00 20.00 20.00 20.00 2 B 20.00; "
				+ "5 60.00 0.00 50.00 10.00 60.00 0  0.00; 6 0.00 50.00 50.00 10.00 60.00 2 B 20.00; 7 0.00 10.00 10.00 10.00 10.00 2 B 20.00; "
				+ "8 105.00 0.00 100.00 5.00 105.00 3 C 5.00; 9 0.00 100.00 100.00 5.00 105.00 3 C 5.00; 10 0.00 5.00 5.00 5.00 5.00 3 C 5.00",
				Db.Rows(JournalColumns + "VATID, VATCode, VATRate From RecurringJournal Order By ID"));
		}

		[Fact]
		public void UnpaidProformasAreRecomputedWithTheirWIP()
		{
			// proforma 1 unpaid, in cost centres 1 and 2; proforma 2 paid
			Db.Reset("Insert Into Journal (ID, TranID, TranType, TranSubType, VatRefID, CostCentreID, ProformaBill, AllocAmount, "
				+ "Debit, Credit, NetAmount, VATAmount, GrossAmount, VATID, VATCode, VATRate) Values "
				+ "(11,1,'Sales Invoice','Master Control',0,0,'Yes',0,176.25,0,150,26.25,176.25,1,'A',17.5), "
				+ "(12,1,'Sales Invoice','Control',0,1,'Yes',0,117.5,0,100,17.5,117.5,1,'A',17.5), (13,1,'Sales Invoice','Control',0,2,'Yes',0,58.75,0,50,8.75,58.75,1,'A',17.5), "
				+ "(14,1,'Sales Invoice','Analysis',16,1,'Yes',0,0,100,100,17.5,117.5,1,'A',17.5), (15,1,'Sales Invoice','Analysis',17,2,'Yes',0,0,50,50,8.75,58.75,1,'A',17.5), "
				+ "(16,1,'Sales Invoice','VAT',0,1,'Yes',0,0,17.5,100,17.5,117.5,1,'A',17.5), (17,1,'Sales Invoice','VAT',0,2,'Yes',0,0,8.75,50,8.75,58.75,1,'A',17.5), "
				+ "(21,2,'Sales Invoice','Master Control',0,0,'Yes',117.5,117.5,0,100,17.5,117.5,1,'A',17.5), "
				+ "(22,2,'Sales Invoice','Analysis',23,1,'Yes',0,0,100,100,17.5,117.5,1,'A',17.5), (23,2,'Sales Invoice','VAT',0,1,'Yes',0,0,17.5,100,17.5,117.5,1,'A',17.5); "
				+ "Update Journal Set ConvDebit=Debit, ConvCredit=Credit, ConvNetAmount=NetAmount, ConvVATAmount=VATAmount, ConvGrossAmount=GrossAmount; "
				+ "Insert Into WIP Values (1,11,'Bill','Bills Raised',60,10.5,70.5,60,10.5,70.5), (2,11,'Bill','Bills Raised',90,15.75,105.75,90,15.75,105.75), "
				+ "(3,21,'Bill','Bills Raised',100,17.5,117.5,100,17.5,117.5);");

			// connections to the stand-in still open once the pools let their idle ones go
			Func<int> open = () => { SqlConnection.ClearAllPools(); return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == 1433 && c.State == TcpState.Established); };
			// An equal count before and after the run means it left no extra established
			// connection to port 1433.
			int before = open();

			// This option ends with a recalculation reminder instead of the success message.
			Assert.Equal(new[] { Confirmation, "You must run recalculation to update balance" }, Window.ClickOk(Window.Fill("A", "B", "chk_ProformaVAT")));
			Assert.Equal(before, open());

			Assert.Equal("11 180.00 0.00 150.00 30.00 180.00 180.00 0.00 150.00 30.00 180.00 2 B 20.00; "
				+ "12 120.00 0.00 100.00 20.00 120.00 120.00 0.00 100.00 20.00 120.00 1 A 17.50; 13 60.00 0.00 50.00 10.00 60.00 60.00 0.00 50.00 10.00 60.00 1 A 17.50; "
				+ "14 0.00 100.00 100.00 20.00 120.00 0.00 100.00 100.00 20.00 120.00 2 B 20.00; 15 0.00 50.00 50.00 10.00 60.00 0.00 50.00 50.00 10.00 60.00 2 B 20.00; "
				+ "16 0.00 20.00 100.00 20.00 120.00 0.00 20.00 100.00 20.00 120.00 2 B 20.00; 17 0.00 10.00 50.00 10.00 60.00 0.00 10.00 50.00 10.00 60.00 2 B 20.00; "
				+ "21 117.50 0.00 100.00 17.50 117.50 117.50 0.00 100.00 17.50 117.50 1 A 17.50; 22 0.00 100.00 100.00 17.50 117.50 0.00 100.00 100.00 17.50 117.50 1 A 17.50; "
				+ "23 0.00 17.50 100.00 17.50 117.50 0.00 17.50 100.00 17.50 117.50 1 A 17.50",
				Db.Rows(JournalColumns + "ConvDebit, ConvCredit, ConvNetAmount, ConvVATAmount, ConvGrossAmount, VATID, VATCode, VATRate From Journal Order By ID"));
			// Rows 1 and 2 carry 11, like proforma 1's Master Control: net 60 gives VAT 12 and
			// gross 72, and net 90 gives 18 and 108. Row 3 carries 21 and keeps 17.50.
			Assert.Equal("1 60.00 12.00 72.00 60.00 12.00 72.00; 2 90.00 18.00 108.00 90.00 18.00 108.00; 3 100.00 17.50 117.50 100.00 17.50 117.50",
				Db.Rows("Select ID, NetAmount, VATAmount, GrossAmount, ConvNetAmount, ConvVATAmount, ConvGrossAmount From WIP Order By ID"));
		}
	}
}

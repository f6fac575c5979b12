using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace VATRateChange.Tests
{
	// Types into Form1's own controls and clicks its buttons, answering its message boxes as a user would.
	static class Window
	{
		public static T Control<T>(Form1 form, string name)
		{
			return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		public static Form1 Fill(string authentication, string protocol, string server, string database, string password, string oldCode, string newCode, params string[] options)
		{
			var form = new Form1();
			form.Show();
			Control<TextBox>(form, "txt_Server").Text = server;
			Control<TextBox>(form, "txt_DB").Text = database;
			Control<ComboBox>(form, "cmb_Authentication").Text = authentication;
			Control<TextBox>(form, "txt_Username").Text = Db.User;
			Control<TextBox>(form, "txt_Password").Text = password;
			Control<ComboBox>(form, "cmb_Protocol").Text = protocol;
			Control<ComboBox>(form, "cmb_OldVAT").SelectedItem = oldCode;
			Control<ComboBox>(form, "cmb_NewVAT").SelectedItem = newCode;
			foreach (string option in options)
				Control<CheckBox>(form, option).Checked = true;
			return form;
		}

		public static Form1 Fill(string oldCode, string newCode, params string[] options)
		{
			return Fill("SQL Server Authentication", "TCP/IP", "127.0.0.1", "Accounts", Db.Password, oldCode, newCode, options);
		}

		// Clicks OK, answers the confirmation with `confirm` and every other message with OK; returns the messages shown.
		public static List<string> ClickOk(Form1 form, DialogResult confirm = DialogResult.Yes)
		{
			var messages = new List<string>();
			var answered = new HashSet<Form>();
			var timer = new Timer { Interval = 50 };
			timer.Tick += (sender, e) =>
			{
				foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && answered.Add(f)).ToList())
				{
					string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
					messages.Add(text);
					box.DialogResult = text.StartsWith("Are you sure") ? confirm : DialogResult.OK;
				}
			};
			timer.Start();
			Control<Button>(form, "btn_Ok").PerformClick();
			timer.Dispose();
			return messages;
		}
	}

	// The accounting database, reached through the SQL Server stand-in as the program reaches it.
	static class Db
	{
		public const string User = "sa", Password = "vatrate";
		const string Connection = "Server=tcp:127.0.0.1; Database=Accounts; User ID=" + User + "; Password=" + Password + ";";

		public static void Run(string sql)
		{
			using (var conn = new SqlConnection(Connection))
			{
				conn.Open();
				new SqlCommand(sql, conn).ExecuteNonQuery();
			}
		}

		// Every row as its values joined by spaces, rows joined by "; "
		public static string Rows(string sql)
		{
			var rows = new List<string>();
			using (var conn = new SqlConnection(Connection))
			{
				conn.Open();
				using (var reader = new SqlCommand(sql, conn).ExecuteReader())
					while (reader.Read())
						rows.Add(string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i].ToString())));
			}
			return string.Join("; ", rows);
		}

		// Empties every table, then VAT codes A 17.5, B 20 and C 5 and the rows given
		public static void Reset(string inserts)
		{
			Run("Delete From VATRate; Delete From Client; Delete From DefaultJob; Delete From Job; Delete From Supplier; Delete From RecurringJob; "
				+ "Delete From NominalAnalysis; Delete From WIPAnalysis; Delete From ClientMandatory; Delete From JobMandatory; Delete From SupplierMandatory; "
				+ "Delete From RecurringJournal; Delete From Journal; Delete From WIP; "
				+ "Insert Into VATRate Values (1,'A',17.5), (2,'B',20), (3,'C',5); " + inserts);
		}
	}
}

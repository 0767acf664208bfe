// Stand-in for the Jet OLE DB provider, which does not exist off Windows: the members that frmMain
// calls, handing its SQL and parameters unchanged to SQLite (Mono.Data.Sqlite). The database file
// named by Data Source is created from the schema of the same name (.sql) beside the program.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb {
	public enum OleDbType { Integer, VarBinary }
	public class OleDbParameter {
		public OleDbParameter(string name, OleDbType dataType, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string srcColumn, DataRowVersion srcVersion, object value) {
			ParameterName = name;
			Value = value;
		}
		public string ParameterName { get; set; }
		public object Value { get; set; }
	}
	public class OleDbParameterCollection : List<OleDbParameter> {
		public OleDbParameter AddWithValue(string parameterName, object value) {
			OleDbParameter p = new OleDbParameter(parameterName, OleDbType.VarBinary, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, value);
			Add(p);
			return p;
		}
	}
	public class OleDbConnection : IDisposable {
		private readonly string path;
		internal readonly SqliteConnection Sqlite;
		public OleDbConnection(string connectionString) {
			string source = (string)new DbConnectionStringBuilder { ConnectionString = connectionString }["Data Source"];
			string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
			path = source.Replace("|DataDirectory|", dir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
			Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
		}
		public void Open() {
			bool create = !File.Exists(path);
			Sqlite.Open();
			if (create) {
				using(SqliteCommand cmd = new SqliteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.ChangeExtension(Path.GetFileName(path), ".sql"))), Sqlite)) {
					cmd.ExecuteNonQuery();
				}
			}
		}
		public void Close() {
			Sqlite.Close();
		}
		public void Dispose() {
			Sqlite.Dispose();
		}
	}
	public class OleDbCommand : IDisposable {
		private readonly OleDbConnection conn;
		public OleDbCommand(string cmdText, OleDbConnection connection) {
			CommandText = cmdText;
			conn = connection;
		}
		public string CommandText { get; set; }
		public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();
		private SqliteCommand Prepare() {
			SqliteCommand cmd = new SqliteCommand(CommandText, conn.Sqlite);
			foreach (OleDbParameter p in Parameters) {
				cmd.Parameters.AddWithValue(p.ParameterName, p.Value);
			}
			return cmd;
		}
		// Jet gives counts and Long Integer fields as Int32, where SQLite gives Int64.
		public object ExecuteScalar() {
			using(SqliteCommand cmd = Prepare()) {
				object value = cmd.ExecuteScalar();
				return value is long ? (object)Convert.ToInt32(value) : value;
			}
		}
		public int ExecuteNonQuery() {
			using(SqliteCommand cmd = Prepare()) {
				return cmd.ExecuteNonQuery();
			}
		}
		public void Dispose() { }
	}
}

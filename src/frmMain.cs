/*
 * Stores, shows and deletes one picture per integer key in an Access database file through OleDb.
 * Each button handler reads the key from the numeric box, calls a data method, then reloads the
 * picture from the database so the box shows what is actually stored. The data methods that query
 * the database each open their own connection, use parameterized SQL and swallow errors. They
 * return null or false instead of throwing. Saving re-encodes the chosen file as JPEG and picks
 * UPDATE or INSERT from a row count for the key.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Windows.Forms;


namespace PictureInDatabase {
	public class frmMain : Form {
		public frmMain() {
			InitializeComponent();
		}
		private const string SQL_SELECT = @"SELECT [imagefield] FROM [tablename] WHERE ([keyfield] = @keyfield);";
		private const string SQL_INSERT = @"INSERT INTO [tablename]([imagefield], [keyfield]) VALUES(@imagefield ,@keyfield);";
		private const string SQL_UPDATE = @"UPDATE [tablename] SET [imagefield] = @imagefield WHERE ([keyfield] = @keyfield);";
		private const string SQL_DELETE = @"DELETE FROM [tablename] WHERE ([keyfield] = @keyfield);";
		private const string SQL_EXISTS = @"SELECT COUNT(*) FROM [tablename] WHERE ([keyfield] = @keyfield);";
		private const string CONNECTIONSTRING = @"Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=False;Data Source=""|DataDirectory|DataBase.mdb""";
		private void btnLoad_Click(object sender, EventArgs e) {
			// The old image is disposed before it is replaced so its GDI+ resources are freed; ?.
			// covers an empty box.
			f_Picture.Image?.Dispose();
			f_Picture.Image = LoadImage((Int32)f_ID.Value);
		}
		private void btnSave_Click(object sender, EventArgs e) {
			// A cancelled dialog or an empty file name leaves the form unchanged.
			if (OFD.ShowDialog(this) != DialogResult.OK || String.IsNullOrEmpty(OFD.FileName)) {
				return;
			}
			int key = (Int32)f_ID.Value;
			SaveImage(key, OFD.FileName);
			f_Picture.Image?.Dispose();
			f_Picture.Image = LoadImage(key);
		}
		private void btnDelete_Click(object sender, EventArgs e) {
			int key = (Int32)f_ID.Value;
			DeleteImage(key);
			f_Picture.Image?.Dispose();
			f_Picture.Image = LoadImage(key);
		}
		/// <summary>
		/// Returns null when no row has the key, when the field is empty, or on any error.
		/// ExecuteScalar gives null for no row, and a NULL field's DBNull fails the cast and is
		/// caught.
		/// </summary>
		private Image LoadImage(int keyfield) {
			try {
				using(OleDbConnection conn = new OleDbConnection(CONNECTIONSTRING))
				using(OleDbCommand cmd = new OleDbCommand(SQL_SELECT, conn)) {
					cmd.Parameters.AddWithValue("@keyfield", keyfield);
					conn.Open();
					byte[] imagefield = (byte[])cmd.ExecuteScalar();
					conn.Close();
					if (imagefield != null && imagefield.Length > 0) {
						// The stream is left open: GDI+ reads from it for as long as the image lives.
						return Image.FromStream(new MemoryStream(imagefield));
					}
				}
			}
			catch { }
			return null;
		}
		private bool SaveImage(int keyfield, string imagefilepath) {
			try {
				// FromFile throws rather than returning null on a bad file, so failures reach the
				// catch; the using releases the file once the bytes are written.
				using(Image imagefield = Image.FromFile(imagefilepath)) {
					if (imagefield == null) {
						return false;
					}
					return SaveImage(keyfield, imagefield);
				}
			}
			catch {
				return false;
			}
		}
		private bool SaveImage(int keyfield, Image imagefield) {
			try {
				using(OleDbConnection conn = new OleDbConnection(CONNECTIONSTRING))
				using(OleDbCommand cmd = new OleDbCommand(SQL_EXISTS, conn)) {
					cmd.Parameters.AddWithValue("@keyfield", keyfield);
					conn.Open();
					bool exists;
					// If the count query fails, the key is treated as absent and an INSERT is
					// tried.
					try {
						exists = ((Int32)cmd.ExecuteScalar() > 0);
					}
					catch {
						exists = false;
					}
					// The count's key parameter is cleared so the same command can carry the image
					// and key for the write.
					cmd.Parameters.Clear();
					// OleDb binds parameters by position, so imagefield must come before keyfield,
					// matching both SQL_INSERT and SQL_UPDATE.
					cmd.Parameters.AddRange(
						new OleDbParameter[] {
							new OleDbParameter("@imagefield", OleDbType.VarBinary, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null),
							new OleDbParameter("@keyfield", OleDbType.Integer, 0, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, keyfield)
						}
					);
					if (imagefield == null) {
						cmd.Parameters[0].Value = DBNull.Value;
					}
					else {
						using(MemoryStream ms = new MemoryStream()) {
							// Every format, PNG or GIF included, is stored as JPEG bytes.
							imagefield.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
							cmd.Parameters[0].Value = ms.ToArray();
						}
					}
					cmd.CommandText = (exists ? SQL_UPDATE : SQL_INSERT);
					// True when the write affected at least one row.
					return cmd.ExecuteNonQuery() > 0;
				}
			}
			catch {
				return false;
			}
		}
		private bool DeleteImage(int keyfield) {
			try {
				using(OleDbConnection conn = new OleDbConnection(CONNECTIONSTRING))
				using(OleDbCommand cmd = new OleDbCommand(SQL_DELETE, conn)) {
					cmd.Parameters.AddWithValue("@keyfield", keyfield);
					conn.Open();
					// False when no row has the key, so nothing was deleted.
					return cmd.ExecuteNonQuery() > 0;
				}
			}
			catch {
				return false;
			}
		}
		[STAThread]
		public static void Main() {
			Application.EnableVisualStyles();
			// The using disposes the form once the message loop ends.
			using(frmMain f = new frmMain()) {
				Application.Run(f);
			}
		}
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.btnDelete = new System.Windows.Forms.Button();
			this.OFD = new System.Windows.Forms.OpenFileDialog();
			this.f_Picture = new System.Windows.Forms.PictureBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.f_ID = new System.Windows.Forms.NumericUpDown();
			this.lblID = new System.Windows.Forms.Label();
			this.btnLoad = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.f_Picture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.f_ID)).BeginInit();
			this.SuspendLayout();
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(364, 6);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(68, 23);
			this.btnDelete.TabIndex = 10;
			this.btnDelete.Text = "Delete";
			this.btnDelete.UseVisualStyleBackColor = true;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// OFD
			// 
			this.OFD.Filter = "All Pictures|*.jpg;*.jpeg;*.bmp;*.dib;*.rle;*.emf;*.exif;*.gif;*.ico;*.cur;*.png;" +
    "*.tiff;*.tif;*.wmf";
			// 
			// f_Picture
			// 
			this.f_Picture.Dock = System.Windows.Forms.DockStyle.Fill;
			this.f_Picture.Location = new System.Drawing.Point(6, 40);
			this.f_Picture.Name = "f_Picture";
			this.f_Picture.Size = new System.Drawing.Size(472, 318);
			this.f_Picture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.f_Picture.TabIndex = 11;
			this.f_Picture.TabStop = false;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(234, 6);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(124, 23);
			this.btnSave.TabIndex = 9;
			this.btnSave.Text = "Save in Database";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// f_ID
			// 
			this.f_ID.Location = new System.Drawing.Point(36, 7);
			this.f_ID.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
			this.f_ID.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.f_ID.Name = "f_ID";
			this.f_ID.Size = new System.Drawing.Size(62, 20);
			this.f_ID.TabIndex = 7;
			this.f_ID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.f_ID.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// lblID
			// 
			this.lblID.AutoSize = true;
			this.lblID.Location = new System.Drawing.Point(12, 11);
			this.lblID.Name = "lblID";
			this.lblID.Size = new System.Drawing.Size(18, 13);
			this.lblID.TabIndex = 6;
			this.lblID.Text = "ID";
			// 
			// btnLoad
			// 
			this.btnLoad.Location = new System.Drawing.Point(104, 6);
			this.btnLoad.Name = "btnLoad";
			this.btnLoad.Size = new System.Drawing.Size(124, 23);
			this.btnLoad.TabIndex = 8;
			this.btnLoad.Text = "Load of Database";
			this.btnLoad.UseVisualStyleBackColor = true;
			this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(484, 364);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.f_Picture);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.f_ID);
			this.Controls.Add(this.lblID);
			this.Controls.Add(this.btnLoad);
			this.MinimumSize = new System.Drawing.Size(380, 160);
			this.Name = "frmMain";
			this.Padding = new System.Windows.Forms.Padding(6, 40, 6, 6);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Picture in Database";
            ((System.ComponentModel.ISupportInitialize)(this.f_Picture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.f_ID)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox f_Picture;
		private System.Windows.Forms.Label lblID;
		/// <summary>
		/// Its range is 1 to Int32.MaxValue, so the (Int32) casts of Value cannot overflow.
		/// </summary>
		private System.Windows.Forms.NumericUpDown f_ID;
		private System.Windows.Forms.OpenFileDialog OFD;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnLoad;
	}
}

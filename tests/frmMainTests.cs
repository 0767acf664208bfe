/*
 * Exercises frmMain's save, load and delete paths, each test against its own empty temporary
 * folder. The constructor creates that folder and points the DataDirectory setting at it before
 * any handler runs. The handlers and SaveImage are private, so they are reached by reflection,
 * with f_ID set first to choose the row.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PictureInDatabase;
using Xunit;

// One class, so the tests run one after another: each points DataDirectory at a fresh folder.
public class frmMainTests : IDisposable {
	/// <summary>
	/// The random name keeps each test's folder, and the files in it, apart from other tests and
	/// runs.
	/// </summary>
	private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	private readonly frmMain form = new frmMain();
	public frmMainTests() {
		Directory.CreateDirectory(dir);
		AppDomain.CurrentDomain.SetData("DataDirectory", dir);
	}
	public void Dispose() {
		form.Dispose();
		Directory.Delete(dir, true);
	}
	private Image Picture => ((PictureBox)form.Controls["f_Picture"]).Image;
	/// <summary>
	/// Invokes the private handler with a null sender, as a click would after the user set f_ID.
	/// </summary>
	private void Click(string handler, int id) {
		((NumericUpDown)form.Controls["f_ID"]).Value = id;
		typeof(frmMain).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
	}
	private bool Save(int id, string file) {
		// Giving the parameter types selects the (int, string) SaveImage by exact signature.
		return (bool)typeof(frmMain).GetMethod("SaveImage", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(int), typeof(string) }, null).Invoke(form, new object[] { id, file });
	}
	private string PictureFile(int width, int height) {
		// The width names the file, so the 30-wide and 10-wide pictures in one test land in
		// different files.
		string file = Path.Combine(dir, width + ".png");
		using(Bitmap b = new Bitmap(width, height)) {
			b.Save(file, ImageFormat.Png);
		}
		return file;
	}
	[Fact]
	public void WindowOpensWithIdAndButtons() {
		form.Show();
		Assert.Equal("Picture in Database", form.Text);
		Assert.Equal(1, ((NumericUpDown)form.Controls["f_ID"]).Value);
		Assert.Equal(new[] { "Load of Database", "Save in Database", "Delete" }, new[] { form.Controls["btnLoad"].Text, form.Controls["btnSave"].Text, form.Controls["btnDelete"].Text });
	}
	[Fact]
	public void SavedPictureLoadsUnderItsIdOnly() {
		Assert.True(Save(1, PictureFile(30, 20)));
		Click("btnLoad_Click", 1);
		Assert.Equal(new Size(30, 20), Picture.Size);
		// A PNG was saved but JPEG is expected back, so the stored picture is re-encoded.
		Assert.Equal(ImageFormat.Jpeg, Picture.RawFormat);
		Click("btnLoad_Click", 2);
		Assert.Null(Picture);
	}
	[Fact]
	public void SavingAgainReplacesThePicture() {
		Assert.True(Save(1, PictureFile(30, 20)));
		Assert.True(Save(1, PictureFile(10, 40)));
		Click("btnLoad_Click", 1);
		Assert.Equal(new Size(10, 40), Picture.Size);
	}
	[Fact]
	public void DeleteClearsThePicture() {
		Assert.True(Save(1, PictureFile(30, 20)));
		Click("btnDelete_Click", 1);
		Assert.Null(Picture);
		Click("btnLoad_Click", 1);
		Assert.Null(Picture);
	}
	[Fact]
	public void FileThatIsNoPictureIsRefused() {
		Assert.True(Save(1, PictureFile(30, 20)));
		string text = Path.Combine(dir, "note.png");
		File.WriteAllText(text, "no picture");
		// The text file has a .png name but is refused, and the earlier 30×20 picture must still
		// load.
		Assert.False(Save(1, text));
		Click("btnLoad_Click", 1);
		Assert.Equal(new Size(30, 20), Picture.Size);
	}
}

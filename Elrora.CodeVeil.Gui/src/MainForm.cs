using System;
using System.IO;
using System.Windows.Forms;

namespace Elrora.CodeVeil.Gui
{
	/// <summary>
	/// The main window: the additional search paths, and the dialog that edits them.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox _paths;
		private System.Windows.Forms.Button _searchPaths;
		private string[] _additionalSearchPaths = new string[0];

		public MainForm()
		{
			this._paths = new System.Windows.Forms.ListBox();
			this._searchPaths = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _paths
			// 
			this._paths.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._paths.Location = new System.Drawing.Point(12, 41);
			this._paths.Name = "_paths";
			this._paths.Size = new System.Drawing.Size(426, 212);
			this._paths.TabIndex = 1;
			// 
			// _searchPaths
			// 
			this._searchPaths.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._searchPaths.Location = new System.Drawing.Point(12, 12);
			this._searchPaths.Name = "_searchPaths";
			this._searchPaths.Size = new System.Drawing.Size(160, 23);
			this._searchPaths.TabIndex = 0;
			this._searchPaths.Text = "Additional &Search Paths...";
			this._searchPaths.Click += new System.EventHandler(this._searchPaths_Click);
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(450, 265);
			this.Controls.Add(this._paths);
			this.Controls.Add(this._searchPaths);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CodeVeil";
			this.ResumeLayout(false);
		}

		private void _searchPaths_Click(object sender, System.EventArgs e)
		{
			using(AdditionalSearchPathsForm form = new AdditionalSearchPathsForm())
			{
				form.SetPaths(_additionalSearchPaths);
				if(form.ShowDialog(this) == DialogResult.OK)
				{
					_additionalSearchPaths = form.GetPaths();
					_paths.Items.Clear();
					_paths.Items.AddRange(_additionalSearchPaths);
				}
			}
		}

		/// <summary>
		/// Opens a page of the help installed beside the program with the system's help viewer.
		/// The page is an address relative to the program's folder, escaped as in a URL.
		/// </summary>
		public static void ShowHelp(string page)
		{
			Help.ShowHelp(null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Uri.UnescapeDataString(page)));
		}
	}
}

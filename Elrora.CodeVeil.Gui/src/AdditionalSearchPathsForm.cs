using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinStatusBar;

namespace Elrora.CodeVeil.Gui
{
	/// <summary>
	/// Dialog for editing the additional paths searched for dependant assemblies.
	/// </summary>
	public class AdditionalSearchPathsForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button _cancel;
		private System.Windows.Forms.Button _ok;
		private System.Windows.Forms.FolderBrowserDialog _fbd;
		private Infragistics.Win.Misc.UltraButton _moveUp;
		private Infragistics.Win.Misc.UltraButton _moveDown;
		private Infragistics.Win.Misc.UltraButton _remove;
		private System.Windows.Forms.ListView _paths;
		private System.Windows.Forms.ColumnHeader PathHeader;
		private System.Windows.Forms.TextBox _path;
		private System.Windows.Forms.Label label2;
		private Infragistics.Win.Misc.UltraButton _browse;
		private System.Windows.Forms.Button _addFolder;
		private System.Windows.Forms.Button _update;

		public AdditionalSearchPathsForm()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AdditionalSearchPathsForm));
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			this.label1 = new System.Windows.Forms.Label();
			this._cancel = new System.Windows.Forms.Button();
			this._ok = new System.Windows.Forms.Button();
			this._fbd = new System.Windows.Forms.FolderBrowserDialog();
			this._moveUp = new Infragistics.Win.Misc.UltraButton();
			this._moveDown = new Infragistics.Win.Misc.UltraButton();
			this._remove = new Infragistics.Win.Misc.UltraButton();
			this._paths = new System.Windows.Forms.ListView();
			this.PathHeader = new System.Windows.Forms.ColumnHeader();
			this._path = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this._browse = new Infragistics.Win.Misc.UltraButton();
			this._addFolder = new System.Windows.Forms.Button();
			this._update = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(400, 17);
			this.label1.TabIndex = 1;
			this.label1.Text = "The following paths will be included when searching for dependant assemblies.";
			// 
			// _cancel
			// 
			this._cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this._cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._cancel.Location = new System.Drawing.Point(335, 243);
			this._cancel.Name = "_cancel";
			this._cancel.TabIndex = 6;
			this._cancel.Text = "&Cancel";
			// 
			// _ok
			// 
			this._ok.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this._ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._ok.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._ok.Location = new System.Drawing.Point(254, 243);
			this._ok.Name = "_ok";
			this._ok.TabIndex = 5;
			this._ok.Text = "O&K";
			// 
			// _fbd
			// 
			this._fbd.Description = "Select a path to be included when looking for dependant assemblies.";
			// 
			// _moveUp
			// 
			this._moveUp.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			appearance1.Image = resources.GetObject("appearance1.Image");
			this._moveUp.Appearance = appearance1;
			this._moveUp.Enabled = false;
			this._moveUp.HotTracking = true;
			this._moveUp.Location = new System.Drawing.Point(413, 110);
			this._moveUp.Name = "_moveUp";
			this._moveUp.Size = new System.Drawing.Size(26, 26);
			this._moveUp.TabIndex = 7;
			this._moveUp.Click += new System.EventHandler(this._moveUp_Click);
			// 
			// _moveDown
			// 
			this._moveDown.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			appearance2.Image = resources.GetObject("appearance2.Image");
			this._moveDown.Appearance = appearance2;
			this._moveDown.Enabled = false;
			this._moveDown.HotTracking = true;
			this._moveDown.Location = new System.Drawing.Point(413, 139);
			this._moveDown.Name = "_moveDown";
			this._moveDown.Size = new System.Drawing.Size(26, 26);
			this._moveDown.TabIndex = 8;
			this._moveDown.Click += new System.EventHandler(this._moveDown_Click);
			// 
			// _remove
			// 
			this._remove.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			appearance3.Image = resources.GetObject("appearance3.Image");
			this._remove.Appearance = appearance3;
			this._remove.Enabled = false;
			this._remove.HotTracking = true;
			this._remove.Location = new System.Drawing.Point(413, 168);
			this._remove.Name = "_remove";
			this._remove.Size = new System.Drawing.Size(26, 26);
			this._remove.TabIndex = 9;
			this._remove.Click += new System.EventHandler(this._remove_Click);
			// 
			// _paths
			// 
			this._paths.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._paths.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.PathHeader});
			this._paths.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._paths.HideSelection = false;
			this._paths.Location = new System.Drawing.Point(13, 110);
			this._paths.Name = "_paths";
			this._paths.Size = new System.Drawing.Size(398, 127);
			this._paths.TabIndex = 4;
			this._paths.View = System.Windows.Forms.View.Details;
			this._paths.SelectedIndexChanged += new System.EventHandler(this._paths_SelectedIndexChanged);
			// 
			// PathHeader
			// 
			this.PathHeader.Text = "Path";
			this.PathHeader.Width = 433;
			// 
			// _path
			// 
			this._path.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._path.Location = new System.Drawing.Point(13, 37);
			this._path.Name = "_path";
			this._path.Size = new System.Drawing.Size(397, 21);
			this._path.TabIndex = 0;
			this._path.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(70, 13);
			this.label2.TabIndex = 10;
			this.label2.Text = "Search Paths:";
			// 
			// _browse
			// 
			this._browse.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			appearance4.Image = resources.GetObject("appearance4.Image");
			this._browse.Appearance = appearance4;
			this._browse.HotTracking = true;
			this._browse.Location = new System.Drawing.Point(413, 34);
			this._browse.Name = "_browse";
			this._browse.Size = new System.Drawing.Size(26, 26);
			this._browse.TabIndex = 1;
			this._browse.Click += new System.EventHandler(this._browse_Click);
			// 
			// _addFolder
			// 
			this._addFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._addFolder.Location = new System.Drawing.Point(13, 63);
			this._addFolder.Name = "_addFolder";
			this._addFolder.TabIndex = 2;
			this._addFolder.Text = "&Add Folder";
			this._addFolder.Click += new System.EventHandler(this._addFolder_Click);
			// 
			// _update
			// 
			this._update.Enabled = false;
			this._update.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._update.Location = new System.Drawing.Point(94, 63);
			this._update.Name = "_update";
			this._update.TabIndex = 3;
			this._update.Text = "&Update";
			this._update.Click += new System.EventHandler(this._update_Click);
			// 
			// AdditionalSearchPathsForm
			// 
			this.AcceptButton = this._ok;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this._cancel;
			this.ClientSize = new System.Drawing.Size(451, 275);
			this.Controls.Add(this._ok);
			this.Controls.Add(this._update);
			this.Controls.Add(this._addFolder);
			this.Controls.Add(this._browse);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._path);
			this.Controls.Add(this.label1);
			this.Controls.Add(this._paths);
			this.Controls.Add(this._remove);
			this.Controls.Add(this._moveDown);
			this.Controls.Add(this._moveUp);
			this.Controls.Add(this._cancel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(400, 259);
			this.Name = "AdditionalSearchPathsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Additional Search Paths";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AdditionalSearchPathsForm_HelpRequested);
			this.ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// -2 makes the only column stretch to fill the list's width, so that no empty strip or
			// horizontal scrollbar is left.
			_paths.Columns[0].Width = -2;
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// Reapplied on every resize because the auto width is fixed at the moment it is set.
			_paths.Columns[0].Width = -2;
		}

		private void _browse_Click(object sender, System.EventArgs e)
		{
			if(_fbd.ShowDialog() == DialogResult.OK)
			{
				_path.Text = _fbd.SelectedPath;
			}
		}

		private void _update_Click(object sender, System.EventArgs e)
		{
			// Update is enabled only with exactly one selected item.
			_paths.SelectedItems[0].Text = _path.Text;
		}

		private void _remove_Click(object sender, System.EventArgs e)
		{
			// Always removes the first selected index, since removals shift the indices of later
			// items.
			while(_paths.SelectedIndices.Count > 0)
			{
				int index = _paths.SelectedIndices[0];
				_paths.Items.RemoveAt(index);
			}
			this.RefreshStatus();
		}

		private void _addFolder_Click(object sender, System.EventArgs e)
		{
			// Whitespace-only input is ignored and the path is stored trimmed. Duplicates are not
			// rejected.
			if(_path.Text != null && _path.Text.Trim().Length > 0)
			{
				_paths.Items.Add(_path.Text.Trim(), 11);
			}
			_path.Text = null;
			this.RefreshStatus();
		}

		private void _paths_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.RefreshStatus();
			if(_paths.SelectedItems.Count == 1)
			{
				_path.Text = _paths.SelectedItems[0].Text;
			}
			else
			{
				_path.Text = "";
			}
		}
		private void RefreshStatus()
		{
			_update.Enabled = _paths.SelectedIndices.Count == 1;
			_remove.Enabled = _paths.SelectedIndices.Count > 0;

			if(_paths.SelectedIndices.Count > 0)
			{
				_moveUp.Enabled = _paths.SelectedItems[0].Index > 0;
				// Move buttons stay off when the selection touches that end of the list, which
				// keeps every Insert index in range.
				_moveDown.Enabled = _paths.SelectedItems[_paths.SelectedItems.Count - 1].Index < _paths.Items.Count - 1;
			}
			else
			{
				_moveUp.Enabled = false;
				_moveDown.Enabled = false;
			}
		}

		private void _moveUp_Click(object sender, System.EventArgs e)
		{
			int[] selected = new int[_paths.SelectedIndices.Count];
			// The indices are copied first because SelectedIndices changes as items are removed
			// and reinserted.
			_paths.SelectedIndices.CopyTo(selected, 0);

			_paths.SuspendLayout();
			// Walked from the lowest index up, for the same reason as moving down.
			for(int i = 0; i < selected.Length; i++)
			{
				ListViewItem item = _paths.Items[selected[i]];
				_paths.Items.Remove(item);
				_paths.Items.Insert(selected[i] - 1, item);
			}
			_paths.ResumeLayout();
			this.RefreshStatus();
		}

		private void _moveDown_Click(object sender, System.EventArgs e)
		{
			int[] selected = new int[_paths.SelectedIndices.Count];
			_paths.SelectedIndices.CopyTo(selected, 0);

			_paths.SuspendLayout();
			// Walked from the highest index down, so moving one item never shifts a selected item
			// that has yet to move.
			for(int i = selected.Length - 1; i >= 0; i--)
			{
				ListViewItem item = _paths.Items[selected[i]];
				_paths.Items.Remove(item);
				_paths.Items.Insert(selected[i] + 1, item);
			}
			_paths.ResumeLayout();
			this.RefreshStatus();
		}

		public void SetPaths(string[] paths)
		{
			this.SetPaths( (ICollection)paths);
		}
		public void SetPaths(StringCollection paths)
		{
			this.SetPaths( (ICollection)paths);
		}
		private void SetPaths(ICollection paths)
		{
			_paths.Items.Clear();
			ListViewItem item;

			// Any element that is not a string throws an InvalidCastException.
			foreach(string path in paths)
			{
				item = new ListViewItem(path);
				item.ImageIndex = 11;
				_paths.Items.Add(item);
			}

			this.RefreshStatus();
		}
		public string[] GetPaths()
		{
			string[] paths = new string[_paths.Items.Count];
			for(int i = 0; i < _paths.Items.Count; i++)
			{
				paths[i] = _paths.Items[i].Text;
			}
			return paths;
		}

		private void AdditionalSearchPathsForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			// Handled stops the request from reaching parent controls.
			hlpevent.Handled = true;
			MainForm.ShowHelp("html/Reference/CodeVeil%20GUI/Forms/AdditionalSearchPathsForm.html");
		}
	}
}

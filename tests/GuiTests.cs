using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Elrora.CodeVeil.Gui;
using Xunit;

public class GuiTests
{
	private static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
	}

	[Fact]
	public void SearchPathsDialogEditsThePaths()
	{
		using(AdditionalSearchPathsForm form = new AdditionalSearchPathsForm())
		{
			form.Show();
			TextBox path = Field<TextBox>(form, "_path");
			ListView paths = Field<ListView>(form, "_paths");
			Button add = Field<Button>(form, "_addFolder"), update = Field<Button>(form, "_update");
			Button up = Field<Button>(form, "_moveUp"), down = Field<Button>(form, "_moveDown"), remove = Field<Button>(form, "_remove");

			foreach(string text in new string[] { "  /one  ", "   ", "/two", "/three" })
			{
				path.Text = text;
				add.PerformClick();
			}
			Assert.Equal(new string[] { "/one", "/two", "/three" }, form.GetPaths());
			Assert.False(update.Enabled || remove.Enabled || up.Enabled || down.Enabled);

			paths.Items[0].Selected = true;
			Assert.Equal("/one", path.Text);
			Assert.True(update.Enabled && remove.Enabled && down.Enabled);
			Assert.False(up.Enabled);
			path.Text = "/first";
			update.PerformClick();
			down.PerformClick();
			Assert.Equal(new string[] { "/two", "/first", "/three" }, form.GetPaths());

			paths.Items[2].Selected = true;
			Assert.Equal("", path.Text);
			Assert.False(update.Enabled || down.Enabled);
			Assert.True(up.Enabled && remove.Enabled);
			up.PerformClick();
			Assert.Equal(new string[] { "/first", "/three", "/two" }, form.GetPaths());
			remove.PerformClick();
			Assert.Equal(new string[] { "/two" }, form.GetPaths());
			Assert.False(remove.Enabled || up.Enabled);

			form.SetPaths(new StringCollection { "/a", "/b" });
			Assert.Equal(new string[] { "/a", "/b" }, form.GetPaths());
		}
	}

	[Fact]
	public void F1OpensTheDialogsHelpPageInTheViewer()
	{
		string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		string viewer = Path.Combine(folder, "viewer"), opened = Path.Combine(folder, "opened");
		File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > " + opened + "\n");
		System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
		Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
		using(AdditionalSearchPathsForm form = new AdditionalSearchPathsForm())
		{
			form.Show();
			Type filterType = typeof(MainForm).Assembly.GetType("Elrora.CodeVeil.Gui.Program+HelpKeyFilter");
			IMessageFilter filter = (IMessageFilter)Activator.CreateInstance(filterType, true);
			Message f1 = Message.Create(Field<TextBox>(form, "_path").Handle, 0x100, (IntPtr)Keys.F1, IntPtr.Zero);
			Assert.True(filter.PreFilterMessage(ref f1));
		}
		for(int i = 0; i < 50 && !File.Exists(opened); i++)
			Thread.Sleep(100);
		string page = File.ReadAllText(opened).Trim();
		Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "html/Reference/CodeVeil GUI/Forms/AdditionalSearchPathsForm.html"), page);
		Assert.True(File.Exists(page));
	}
}

namespace Infragistics.Win.UltraWinToolbars.Example
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Windows.Forms;

	/// <summary>
	/// Builds a ribbon of two tabs on a form through the toolbar library's public surface and
	/// prints what it reports, what a round trip through serialization keeps and the caption
	/// area's accessible name.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			using ( Form form = new Form { Text = "Example document" } )
			using ( UltraToolbarsManager manager = new UltraToolbarsManager() )
			{
				manager.DockWithinContainer = form;
				Ribbon ribbon = manager.Ribbon;
				ribbon.Caption = "Example ribbon";
				foreach ( string caption in new[] { "Home", "Insert" } )
				{
					RibbonTab tab = new RibbonTab { Caption = caption };
					tab.Groups.Add( new RibbonGroup() );
					tab.Groups.Add( new RibbonGroup() );
					ribbon.Tabs.Add( tab );
				}

				ribbon.SubObjectPropChanged += change =>
					Console.WriteLine( "change: ribbon.{0} <- tab.{1}", change.PropId, change.Trigger.PropId );
				ribbon.Tabs.First().Caption = "Start";

				BinaryFormatter formatter = new BinaryFormatter();
				MemoryStream stream = new MemoryStream();
				formatter.Serialize( stream, ribbon );
				stream.Position = 0;
				Ribbon copy = (Ribbon)formatter.Deserialize( stream );
				Console.WriteLine( "round trip: caption \"{0}\", tabs {1}", copy.Caption,
					string.Join( ", ", copy.Tabs.Select( tab => tab.Caption + " (" + tab.Groups.Count + " groups)" ) ) );

				Console.WriteLine( "caption area: {0}", ribbon.RibbonCaptionAreaAccessibilityObject.Name );
			}
		}
	}
}

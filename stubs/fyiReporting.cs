// Plain stand-ins for the fyiReporting report designer and viewer (whole host programs, not served
// by any registry here and not rebuilt): the designer shows which report file it was given and
// its text; the viewer keeps the settings that Form4 gives it and shows the report file's name.
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace fyiReporting.RdlDesign
{
	public class RdlDesigner : Form
	{
		readonly TextBox source = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };

		public RdlDesigner()
		{
			Text = "Report designer (stand-in)";
			Size = new Size(600, 400);
			Controls.Add(source);
		}

		public void SetSourceFile(string file)
		{
			Text = "Report designer (stand-in): " + file;
			source.Text = File.Exists(file) ? File.ReadAllText(file) : "";
		}
	}
}

namespace fyiReporting.RdlViewer
{
	public enum ScrollModeEnum { Continuous }

	public enum ZoomEnum { FitWidth }

	public class RdlViewer : Control
	{
		public string Folder { get; set; }
		public bool HighlightAll { get; set; }
		public Color HighlightAllColor { get; set; }
		public bool HighlightCaseSensitive { get; set; }
		public Color HighlightItemColor { get; set; }
		public object HighlightPageItem { get; set; }
		public string HighlightText { get; set; }
		public int PageCurrent { get; set; }
		public string Parameters { get; set; }
		public string ReportName { get; set; }
		public ScrollModeEnum ScrollMode { get; set; }
		public bool ShowFindPanel { get; set; }
		public bool ShowParameterPanel { get; set; }
		public string SourceFile { get; set; }
		public string SourceRdl { get; set; }
		public bool UseTrueMargins { get; set; }
		public float Zoom { get; set; }
		public ZoomEnum ZoomMode { get; set; }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			TextRenderer.DrawText(e.Graphics, "Report viewer (stand-in): " + SourceFile, Font, ClientRectangle, ForeColor);
		}
	}
}

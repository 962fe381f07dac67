// Stand-in for the SourceGrid3 grid and DevAge.Drawing (not served by any registry here): a grid
// drawn on a Panel that keeps its cells' values, shows the header row and the cells' text, takes
// focus on a data row by click, the arrow keys or Selection.Focus and raises FocusRowEntered when
// the current row changes. Only the members that SimpleWin calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevAge.Drawing
{
	public enum ContentAlignment { MiddleLeft }
}

namespace SourceGrid3
{
	[Flags]
	public enum GridSpecialKeys { Arrows = 1, Tab = 2, PageDownUp = 4, Enter = 8, Escape = 16, Control = 32, Shift = 64 }

	public struct Position
	{
		public Position(int row, int column) { Row = row; Column = column; }
		public int Row { get; }
		public int Column { get; }
	}

	public class RowEventArgs : EventArgs
	{
		public RowEventArgs(int row) { Row = row; }
		public int Row { get; }
	}

	public delegate void RowEventHandler(object sender, RowEventArgs e);

	public class RowInfo
	{
		public object Tag { get; set; }
		internal Cells.Real.Cell[] Cells;
	}

	public class RowInfoCollection
	{
		readonly Grid grid;
		internal readonly List<RowInfo> List = new List<RowInfo>();
		internal RowInfoCollection(Grid g) { grid = g; }
		public int Count { get { return List.Count; } }
		public RowInfo this[int row] { get { return List[row]; } }
		public void Insert(int row)
		{
			List.Insert(row, new RowInfo { Cells = new Cells.Real.Cell[grid.ColumnsCount] });
			grid.Invalidate();
		}
		public void Remove(int row)
		{
			List.RemoveAt(row);
			grid.Invalidate();
		}
	}

	public class Selection
	{
		readonly Grid grid;
		internal Selection(Grid g) { grid = g; }
		public Position ActivePosition { get; internal set; } = new Position(-1, -1);
		public event RowEventHandler FocusRowEntered;

		public void Add(Position position)
		{
			Focus(position);
		}

		// moves the focus to a data cell; the header rows and rows past the last are refused
		public bool Focus(Position position)
		{
			if (position.Row < grid.FixedRows || position.Row >= grid.Rows.Count
				|| position.Column < 0 || position.Column >= grid.ColumnsCount)
			{
				return false;
			}
			bool rowChanged = position.Row != ActivePosition.Row;
			ActivePosition = position;
			grid.ShowRow(position.Row);
			if (rowChanged && FocusRowEntered != null)
			{
				FocusRowEntered(grid, new RowEventArgs(position.Row));
			}
			return true;
		}
	}

	public class Grid : Panel
	{
		const int RowHeight = 20;
		int columns;
		int[] widths = new int[0];

		public Grid()
		{
			Rows = new RowInfoCollection(this);
			Selection = new Selection(this);
			GridController = new Cells.Controllers.ControllerContainer();
			SetStyle(ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			TabStop = true;
			AutoScroll = true;
			BackColor = SystemColors.Window;
		}

		public RowInfoCollection Rows { get; }
		public Selection Selection { get; }
		public Cells.Controllers.ControllerContainer GridController { get; }
		public bool GridToolTipActive { get; set; }
		/// <summary>
		/// The stub stores these flags but never reads them, and only Up and Down move the focus.
		/// SourceGrid honours the flags for arrows, Tab, paging and the other keys.
		/// </summary>
		public GridSpecialKeys SpecialKeys { get; set; }
		public object StyleGrid { get; set; }
		public int FixedRows { get; set; }

		public int ColumnsCount
		{
			get { return columns; }
			set
			{
				columns = value;
				Array.Resize(ref widths, value);
				foreach (RowInfo row in Rows.List)
				{
					Array.Resize(ref row.Cells, value);
				}
				AutoSize();
			}
		}

		public Cells.Real.Cell this[int row, int column]
		{
			get { return Rows[row].Cells[column]; }
			set { Rows[row].Cells[column] = value; Invalidate(); }
		}

		public void Redim(int rows, int cols)
		{
			Rows.List.Clear();
			columns = cols;
			for (int r = 0; r < rows; r++)
			{
				Rows.Insert(r);
			}
			Selection.ActivePosition = new Position(-1, -1);
			ColumnsCount = cols;
		}

		// fits each column to its widest text
		public new void AutoSize()
		{
			for (int c = 0; c < columns; c++)
			{
				widths[c] = 60;
				foreach (RowInfo row in Rows.List)
				{
					widths[c] = Math.Max(widths[c], TextRenderer.MeasureText(CellText(row.Cells[c]), Font).Width + 8);
				}
			}
			int total = 0;
			foreach (int w in widths)
			{
				total += w;
			}
			AutoScrollMinSize = new Size(total, Rows.Count * RowHeight);
			Invalidate();
		}

		public void SetFocusOnCells(bool focus)
		{
			if (focus)
			{
				Focus();
			}
		}

		public void SetFocusCell(Cells.Real.Cell cell)
		{
			for (int r = 0; r < Rows.Count; r++)
			{
				int c = Array.IndexOf(Rows[r].Cells, cell);
				if (c >= 0)
				{
					Selection.Focus(new Position(r, c));
				}
			}
		}

		internal void ShowRow(int row)
		{
			int top = (row - FixedRows) * RowHeight + AutoScrollPosition.Y;
			int visible = ClientSize.Height - FixedRows * RowHeight;
			if (top < 0 || top + RowHeight > visible)
			{
				AutoScrollPosition = new Point(-AutoScrollPosition.X, (row - FixedRows) * RowHeight);
			}
			Invalidate();
		}

		static string CellText(Cells.Real.Cell cell)
		{
			return cell == null ? "" : Convert.ToString(cell.Value);
		}

		int RowTop(int row)
		{
			return row < FixedRows ? row * RowHeight : row * RowHeight + AutoScrollPosition.Y;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// data rows first, then the header rows over them
			for (int pass = 0; pass < 2; pass++)
			{
				for (int r = 0; r < Rows.Count; r++)
				{
					bool header = r < FixedRows;
					if (header != (pass == 1))
					{
						continue;
					}
					int x = AutoScrollPosition.X;
					for (int c = 0; c < columns; c++)
					{
						Rectangle cell = new Rectangle(x, RowTop(r), widths[c], RowHeight);
						Color back = header ? SystemColors.Control : r == Selection.ActivePosition.Row ? SystemColors.Highlight : SystemColors.Window;
						Color fore = r == Selection.ActivePosition.Row ? SystemColors.HighlightText : SystemColors.ControlText;
						using (Brush brush = new SolidBrush(back))
						{
							e.Graphics.FillRectangle(brush, cell);
						}
						e.Graphics.DrawRectangle(SystemPens.ControlDark, cell);
						TextRenderer.DrawText(e.Graphics, CellText(Rows[r].Cells[c]), Font, cell, fore,
							TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
						x += widths[c];
					}
				}
			}
		}

		protected override void OnScroll(ScrollEventArgs se)
		{
			base.OnScroll(se);
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			int row = e.Y < FixedRows * RowHeight ? e.Y / RowHeight : (e.Y - AutoScrollPosition.Y) / RowHeight;
			int x = AutoScrollPosition.X;
			for (int c = 0; c < columns; c++)
			{
				if (e.X >= x && e.X < x + widths[c])
				{
					Selection.Focus(new Position(row, c));
				}
				x += widths[c];
			}
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			Position p = Selection.ActivePosition;
			if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
			{
				Selection.Focus(new Position(p.Row + (e.KeyCode == Keys.Up ? -1 : 1), Math.Max(p.Column, 0)));
			}
			GridController.OnKeyDown(this, e);
		}

		internal string ActiveText()
		{
			Position p = Selection.ActivePosition;
			return p.Row < 0 ? "" : CellText(this[p.Row, p.Column]);
		}
	}
}

namespace SourceGrid3.Cells.Views
{
	public class Cell
	{
		public DevAge.Drawing.ContentAlignment TextAlignment { get; set; }

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}

namespace SourceGrid3.Cells.Real
{
	public class Cell
	{
		/// <summary>
		/// The type argument is ignored in this stub, whereas SourceGrid uses it to give the cell
		/// an editor for that type.
		/// </summary>
		public Cell(object value, Type type)
		{
			Value = value;
		}

		public object Value { get; set; }
		public Views.Cell View { get; set; } = new Views.Cell();
	}

	public class ColumnHeader : Cell
	{
		public ColumnHeader(string text) : base(text, typeof(string))
		{
		}
	}
}

namespace SourceGrid3.Cells.Controllers
{
	public class ControllerContainer
	{
		readonly List<SourceGrid3.Controllers.SelectionClipboard> controllers = new List<SourceGrid3.Controllers.SelectionClipboard>();

		public void AddController(SourceGrid3.Controllers.SelectionClipboard controller)
		{
			controllers.Add(controller);
		}

		internal void OnKeyDown(Grid grid, KeyEventArgs e)
		{
			foreach (SourceGrid3.Controllers.SelectionClipboard controller in controllers)
			{
				controller.OnKeyDown(grid, e);
			}
		}
	}
}

namespace SourceGrid3.Controllers
{
	// copies the selected cell's text to the clipboard on Ctrl+C
	public class SelectionClipboard
	{
		public static readonly SelectionClipboard Copy = new SelectionClipboard();

		/// <summary>
		/// Only the focused cell's text is copied here, on Ctrl+C. SourceGrid's clipboard
		/// controller copies the whole selected range.
		/// </summary>
		internal void OnKeyDown(Grid grid, KeyEventArgs e)
		{
			string text = grid.ActiveText();
			if (e.Control && e.KeyCode == Keys.C && text.Length > 0)
			{
				Clipboard.SetText(text);
			}
		}
	}
}

/*
 * The first argument names the .met file and an optional second one a report file, and runit is
 * called before the window's message loop starts.
 */
using System;
using System.Windows.Forms;

namespace SimpleDB
{
	static class Program {
		// SimpleDB.exe file.met [report.rdl]
		[STAThread]
		static void Main(string[] args)
		{
			SimpleWin win = new SimpleWin();
			win.set_filename(args[0]);
			if (args.Length > 1)
			{
				win.set_rdlname(args[1]);
			}
			win.runit();
			Application.Run(win);
		}
	}
}

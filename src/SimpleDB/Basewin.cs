using System.Windows.Forms;

namespace SimpleDB
{
	/// <summary>
	/// The base form of the project's screens.
	/// </summary>
	public class Basewin : Form {
	}
}

// Stand-in for the host program: the start.
using System;
using System.Windows.Forms;

namespace Host
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new HostWindow());
		}
	}
}

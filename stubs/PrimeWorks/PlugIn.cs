// Stand-in for the host program's plug-in interfaces (PrimeWorks.PlugIn); not the real library.
using System;
using System.Windows.Forms;
using PrimeWorks.CommonData;

namespace PrimeWorks.PlugIn
{
	public interface IPlugBI
	{
		PWMenuItem[] MenuItems { get; }
		void Init();
		PWStatusBarPanel[] StatusBarPanels { get; }
		IPlugInForm CreateForm(int iPlugInFormID, object objData);
		PWTabPage[] PropertyPages { get; }
		PWToolBar[] ToolBars { get; }
		bool Support(string Action);
		void Term();
		IHostBI Host { get; set; }
		string PlugID { get; }
		string Name { get; }
		void ApplyProperties(object sender, PlugInPropertiesEventArgs e);
		bool Exec(PlugCmd Cmd);
		string Version { get; }
		PWContextMenuItem[] ContextMenuItems(string a_strLoggerFamily, PWObject objPWObject);
	}

	public interface IHostBI
	{
		Form MainForm { get; }
		IPlugInForm CreatePlugInForm(IPlugBI plugIn, int formId, object data, PlugInFormFlags flags);
	}

	public interface IPlugInForm
	{
		IPlugBI SourcePlugIn { get; }
		bool CloseAfterCreate { get; }
		PWStatusBarPanel[] StatusBarPanels { get; }
		PWToolBar[] ToolBars { get; }
		PWTabPage[] PropertyPages { get; }
		void ApplyProperties(object sender, PlugInPropertiesEventArgs e);
	}

	public enum PlugInFormFlags
	{
		None
	}

	public class PWMenuItem : MenuItem
	{
		private string m_strParentText;
		private IPlugBI m_objPlugIn;

		public PWMenuItem(string text, string parentText, IPlugBI plugIn) : base(text)
		{
			m_strParentText = parentText;
			m_objPlugIn = plugIn;
		}

		public string ParentText
		{
			get
			{
				return m_strParentText;
			}
		}

		public IPlugBI PlugIn
		{
			get
			{
				return m_objPlugIn;
			}
		}
	}

	public class PWTabPage
	{
		private string m_strText;
		private IPlugBI m_objPlugIn;
		private Control m_ctlPropertyPage;

		public PWTabPage(string text, IPlugBI plugIn, Control propertyPageControl)
		{
			m_strText = text;
			m_objPlugIn = plugIn;
			m_ctlPropertyPage = propertyPageControl;
		}

		public string Text
		{
			get
			{
				return m_strText;
			}
		}

		public IPlugBI PlugIn
		{
			get
			{
				return m_objPlugIn;
			}
		}

		public Control PropertyPageControl
		{
			get
			{
				return m_ctlPropertyPage;
			}
		}
	}

	public class PlugInPropertiesEventArgs : EventArgs
	{
		private PWTabPage m_objTabPage;

		public PlugInPropertiesEventArgs(PWTabPage tabPage)
		{
			m_objTabPage = tabPage;
		}

		public PWTabPage PWTabPageControl
		{
			get
			{
				return m_objTabPage;
			}
		}
	}

	public class PWStatusBarPanel
	{
	}

	public class PWToolBar
	{
	}

	public class PWContextMenuItem
	{
	}

	public class PlugCmd
	{
	}
}

// Stand-in for the host program: the main window that loads the plug-in and shows its menus.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PrimeWorks.PlugIn;

namespace Host
{
	public class HostWindow : Form, IHostBI
	{
		public const string PLUGIN_FILE = "Valmebex.Logger.PrimeProbe2.UI.dll";

		private IPlugBI m_objPlugIn;

		public HostWindow()
		{
			this.Text = "Host stand-in";
			this.Size = new Size(800, 600);
			this.Menu = new MainMenu();
			LoadPlugIn();
			MenuItem mniTools = new MenuItem("Tools");
			mniTools.MenuItems.Add(new MenuItem("Options...", new EventHandler(mniOptions_Click)));
			this.Menu.MenuItems.Add(mniTools);
		}

		public IPlugBI PlugIn
		{
			get
			{
				return m_objPlugIn;
			}
		}

		/// <summary>
		/// Loads the plug-in from this exe's folder once and puts its menu items in the menu bar,
		/// each under the top-level menu of its parent text (items keep their own sub-items).
		/// </summary>
		public void LoadPlugIn()
		{
			if(m_objPlugIn != null)
			{
				return;
			}
			// CodeBase, not Location, so a shadow-copying test runner still finds the plug-in.
			string strFolder = Path.GetDirectoryName(new Uri(typeof(HostWindow).Assembly.CodeBase).LocalPath);
			Assembly asmPlugIn = Assembly.LoadFrom(Path.Combine(strFolder, PLUGIN_FILE));
			foreach(Type type in asmPlugIn.GetExportedTypes())
			{
				if(typeof(IPlugBI).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract)
				{
					m_objPlugIn = (IPlugBI)Activator.CreateInstance(type);
					break;
				}
			}
			m_objPlugIn.Host = this;
			m_objPlugIn.Init();

			List<MenuItem> placed = new List<MenuItem>();
			foreach(PWMenuItem item in m_objPlugIn.MenuItems)
			{
				MenuItem parent = placed.Find(delegate(MenuItem m) { return m.Text == item.ParentText; });
				if(parent == null)
				{
					parent = new MenuItem(item.ParentText);
					this.Menu.MenuItems.Add(parent);
					placed.Add(parent);
				}
				parent.MenuItems.Add(item);
			}
		}

		#region IHostBI Members

		public Form MainForm
		{
			get
			{
				return this;
			}
		}

		public IPlugInForm CreatePlugInForm(IPlugBI plugIn, int formId, object data, PlugInFormFlags flags)
		{
			IPlugInForm form = plugIn.CreateForm(formId, data);
			if(form is Form)
			{
				((Form)form).Show();
			}
			return form;
		}

		#endregion

		private void mniOptions_Click(object sender, EventArgs e)
		{
			PWTabPage[] pages = m_objPlugIn.PropertyPages;
			using(Form dlgOptions = new Form())
			{
				dlgOptions.Text = "Options";
				dlgOptions.Size = new Size(500, 400);
				dlgOptions.StartPosition = FormStartPosition.CenterParent;
				TabControl tabPages = new TabControl();
				tabPages.Dock = DockStyle.Fill;
				if(pages != null)
				{
					foreach(PWTabPage page in pages)
					{
						TabPage tabPage = new TabPage(page.Text);
						tabPage.Controls.Add(page.PropertyPageControl);
						tabPages.TabPages.Add(tabPage);
					}
				}
				Panel pnlButtons = new Panel();
				pnlButtons.Dock = DockStyle.Bottom;
				pnlButtons.Height = 40;
				Button btnOK = new Button();
				btnOK.Text = "OK";
				btnOK.DialogResult = DialogResult.OK;
				btnOK.Location = new Point(320, 8);
				Button btnCancel = new Button();
				btnCancel.Text = "Cancel";
				btnCancel.DialogResult = DialogResult.Cancel;
				btnCancel.Location = new Point(400, 8);
				pnlButtons.Controls.Add(btnOK);
				pnlButtons.Controls.Add(btnCancel);
				dlgOptions.Controls.Add(tabPages);
				dlgOptions.Controls.Add(pnlButtons);
				dlgOptions.AcceptButton = btnOK;
				dlgOptions.CancelButton = btnCancel;
				if(dlgOptions.ShowDialog(this) == DialogResult.OK && pages != null)
				{
					foreach(PWTabPage page in pages)
					{
						m_objPlugIn.ApplyProperties(this, new PlugInPropertiesEventArgs(page));
					}
				}
			}
		}
	}
}

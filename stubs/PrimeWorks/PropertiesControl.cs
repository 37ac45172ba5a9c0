// Stand-in for the host program's category tree and page control (PrimeWorks.CommonLib); not the real library.
using System.Collections.Generic;
using System.Windows.Forms;

namespace PrimeWorks.CommonLib
{
	public class PropertiesControl : UserControl
	{
		private TreeView m_tvwCategories;
		private Panel m_pnlPages;
		private Dictionary<UserControl, TreeNode> m_dicNodes = new Dictionary<UserControl, TreeNode>();
		private UserControl m_ctlSelected;
		private bool m_bDockFillPages;

		public PropertiesControl()
		{
			m_pnlPages = new Panel();
			m_pnlPages.Dock = DockStyle.Fill;
			m_tvwCategories = new TreeView();
			m_tvwCategories.Dock = DockStyle.Left;
			m_tvwCategories.HideSelection = false;
			m_tvwCategories.AfterSelect += new TreeViewEventHandler(m_tvwCategories_AfterSelect);
			// The fill panel is added first so the docked tree takes its width before it.
			this.Controls.Add(m_pnlPages);
			this.Controls.Add(m_tvwCategories);
		}

		public int TreeWidth
		{
			get
			{
				return m_tvwCategories.Width;
			}
			set
			{
				m_tvwCategories.Width = value;
			}
		}

		public bool DockFillPages
		{
			get
			{
				return m_bDockFillPages;
			}
			set
			{
				m_bDockFillPages = value;
			}
		}

		public UserControl SelectedPage
		{
			get
			{
				return m_ctlSelected;
			}
			set
			{
				if(value == m_ctlSelected)
				{
					return;
				}
				if(m_ctlSelected != null)
				{
					m_ctlSelected.Visible = false;
				}
				m_ctlSelected = value;
				if(value != null)
				{
					value.Visible = true;
					value.BringToFront();
					m_tvwCategories.SelectedNode = m_dicNodes[value];
				}
			}
		}

		public TreeNode AddCategory(string text)
		{
			return m_tvwCategories.Nodes.Add(text);
		}

		public void AddPage(TreeNode category, UserControl page)
		{
			TreeNode node = new TreeNode(page.Text);
			node.Tag = page;
			category.Nodes.Add(node);
			category.Expand();
			m_dicNodes[page] = node;
			page.Visible = false;
			if(m_bDockFillPages)
			{
				page.Dock = DockStyle.Fill;
			}
			m_pnlPages.Controls.Add(page);
		}

		public void RemovePage(UserControl page)
		{
			if(page == m_ctlSelected)
			{
				SelectedPage = null;
			}
			if(m_dicNodes.ContainsKey(page))
			{
				m_dicNodes[page].Remove();
				m_dicNodes.Remove(page);
			}
			m_pnlPages.Controls.Remove(page);
		}

		private void m_tvwCategories_AfterSelect(object sender, TreeViewEventArgs e)
		{
			UserControl page = e.Node.Tag as UserControl;
			if(page != null)
			{
				SelectedPage = page;
			}
		}
	}
}

// Stand-in for the host program's header band control (PrimeWorks.CommonLib); not the real library.
using System.Drawing;
using System.Windows.Forms;

namespace PrimeWorks.CommonLib
{
	public class PrimeWorksHeader : UserControl
	{
		private Label m_lblText;

		public PrimeWorksHeader()
		{
			m_lblText = new Label();
			m_lblText.Dock = DockStyle.Fill;
			m_lblText.BackColor = Color.FromArgb(30, 114, 178);
			m_lblText.ForeColor = Color.White;
			m_lblText.Padding = new Padding(8, 0, 8, 0);
			this.Controls.Add(m_lblText);
		}

		public string LabelText
		{
			get
			{
				return m_lblText.Text;
			}
			set
			{
				m_lblText.Text = value;
			}
		}

		public ContentAlignment TextAlign
		{
			get
			{
				return m_lblText.TextAlign;
			}
			set
			{
				m_lblText.TextAlign = value;
			}
		}
	}
}

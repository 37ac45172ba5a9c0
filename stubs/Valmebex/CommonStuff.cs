// Stand-in for the maker's shared UI helpers library (Valmebex.CommonStuff), called members only; not the real library.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Valmebex.CommonStuff
{
	/// <summary>
	/// Sets controls from any thread: Invoke when the control's thread differs, else directly.
	/// </summary>
	public class UIUpdater
	{
		private static void Run( Control c, MethodInvoker method )
		{
			if ( c.InvokeRequired )
			{
				c.Invoke( method );
			}
			else
			{
				method();
			}
		}

		/// <summary>
		/// Blocks the caller until the box is closed.
		/// </summary>
		public void ShowMessageBox( Control owner, string text )
		{
			Run( owner, delegate { MessageBox.Show( owner, text ); } );
		}

		public void SetText( Control c, string text )
		{
			Run( c, delegate { c.Text = text; } );
		}

		public void SetComboBoxValue( ComboBox c, object value )
		{
			Run( c, delegate { c.SelectedValue = value; } );
		}

		public void SetChecked( CheckBox c, bool value )
		{
			Run( c, delegate { c.Checked = value; } );
		}

		public void EnableControl( Control c, bool enabled )
		{
			Run( c, delegate { c.Enabled = enabled; } );
		}

		public void Close( Form f )
		{
			Run( f, delegate { f.Close(); } );
		}
	}

	/// <summary>
	/// A small modal progress dialog that starts its worker thread when first shown; ShowDialog returns when
	/// the form closes, which may come before the worker's last steps.
	/// </summary>
	public class ProgressForm : Form
	{
		public delegate void Clear();
		public delegate void SetText( string text );
		public delegate void SetValue( int value );
		public delegate void SetMax( int max );
		public delegate void Step();
		public delegate void SetStep( int step );
		public delegate void Increment();

		private readonly Thread m_Worker;
		private readonly object m_Parameter;
		private readonly bool m_HasParameter;
		private Label lblHeader;
		private ProgressBar progressBar;
		private Label lblFooter;
		private System.Windows.Forms.Timer timerWorker;

		public ProgressForm( Thread worker )
		{
			m_Worker = worker;

			lblHeader = new Label();
			lblHeader.SetBounds( 12, 12, 336, 20 );
			progressBar = new ProgressBar();
			progressBar.SetBounds( 12, 38, 336, 23 );
			lblFooter = new Label();
			lblFooter.SetBounds( 12, 70, 336, 20 );

			this.ClientSize = new Size( 360, 100 );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Controls.AddRange( new Control[] { lblHeader, progressBar, lblFooter } );
		}

		public ProgressForm( Thread worker, object parameter )
			: this( worker )
		{
			m_Parameter = parameter;
			m_HasParameter = true;
		}

		public string HeaderText
		{
			get { return lblHeader.Text; }
			set { lblHeader.Text = value; }
		}

		public string FooterText
		{
			get { return lblFooter.Text; }
			set { lblFooter.Text = value; }
		}

		public int Value
		{
			get { return progressBar.Value; }
			set { progressBar.Value = Math.Max( 0, Math.Min( progressBar.Maximum, value ) ); }
		}

		public int Max
		{
			get { return progressBar.Maximum; }
			set { progressBar.Maximum = value; }
		}

		protected override void OnShown( EventArgs e )
		{
			base.OnShown( e );
			if ( m_HasParameter )
			{
				m_Worker.Start( m_Parameter );
			}
			else
			{
				m_Worker.Start();
			}
			// The form closes once the worker has ended, also when the worker's own Close came
			// while another dialog was on top (Mono loses that Close).
			timerWorker = new System.Windows.Forms.Timer();
			timerWorker.Interval = 200;
			timerWorker.Tick += delegate
			{
				if ( !m_Worker.IsAlive )
				{
					Close();
				}
			};
			timerWorker.Start();
		}

		protected override void OnFormClosed( FormClosedEventArgs e )
		{
			timerWorker.Stop();
			base.OnFormClosed( e );
		}

	}

	/// <summary>
	/// A progress bar with a text label beside it, for a menu item.
	/// </summary>
	public class ProgressMenuItem : UserControl
	{
		private ProgressBar progressBar;
		private Label lblText;

		public ProgressMenuItem()
		{
			progressBar = new ProgressBar();
			progressBar.SetBounds( 2, 3, 80, 16 );
			lblText = new Label();
			lblText.SetBounds( 88, 3, 60, 16 );
			this.Size = new Size( 150, 22 );
			this.Controls.AddRange( new Control[] { progressBar, lblText } );
		}

		public ProgressBar ProgressBar
		{
			get { return progressBar; }
		}

		public override string Text
		{
			get { return lblText.Text; }
			set { lblText.Text = value; }
		}
	}

	public class ProgressMenuItemContainer : ToolStripControlHost
	{
		public ProgressMenuItemContainer()
			: base( new ProgressMenuItem() )
		{
		}
	}
}

/*
 * Plug-in window that shows the forward and reverse total and partial totalisers of a probe.
 * ReadTotals runs once after the form is shown and again on each Read Again click. Each run blanks
 * the four value labels, opens a link, reads the flow unit and the totals, writes them with two
 * decimals and closes the link in a finally block. IsPrimeProbe3 chooses between USB and the
 * serial port, and it also sets the window title.
 */
#region Using directives
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using PrimeWorks.PlugIn;

using Valmebex.Measure;
using Valmebex.Utilities;
#endregion

namespace Valmebex.Logger.PrimeProbe2.UI
{
	public class CurrentTotals : System.Windows.Forms.Form, IPlugInForm
	{
		private static ResourceManagerEx resMan = new ResourceManagerEx("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());

		private System.ComponentModel.Container components = null;

		private PrimeProbe2Logger m_Probe;
		private IPlugBI m_SourcePlugIn;

		private Label lblTotalFwd;
		private Label lblTotalRev;
		private Label lblPartialFwd;
		private Label lblPartialRev;
		private Label txtTotalFwd;
		private Label txtTotalRev;
		private Label txtPartialFwd;
		private Label txtPartialRev;
		private Button btnReadAgain;
		private bool m_isPP3;

		public bool IsPrimeProbe3
		{
			get { return m_isPP3; }
			set {
				m_isPP3 = value;
				// Only the title changes here; the link type is chosen again on each read.
				this.Text = resMan.GetString( value ? "srCurrentStatus" : "srCurrentTotals" );
			}
		}

		public CurrentTotals(PrimeProbe2Logger a_Probe, IPlugBI a_Source)
		{
			m_Probe = a_Probe;
			m_SourcePlugIn = a_Source;

			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lblTotalFwd = new System.Windows.Forms.Label();
			this.lblTotalRev = new System.Windows.Forms.Label();
			this.lblPartialFwd = new System.Windows.Forms.Label();
			this.lblPartialRev = new System.Windows.Forms.Label();
			this.txtTotalFwd = new System.Windows.Forms.Label();
			this.txtTotalRev = new System.Windows.Forms.Label();
			this.txtPartialFwd = new System.Windows.Forms.Label();
			this.txtPartialRev = new System.Windows.Forms.Label();
			this.btnReadAgain = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTotalFwd
			// 
			this.lblTotalFwd.Location = new System.Drawing.Point( 12, 15 );
			this.lblTotalFwd.Name = "lblTotalFwd";
			this.lblTotalFwd.Size = new System.Drawing.Size( 130, 20 );
			this.lblTotalFwd.Text = resMan.GetString( "srTotalFwd" );
			// 
			// txtTotalFwd
			// 
			this.txtTotalFwd.Location = new System.Drawing.Point( 150, 15 );
			this.txtTotalFwd.Name = "txtTotalFwd";
			this.txtTotalFwd.Size = new System.Drawing.Size( 130, 20 );
			this.txtTotalFwd.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblTotalRev
			// 
			this.lblTotalRev.Location = new System.Drawing.Point( 12, 40 );
			this.lblTotalRev.Name = "lblTotalRev";
			this.lblTotalRev.Size = new System.Drawing.Size( 130, 20 );
			this.lblTotalRev.Text = resMan.GetString( "srTotalRev" );
			// 
			// txtTotalRev
			// 
			this.txtTotalRev.Location = new System.Drawing.Point( 150, 40 );
			this.txtTotalRev.Name = "txtTotalRev";
			this.txtTotalRev.Size = new System.Drawing.Size( 130, 20 );
			this.txtTotalRev.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblPartialFwd
			// 
			this.lblPartialFwd.Location = new System.Drawing.Point( 12, 65 );
			this.lblPartialFwd.Name = "lblPartialFwd";
			this.lblPartialFwd.Size = new System.Drawing.Size( 130, 20 );
			this.lblPartialFwd.Text = resMan.GetString( "srPartialFwd" );
			// 
			// txtPartialFwd
			// 
			this.txtPartialFwd.Location = new System.Drawing.Point( 150, 65 );
			this.txtPartialFwd.Name = "txtPartialFwd";
			this.txtPartialFwd.Size = new System.Drawing.Size( 130, 20 );
			this.txtPartialFwd.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblPartialRev
			// 
			this.lblPartialRev.Location = new System.Drawing.Point( 12, 90 );
			this.lblPartialRev.Name = "lblPartialRev";
			this.lblPartialRev.Size = new System.Drawing.Size( 130, 20 );
			this.lblPartialRev.Text = resMan.GetString( "srPartialRev" );
			// 
			// txtPartialRev
			// 
			this.txtPartialRev.Location = new System.Drawing.Point( 150, 90 );
			this.txtPartialRev.Name = "txtPartialRev";
			this.txtPartialRev.Size = new System.Drawing.Size( 130, 20 );
			this.txtPartialRev.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnReadAgain
			// 
			this.btnReadAgain.Location = new System.Drawing.Point( 180, 125 );
			this.btnReadAgain.Name = "btnReadAgain";
			this.btnReadAgain.Size = new System.Drawing.Size( 100, 25 );
			this.btnReadAgain.Text = resMan.GetString( "srReadAgain" );
			this.btnReadAgain.UseVisualStyleBackColor = true;
			this.btnReadAgain.Click += new System.EventHandler( this.btnReadAgain_Click );
			// 
			// CurrentTotals
			// 
			this.ClientSize = new System.Drawing.Size( 294, 162 );
			this.Controls.Add( this.lblTotalFwd );
			this.Controls.Add( this.txtTotalFwd );
			this.Controls.Add( this.lblTotalRev );
			this.Controls.Add( this.txtTotalRev );
			this.Controls.Add( this.lblPartialFwd );
			this.Controls.Add( this.txtPartialFwd );
			this.Controls.Add( this.lblPartialRev );
			this.Controls.Add( this.txtPartialRev );
			this.Controls.Add( this.btnReadAgain );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "CurrentTotals";
			this.Text = resMan.GetString( "srCurrentTotals" );
			this.Shown += new System.EventHandler( this.CurrentTotals_Shown );
			this.ResumeLayout( false );

		}

		#region IPlugInForm Members

		public IPlugBI SourcePlugIn
		{
			get
			{
				return this.m_SourcePlugIn;
			}
		}

		public bool CloseAfterCreate
		{
			get
			{
				return false;
			}
		}

		public PWStatusBarPanel[] StatusBarPanels
		{
			get
			{
				return null;
			}
		}

		public PWToolBar[] ToolBars
		{
			get
			{
				return null;
			}
		}

		public PWTabPage[] PropertyPages
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Nothing to apply, since PropertyPages returns null.
		/// </summary>
		public void ApplyProperties( object sender, PlugInPropertiesEventArgs e )
		{
		}


		#endregion

		private void CurrentTotals_Shown( object sender, EventArgs e )
		{
			// The plug-in sets IsPrimeProbe3 after the host has shown the form, so the first
			// reading waits until that has run.
			this.BeginInvoke( new MethodInvoker( ReadTotals ) );
		}

		private void btnReadAgain_Click( object sender, EventArgs e )
		{
			ReadTotals();
		}

		/// <summary>
		/// Connects over USB when IsPrimeProbe3 is set, otherwise over the configured serial port,
		/// shows the four totalisers in the probe's volume unit and closes the link again.
		/// </summary>
		private void ReadTotals()
		{
			// Blanked first so that a failed or aborted read leaves empty fields instead of the
			// previous values.
			this.txtTotalFwd.Text = "";
			this.txtTotalRev.Text = "";
			this.txtPartialFwd.Text = "";
			this.txtPartialRev.Text = "";
			try
			{
				if ( this.IsPrimeProbe3 )
				{
					// The flag is set before connecting and is not cleared here.
					m_Probe.isUsingUSBPort = true;
					if ( !m_Probe.ConnectToUSBPort() )
					{
						System.Windows.Forms.MessageBox.Show( resMan.GetString( "srFailedToConnect" ) );
						return;
					}
				}
				else if ( !m_Probe.Connect( this, (int)m_Probe.SerialPort.Settings.Port ) )
				{
					System.Windows.Forms.MessageBox.Show( resMan.GetString( "srFailedToConnect" ) );
					return;
				}

				FlowUnit unit = (FlowUnit)m_Probe.GetFlowUnits();
				TotalisersEventArgs totals = m_Probe.GetTotalisers();
				// The totals are volumes in the volume part of the flow unit, e.g. l for l/s.
				string strUnit = " " + unit.Abreviation.Split( '/' )[0];

				// F2 gives two decimals, so 3.14159 shows as "3.14" followed by the unit. The
				// split turns "m3/h" into " m3" and keeps the whole abbreviation when it has no
				// '/'.
				this.txtTotalFwd.Text = totals.TotalFwd.ToString( "F2" ) + strUnit;
				this.txtTotalRev.Text = totals.TotalRev.ToString( "F2" ) + strUnit;
				this.txtPartialFwd.Text = totals.PartialFwd.ToString( "F2" ) + strUnit;
				this.txtPartialRev.Text = totals.PartialRev.ToString( "F2" ) + strUnit;
			}
			catch ( Exception ex )
			{
				// Any failure while reading is shown as its message and leaves the fields blank.
				System.Windows.Forms.MessageBox.Show( ex.Message );
			}
			finally
			{
				// The finally block also runs after a failed connect returns early, so a
				// disconnect call follows every attempt.
				if ( this.IsPrimeProbe3 )
				{
					m_Probe.DisconnectUSB();
				}
				else
				{
					m_Probe.Disconnect();
				}
			}
		}
	}
}

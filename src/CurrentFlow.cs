/*
 * Shows a live flow-rate readout and two scrolling graphs for one probe, read either over USB or
 * over a serial port. Run connects to the probe, turns off its energy saving if needed and starts
 * a one-shot thread-pool timer. Each tick of that timer reads one value, posts it to the UI
 * through the UpdateProgress event and BeginInvoke, and re-arms the timer for the next tick. After
 * each block of samples the readings are averaged into a footer. Stop, an error or closing the
 * form goes through blnStop and blnStopping, under a lock on the probe, to restore the probe's
 * settings and disconnect.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Threading;
using PrimeWorks.PlugIn;

using Valmebex.Measure;


using Valmebex.Utilities;
using Progress_SetText = Valmebex.CommonStuff.ProgressForm.SetText;
#endregion

namespace Valmebex.Logger.PrimeProbe2.UI
{
	/// <summary>
	/// Timer ticks run on a thread-pool thread, so every control change they cause is posted to the
	/// UI thread.
	/// </summary>
	public class CurrentFlow : System.Windows.Forms.Form, IPlugInForm
	{
		private Button btnStop;

		/// <summary>
		/// Raised at the end of every tick; its handler only acts once blnStop is set.
		/// </summary>
		private event ProfileFinishedEvent ProfileFinished;

		private static ResourceManagerEx resMan = new ResourceManagerEx("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());

		private System.ComponentModel.Container components = null;

		private PrimeProbe2Logger m_Probe;
		private System.Threading.Timer timerProfile;

		private IPlugBI m_SourcePlugIn;

		private Label lblFlow;
		private Label lblAverageFlow;

		private bool blnReEnableEnergySaving;
		/// <summary>
		/// True while the stop cleanup or form closing is running; ticks and UI updates are skipped
		/// meanwhile.
		/// </summary>
		private bool blnStopping;

		/// <summary>
		/// Delay in milliseconds between the end of one tick and the start of the next.
		/// </summary>
		private int intSampleRate = 100;
		/// <summary>
		/// Number of samples per averaging block, taken from numSamples.
		/// </summary>
		private int intUpdateSamples = 10;

		private ProfileGraph graphFlow;
		private ProfileGraph graphAverageFlow;
	
		private Label txtAverageFlow;
		private Label txtFlow;

		private Label lblFlowTitle;
		private Label lblTitleVelocity;
		private Panel panel1;

		/// <summary>
		/// Readings for the current averaging block, held in the probe's own units.
		/// </summary>
		private System.Collections.Generic.List<double> AverageList = new System.Collections.Generic.List<double>();

		/// <summary>
		/// Set from the UI by Stop or by a failed tick; read by the next tick, which then ends the
		/// timer.
		/// </summary>
		private bool blnStop;
		/// <summary>
		/// Tick counter within the current averaging block.
		/// </summary>
		private int intCurrentSample;
		private NumericUpDown numSampleRate;
		private Button btnRun;
		private NumericUpDown numSamples;
		private Label label2;
		private Label label1;
		private Label label3;
		private Panel panel2;
		private Label label4;
		private PictureBox pictureBox1;
		private bool blnVelocity;
		private ComboBox cmbFlowUnits;
		/// <summary>
		/// m_ProbeFlow is the unit the probe reports in; m_UserFlow is the unit picked in
		/// cmbFlowUnits. ProfileNow converts values from the first to the second.
		/// </summary>
		private FlowUnit m_ProbeFlow = new FlowUnit( FlowUnit.Units.meter3_second );
		private FlowUnit m_UserFlow = new FlowUnit( FlowUnit.Units.meter3_second );
		private int OriginalPipeDiameter;
		private bool m_isPP3;

		public bool IsPrimeProbe3
		{
			get { return m_isPP3; }
			// The setter hides panel2 when set to true, but never shows it again when set back to
			// false.
			set {
				m_isPP3 = value;
				if ( value )
				{
					panel2.Hide();
				}
			}
		}

		public delegate void ProfileFinishedEvent( object sender, EventArgs args );
		private delegate void UpdateFlow( double dblValue );
		private delegate void UpdateVelocity( string strValue );
		private delegate void SetEnabled( bool blnEnabled );

		private event ProgressUpdateEvent UpdateProgress;

		public CurrentFlow(PrimeProbe2Logger a_Probe, IPlugBI a_Source)
		{
			m_Probe = a_Probe;
			m_SourcePlugIn = a_Source;

			InitializeComponent();

			// Gives both graphs 60-point buffers in place of the sample values the designer sets.
			this.graphFlow.Values = new double[60];
			this.graphAverageFlow.Values = new double[60];
			this.graphFlow.ClearGraph();
			this.graphAverageFlow.ClearGraph();

			cmbFlowUnits.DataSource = FlowUnit.GetUnits();
			cmbFlowUnits.DisplayMember = "Abreviation";
			cmbFlowUnits.SelectedIndex = 25;

			this.UpdateProgress += new ProgressUpdateEvent(Profile_UpdateProgress);
			ProfileFinished += new ProfileFinishedEvent(Profile_ProfileFinished);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CurrentFlow));
			this.btnStop = new System.Windows.Forms.Button();
            this.lblFlow = new System.Windows.Forms.Label();
            this.lblAverageFlow = new System.Windows.Forms.Label();
            this.txtAverageFlow = new System.Windows.Forms.Label();
            this.txtFlow = new System.Windows.Forms.Label();
            this.lblFlowTitle = new System.Windows.Forms.Label();
            this.lblTitleVelocity = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.numSamples = new System.Windows.Forms.NumericUpDown();
            this.numSampleRate = new System.Windows.Forms.NumericUpDown();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnRun = new System.Windows.Forms.Button();
            this.cmbFlowUnits = new System.Windows.Forms.ComboBox();
            this.graphAverageFlow = new Valmebex.Logger.PrimeProbe2.UI.ProfileGraph();
            this.graphFlow = new Valmebex.Logger.PrimeProbe2.UI.ProfileGraph();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSamples)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSampleRate)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnStop
            // 
            resources.ApplyResources(this.btnStop, "btnStop");
            this.btnStop.Name = "btnStop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // lblFlow
            // 
            this.lblFlow.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblFlow, "lblFlow");
            this.lblFlow.ForeColor = System.Drawing.Color.Black;
            this.lblFlow.Name = "lblFlow";
            // 
            // lblAverageFlow
            // 
            this.lblAverageFlow.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblAverageFlow, "lblAverageFlow");
            this.lblAverageFlow.ForeColor = System.Drawing.Color.Black;
            this.lblAverageFlow.Name = "lblAverageFlow";
            // 
            // txtAverageFlow
            // 
            this.txtAverageFlow.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.txtAverageFlow, "txtAverageFlow");
            this.txtAverageFlow.ForeColor = System.Drawing.Color.Black;
            this.txtAverageFlow.Name = "txtAverageFlow";
            // 
            // txtFlow
            // 
            this.txtFlow.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.txtFlow, "txtFlow");
            this.txtFlow.ForeColor = System.Drawing.Color.Black;
            this.txtFlow.Name = "txtFlow";
            // 
            // lblFlowTitle
            // 
            this.lblFlowTitle.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblFlowTitle, "lblFlowTitle");
            this.lblFlowTitle.ForeColor = System.Drawing.Color.Black;
            this.lblFlowTitle.Name = "lblFlowTitle";
            // 
            // lblTitleVelocity
            // 
            this.lblTitleVelocity.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblTitleVelocity, "lblTitleVelocity");
            this.lblTitleVelocity.ForeColor = System.Drawing.Color.Black;
            this.lblTitleVelocity.Name = "lblTitleVelocity";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 0 ) ) ) ), ( (int)( ( (byte)( 102 ) ) ) ), ( (int)( ( (byte)( 153 ) ) ) ) );
            this.panel1.Controls.Add(this.numSamples);
            this.panel1.Controls.Add(this.numSampleRate);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btnStop);
            this.panel1.Controls.Add(this.btnRun);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.ForeColor = System.Drawing.SystemColors.Control;
            this.panel1.Name = "panel1";
            // 
            // numSamples
            // 
            resources.ApplyResources(this.numSamples, "numSamples");
            this.numSamples.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSamples.Name = "numSamples";
            this.numSamples.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numSamples.ValueChanged += new System.EventHandler(this.numSamples_ValueChanged);
            // 
            // numSampleRate
            // 
            this.numSampleRate.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            resources.ApplyResources(this.numSampleRate, "numSampleRate");
            this.numSampleRate.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.numSampleRate.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numSampleRate.Name = "numSampleRate";
            this.numSampleRate.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numSampleRate.ValueChanged += new System.EventHandler(this.numSampleRate_ValueChanged);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.Info;
            this.panel2.Controls.Add(this.pictureBox1);
            this.panel2.Controls.Add(this.label4);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label4
            // 
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.SystemColors.InfoText;
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnRun
            // 
            resources.ApplyResources(this.btnRun, "btnRun");
            this.btnRun.Name = "btnRun";
            this.btnRun.UseVisualStyleBackColor = true;
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            // 
            // cmbFlowUnits
            // 
            this.cmbFlowUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbFlowUnits, "cmbFlowUnits");
            this.cmbFlowUnits.FormattingEnabled = true;
            this.cmbFlowUnits.Name = "cmbFlowUnits";
            this.cmbFlowUnits.SelectedIndexChanged += new System.EventHandler(this.cmbFlowUnits_SelectedIndexChanged);
            // 
            // graphAverageFlow
            // 
            this.graphAverageFlow.BackColor = System.Drawing.Color.Black;
            this.graphAverageFlow.ColorGrid = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.graphAverageFlow.ColorTrace = System.Drawing.Color.Yellow;
            this.graphAverageFlow.ColourAxis = System.Drawing.Color.Yellow;
            resources.ApplyResources(this.graphAverageFlow, "graphAverageFlow");
            this.graphAverageFlow.ForeColor = System.Drawing.Color.Yellow;
            this.graphAverageFlow.Max = 20D;
            this.graphAverageFlow.Min = -20D;
            this.graphAverageFlow.Name = "graphAverageFlow";
            this.graphAverageFlow.ShowAxis = true;
            this.graphAverageFlow.ShowAxisValues = true;
            this.graphAverageFlow.ShowGrid = true;
            this.graphAverageFlow.Values = new double[] {
        14,
        17,
        20,
        15,
        -10};
            // 
            // graphFlow
            // 
            this.graphFlow.BackColor = System.Drawing.Color.Black;
            this.graphFlow.ColorGrid = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.graphFlow.ColorTrace = System.Drawing.Color.LimeGreen;
            this.graphFlow.ColourAxis = System.Drawing.Color.LimeGreen;
            resources.ApplyResources(this.graphFlow, "graphFlow");
            this.graphFlow.ForeColor = System.Drawing.Color.LimeGreen;
            this.graphFlow.Max = 40D;
            this.graphFlow.Min = -40D;
            this.graphFlow.Name = "graphFlow";
            this.graphFlow.ShowAxis = true;
            this.graphFlow.ShowAxisValues = true;
            this.graphFlow.ShowGrid = true;
            this.graphFlow.TabStop = false;
            this.graphFlow.Values = new double[] {
        0,
        0,
        20,
        -20,
        100,
        0};
            // 
            // CurrentFlow
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.cmbFlowUnits);
            this.Controls.Add(this.lblTitleVelocity);
            this.Controls.Add(this.lblFlowTitle);
            this.Controls.Add(this.txtAverageFlow);
            this.Controls.Add(this.graphAverageFlow);
            this.Controls.Add(this.lblAverageFlow);
            this.Controls.Add(this.graphFlow);
            this.Controls.Add(this.lblFlow);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.txtFlow);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "CurrentFlow";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CurrentFlow_FormClosing);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSamples)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSampleRate)).EndInit();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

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

		public void ApplyProperties( object sender, PlugInPropertiesEventArgs e )
		{
		}


		#endregion
		private void btnRun_Click( object sender, EventArgs e )
		{
			try
			{
				this.blnVelocity = false;
				this.intCurrentSample = 0;
				// The average graph gets one point per averaging block: with 60 flow points and 10
				// samples per block, that is 6 points.
				this.graphAverageFlow.Values = new double[this.graphFlow.Values.Length / this.intUpdateSamples];
				this.SetStopButton( true );
				this.SetRunButton( false );
				// Runs on the UI thread. It connects and then starts the timer; sampling itself
				// happens in ProfileNow.
				CurrentFlowThread( this.blnVelocity );
			}
			catch ( Exception ex )
			{
				System.Windows.Forms.MessageBox.Show( ex.Message );
				SetRunButton( true );
				SetStopButton( false );
			}
		}

		/// <summary>
		/// Same as btnRun_Click, but it shows raw readings labelled in metres per second instead of
		/// converting them to the chosen flow unit.
		/// </summary>
		private void btnVelocity_Click( object sender, EventArgs e )
		{
			try
			{
				this.blnVelocity = true;
				this.intCurrentSample = 0;
				this.graphAverageFlow.Values = new double[this.graphFlow.Values.Length / this.intUpdateSamples];
				this.SetStopButton( true );
				this.SetRunButton( false );
				CurrentFlowThread( blnVelocity );
			}
			catch ( Exception ex )
			{
				System.Windows.Forms.MessageBox.Show( ex.Message );
				SetRunButton( true );
				SetStopButton( false );
			}
		}

		private void CurrentFlowThread( bool blnVelocity )
		{
			if ( this.IsPrimeProbe3 )
			{
				// A PrimeProbe3 is read over USB. On a later stop it is left connected, because
				// Profile_ProfileFinished disconnects only the serial path.
				m_Probe.isUsingUSBPort = true;
				if ( !m_Probe.ConnectToUSBPort() )
				{
					System.Windows.Forms.MessageBox.Show( "Failed to connect to probe" );
					m_Probe.DisconnectUSB();
					SetStopButton( false );
					SetRunButton( true );
					return;
				}
			}
			else if ( !m_Probe.Connect( this, m_Probe.SerialPort.Settings.Port ) )
			{
				m_Probe.Disconnect();
				SetStopButton( false );
				SetRunButton( true );
				return;
			}

			PopulateFlow( blnVelocity );
		}

		private void PopulateFlow( bool blnVelocity )
		{
			// Energy saving is turned off only if it was on, and blnReEnableEnergySaving records
			// that it must be turned back on at stop. In velocity mode the pipe diameter is saved
			// and set to 0 only inside this branch too.
			if ( m_Probe.GetEnergySaving() )
			{
				blnReEnableEnergySaving = true;
				blnStopping = false;
				m_Probe.SetEnergySaving( false );
				if ( blnVelocity )
				{
					this.OriginalPipeDiameter = m_Probe.GetPipeDiameter();
					m_Probe.SetPipeDiameter( 0 );
				}
			}
			m_ProbeFlow = (FlowUnit)m_Probe.GetFlowUnits();
			double dblOldMax = m_Probe.GetFlowRateFullScale1();
			// The full-scale value is converted to the user's unit so that the symmetric graph
			// range matches the values plotted.
			dblOldMax = m_ProbeFlow.ConvertTo( dblOldMax, m_UserFlow );

			this.graphFlow.ClearGraph();
			this.graphAverageFlow.ClearGraph();
			this.graphAverageFlow.Max = dblOldMax;
			this.graphAverageFlow.Min = -dblOldMax;
			this.graphFlow.Max = dblOldMax;
			this.graphFlow.Min = -dblOldMax;

			TimerCallback ProfileDelegate = new TimerCallback( ProfileNow );
			// dueTime 0 with period Infinite fires one tick at once and then stops. Each tick
			// re-arms the timer itself, so ticks never overlap, even when a read takes longer than
			// intSampleRate.
			this.timerProfile = new System.Threading.Timer( ProfileDelegate, blnVelocity, 0, Timeout.Infinite );
		}

		private void ProfileNow( object obj )
		{
			try
			{
				if ( blnStop )
				{
					// Stopping happens here on the timer thread. The finally block then raises
					// ProfileFinished, which sees blnStop and restores the probe.
					timerProfile.Change( Timeout.Infinite, Timeout.Infinite );
					timerProfile.Dispose();
					timerProfile = null;
				}
				else if ( !blnStopping )
				{
					FlowRateEventArgs FlowRateValue = null;
					// The lock stops the probe from being read while Profile_ProfileFinished or
					// closing the form is changing its settings.
					lock ( m_Probe )
					{
						FlowRateValue = m_Probe.GetFlowRateValueTechnicalUnits();
					}

					this.AverageList.Add( FlowRateValue.CurrentValue );

					if ( (bool)obj )
					{
						ProgressUpdate.SetValue( UpdateProgress, this, FlowRateValue.CurrentValue );
						ProgressUpdate.SetText( UpdateProgress, this, resMan.GetString( "srmetrespersecond" ) );
					}
					else
					{
						ProgressUpdate.SetValue( UpdateProgress, this, m_ProbeFlow.ConvertTo( FlowRateValue.CurrentValue, m_UserFlow ) );
						ProgressUpdate.SetText( UpdateProgress, this, m_UserFlow.Abreviation );
					}

					// The counter runs 0 through intUpdateSamples before this test matches. With
					// 10 samples per block, 11 readings are averaged.
					if ( this.intCurrentSample == this.intUpdateSamples )
					{
						double dblFlow = 0;

						foreach ( double dblValue in AverageList )
						{
							dblFlow += dblValue;
						}

						dblFlow = dblFlow / AverageList.Count;

						if ( (bool)obj )
						{
							ProgressUpdate.SetFooter( UpdateProgress, this, dblFlow.ToString( "F2" ) );
							ProgressUpdate.SetTitle( UpdateProgress, this, resMan.GetString( "srmetrespersecond" ) );
						}
						else
						{
							ProgressUpdate.SetFooter( UpdateProgress, this, m_ProbeFlow.ConvertTo( dblFlow, m_UserFlow ).ToString( "F2" ) );
							ProgressUpdate.SetTitle( UpdateProgress, this, m_UserFlow.Abreviation );
						}

						// Set to -1 so that the increment in finally brings it back to 0 for the
						// next block.
						this.intCurrentSample = -1;
						this.AverageList.Clear();
					}

					if ( timerProfile != null )
					{
						timerProfile.Change( this.intSampleRate, Timeout.Infinite );
					}
				}
			}
			catch ( Exception ex )
			{
				if ( timerProfile != null )
				{
					timerProfile.Change( Timeout.Infinite, Timeout.Infinite );
					timerProfile.Dispose();
				}
				// Setting blnStop makes the ProfileFinished raised below restore energy saving and
				// disconnect, as a normal stop would. The cause is shown on the UI thread.
				blnStop = true;
				SetRunButton( true );
				this.BeginInvoke( (MethodInvoker)delegate { System.Windows.Forms.MessageBox.Show( this, ex.Message ); } );
			}
			finally
			{
				ProfileFinished( this, new EventArgs() );
				// The increment also runs after a stop or an error.
				this.intCurrentSample++;
			}
		}

		private void SetTextDelegate( string a_strMessage )
		{
			this.lblFlow.Text = a_strMessage;
		}

		private void SetVelTextDelegate( string a_strMessage )
		{
			this.lblAverageFlow.Text = a_strMessage;
		}


		private void SetValueDelegate( double dblValue )
		{
			this.txtFlow.Text = dblValue.ToString( "F2" );
			this.graphFlow.AddValue( dblValue );
		}
		private void SetVelocityDelegate( string a_strMessage )
		{
			this.txtAverageFlow.Text = a_strMessage;
			this.graphAverageFlow.AddValue( Convert.ToDouble( a_strMessage ) );
		}

		/// <summary>
		/// These events come from ProfileNow on the timer thread. Each case therefore posts its
		/// control update with BeginInvoke instead of touching the control directly.
		/// </summary>
		private void Profile_UpdateProgress( object sender, ProgressUpdate e )
		{
			if ( !blnStopping )
			{
				switch ( e.Type )
				{
					case ProgressUpdate.UpdateType.SetText:
						Progress_SetText setText = new Progress_SetText( this.SetTextDelegate );
						this.BeginInvoke( setText, new object[] { e.Value } );
						break;
					case ProgressUpdate.UpdateType.SetValue:
						UpdateFlow flow = new UpdateFlow( this.SetValueDelegate );
						this.BeginInvoke( flow, new object[] { Convert.ToDouble( e.Value ) } );
						break;
					case ProgressUpdate.UpdateType.SetVelocity:
						UpdateVelocity velocity = new UpdateVelocity( this.SetVelocityDelegate );
						this.BeginInvoke( velocity, new object[] { e.Value } );
						break;
					case ProgressUpdate.UpdateType.SetVelocityText:
						Progress_SetText velText = new Progress_SetText( this.SetVelTextDelegate );
						this.BeginInvoke( velText, new object[] { e.Value } );
						break;
					default:
						break;
				}
			}
		}

		private void btnStop_Click( object sender, EventArgs e )
		{
			this.SetStopButton( false );
			// Only sets the flag; the running tick performs the actual shutdown.
			this.blnStop = true;
		}

		private void Profile_ProfileFinished( object sender, EventArgs args )
		{
			// Holding the same lock as the probe read in ProfileNow keeps the settings being
			// restored from overlapping with a read in progress.
			lock ( m_Probe )
			{
				if ( blnStop )
				{
					blnStop = false;
					// blnStopping suppresses UI updates while the cleanup is running.
					blnStopping = true;

					if ( blnReEnableEnergySaving )
					{
						blnReEnableEnergySaving = false;
						m_Probe.SetEnergySaving( true );
						if ( this.blnVelocity )
						{
							m_Probe.SetPipeDiameter( this.OriginalPipeDiameter );
						}
					}

					if ( !this.IsPrimeProbe3 )
					{
						m_Probe.Disconnect();
					}
					blnStopping = false;
					SetRunButton( true );
					SetStopButton( false );
				}
			}
		}

		/// <summary>
		/// When called off the UI thread, the method re-posts itself to the UI thread. The unit
		/// combo is enabled or disabled together with Run, so the unit cannot change during a run.
		/// </summary>
		private void SetRunButton( bool blnEnabled )
		{
			if ( this.btnRun.InvokeRequired )
			{
				SetEnabled enabled = new SetEnabled( SetRunButton );
				this.BeginInvoke( enabled, new object[] { blnEnabled } );
			}
			else
			{
				this.btnRun.Enabled = blnEnabled;
				this.cmbFlowUnits.Enabled = blnEnabled;
			}
		}

		private void SetStopButton( bool blnEnabled )
		{
			if ( this.btnStop.InvokeRequired )
			{
				SetEnabled enabled = new SetEnabled( SetStopButton );
				this.BeginInvoke( enabled, new object[] { blnEnabled } );
			}
			else
			{
				this.btnStop.Enabled = blnEnabled;
			}
		}

		private void numSampleRate_ValueChanged( object sender, EventArgs e )
		{
			this.intSampleRate = (int)this.numSampleRate.Value;
		}

		private void numSamples_ValueChanged( object sender, EventArgs e )
		{
			this.intUpdateSamples = (int)this.numSamples.Value;
			// Resetting the counter keeps it from already being past a smaller new target, where
			// the equality test in ProfileNow would never match.
			this.intCurrentSample = 0;
		}

		private void CurrentFlow_FormClosing( object sender, System.Windows.Forms.FormClosingEventArgs e )
		{
			if ( !blnStopping )
			{
				// blnStopping is left true, so any later tick neither reads the probe nor re-arms
				// the timer. Clearing blnStop keeps ProfileFinished from running the cleanup a
				// second time.
				blnStop = false;
				blnStopping = true;

				if ( blnReEnableEnergySaving )
				{
					lock ( m_Probe )
					{
						blnReEnableEnergySaving = false;
						m_Probe.SetEnergySaving( true );
					}
				}

				lock ( m_Probe )
				{
					if ( !IsPrimeProbe3 )
					{
						m_Probe.Disconnect();
					}
				}
			}
		}

		private void cmbFlowUnits_SelectedIndexChanged( object sender, EventArgs e )
		{
			// The combo is bound to FlowUnit.GetUnits(), so the selected item is the FlowUnit used
			// for conversions from the next tick on.
			m_UserFlow = cmbFlowUnits.SelectedItem as FlowUnit;
		}

	}
}

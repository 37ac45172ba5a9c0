/*
 * Runs a three-page wizard that reads flow settings from a connected logger, lets the user edit
 * them, and writes them back. The SetupType, PipeSettings and FlowSettings pages are created once,
 * kept in a list looked up by exact type, and swapped one at a time into the options panel. Read
 * back and programming each run on a worker thread owned by a modal progress form. Worker code
 * reaches the UI only through the UpdateProgress event, the UI helper or BeginInvoke. Closing the
 * progress form aborts the worker. After a successful program the worker reads the logger back,
 * then ProgramComplete shows a message and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel ;
using System.Drawing ;
using System.Windows.Forms;
using System.Data ;
using System.Reflection;
using System.Resources;
using System.Threading;

using Valmebex.CommonStuff;
using Valmebex.Logger;
using Valmebex.Logger.PrimeProbe2;
using Valmebex.Logger.PrimeProbe2.UI.Basic;
using Valmebex.Measure;
using Valmebex.Utilities;

using PrimeWorks.CommonLib;
using PrimeWorks.PlugIn;

using Progress = Valmebex.CommonStuff.ProgressForm;
using Progress_Clear = Valmebex.CommonStuff.ProgressForm.Clear;
using Progress_SetText = Valmebex.CommonStuff.ProgressForm.SetText;
using Progress_SetValue = Valmebex.CommonStuff.ProgressForm.SetValue;
using Progress_SetMax = Valmebex.CommonStuff.ProgressForm.SetMax;
using Progress_Step = Valmebex.CommonStuff.ProgressForm.Step;
using Progress_SetStep = Valmebex.CommonStuff.ProgressForm.SetStep;
using Progress_Increment = Valmebex.CommonStuff.ProgressForm.Increment;





namespace Valmebex.Logger.PrimeProbe2.UI
{
	public class ProgramBasic : Form, IPlugInForm
	{
		#region Class Variables
		/// <summary>
		/// Shared by every instance; all user-visible text is looked up here by key, so each key
		/// used below must exist in the language resources.
		/// </summary>
		private static ResourceManagerEx resMan = new ResourceManagerEx ("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());
		private IPlugBI m_SourcePlugIn;
		private PrimeProbe2Logger m_logger;
		/// <summary>
		/// Replaced by SetupProgressForm at the start of each operation; progress updates are
		/// dropped while it is null.
		/// </summary>
		private Progress progress;
		/// <summary>
		/// The worker currently running, if any; the worker's finally and the progress form's
		/// Closing handler both set it to null.
		/// </summary>
		private Thread objThread;
        /// <summary>
        /// True only while ReadBack is filling the pages; FlowSettings asks for it through
        /// flowsettings_IsReadingBack.
        /// </summary>
        private bool m_blnReadingBack;
        /// <summary>
        /// The page now shown in pnlOptions; Next and Back choose their target from its runtime
        /// type.
        /// </summary>
        private Control currentcontrol;
		private System.ComponentModel.IContainer components;
		private PrimeWorksHeader primeWorksHeader1;
		private System.Windows.Forms.Button btnProgram;
		private System.Windows.Forms.Button btnRead;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private PrimeWorksHeader primeWorksHeader2;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Panel pnlOptions;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnBatteries;
		private System.Windows.Forms.ContextMenuStrip mnuBatteries;
		#endregion

        #region Events
        /// <summary>
        /// Raised on the worker thread through the ProgressUpdate helpers and handled by
        /// ProgramBasic_UpdateProgress, which posts each change to the UI thread.
        /// </summary>
        public event ProgressUpdateEvent UpdateProgress;
        /// <summary>
        /// Raised by Program only after programming and the follow-up read back both got through
        /// without setting programmed to false.
        /// </summary>
        private event ProgramCompleteEvent ProgramComplete;
        private delegate void ProgramCompleteEvent();
        #endregion

		/// <summary>
		/// InitializeComponent must run before PopulateControl, which adds the first page to
		/// pnlOptions.
		/// </summary>
		public ProgramBasic(PrimeProbe2Logger logger, IPlugBI a_Source)
		{
			m_SourcePlugIn = a_Source;
			m_logger = logger;
			InitializeComponent();
            UpdateProgress += new ProgressUpdateEvent( ProgramBasic_UpdateProgress );
            ProgramComplete += new ProgramCompleteEvent(ProgramBasic_ProgramComplete);
            PopulateControl();
		}

        /// <summary>
        /// Called from the worker thread, so it re-posts itself with BeginInvoke and returns; the
        /// second call on the UI thread shows the message and closes the form.
        /// </summary>
        private void ProgramBasic_ProgramComplete()
        {
            if ( this.InvokeRequired )
            {
                ProgramCompleteEvent eventReturn = new ProgramCompleteEvent(ProgramBasic_ProgramComplete);
                this.BeginInvoke(eventReturn);
                return;
            }
            MessageBox.Show(this, resMan.GetString("srProgramSuccess"));
            this.Close();
        }

        /// <summary>
        /// Used from worker threads to set text, values and enabled state on controls and to show
        /// message boxes.
        /// </summary>
        UIUpdater UI = new UIUpdater();
        /// <summary>
        /// Serial number from the last read back that connected; Program compares it with the
        /// connected logger's serial before writing anything.
        /// </summary>
        string strCurrentSerial = string.Empty;

        /// <summary>
        /// Runs on its own thread from the Read button, or inline at the end of Program on that
        /// worker. The bar max is 10, and a full pass with the expected sensor adds 10 steps:
        /// connect 1, read 1, seven in the settings block and one in finally.
        /// </summary>
        private void ReadBack() 
        {
            ProgressUpdate.SetValue(UpdateProgress, this, 0);
            this.ClearErrors();
            try 
            {
                PipeSettings ctlpipesettings = (PipeSettings)GetControl(typeof(PipeSettings));
                FlowSettings ctlflowsettings = (FlowSettings)GetControl(typeof(FlowSettings));
                // Set before any page control is filled so that FlowSettings sees a read back in
                // progress for every change made below.
                m_blnReadingBack = true;

                ProgressUpdate.SetMax(UpdateProgress, this, 10);
                ProgressUpdate.SetText(UpdateProgress, this, resMan.GetString("srConnecting"));
                
                // Passes null as the owner, while Program passes this form.
                if ( m_logger.Connect(null, m_logger.SerialPort.Settings.Port) )
                {
                    this.UI.SetText(this, string.Format("{0} - {1} {2:F2}", resMan.GetString("srPrimeProbe2"), m_logger.Version.LoggerType, m_logger.Version.Version));
                    this.strCurrentSerial = m_logger.SerialNumber;
                    
                    ProgressUpdate.Step(UpdateProgress, this);

                    int intPipeDiameter = m_logger.GetPipeDiameter();
                    ProgressUpdate.SetText(UpdateProgress, this, resMan.GetString("srReading") );
                    ProgressUpdate.Step(UpdateProgress, this);

                    // Pages are filled and Next enabled only when the sensor model matches;
                    // otherwise Back, Program and Next are disabled and nothing from this logger
                    // is shown.
                    if( m_logger.GetSensorModel () == (int)SensorModel.PrimeProbe2 )
                    {
                        SensorInsertion sensorinsertion = m_logger.GetSensorInsertionPosition();
                        ProgressUpdate.Step(UpdateProgress, this);

                        this.UI.SetText(ctlpipesettings.PipeDiameterBox, intPipeDiameter.ToString() );
                        ProgressUpdate.Step(UpdateProgress, this);
                        
                        this.UI.SetComboBoxValue(ctlpipesettings.SensorInsertionCombo, sensorinsertion.Value );
                        ProgressUpdate.Step(UpdateProgress, this);

                        // The max flow box is set to 0.00 here and not taken from the logger.
                        this.UI.SetText( ctlflowsettings.MaxFlowBox, 0.00.ToString("F2") );
                        ProgressUpdate.Step(UpdateProgress, this);

                        Unit unit = m_logger.GetFlowUnits();
                        ProgressUpdate.Step(UpdateProgress, this);

                        this.UI.SetComboBoxValue(ctlflowsettings.UnitsCombo, unit.Name );
                        ProgressUpdate.Step(UpdateProgress, this);

                        bool bsaving = m_logger.GetEnergySaving ();
                        this.UI.SetChecked(ctlpipesettings.EnergySavingCheck, bsaving);
                        ProgressUpdate.Step(UpdateProgress, this);

                        BatteryStatusEventArgs battery = m_logger.GetBatteryStatus();
                        // UpdateBattery marshals itself to the UI thread, so it can be called from
                        // here.
                        this.UpdateBattery(battery);

                        this.UI.EnableControl( this.btnNext, true );
                        this.UI.EnableControl( pnlOptions , true );
                    }
                    else
                    {
                        this.UI.ShowMessageBox( this, resMan.GetString("srWrongSensor"));
                        this.UI.EnableControl( btnBack, false );
                        this.UI.EnableControl( btnProgram, false );
                        this.UI.EnableControl( btnNext, false );
                    }
                }
                else
                {
                    this.UI.ShowMessageBox (this, resMan.GetString("srFailedToConnect") );
                }
            }
            catch ( ThreadAbortException )
            {
                this.UI.ShowMessageBox( this, resMan.GetString( "srOperationCancelled" ) );
            }
            catch( Exception ex )
            {
                this.UI.ShowMessageBox( this, ex.Message );
            }
            finally 
            {
                // The last of the 10 steps. The logger is disconnected and the flag and thread
                // cleared before the progress form is closed, so closing it does not abort
                // anything.
                ProgressUpdate.Step(UpdateProgress, this);
                m_logger.Disconnect();
                m_blnReadingBack = false;
                this.objThread = null;
                if (this.progress != null) { this.UI.Close(this.progress); }
            }
        }

        /// <summary>
        /// Thread entry for ProgramThread; the argument is the BasicValues built in
        /// btnProgram_Click. Any failure leaves programmed false, so no read back or completion
        /// follows.
        /// </summary>
        private void Program( object basicValues )
		{
			bool programmed = true;
            try
            {
                // Each path adds 8 steps. Permanent: 2 before the switch, 4 inside it and 2 after.
                // Survey and profiling: 2, then 4 in the shared case, then 2.
                ProgressUpdate.SetMax(UpdateProgress, this, 8 );
                ProgressUpdate.SetText(UpdateProgress, this, resMan.GetString("srConnecting") );

                BasicValues bValues = (BasicValues)basicValues;
                if ( m_logger.Connect( this, m_logger.SerialPort.Settings.Port ) )
                {

                    // Refuses to write to a logger other than the one last read back; the message
                    // appends the expected serial.
                    if (strCurrentSerial == m_logger.SerialNumber )
                    {
                        ProgressUpdate.SetText(UpdateProgress, this, resMan.GetString("srProgramming") );
                        ProgressUpdate.Step(UpdateProgress, this);

                        // Pipe diameter and other settings come from m_logger.Properties, filled
                        // by btnProgram_Click before this thread started; BasicValues carries only
                        // unit, flow, Fcal and setup type.
                        m_logger.SetPipeDiameter( m_logger.Properties.PipeDiameter )		
                            .CheckReturn( resMan.GetString("srSettingPipeDiameter") );
                        ProgressUpdate.Step(UpdateProgress, this);
				
                        switch(bValues.Setup) 
                        {
                            // The four Step calls keep the bar count equal to the shared survey
                            // and profiling case.
                            case SetupType.SetupTypes.Permanent :
                                m_logger.SetEnergySaving( m_logger.Properties.EnergySaving );
                                ProgressUpdate.Step(UpdateProgress, this);
                                ProgressUpdate.Step(UpdateProgress, this);
                                ProgressUpdate.Step(UpdateProgress, this);
                                ProgressUpdate.Step(UpdateProgress, this);
                                break;
                            case SetupType.SetupTypes.FlowProfiling :
                            case SetupType.SetupTypes.SurveyMode :
					
                                m_logger.SetFlowUnits( bValues.CurrentUnit ).CheckReturn( resMan.GetString("srSettingFlowUnits") );
                                // The units are read back after setting them, so the full-scale
                                // flow below is converted into whatever unit the logger now
                                // reports.
                                Unit currentunit = m_logger.GetFlowUnits();
                                ProgressUpdate.Step(UpdateProgress, this);
						
                                m_logger.SetSensorInsertionPosition( m_logger.Properties.InsertionPosition.Value );

                                double flow = bValues.CurrentUnit.ConvertTo( bValues.Flow, currentunit );
                                ProgressUpdate.Step(UpdateProgress, this);

                                // Full scale comes from BasicValues.Flow, which btnProgram_Click
                                // sets to the flow at the programmed velocity rather than the
                                // entered one.
                                m_logger.SetFlowRateFullScale1( flow );
                                ProgressUpdate.Step(UpdateProgress, this);
						
                                // Both pulse channels get the same Fcal value.
                                m_logger.SetChannel1PulseValue( bValues.Fcal )
                                    .CheckReturn( resMan.GetString("srSettingCh1PV") );
						
                                m_logger.SetChannel2PulseValue( bValues.Fcal )
                                    .CheckReturn( resMan.GetString("srSettingCh2PV") );

                                ProgressUpdate.Step(UpdateProgress, this);
                                m_logger.SetEnergySaving( m_logger.Properties.EnergySaving );

                                break;
                        }
				
                        // These thresholds and the time constant are written for every setup type,
                        // after the type-specific settings.
                        m_logger.SetCutOffThreshold( m_logger.Properties.CutOffThreshold );
                        ProgressUpdate.Step(UpdateProgress, this);
					
                        m_logger.SetSkipThreshold( m_logger.Properties.SkipThreshold );
                        ProgressUpdate.Step(UpdateProgress, this);

                        m_logger.SetTimeConstant( m_logger.Properties.TimeConstant );
                    }
                    else
                    {				
                        programmed = false;
                        this.UI.ShowMessageBox( this, resMan.GetString("srDifferentSerialNumber") + strCurrentSerial );
                    }
                }
                else
                {
                    programmed = false;
                    this.UI.ShowMessageBox( this, resMan.GetString("srFailedToConnect") );
                }
            }
            catch( Exception ex )
            {
                programmed = false;
                this.UI.ShowMessageBox( this, ex.Message );
            }
            finally 
            {
                // On success ReadBack runs here on the same worker, refreshing the pages and
                // resetting the bar to 0 of 10. It also disconnects, clears objThread and closes
                // the progress form before ProgramComplete fires.
                if (programmed)
                    this.ReadBack();
                m_logger.Disconnect();
                if (programmed && ProgramComplete != null)
                    ProgramComplete.Invoke();
                this.objThread = null;
                if (this.progress != null) { this.UI.Close(this.progress); }
            }
		}
	
		/// <summary>
		/// Builds the three pages once and wires their events; each stays in the controls list for
		/// the form's lifetime, so the values entered survive page changes. Only SetupType is shown
		/// at first.
		/// </summary>
		private void PopulateControl()
		{
			SetupType ctlSetup = new SetupType();
			PipeSettings ctlPipeSettings = new PipeSettings();
			FlowSettings ctlFlowSettings = new FlowSettings();
			ctlPipeSettings.UpdateMaxFlow += new PipeSettings.UpdateMaxFlowHandler( pipesettings_UpdateMaxFlow );
			ctlFlowSettings.UpdateMaxFlow += new FlowSettings.UpdateMaxFlowHandler( flowsettings_UpdateMaxFlow );
			ctlFlowSettings.IsReadingBack += new FlowSettings.IsReadingBackHandler ( flowsettings_IsReadingBack );
            ctlSetup.TypeChanged += new SetupType.TypeChangedHandler(setuptype_TypeChanged);
			this.controls.Add (ctlSetup);
			this.controls.Add (ctlPipeSettings);
			this.controls.Add (ctlFlowSettings);
			this.pnlOptions.Controls.Add (ctlSetup);
			this.currentcontrol = ctlSetup;
		}

        private void setuptype_TypeChanged(SetupType.SetupTypes type)
        {
            this.SetupTypeChanged(type);
        }

        private bool flowsettings_IsReadingBack()
        {
            return m_blnReadingBack;
        }

        /// <summary>
        /// Velocity changed on FlowSettings; the pipe diameter is taken from the other page before
        /// recomputing.
        /// </summary>
        private void flowsettings_UpdateMaxFlow(string strmaxVelocity)
        {
            PipeSettings ctlpipesettings = (PipeSettings)GetControl(typeof(PipeSettings));

            UpdateMaxFlow( ctlpipesettings.PipeDiameterBox.Text, strmaxVelocity );
        }

        /// <summary>
        /// Pipe diameter changed on PipeSettings; the velocity is taken from FlowSettings before
        /// recomputing.
        /// </summary>
        private void pipesettings_UpdateMaxFlow(string strpipe)
        {
            FlowSettings ctlflowsettings = (FlowSettings)GetControl( typeof(FlowSettings) );

            UpdateMaxFlow( strpipe , ctlflowsettings.MaxVelocityBox.Text );
        }

        /// <summary>
        /// Reuses the parameterless Progress_Clear delegate type only to re-post itself to the UI
        /// thread.
        /// </summary>
        private void ClearErrors() 
        {
            if ( this.InvokeRequired )
            {
                Progress_Clear clearerrors = new Progress_Clear (ClearErrors);
                this.BeginInvoke( clearerrors );
                return;
            }
            PipeSettings ctlpipesettings = (PipeSettings)GetControl(typeof(PipeSettings));
            FlowSettings ctlflowsettings = (FlowSettings)GetControl(typeof(FlowSettings));

            ctlpipesettings.ClearErrors();
            ctlflowsettings.ClearErrors();
        }
        delegate void UpdateBatteryEvent(BatteryStatusEventArgs e);

        /// <summary>
        /// Rebuilds the battery menu with one progress item per percentage, for example 7 shown as
        /// "07 %". The battery button is hidden when the list is empty.
        /// </summary>
        private void UpdateBattery(BatteryStatusEventArgs e)
        {
            if (this.InvokeRequired)
            {
                UpdateBatteryEvent updatebatt = new UpdateBatteryEvent(UpdateBattery);
                this.BeginInvoke(updatebatt, new object[] { e });
                return;
            }

            mnuBatteries.Items.Clear();
            e.Batteries.ForEach(delegate(int bat)
            {
                ProgressMenuItemContainer item = new ProgressMenuItemContainer();
                ((ProgressMenuItem)(item.Control)).ProgressBar.Maximum = 100;
                ((ProgressMenuItem)(item.Control)).ProgressBar.Value = bat;
                ((ProgressMenuItem)(item.Control)).Text = bat.ToString("D2") + " %";

                this.mnuBatteries.Items.Add(item);
            });
            btnBatteries.Visible = mnuBatteries.Items.Count > 0;
        }

        /// <summary>
        /// Only in automatic mode: blank inputs blank the result, and any parse or calculation
        /// error also blanks it. For example, a velocity of 1.5 is passed as 150, and the US
        /// gallons per minute result is shown in the page's unit with two decimals.
        /// </summary>
        private void UpdateMaxFlow( string strPipe, string strVelocity )
        {
            FlowSettings ctlflowsettings = (FlowSettings)GetControl( typeof(FlowSettings) );
            try 
            {
                if ( ctlflowsettings.IsAutomatic )
                {
                    if ( strVelocity.Length > 0 && strPipe.Length > 0 )
                    {
                        double d = Convert.ToDouble( strPipe );
                        double v = Convert.ToDouble( strVelocity );
                        // The velocity is in m/s; CalculateFlow takes cm/s and gives US gallons
                        // per minute.
                        double flow = m_logger.CalculateFlow( d , v * 100 );
                        FlowUnit usgpm = FlowUnit.GetUnit(FlowUnit.Units.USGallonsPerMinute);
                        Unit currentunit = ctlflowsettings.CurrentUnit;
                        double conv = usgpm.ConvertTo( flow, currentunit );
                        ctlflowsettings.MaxFlowBox.Text = conv.ToString("F2");
                    }
                    else
                    {
                        ctlflowsettings.MaxFlowBox.Text = "";
                    }
                }
            }
            catch
            {
                ctlflowsettings.MaxFlowBox.Text = "";
            }
        }

		#region Threads
		/// <summary>
		/// The thread is only created and recorded here, not started; it is handed to the progress
		/// form, and recording it lets the Closing handler abort it.
		/// </summary>
		private Thread ReadBackThread()
		{
			objThread = new Thread (new ThreadStart (this.ReadBack));
			objThread.Name = "Readback Basic - PrimeProbe 2/3";
			return objThread;
		}

		/// <summary>
		/// Uses ParameterizedThreadStart so Program receives the BasicValues passed to
		/// SetupProgressForm.
		/// </summary>
		private Thread ProgramThread()
		{
			objThread = new Thread (new ParameterizedThreadStart (this.Program));
			objThread.Name = "Program Basic - PrimeProbe 2/3";
			return objThread;
		}

        /// <summary>
        /// Overload used for programming, where the progress form also receives the thread
        /// argument. Both overloads hook Closing so that closing the dialog aborts the worker.
        /// </summary>
        private void SetupProgressForm(string a_strTitle, Thread thread, object values)
        {
            this.progress = new Progress (thread, values);
            this.progress.Text = a_strTitle;
            this.progress.Closing+=new System.ComponentModel.CancelEventHandler(m_frmProgress_Closing);
        }

        private void SetupProgressForm(string a_strTitle, Thread thread)
        {
            this.progress = new Progress (thread);
            this.progress.Text = a_strTitle;
            this.progress.Closing+=new System.ComponentModel.CancelEventHandler(m_frmProgress_Closing);
        }


		#endregion

		#region Click Events
		/// <summary>
		/// ShowDialog blocks the UI until the progress form closes, either when ReadBack finishes
		/// or when the user cancels.
		/// </summary>
		private void btnReadback_Click(object sender, EventArgs e)
		{
            SetupProgressForm(resMan.GetString("srReadback"), ReadBackThread() );
            this.progress.ShowDialog(this);
		}

		/// <summary>
		/// Reads the pages into m_logger.Properties, computes Fcal and the full-scale flow, and
		/// starts Program on a worker behind the progress dialog.
		/// </summary>
		private void btnProgram_Click(object sender, EventArgs e)
		{
			PipeSettings ctlpipesettings = (PipeSettings)GetControl( typeof(PipeSettings) );
			FlowSettings ctlflowsettings = (FlowSettings)GetControl( typeof(FlowSettings) );
			SetupType	ctlSetup = (SetupType)GetControl( typeof(SetupType) );
			// Evaluated first so that the pipe page's own checks always run, whatever the
			// condition below decides.
			bool pipeValid = ctlpipesettings.ValidatePipeDiameter();
			// Parsed as (max flow valid AND pipe valid) OR Permanent, so the Permanent setup type
			// skips both results.
			if (  ctlflowsettings.ValidateMaxFlow( ctlpipesettings.PipeDiameterBox.Text, m_logger ) & pipeValid || ctlSetup.SelectedType == SetupType.SetupTypes.Permanent )
			{
                ctlSetup.SetType(this.m_logger);
				m_logger.Properties.FlowUnits = ctlflowsettings.UnitsCombo.SelectedItem as FlowUnit;
                // In Permanent mode the stored pipe diameter is left as it was and the box is
                // ignored.
                if (ctlSetup.SelectedType != SetupType.SetupTypes.Permanent)
                    m_logger.Properties.PipeDiameter = Convert.ToInt32( ctlpipesettings.PipeDiameterBox.Text );

				m_logger.Properties.InsertionPosition = (SensorInsertion)ctlpipesettings.SensorInsertionCombo.SelectedItem;
                // The checkbox is visible only in SurveyMode (see SetupTypeChanged); otherwise the
                // stored energy-saving value is kept.
                if (ctlpipesettings.EnergySavingCheck.Visible)
				    m_logger.Properties.EnergySaving = ctlpipesettings.EnergySavingCheck.Checked;

				double maxvelocity = Convert.ToDouble( ctlflowsettings.MaxVelocityBox.Text );
				double maxflow = 0;

				Unit currentunit = m_logger.Properties.FlowUnits;
				double fcal = GetFcal( m_logger.Properties.PipeDiameter, maxvelocity, ref maxflow , currentunit);
				
                // Replaces the maxflow set by GetFcal: BasicValues carries the flow at 5 m/s (500
                // cm/s) for the stored pipe diameter, in the chosen unit, while fcal still comes
                // from the entered velocity or max flow.
                maxflow = new FlowUnit(FlowUnit.Units.USGallonsPerMinute).ConvertTo( m_logger.CalculateFlow( m_logger.Properties.PipeDiameter, PrimeProbe2Program.PROGRAMMED_VELOCITY * 100 ), currentunit);
                BasicValues bValues = new BasicValues(maxflow, fcal, maxvelocity );
                
                bValues.CurrentUnit = currentunit;
                bValues.Setup = ctlSetup.SelectedType;

                // The Fcal is shown to the user only for the non-Permanent setup types.
                if (bValues.Setup != SetupType.SetupTypes.Permanent)
                    MessageBox.Show(this, String.Format("{0} = {1:F2} {2}", resMan.GetString("srFcal"), fcal, resMan.GetString("srLitresPulses") ) );

                this.SetupProgressForm( resMan.GetString("srProgram"), this.ProgramThread(), bValues );
				this.progress.ShowDialog(this);
			}
			else
			{
				MessageBox.Show(this, resMan.GetString("srNoValue") );
			}
		}

		/// <summary>
		/// Sets dblFlow through ref in both branches and returns the Fcal for the logger type
		/// chosen on the FlowSettings page.
		/// </summary>
		private double GetFcal( int intPipeDiameter,
			double dblMaxVelocity, ref double dblFlow , Unit currentunit)
		{
			FlowSettings ctlflowsettings = (FlowSettings)GetControl( typeof( FlowSettings ) );
			if (ctlflowsettings.IsAutomatic)
			{
				dblFlow = m_logger.CalculateFlow( intPipeDiameter, dblMaxVelocity * 100 );
				Unit usgpm = FlowUnit.GetUnit(FlowUnit.Units.USGallonsPerMinute);
				dblFlow = usgpm.ConvertTo( dblFlow, currentunit );
			}
			else
			{
				// Manual mode takes the typed max flow as is; a non-numeric entry throws here.
				dblFlow = Convert.ToDouble( ctlflowsettings.MaxFlowBox.Text );
			}
			// CalculateFcal always gets US gallons per minute: automatic flow is computed in
			// US gpm from the velocity in m/s (times 100 for cm/s), turned into currentunit, then
			// back; a manual value is read as already in currentunit.
			return m_logger.CalculateFcal( currentunit.ConvertTo( dblFlow  , FlowUnit.GetUnit( FlowUnit.Units.USGallonsPerMinute ) ) , ( LoggerInfo ) ctlflowsettings.LoggerTypeCombo.SelectedItem );

		}

		#region IPlugInForm Implementation
		/// <summary>
		/// The form stays open after creation and adds no status bar panels, toolbars or property
		/// pages; ApplyProperties ignores its input.
		/// </summary>
		public IPlugBI SourcePlugIn {get{ return m_SourcePlugIn; } }

		public bool CloseAfterCreate{get{ return false; } }
		public PWStatusBarPanel[] StatusBarPanels{get{ return null; } }
		public PWToolBar[] ToolBars{get{ return null; } }
		public PWTabPage[] PropertyPages{ get{ return null; } }
		public void ApplyProperties(Object sender, PlugInPropertiesEventArgs e) {}
		#endregion
		#endregion

		#region Progress Delegate
		/// <summary>
		/// Aborts the worker with the localized cancel text as abort state; ReadBack catches the
		/// resulting ThreadAbortException. When a worker closes the form itself, objThread is
		/// already null, so nothing is aborted.
		/// </summary>
		private void m_frmProgress_Closing(object sender, CancelEventArgs e)
		{
            string stop = resMan.GetString ( "srOperationCancelled" );
			// A local copy, since the worker may null objThread between the check and the call.
			Thread thread = objThread;
			if (thread != null)
			{
                thread.Abort ( stop );
				objThread = null;
			}
		}

		/// <summary>
		/// These run on the UI thread after BeginInvoke from ProgramBasic_UpdateProgress; Clear
		/// sets 0 and Increment adds 1 to the current value.
		/// </summary>
		private void SetTextDelegate(string a_strMessage) { this.progress.HeaderText = a_strMessage; }
		private void SetValueDelegate(int a_intValue) { this.progress.Value = a_intValue; }
		private void SetMaxValueDelegate(int a_intMaxValue) { this.progress.Max = a_intMaxValue; }
		private void ClearDelegate() { this.SetValueDelegate(0); }
		private void IncrementDelegate() { this.SetValueDelegate( this.progress.Value + 1 ); }
		private void ProgressCloseDelegate() { this.progress.Close(); }
        #endregion

        #region Implementation
        private void btnBatteries_Click(object sender, EventArgs e)
        {
            this.mnuBatteries.Show(MousePosition);
        }

        /// <summary>
        /// Energy saving is offered only for SurveyMode, Next is off for Permanent, and Program is
        /// on from the first page only for FlowProfiling.
        /// </summary>
        private void SetupTypeChanged(SetupType.SetupTypes type)
        {
            PipeSettings ctlpipesettings = (PipeSettings)this.GetControl(typeof(PipeSettings));
            ctlpipesettings.EnergySavingCheck.Visible = type == SetupType.SetupTypes.SurveyMode;
            btnNext.Enabled = type != SetupType.SetupTypes.Permanent;
            btnProgram.Enabled = type == SetupType.SetupTypes.FlowProfiling;
        }

        /// <summary>
        /// SetupType goes to PipeSettings unless Permanent is chosen, and PipeSettings goes to
        /// FlowSettings, the last page, where Program is enabled. Back is enabled first in every
        /// case.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            this.btnBack.Enabled = true;
            SetupType setup = (SetupType)this.GetControl(typeof(SetupType));
            Type controltype = this.currentcontrol.GetType();
            if (controltype == typeof(SetupType))
            {
                if (setup.SelectedType != SetupType.SetupTypes.Permanent)
                    this.ChangePage(typeof(PipeSettings));
            }
            else if (controltype == typeof(PipeSettings))
            {
                this.ChangePage(typeof(FlowSettings));
                this.btnNext.Enabled = false;
                this.btnProgram.Enabled = true;
            }
        }

        /// <summary>
        /// Reverses buttonNext_Click: FlowSettings returns to PipeSettings and disables Program,
        /// and PipeSettings returns to SetupType and disables Back.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            this.btnNext.Enabled = true;
            Type controltype = this.currentcontrol.GetType();

            if (controltype == typeof(SetupType))
            {
            }
            else if (controltype == typeof(PipeSettings))
            {
                this.ChangePage(typeof(SetupType));
                this.btnBack.Enabled = false;
            }
            else if (controltype == typeof(FlowSettings))
            {
                this.ChangePage(typeof(PipeSettings));
                this.btnProgram.Enabled = false;
            }
        }
        
        /// <summary>
        /// The panel holds exactly one page at a time; Controls.Clear detaches the old page without
        /// disposing it, so it can be shown again.
        /// </summary>
        private void ChangePage(Type controltype)
        {
            currentcontrol = GetControl(controltype);
            this.pnlOptions.Controls.Clear();
            this.pnlOptions.Controls.Add(currentcontrol);
        }
        /// <summary>
        /// Holds the three pages, one of each type, so GetControl can find them by type.
        /// </summary>
        List<Control> controls = new List<Control>();

        /// <summary>
        /// Called on whichever thread raised UpdateProgress; each update is posted with
        /// BeginInvoke, so the worker never touches the progress form directly. Value and Max go
        /// through Convert.ToInt32, and unknown update types are ignored.
        /// </summary>
        private void ProgramBasic_UpdateProgress(object sender, ProgressUpdate e)
        {
            if (this.progress != null)
            {
                switch (e.Type)
                {
                    case ProgressUpdate.UpdateType.Text:
                        Progress_SetText settext = new Progress_SetText(this.SetTextDelegate);
                        this.BeginInvoke(settext, new object[] { e.Value });
                        break;

                    case ProgressUpdate.UpdateType.Value:
                        Progress_SetValue setvalue = new Progress_SetValue(this.SetValueDelegate);
                        this.BeginInvoke(setvalue, new object[] { Convert.ToInt32(e.Value) });
                        break;

                    case ProgressUpdate.UpdateType.Max:
                        Progress_SetMax setmax = new Progress_SetMax(this.SetMaxValueDelegate);
                        this.BeginInvoke(setmax, new object[] { Convert.ToInt32(e.Value) });
                        break;

                    case ProgressUpdate.UpdateType.Increment:
                        Progress_Increment increment = new Progress_Increment(this.IncrementDelegate);
                        this.BeginInvoke(increment);
                        break;

                    case ProgressUpdate.UpdateType.Clear:
                        Progress_Clear clear = new Progress_Clear(this.ClearDelegate);
                        this.BeginInvoke(clear);
                        break;

                    default:
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the first page whose runtime type exactly equals controltype, or null if none
        /// was added; subclasses do not match.
        /// </summary>
        private Control GetControl(Type controltype)
        {
            
            Control control = controls.Find(delegate(Control ctrl)
            {
                return ( ctrl.GetType() == controltype );
            } );
            
            return control;
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Disposing components also disposes mnuBatteries, which was created with that container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sizes, positions and texts of the controls come from the form's resource file through
		/// ApplyResources; the code here wires the click handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgramBasic));
			this.btnProgram = new System.Windows.Forms.Button();
			this.btnRead = new System.Windows.Forms.Button();
			this.btnBack = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.primeWorksHeader1 = new PrimeWorks.CommonLib.PrimeWorksHeader();
			this.primeWorksHeader2 = new PrimeWorks.CommonLib.PrimeWorksHeader();
			this.pnlOptions = new System.Windows.Forms.Panel();
			this.btnBatteries = new System.Windows.Forms.Button();
			this.mnuBatteries = new System.Windows.Forms.ContextMenuStrip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// btnProgram
			// 
			this.btnProgram.AccessibleDescription = null;
			this.btnProgram.AccessibleName = null;
			resources.ApplyResources(this.btnProgram, "btnProgram");
			this.btnProgram.BackgroundImage = null;
			this.btnProgram.Font = null;
			this.btnProgram.Name = "btnProgram";
			this.btnProgram.Click += new System.EventHandler(this.btnProgram_Click);
			// 
			// btnRead
			// 
			this.btnRead.AccessibleDescription = null;
			this.btnRead.AccessibleName = null;
			resources.ApplyResources(this.btnRead, "btnRead");
			this.btnRead.BackgroundImage = null;
			this.btnRead.Font = null;
			this.btnRead.Name = "btnRead";
			this.btnRead.Click += new System.EventHandler(this.btnReadback_Click);
			// 
			// btnBack
			// 
			this.btnBack.AccessibleDescription = null;
			this.btnBack.AccessibleName = null;
			resources.ApplyResources(this.btnBack, "btnBack");
			this.btnBack.BackgroundImage = null;
			this.btnBack.Font = null;
			this.btnBack.Name = "btnBack";
			this.btnBack.UseVisualStyleBackColor = true;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnNext
			// 
			this.btnNext.AccessibleDescription = null;
			this.btnNext.AccessibleName = null;
			resources.ApplyResources(this.btnNext, "btnNext");
			this.btnNext.BackgroundImage = null;
			this.btnNext.Font = null;
			this.btnNext.Name = "btnNext";
			this.btnNext.UseVisualStyleBackColor = true;
			this.btnNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// pictureBox2
			// 
			this.pictureBox2.AccessibleDescription = null;
			this.pictureBox2.AccessibleName = null;
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.BackColor = System.Drawing.Color.FromArgb(30, 114, 178);
			this.pictureBox2.BackgroundImage = null;
			this.pictureBox2.Font = null;
			this.pictureBox2.ImageLocation = null;
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.AccessibleDescription = null;
			this.pictureBox1.AccessibleName = null;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Font = null;
			this.pictureBox1.ImageLocation = null;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// primeWorksHeader1
			// 
			this.primeWorksHeader1.AccessibleDescription = null;
			this.primeWorksHeader1.AccessibleName = null;
			resources.ApplyResources(this.primeWorksHeader1, "primeWorksHeader1");
			this.primeWorksHeader1.BackgroundImage = null;
			this.primeWorksHeader1.Font = null;
			this.primeWorksHeader1.LabelText = "Program";
			this.primeWorksHeader1.Name = "primeWorksHeader1";
			this.primeWorksHeader1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// primeWorksHeader2
			// 
			this.primeWorksHeader2.AccessibleDescription = null;
			this.primeWorksHeader2.AccessibleName = null;
			resources.ApplyResources(this.primeWorksHeader2, "primeWorksHeader2");
			this.primeWorksHeader2.BackgroundImage = null;
			this.primeWorksHeader2.Font = null;
			this.primeWorksHeader2.LabelText = "";
			this.primeWorksHeader2.Name = "primeWorksHeader2";
			this.primeWorksHeader2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pnlOptions
			// 
			this.pnlOptions.AccessibleDescription = null;
			this.pnlOptions.AccessibleName = null;
			resources.ApplyResources(this.pnlOptions, "pnlOptions");
			this.pnlOptions.BackgroundImage = null;
			this.pnlOptions.Font = null;
			this.pnlOptions.Name = "pnlOptions";
			// 
			// btnBatteries
			// 
			this.btnBatteries.AccessibleDescription = null;
			this.btnBatteries.AccessibleName = null;
			resources.ApplyResources(this.btnBatteries, "btnBatteries");
			this.btnBatteries.BackgroundImage = null;
			this.btnBatteries.Name = "btnBatteries";
			this.btnBatteries.UseVisualStyleBackColor = true;
			this.btnBatteries.Click += new System.EventHandler(this.btnBatteries_Click);
			// 
			// mnuBatteries
			// 
			this.mnuBatteries.AccessibleDescription = null;
			this.mnuBatteries.AccessibleName = null;
			resources.ApplyResources(this.mnuBatteries, "mnuBatteries");
			this.mnuBatteries.BackgroundImage = null;
			this.mnuBatteries.Font = null;
			this.mnuBatteries.Name = "mnuBatteries";
			this.mnuBatteries.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.mnuBatteries.ShowImageMargin = false;
			// 
			// ProgramBasic
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.btnRead);
			this.Controls.Add(this.btnBatteries);
			this.Controls.Add(this.pnlOptions);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnProgram);
			this.Controls.Add(this.primeWorksHeader1);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.primeWorksHeader2);
			this.DoubleBuffered = true;
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "ProgramBasic";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region BasicValues
        /// <summary>
        /// Carries the values computed on the UI thread into Program on the worker. Setup starts as
        /// Permanent and CurrentUnit is null until assigned; flow, Fcal and max velocity are fixed
        /// at construction.
        /// </summary>
        public class BasicValues
        {
            private double dblFlow, dblFcal, dblMaxVelocity;
            private Unit currentUnit;
            private int iDVADRIndex;
            private SetupType.SetupTypes setuptype = SetupType.SetupTypes.Permanent;

            public BasicValues(double flow, double fcal, double maxVelocity)
            {
                dblFlow = flow;
                dblFcal = fcal;
                dblMaxVelocity = maxVelocity;
            }
            /// <summary>
            /// Gets or sets the current logger profile type.
            /// </summary>
            public SetupType.SetupTypes Setup
            {
                get { return this.setuptype; }
                set { this.setuptype = value; }
            }
            public Unit CurrentUnit { get { return this.currentUnit; } set { this.currentUnit = value; } }
            public double Flow { get { return dblFlow; } }
            public double Fcal { get { return dblFcal; } }
            public double MaxVelocity { get { return dblMaxVelocity; } }
            public int DVADRIndex { get { return iDVADRIndex; } set { iDVADRIndex = value; } }
        }
		#endregion
	}
}

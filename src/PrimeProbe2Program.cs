/*
 * Shows the settings of a probe read through a shared PrimeProbe2Logger and writes edited settings
 * back to it. Each edit handler writes straight into m_PP2Logger.Properties, converting display
 * units to the stored ones (whole millimetres for pipe diameter, cm/s for velocity, m/s before
 * CalculateCutOffThreshold for cut-off). Many handlers cascade: velocity text recomputes flow, and
 * flow text recomputes Fcal. Readback and programming run on a background thread handed to a modal
 * progress form, and the worker closes that form through CloseProgress, which ends the ShowDialog
 * wait in StartReadback, StartUSBReadback or btnProgram_Click. Programming checks limits first,
 * then compares a clone of the properties taken before ProgramAll with the properties afterwards
 * to report and mark changed values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Valmebex.CommonStuff;
using Valmebex.Logger.PrimeProbe2;
using Valmebex.Measure;
using Valmebex.Utilities;
using PrimeWorks.CommonData;
using PrimeWorks.CommonLib;
using PrimeWorks.PlugIn;
using Progress = Valmebex.CommonStuff.ProgressForm;

namespace Valmebex.Logger.PrimeProbe2.UI
{
    public partial class PrimeProbe2Program : Form, IPlugInForm
    {
        #region Constants
        public const double PROGRAMMED_VELOCITY = 5.0d;
        #endregion

        #region Class Variables
        /// <summary>
        /// Static, so one lookup table serves every instance of the form; strings are fetched by
        /// key where they are used.
        /// </summary>
        private static ResourceManagerEx resourceManager = new ResourceManagerEx("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());
 
        /// <summary>
        /// Helper used for message boxes and title text, called both from the UI thread and from
        /// the worker threads.
        /// </summary>
        private UIUpdater UI = new UIUpdater();

        private IPlugBI m_SourcePlugIn;
        /// <summary>
        /// Shared model and transport: handlers write their values into m_PP2Logger.Properties, and
        /// ReadAll and ProgramAll move those properties to and from the probe.
        /// </summary>
        private PrimeProbe2Logger m_PP2Logger;

        /// <summary>
        /// Filled by Program on the worker thread and read by btnProgram_Click after the modal
        /// progress dialog returns, so closing the dialog is what orders the write before the read.
        /// </summary>
        private List<ChangeInfo> listChanges = new List<ChangeInfo>();

        /// <summary>
        /// Captured from the last successful readback and passed to ProgramAll; it stays empty
        /// until a readback succeeds.
        /// </summary>
        private String strCurrentSerialNumber = string.Empty;

        /// <summary>
        /// Worker for the running operation; Readback's finally and the progress form's Closing
        /// handler both set it back to null.
        /// </summary>
        private Thread objThread;
        /// <summary>
        /// Replaced by each SetupProgressForm call; CloseProgress, the progress setters and the
        /// update handler act on whichever form is current.
        /// </summary>
        private Progress m_frmProgress = null;
        /// <summary>
        /// Written by Readback on the worker and returned by StartReadback and StartUSBReadback
        /// once ShowDialog returns.
        /// </summary>
        private bool bReadbackSuccessful = false;
        private bool bProgramSuccessful = false;

        /// <summary>
        /// True while Program re-reads the probe; that Readback leaves the dialog to Program.
        /// </summary>
        private bool bProgramReadback = false;

        /// <summary>
        /// True while UpdateValues loads read-back values into the controls; txtFlow_TextChanged
        /// checks it so the cascaded flow update does not recompute Fcal over the value read from
        /// the probe.
        /// </summary>
        private bool bIsUpdatingValues = false;

        /// <summary>
        /// Result of the last readback, kept for StartUSBReadback to choose its message after the
        /// dialog closes; it starts as ReadbackOk so nothing is reported before a readback.
        /// </summary>
        private PrimeProbe2Logger.ReadBackResult readback_result = PrimeProbe2Logger.ReadBackResult.ReadbackOk;
        /// <summary>
        /// Set only by StartUSBReadback and not cleared in this class, so once a USB readback has
        /// run, every later Readback and Program on this form takes the USB path.
        /// </summary>
        private bool isUSBReadback;
        #endregion

        #region Construction
        /// <summary>
        /// Handlers wired in InitializeComponent write into m_PP2Logger.Properties as soon as
        /// PopulateControl binds the combo boxes, so the logger must be stored before both calls.
        /// </summary>
        public PrimeProbe2Program(PrimeProbe2Logger a_PP2Logger, IPlugBI a_Source)
        {
            m_SourcePlugIn = a_Source;
            m_PP2Logger = a_PP2Logger;
            InitializeComponent();

            // Matched by the removal in PrimeProbe2Program_FormClosing; removing with a new
            // delegate works because delegates compare equal by target and method.
            m_PP2Logger.UpdateProgress += new ProgressUpdateEvent(PrimeProbe2Program_UpdateProgress);
            PopulateControl();
        }
        #endregion

        #region Methods
        #region Initialisation
        /// <summary>
        /// Binds each list control to its choices and selects defaults. Assigning DataSource or
        /// SelectedIndex raises SelectedIndexChanged, so each binding already pushes its first or
        /// default item into the logger properties through the handlers.
        /// </summary>
        private void PopulateControl()
        {
            // txtFlow is still empty here, so cmbFlowUnits_SelectedIndexChanged only records the
            // unit and converts nothing.
            cmbFlowUnits.DataSource = FlowUnit.GetUnits();
            cmbFlowUnits.SelectedItem = FlowUnit.GetUnit(FlowUnit.Units.USGallonsPerMinute);

            cmbMode.DataSource = MeasureProfile.GetCharacteristics();
            cmbMode.DisplayMember = "Name";
            cmbMode.ValueMember = "Value";

            // Funct is the value member; UpdateValues selects the outputs by matching
            // Output1.Funct and Output2.Funct against it.
            cmbOutput1.DataSource = Outputs.GetOutputs3_40();
            cmbOutput1.DisplayMember = "Description";
            cmbOutput1.ValueMember = "Funct";

            cmbOutput2.DataSource = Outputs.GetOutputs3_40();
            cmbOutput2.DisplayMember = "Description";
            cmbOutput2.ValueMember = "Funct";

            // GetUnits(false) gives the default list; UpdateValues rebinds with GetUnits(true) for
            // a PrimeProbe3+.
            cmbPulseDuration.DataSource = new PulseDuration().GetUnits(false);
            cmbPulseDuration.DisplayMember = "Info";
            cmbPulseDuration.ValueMember = "Index";

            // GetPositions(false) here; SetSensorPositionForUSBConnection and the PrimeProbe3+
            // branch of UpdateValues rebind with GetPositions(true).
            cmbSensorInsertion.DataSource = SensorInsertion.GetPositions(false);
            cmbSensorInsertion.DisplayMember = "Name";
            cmbSensorInsertion.ValueMember = "Value";

            // The selected entry's CurrentType becomes MaximumOutputFrequency in
            // cmbMaxFrequency_SelectedIndexChanged, which also decides whether Fcal can be typed.
            cmbMaxFrequency.DataSource = LoggerType.M_arLoggers;
            cmbMaxFrequency.DisplayMember = "Name";
            cmbMaxFrequency.ValueMember = "CurrentType";

            // Raises rbtnVelocity_CheckedChanged, which enables the velocity box and sets
            // VelocityEnabled to true.
            rbtnVelocity.Checked = true; // default

            // Items are added without DataSource, so nothing is selected until the SelectedIndex
            // assignments below; the unit and key-press handlers cast SelectedItem and rely on
            // that selection.
            cmbPipeDiameterUnits.Items.AddRange(new DataUnitsType[] { 
                new DataUnitsType(DataUnitsEnum.Millimeters),
                new DataUnitsType(DataUnitsEnum.Inch)
            });

            cmbCutOffUnits.Items.AddRange(new DataUnitsType[] { 
                new DataUnitsType(DataUnitsEnum.MetersPerSecond),
                new DataUnitsType(DataUnitsEnum.FeetPerSecond)
            });

            cmbVelocityUnits.Items.AddRange(new DataUnitsType[] {
                new DataUnitsType(DataUnitsEnum.CentiMetersPerSeconds),
                new DataUnitsType(DataUnitsEnum.InchPerSecond)
            });

            // Following the order the items were added, index 1 picks Inch, FeetPerSecond and
            // InchPerSecond, and index 0 picks Millimeters, MetersPerSecond and
            // CentiMetersPerSeconds.
            if (ADSUtilities.IsADSVersion())
            {
                // The chained assignment runs right to left: velocity units first, then cut-off
                // units, then pipe-diameter units, each raising its own SelectedIndexChanged while
                // the text boxes are still empty.
                cmbPipeDiameterUnits.SelectedIndex = // Pipe Diameter
                cmbCutOffUnits.SelectedIndex = 
                cmbVelocityUnits.SelectedIndex = 1; // Inch
            }
            else
            {
                cmbPipeDiameterUnits.SelectedIndex =// Pipe Diameter
                cmbCutOffUnits.SelectedIndex =
                cmbVelocityUnits.SelectedIndex = 0; // Millimeters
            }
        }
        #endregion
        #region Support Functions

        /// <summary>
        /// Rebinding can raise SelectedIndexChanged, which then stores the newly selected position
        /// in InsertionPosition.
        /// </summary>
        public void SetSensorPositionForUSBConnection()
        {
            cmbSensorInsertion.DataSource = SensorInsertion.GetPositions(true);
        }
        
        
        /// <summary>
        /// Copies m_PP2Logger.Properties into the controls after a readback. Many assignments raise
        /// change handlers that write back into the properties and cascade, for example velocity
        /// text recalculating flow and switching the flow unit, so the order of steps matters.
        /// </summary>
        private void UpdateValues()
        {
            bIsUpdatingValues = true;
            try
            {
                // Readback calls this from its worker thread; the call is re-posted to the UI
                // thread with BeginInvoke and returns at once, so the worker does not wait for the
                // controls to fill. The finally clears the flag on the worker, and the posted call
                // sets it again on the UI thread.
                if (this.InvokeRequired == true)
                {
                    SetUI setMethod = new SetUI(UpdateValues);
                    this.BeginInvoke(setMethod, new object[] { });
                    return;
                }
                else
                {
                    // Only for 3.31
                    chkEmptyPipeDetection.Enabled = m_PP2Logger.IsVersion3_31orGreater();

                    // Captured before any rebinding: replacing the insertion list's DataSource
                    // raises cmbSensorInsertion_SelectedIndexChanged, which overwrites
                    // InsertionPosition, and this copy is what gets selected again further down.
                    var insertionPosition = m_PP2Logger.Properties.InsertionPosition.Value;
                    
                    // Firmware v3.40 or greater
                    if (m_PP2Logger.IsVersion3_40orGreater())
                    {
                        // A null display unit falls back to index 0, the millimetre entry;
                        // selecting raises cmbPipeDiameterUnits_SelectedIndexChanged, which stores
                        // the choice back into PipeDiameterDisplayUnits.
                        if (m_PP2Logger.Properties.PipeDiameterDisplayUnits != null)
                            cmbPipeDiameterUnits.SelectedItem = m_PP2Logger.Properties.PipeDiameterDisplayUnits;
                        else
                            cmbPipeDiameterUnits.SelectedIndex = 0;
                        pnlMode.Enabled = true;
                        // When the selection changes, cmbMode_SelectedIndexChanged sets
                        // EnergySaving from the mode value.
                        cmbMode.SelectedValue = m_PP2Logger.Properties.MeasureProfile.Value;

                        // With no frequency read, the first entry is selected, and its handler
                        // then decides whether Fcal is typed or computed.
                        if (m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger != null)
                            cmbMaxFrequency.SelectedItem = m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger;
                        else
                            cmbMaxFrequency.SelectedIndex = 0;
                    }
                    else if (m_PP2Logger.Properties.SensorModel == (int)SensorModel.PrimeProbe3Plus)
                    {
                        // Rebinding the insertion list, and later the pulse-duration list, raises
                        // their selection handlers, which is why insertionPosition was saved
                        // before this branch.
                        cmbSensorInsertion.DataSource = SensorInsertion.GetPositions(true);
                        // Energy Saving mode is not supported in PrimeProbe3+
                        chkEnergySaveMode.Enabled = false;

                        UpdateBatteriesForPrimeProbe3USB();

                        cmbMode.SelectedValue = m_PP2Logger.Properties.MeasureProfile.Value;
                        pnlMode.Enabled = true;

                        if ((m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger != null))
                            cmbMaxFrequency.SelectedItem = m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger;
                        else
                            cmbMaxFrequency.SelectedIndex = 0;

                        cmbPulseDuration.DataSource = new PulseDuration().GetUnits(true);
                    }
                    else
                    {
                        // Turns energy saving back on, since the PrimeProbe3+ branch disables it;
                        // the v3.40 branch leaves the checkbox's Enabled state as it is.
                        chkEnergySaveMode.Enabled = chkChangefromDefault.Enabled = true;   
                    }
                    
                    // Pipe Diameter
                    UpdatePipeDiameterTextValue();
                    

                    // Insertion Position
                    cmbSensorInsertion.SelectedValue = insertionPosition;
                    // Flow units: the read unit is selected first, so FullScale stays paired
                    // with FlowUnits when UpdateFlow switches to US gallons per minute.
                    cmbFlowUnits.SelectedItem = m_PP2Logger.Properties.FlowUnits;
                    // Velocity
                    rbtnVelocity.Checked = true; // default

                    // The new velocity text runs txtVelocity_TextChanged and UpdateFlow, which
                    // replaces FullScale with the flow computed from diameter and velocity in US
                    // gallons per minute; with bIsUpdatingValues set, txtFlow_TextChanged stores
                    // that flow but skips CalculateFcal.
                    UpdateVelocityTextValue();

                    // Like the selections and texts that follow, this raises a handler that parses
                    // the shown value back into the properties.
                    UpdateCutOffTextValue();

                    // Pulse Duration
                    cmbPulseDuration.SelectedValue = m_PP2Logger.Properties.Channel1PulseTime.Index;
                    // Output1
                    cmbOutput1.SelectedValue = m_PP2Logger.Properties.Output1.Funct;
                    // Output2
                    cmbOutput2.SelectedValue = m_PP2Logger.Properties.Output2.Funct;

                    // Set after the flow cascade, so the box shows the read-back Fcal with one
                    // decimal, e.g. 12.34 as 12.3; if the box is enabled, txtFCal_TextChanged
                    // parses that text and both channels then hold 12.3.
                    txtFCal.Text = m_PP2Logger.Properties.Channel1Pulses.ToString("F1");

                    chkEmptyPipeDetection.Checked = m_PP2Logger.Properties.EmptyPipeDetection;

                    // Shows EnergySaving as it stands now, which cmbMode_SelectedIndexChanged may
                    // already have replaced with the value derived from the mode.
                    chkEnergySaveMode.Checked = m_PP2Logger.Properties.EnergySaving;

                    // A Probe3 that is not a PrimeProbe3+ is forced to automatic factors and the
                    // box is locked; ckbAutomatic_CheckedChanged then stores AutomaticFactors and
                    // disables the manual factor panel.
                    if (m_PP2Logger.ISProbe3 && m_PP2Logger.Properties.SensorModel != (int)SensorModel.PrimeProbe3Plus)
                    {
                        chkAutomatic.Checked = true;
                        chkAutomatic.Enabled = false;
                    }
                    else
                    {
                        chkAutomatic.Checked = m_PP2Logger.Properties.AutomaticFactors;
                        chkAutomatic.Enabled = true;
                    }

                    // Each text runs its TextChanged handler, which parses it back, so the stored
                    // value becomes the rounded one, e.g. an insertion factor of 0.123456 is shown
                    // as 0.1235 and stored again as 0.1235.
                    txtInsertionFactor.Text = m_PP2Logger.Properties.InsertionFactor.ToString("F4");
                    txtProfileFactor.Text = m_PP2Logger.Properties.ProfileFactor.ToString("F4");
                    txtTimeConstant.Text = m_PP2Logger.Properties.TimeConstant.ToString("F3");
                    // Shown with default formatting; txtSkipThreshold_TextChanged parses it back
                    // with Convert.ToInt32.
                    txtSkipThreshold.Text = m_PP2Logger.Properties.SkipThreshold.ToString();
                }
            }
            finally
            {
                // Cleared in finally so an exception while filling the controls cannot leave Fcal
                // recalculation switched off.
                bIsUpdatingValues = false;
            }
        }

        /// <summary>
        /// An empty string passed to ErrorProvider.SetError removes that control's error icon.
        /// </summary>
        private void ClearErrors()
        {
            errorProvider.SetError(txtCutOff, "");
            errorProvider.SetError(txtFlow, "");
            errorProvider.SetError(txtInsertionFactor, "");
            errorProvider.SetError(txtPipeDiameter, "");
            errorProvider.SetError(txtProfileFactor, "");
            errorProvider.SetError(txtSkipThreshold, "");
            errorProvider.SetError(txtTimeConstant, "");
            errorProvider.SetError(txtVelocity, "");
        }

        /// <summary>
        /// infoProvider is a second ErrorProvider used only to point at values the probe reported
        /// as changed; this clears the markers ShowInfo places.
        /// </summary>
        private void ClearInfo()
        {
            infoProvider.SetError(txtPipeDiameter, "");
            infoProvider.SetError(cmbSensorInsertion, "");
            infoProvider.SetError(txtFlow, "");
            infoProvider.SetError(cmbFlowUnits, "");
            infoProvider.SetError(cmbMaxFrequency, "");
            infoProvider.SetError(cmbPulseDuration, "");
            infoProvider.SetError(txtTimeConstant, "");
            infoProvider.SetError(txtSkipThreshold, "");
            infoProvider.SetError(chkEnergySaveMode, "");
            infoProvider.SetError(cmbOutput1, "");
            infoProvider.SetError(cmbOutput2, "");
            infoProvider.SetError(cmbMode, "");
        }

        /// <summary>
        /// Joins the logger's messages into one box, one per line, and shows nothing when the list
        /// is empty; Readback and Program call it from their worker threads.
        /// </summary>
        private void ShowLoggerErrors()
        {
            if (m_PP2Logger.ErrorMessages.Count > 0)
            {
                String strMessages = "";
                foreach (String strMessage in m_PP2Logger.ErrorMessages)
                {
                    strMessages = strMessages + strMessage + "\r\n";
                }
                UI.ShowMessageBox(this, strMessages);
            }
        }

        /// <summary>
        /// Only in velocity mode: converts the typed velocity to cm/s, stores it, and shows the
        /// flow computed from pipe diameter and velocity. Unparsable velocity text changes nothing.
        /// </summary>
        private void UpdateFlow()
        {
            if (rbtnVelocity.Checked)
            {
                double vel;

                if (double.TryParse(txtVelocity.Text, out vel))
                {

                    DataUnitsEnum currentV = (cmbVelocityUnits.SelectedItem as DataUnitsType).DataUnitsEnum;

                    m_PP2Logger.Properties.Velocity = DataUnitsType.ConvertUnits(vel, currentV, DataUnitsEnum.CentiMetersPerSeconds);
                    // Selecting gallons per minute first makes cmbFlowUnits_SelectedIndexChanged
                    // set FlowUnits to that unit, so the figure written next is stored in
                    // FullScale against the matching unit.
                    cmbFlowUnits.SelectedItem = FlowUnit.GetUnit(FlowUnit.Units.USGallonsPerMinute);
                    // Setting the text runs txtFlow_TextChanged, which stores the figure as
                    // FullScale and recalculates Fcal unless UpdateValues is running.
                    txtFlow.Text = (m_PP2Logger.CalculateFlow(m_PP2Logger.Properties.PipeDiameter, m_PP2Logger.Properties.Velocity)).ToString("F3");

                    // The unit is switched after the gpm figure is stored, so
                    // cmbFlowUnits_SelectedIndexChanged converts FullScale into million gallons
                    // per day and rewrites the text.
                    if (ADSUtilities.IsADSVersion())
                    {
                        cmbFlowUnits.SelectedItem = FlowUnit.GetUnit(FlowUnit.Units.USMillionGallonsPerDay);
                    }
                }
            }
        }

        /// <summary>
        /// In automatic mode shows the factors the logger now holds, with default number formatting
        /// rather than the four decimals UpdateValues uses; typed factors are left alone in manual
        /// mode.
        /// </summary>
        private void UpdateFactors()
        {
            if (chkAutomatic.Checked)
            {
                txtInsertionFactor.Text = m_PP2Logger.Properties.InsertionFactor.ToString();
                txtProfileFactor.Text = m_PP2Logger.Properties.ProfileFactor.ToString();
            }
        }

        /// <summary>
        /// Picks the flow, in US gallons per minute, that Fcal is based on: from diameter and
        /// velocity in velocity mode, otherwise FullScale converted from its own unit. Both
        /// channels get the result for the current maximum-frequency logger type.
        /// </summary>
        private void CalculateFcal()
        {
            double flow = 0.0;
            if (rbtnVelocity.Checked)
            {
                flow = m_PP2Logger.CalculateFlow(m_PP2Logger.Properties.PipeDiameter, m_PP2Logger.Properties.Velocity);
            }
            else
            {
                flow = m_PP2Logger.Properties.FlowUnits.ConvertTo(m_PP2Logger.Properties.FullScale, FlowUnit.GetUnit(FlowUnit.Units.USGallonsPerMinute));
            }

            m_PP2Logger.Properties.Channel1Pulses = m_PP2Logger.Properties.Channel2Pulses = m_PP2Logger.CalculateFcal(flow, m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger);
        }

        /// <summary>
        /// Called before programming: in flow mode the velocity is derived from FullScale converted
        /// to gallons per minute, so the stored velocity matches the entered flow; in velocity mode
        /// the typed velocity stays.
        /// </summary>
        private void UpdateVelocity()
        {
            if (rbtnFlow.Checked)
            {
                double flow = m_PP2Logger.Properties.FlowUnits.ConvertTo(m_PP2Logger.Properties.FullScale, FlowUnit.GetUnit(FlowUnit.Units.USGallonsPerMinute));
                m_PP2Logger.Properties.Velocity = m_PP2Logger.CalculateVelocity(m_PP2Logger.Properties.PipeDiameter, flow);
            }
        }

        /// <summary>
        /// Rebuilds the battery menu with one progress item per entry and shows the button only
        /// when there is at least one entry; called from the readback worker, it re-posts itself to
        /// the UI thread.
        /// </summary>
        private void UpdateBattery(List<int> batteries)
        {
            if (this.InvokeRequired)
            {
                var method = new UpdateBatteryEvent(UpdateBattery);
                this.BeginInvoke(method, new object[] { batteries });
                return;
            }

            mnuBatteries.Items.Clear();

            batteries.ForEach(bat => {
                // ProgressBar.Value throws ArgumentOutOfRangeException outside 0 to Maximum, so
                // each entry must lie in 0 to 100; the text pads to two digits, e.g. 5 shows as
                // "05 %" and 100 as "100 %".
                ProgressMenuItemContainer container = new ProgressMenuItemContainer();
                (container.Control as ProgressMenuItem).ProgressBar.Maximum = 100;
                (container.Control as ProgressMenuItem).ProgressBar.Value = bat;
                (container.Control as ProgressMenuItem).Text = bat.ToString("D2") + " %";

                mnuBatteries.Items.Add(container);
                });

            btnBattery.Visible = mnuBatteries.Items.Count > 0;
        }

        /// <summary>
        /// For a PrimeProbe3+ the two battery labels are hidden; the menu is not rebuilt, since
        /// Readback does not call UpdateBattery for that model.
        /// </summary>
        private void UpdateBatteriesForPrimeProbe3USB()
        {
            lblBattery1.Visible = false;
            lblBattery2.Visible = false;
        }

        /// <summary>
        /// After clearing old markers, puts each change's message on the control its command maps
        /// to; commands with no case are ignored, and a later change for the same control replaces
        /// the earlier message.
        /// </summary>
        private void ShowInfo(List<ChangeInfo> changeList)
        {
            ClearInfo();
            foreach (ChangeInfo info in changeList)
            {
                switch (info.Command)
                {
                    case PrimeProbe2Commands.Commands.Command_PipeDiameter://8
                        infoProvider.SetError(txtPipeDiameter, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_FullScale://16
                        infoProvider.SetError(cmbSensorInsertion, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_TimeConstant://32
                        infoProvider.SetError(txtFlow, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_UnitFlow://64
                        infoProvider.SetError(cmbMaxFrequency, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_Ch1PulseTime://512
                        infoProvider.SetError(cmbFlowUnits, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_Ch1Pulses://16384
                        infoProvider.SetError(cmbPulseDuration, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_S_Time_const://65536
                        infoProvider.SetError(txtTimeConstant, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_S_Skip_Prec://524288
                        infoProvider.SetError(cmbOutput1, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_S_Skip_Thrhld://536870912
                        infoProvider.SetError(txtSkipThreshold, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_Energy_Save://1048576
                        infoProvider.SetError(cmbOutput2, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_Current_Default: //2147483648
                        infoProvider.SetError(chkEnergySaveMode, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_MeasureMode: //17592186044416
                        infoProvider.SetError(cmbMode, info.Message);
                        break;
                    case PrimeProbe2Commands.Commands.Command_LevelCutoff: // 131072
                        infoProvider.SetError(txtCutOff, info.Message);
                        break;
                }
            }
        }

        /// <summary>
        /// Sets blnSuccess to false and returns an error text only when no output is selected; it
        /// never sets blnSuccess to true, so otherwise the caller's value is kept.
        /// </summary>
        private string CheckOutput1(ref bool blnSuccess)
        {
            String returnString = "";
            if (cmbOutput1.SelectedItem == null)
            {
                returnString = resourceManager.GetString("srOutput1IsNotSet");
                blnSuccess = false;
            }
            return returnString;
        }

        private string CheckOutput2(ref bool blnSuccess)
        {
            String returnString = "";
            if (cmbOutput2.SelectedItem == null)
            {
                returnString = resourceManager.GetString("srOutput2IsNotSet");
                blnSuccess = false;
            }
            return returnString;
        }

        /// <summary>
        /// Validates the settings before programming and sets or clears the error icon on each
        /// checked control. Results are combined with &amp;=, so every check runs and shows its
        /// icon even after an earlier one fails.
        /// </summary>
        private Boolean CheckLimits()
        {
            bool blnResult = true, blnSuccess = true;

            // Check Pipe Diameter, Flow and Output
            String strError = m_PP2Logger.Properties.limitPipeDiameter.CheckLimit(m_PP2Logger.Properties.PipeDiameter.ToString(), ref blnResult);
            errorProvider.SetError(txtPipeDiameter, strError);
            blnSuccess &= blnResult;

            strError = m_PP2Logger.Properties.FullScaleLimit.CheckLimit(m_PP2Logger.Properties.FullScale, ref blnResult);
            errorProvider.SetError(txtFlow, strError);
            blnSuccess &= blnResult;

            strError = CheckOutput1(ref blnResult);
            errorProvider.SetError(cmbOutput1, strError);
            blnSuccess &= blnResult;

            strError = CheckOutput2(ref blnResult);
            errorProvider.SetError(cmbOutput2, strError);
            blnSuccess &= blnResult;

            // Manual factors are checked only on firmware 3.10 or later; in automatic mode the
            // typed factors are not checked.
            if (chkAutomatic.Checked == false && m_PP2Logger.IsVersion3_10orGreater())
            {
                strError = m_PP2Logger.Properties.limitProfilingFactor.CheckLimit(txtProfileFactor.Text, ref blnResult);
                errorProvider.SetError(txtProfileFactor, strError);
                blnSuccess &= blnResult;

                strError = m_PP2Logger.Properties.limitProfilingFactor.CheckLimit(txtInsertionFactor.Text, ref blnResult);
                errorProvider.SetError(txtInsertionFactor, strError);
                blnSuccess &= blnResult;
            }

            // Change from default
            if (chkChangefromDefault.Checked)
            {
                // Time constant and skip threshold are checked only when the defaults are
                // overridden, and firmware 3.31 or later uses its own time-constant limit.
                if (m_PP2Logger.IsVersion3_31orGreater())
                {
                    strError = m_PP2Logger.Properties.limit331TimeConstant.CheckLimit(txtTimeConstant.Text, ref blnResult);
                    errorProvider.SetError(txtTimeConstant, strError);
                    blnSuccess &= blnResult;
                }
                else
                {
                    strError = m_PP2Logger.Properties.limitTimeConstant.CheckLimit(txtTimeConstant.Text, ref blnResult);
                    errorProvider.SetError(txtTimeConstant, strError);
                    blnSuccess &= blnResult;
                }

                strError = m_PP2Logger.Properties.limitSkipThreshold.CheckLimit(txtSkipThreshold.Text, ref blnResult);
                errorProvider.SetError(txtSkipThreshold, strError);
                blnSuccess &= blnResult;
            }
            return blnSuccess;
        }

        /// <summary>
        /// Frequency and pulse-duration settings are enabled when at least one output uses a
        /// channel and disabled when neither does.
        /// </summary>
        private void CheckChannelAvailability()
        {
            bool chAvailable = m_PP2Logger.Properties.Output1.IsChannelAvailable() || m_PP2Logger.Properties.Output2.IsChannelAvailable();
            lblMaxFrequency.Enabled = cmbMaxFrequency.Enabled = chAvailable;
            lblPulseDuration.Enabled = cmbPulseDuration.Enabled = chAvailable;
        }
        #endregion
        #region Readback / Program
        /// <summary>
        /// Clears markers, resets the stored velocity and blocks in ShowDialog until Readback's
        /// finally closes the dialog, then returns whether ReadAll succeeded. This class passes the
        /// thread to the progress form and calls Start nowhere itself.
        /// </summary>
        public bool StartReadback()
        {
            ClearErrors();
            ClearInfo();
            m_PP2Logger.Properties.ResetVelocity();
            SetupProgressForm(resourceManager.GetString("srReadback"), ReadBackThread());
            m_frmProgress.ShowDialog(this);
            return bReadbackSuccessful;

        }

        /// <summary>
        /// Marks the form as USB, so Readback leaves failure messages to this method, which picks
        /// one from readback_result after the dialog closes; other results, including ReadbackOk,
        /// show nothing. Unlike StartReadback it does not reset the velocity.
        /// </summary>
        public bool StartUSBReadback()
        {
            ClearErrors();
            ClearInfo();
            this.isUSBReadback = true;
            SetupProgressForm(resourceManager.GetString("srReadback"), ReadbackUSBThread());
            m_frmProgress.ShowDialog(this);

            if (this.readback_result == PrimeProbe2Logger.ReadBackResult.ReadbackFail)
            {
                MessageBox.Show(this, "Failed to connect to probe");
            }
            else if (this.readback_result == PrimeProbe2Logger.ReadBackResult.WrongSensorFound)
            {
                MessageBox.Show(this, resourceManager.GetString("srWrongSensor"));
            }
            else if (this.readback_result == PrimeProbe2Logger.ReadBackResult.ReadbackFail3)
            {
                MessageBox.Show(this,"An error occured while reading the values from the probe");
            }
            else if (this.readback_result == PrimeProbe2Logger.ReadBackResult.ModomInstallError)
            {
                MessageBox.Show(this, "An error occured while installing the modem");
            }
            return bReadbackSuccessful;
            
        }

        /// <summary>
        /// Both thread factories run Readback and differ only in thread name; the USB behaviour
        /// comes from isUSBReadback. IsBackground keeps a running readback from holding the process
        /// open at exit.
        /// </summary>
        private Thread ReadBackThread()
        {
            objThread = new Thread(new ThreadStart(Readback));
            objThread.IsBackground = true;
            objThread.Name = "Readback - PrimeProbe 2 v3.40";
            return objThread;
        }

        private Thread ReadbackUSBThread()
        {
            objThread = new Thread(new ThreadStart(Readback));
            objThread.IsBackground = true;
            objThread.Name = "Readback - PrimeProbe 3";
            return objThread;
        }

        private void ReadbackUSB(object state)
        {
            Readback();
        }

        /// <summary>
        /// Worker body shared by both readbacks and by Program's re-read: reads everything through
        /// ReadAll, sets the window title, and on success records the serial number and fills the
        /// controls.
        /// </summary>
        private void Readback()
        {
            bReadbackSuccessful = false;
            try
            {
                var sensorModel = SensorModel.Unknown;

                // ReadAll gets SensorModel.Unknown and the form as owner.
                var readbackResult = m_PP2Logger.ReadAll(this, sensorModel, isUSBReadback);
                // The model the probe reported chooses the title.
                sensorModel = (SensorModel)m_PP2Logger.Properties.SensorModel;

                if (m_PP2Logger.Version != null)
                {
                    var title = "";
                    if (sensorModel == SensorModel.PrimeProbe3Plus)
                    {
                        // The version is shown with two decimals, e.g. 3.4 as 3.40.
                        title = String.Format("Primeprobe3+: {0} - {1:F2}", m_PP2Logger.Version.LoggerType, m_PP2Logger.Version.Version);
                    }
                    else
                    {
                        title = String.Format("Primeprobe2/3: {0} - {1:F2}", m_PP2Logger.Version.LoggerType, m_PP2Logger.Version.Version);
                    }

                    UI.SetText(this, title);
                }
                else
                {
                    UI.SetText(this, resourceManager.GetString("srPrimeProbe2"));
                }
                
                // Kept for StartUSBReadback, which reads it after the dialog closes.
                this.readback_result = readbackResult;

                // On success the battery menu is rebuilt as well, except for a PrimeProbe3+, whose
                // battery labels UpdateValues hides instead.
                if (readbackResult == PrimeProbe2Logger.ReadBackResult.ReadbackOk)
                {
                    bReadbackSuccessful = true;
                    strCurrentSerialNumber = m_PP2Logger.SerialNumber;
                    UpdateValues();

                    //update batteries
                    if (m_PP2Logger.Properties.SensorModel != (int)SensorModel.PrimeProbe3Plus)
                        UpdateBattery(m_PP2Logger.Properties.Batteries);
                }

                if (isUSBReadback == false) //is old 3.40 readback
                {
                    if (readbackResult == PrimeProbe2Logger.ReadBackResult.WrongSensorFound)
                    {
                        MessageBox.Show(this, resourceManager.GetString("srWrongSensor"));
                    }
                    if (readbackResult == PrimeProbe2Logger.ReadBackResult.ReadbackFail3)
                    {
                        MessageBox.Show(this, "An error occured while reading the values from the probe");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is shown; bReadbackSuccessful keeps what it had reached,
                // false if ReadAll itself threw.
                UI.ShowMessageBox(this, ex.Message);
            }
            finally
            {
                // Closes the progress form, which ends the modal wait in the caller, and then
                // reports errors the logger collected; the re-read in Program leaves both to it.
                if (bProgramReadback == false)
                {
                    objThread = null;
                    CloseProgress();
                    ShowLoggerErrors();
                }
            }
        }

        /// <summary>
        /// Program runs on this worker while btnProgram_Click waits in ShowDialog.
        /// </summary>
        private Thread ProgramThread()
        {
            objThread = new Thread(new ThreadStart(Program));
            objThread.IsBackground = true;
            objThread.Name = "Program PrimeProbe 2/3";
            return objThread;
        }

        /// <summary>
        /// Programs the probe and reports what changed. On the non-USB path Readback refreshes the
        /// properties between ProgramAll and the comparison, so the reported changes are values the
        /// probe holds differently from what was sent.
        /// </summary>
        private void Program()
        {
            listChanges = new List<ChangeInfo>();
            bProgramSuccessful = false;
            try
            {
                // Cloned before ProgramAll so the comparison has the values that were sent.
                PP2Properties cloneProperties = (PP2Properties)m_PP2Logger.Properties.Clone();
                if (m_PP2Logger.ProgramAll(this, strCurrentSerialNumber) == true)
                {
                    bProgramSuccessful = true;
                    if (isUSBReadback == false)
                    {
                        // Readback catches its own exceptions, so control comes back here and the
                        // flag is reset after the re-read.
                        bProgramReadback = true;
                        Readback();
                        bProgramReadback = false;
                    }
                    // On the USB path no re-read happens, so the clone is compared with the
                    // properties as ProgramAll left them.
                    listChanges = cloneProperties.EqualTo(m_PP2Logger.Properties);
                }
                else
                {
                    // A false result from ProgramAll shows this fixed English text and leaves
                    // listChanges empty.
                    UI.ShowMessageBox(this, "Failed to connect to probe, close dialog and try again");
                }
                    
            }
            catch (Exception ex)
            {
                UI.ShowMessageBox(this, ex.Message);
            }
            finally
            {
                // Change messages are shown one per line before the dialog closes;
                // btnProgram_Click later marks the same changes on the controls.
                if (listChanges.Count > 0)
                {
                    String strMessages = "";
                    foreach (ChangeInfo info in listChanges)
                    {
                        strMessages = strMessages + info.Message + "\r\n";
                    }
                    UI.ShowMessageBox(this, strMessages);
                }
                // Closing here ends ShowDialog in btnProgram_Click; the success message below is
                // shown from the worker after the dialog is gone.
                CloseProgress();
                ShowLoggerErrors();                

                if (bProgramSuccessful == true)
                {
                    // Fcal appears here with default formatting, not the one decimal of the Fcal
                    // box.
                    string strMessage = string.Format("{0}\r\n{1} {2} {3}", resourceManager.GetString("srProgramSuccess"), resourceManager.GetString("strFCALisSetTo"), m_PP2Logger.Properties.Channel1Pulses.ToString(), resourceManager.GetString("srLitresPulses"));
                    UI.ShowMessageBox(this, strMessage);
                }
            }
        }

        /// <summary>
        /// Each operation gets a new progress form holding its worker thread; the Closing handler
        /// drops the thread reference when that form closes.
        /// </summary>
        private void SetupProgressForm(string a_strTitle, Thread thread)
        {
            m_frmProgress = new Progress(thread);
            m_frmProgress.Text = a_strTitle;
            m_frmProgress.Closing += new CancelEventHandler(m_frmProgress_Closing);
        }

        private delegate void CloseProgressForm();
        /// <summary>
        /// Callable from the worker: the call is re-run through this form's Invoke, which waits
        /// until the form has closed, so worker code after CloseProgress runs once ShowDialog has
        /// been released.
        /// </summary>
        private void CloseProgress()
        {
            if (m_frmProgress.InvokeRequired == true)
            {
                CloseProgressForm closeMethod = new CloseProgressForm(CloseProgress);
                this.Invoke(closeMethod);
                return;
            }
            else
            {
                m_frmProgress.Close();
            }
        }

        /// <summary>
        /// These setters touch the progress form directly and are reached only from
        /// PrimeProbe2Program_UpdateProgress after it has moved onto the form's thread.
        /// </summary>
        private void SetTextDelegate(String a_strMessage)
        {
            m_frmProgress.HeaderText = a_strMessage;
        }

        private void SetFooterDelegate(String a_strMessage)
        {
            m_frmProgress.FooterText = a_strMessage;
        }

        private void SetValueDelegate(int a_intValue)
        {
            m_frmProgress.Value = a_intValue;
        }

        private void SetMaxValueDelegate(int a_intMaxValue)
        {
            m_frmProgress.Max = a_intMaxValue;
        }

        private void ClearDelegate()
        {
            m_frmProgress.Value = 0;
        }

        /// <summary>
        /// Adds one to the form's current value; ClearDelegate resets it to zero.
        /// </summary>
        private void IncrementDelegate()
        {
            m_frmProgress.Value++;
        }

        private void ProgressCloseDelegate()
        {
            m_frmProgress.Close();
        }
        #endregion

        private delegate void SetUI();

        private delegate void UpdateBatteryEvent(List<int> batteries);

        #endregion

        #region Properties
        public IPlugBI SourcePlugIn
        {
            get { return m_SourcePlugIn; }
        }

        /// <summary>
        /// The host keeps the form open after creation; the form adds no status-bar panels,
        /// toolbars or property pages.
        /// </summary>
        public Boolean CloseAfterCreate
        {
            get { return false; }
        }

        public PWStatusBarPanel[] StatusBarPanels
        {
            get { return null; }
        }

        public PWToolBar[] ToolBars
        {
            get { return null; }
        }

        public PWTabPage[] PropertyPages
        {
            get { return null; }
        }
        #endregion

        #region Event Handlers

        public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {

        }

        /// <summary>
        /// Progress events come from the logger's worker thread. They are forwarded to the progress
        /// form's thread with BeginInvoke. Updates that arrive while no progress form is open, such
        /// as another form's run on the shared logger, are dropped. For Value and Max,
        /// Convert.ToInt32 turns null into 0 and throws FormatException on non-numeric text.
        /// </summary>
        private void PrimeProbe2Program_UpdateProgress(object sender, ProgressUpdate e)
        {
            // IsHandleCreated matters because BeginInvoke throws InvalidOperationException on a
            // control without a window handle, e.g. before ShowDialog has shown the form.
            if (m_frmProgress != null && m_frmProgress.IsHandleCreated)
            {
                if (m_frmProgress.InvokeRequired == true)
                {
                    UpdateDelegate updateMethod = new UpdateDelegate(PrimeProbe2Program_UpdateProgress);
                    m_frmProgress.BeginInvoke(updateMethod, new object[] { sender, e });
                    return;
                }

                // Any update type without a case here is ignored.
                switch (e.Type)
                {
                    case ProgressUpdate.UpdateType.Text:
                        SetTextDelegate(e.Value);
                        break;
                    case ProgressUpdate.UpdateType.Clear:
                        ClearDelegate();
                        break;
                    case ProgressUpdate.UpdateType.Footer:
                        SetFooterDelegate(e.Value);
                        break;
                    case ProgressUpdate.UpdateType.Value:
                        SetValueDelegate(Convert.ToInt32(e.Value));
                        break;
                    case ProgressUpdate.UpdateType.Max:
                        SetMaxValueDelegate(Convert.ToInt32(e.Value));
                        break;
                    case ProgressUpdate.UpdateType.Increment:
                        IncrementDelegate();
                        break;
                }
            }            
        }

        private delegate void UpdateDelegate(object sender, ProgressUpdate e);

        /// <summary>
        /// Only drops the reference to the worker; the thread itself is not stopped here and runs
        /// until its method returns.
        /// </summary>
        private void m_frmProgress_Closing(object sender, CancelEventArgs e)
        {
            resourceManager.GetString("srOperationCancelled");
            if (objThread != null)
            {
                objThread = null;
            }
        }

        /// <summary>
        /// The time-constant and skip-threshold boxes can be edited only while overriding defaults;
        /// CheckLimits checks them under the same condition.
        /// </summary>
        private void ckbChangefromDefault_CheckedChanged(object sender, EventArgs e)
        {
            pnlChangeDefault.Enabled = chkChangefromDefault.Checked;
        }

        /// <summary>
        /// In automatic mode the manual panel is disabled and the profile factor is also hidden,
        /// while the insertion factor stays visible but disabled.
        /// </summary>
        private void ckbAutomatic_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.AutomaticFactors = chkAutomatic.Checked;
            pnlAutomaticFactor.Enabled = !chkAutomatic.Checked;

            if (chkAutomatic.Checked)
            {
                txtProfileFactor.Visible = false;
                lblProfileFactor.Visible = false;
            }
            else
            {
                txtProfileFactor.Visible = true;
                lblProfileFactor.Visible = true;
            }
        }

        /// <summary>
        /// Radio buttons in one container raise CheckedChanged both when checked and when
        /// unchecked, so this handler also clears VelocityEnabled when flow mode is chosen;
        /// rbtnFlow_CheckedChanged only toggles the flow controls.
        /// </summary>
        private void rbtnVelocity_CheckedChanged(object sender, EventArgs e)
        {
            txtVelocity.Enabled = lblVelocityUnits.Enabled = rbtnVelocity.Checked;
            m_PP2Logger.Properties.VelocityEnabled = rbtnVelocity.Checked;
        }

        private void rbtnFlow_CheckedChanged(object sender, EventArgs e)
        {
            txtFlow.Enabled = cmbFlowUnits.Enabled = rbtnFlow.Checked;
        }

        #region Text Entry Validation
        /// <summary>
        /// The third argument of PWKeyPress.Validate follows the selected unit; a Handled of true
        /// discards the typed key.
        /// </summary>
        private void txtPipeDiameter_KeyPress(object sender, KeyPressEventArgs e)
        {
            if((cmbPipeDiameterUnits.SelectedItem as DataUnitsType).DataUnitsEnum.Equals(DataUnitsEnum.Inch))
            {
                e.Handled = PWKeyPress.Validate(txtPipeDiameter.Text, e.KeyChar, true);
            }
            else
            {
                e.Handled = PWKeyPress.Validate(txtPipeDiameter.Text, e.KeyChar, false);
            }
        }

        private void txtVelocity_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtVelocity.Text, e.KeyChar, true);
        }

        private void txtFlow_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtFlow.Text, e.KeyChar, true);
        }

        private void txtFCal_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtFCal.Text, e.KeyChar, true);
        }

        private void txtCutOff_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtCutOff.Text, e.KeyChar, true);
        }

        private void txtInsertionFactor_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtInsertionFactor.Text, e.KeyChar, true);
        }

        private void txtProfileFactor_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtProfileFactor.Text, e.KeyChar, true);
        }
        /// <summary>
        /// Passes false, like pipe diameter in millimetres; the text is later parsed with
        /// Convert.ToInt32.
        /// </summary>
        private void txtSkipThreshold_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtSkipThreshold.Text, e.KeyChar, false);
        }
        private void txtTimeConstant_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(txtTimeConstant.Text, e.KeyChar, true);
        }
        #endregion

        /// <summary>
        /// Stores the diameter as whole millimetres, then refreshes the flow and the displayed
        /// factors.
        /// </summary>
        private void txtPipeDiameter_TextChanged(object sender, EventArgs e)
        {
            double pipeDiameter;
            if (double.TryParse(txtPipeDiameter.Text, out pipeDiameter))
            {
                // Convert.ToInt32 rounds halves to even, e.g. 100.5 mm is stored as 100 and 101.5
                // mm as 102, so any inch value is kept only to the nearest millimetre.
                m_PP2Logger.Properties.PipeDiameter = Convert.ToInt32(DataUnitsType.ConvertUnits(pipeDiameter, (cmbPipeDiameterUnits.SelectedItem as DataUnitsType).DataUnitsEnum, DataUnitsEnum.Millimeters));
            }
            else
            {
                // An empty box, or one without a number such as a lone decimal point, stores a
                // diameter of 0.
                m_PP2Logger.Properties.PipeDiameter = 0;
            }
            UpdateFlow();
            UpdateFactors();
        }

        /// <summary>
        /// Stores the selected position and refreshes the displayed factors, which in automatic
        /// mode are whatever the properties now hold.
        /// </summary>
        private void cmbSensorInsertion_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.InsertionPosition = (SensorInsertion)cmbSensorInsertion.SelectedItem;
            UpdateFactors();
        }

        private void chkEmptyPipeDetection_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.EmptyPipeDetection = chkEmptyPipeDetection.Checked;
        }

        /// <summary>
        /// Converts the displayed flow to the new unit. FlowUnits still holds the previous unit
        /// here, so FullScale is converted from it and shown with three decimals. The unit is
        /// stored before the text is written, so txtFlow_TextChanged stores the converted figure
        /// against the new unit; if conversion throws, the old text is written back under the new
        /// unit.
        /// </summary>
        private void cmbFlowUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            String strFlow = txtFlow.Text;
            try
            {
                // An empty flow box stays empty and only the unit changes.
                if (txtFlow.Text.Length > 0)
                {
                    double dblFlow = m_PP2Logger.Properties.FullScale;

                    dblFlow = m_PP2Logger.Properties.FlowUnits.ConvertTo(dblFlow, cmbFlowUnits.SelectedItem as Unit);

                    strFlow = dblFlow.ToString("F3");
                }
            }
            catch
            {
                MessageBox.Show(resourceManager.GetString("srUnableToConvert"));
            }
            finally
            {
                m_PP2Logger.Properties.FlowUnits = (Unit)cmbFlowUnits.SelectedItem;
                txtFlow.Text = strFlow;// display the value in the new units
            }
        }

        /// <summary>
        /// Unparsable text, such as an empty box, keeps the previous FullScale.
        /// </summary>
        private void txtFlow_TextChanged(object sender, EventArgs e)
        {
            double flow = 0;
            if (double.TryParse(txtFlow.Text, out flow))
            {
                m_PP2Logger.Properties.FullScale = flow;
            }

            if (!bIsUpdatingValues)
            {
                CalculateFcal();
            }

            // Refreshed even during UpdateValues; writing it runs txtFCal_TextChanged, which
            // parses the text back into both channels only when the box is enabled.
            txtFCal.Text = m_PP2Logger.Properties.Channel1Pulses.ToString();
        }

        private void cmbPulseDuration_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both pulse channels get the same duration.
            m_PP2Logger.Properties.Channel1PulseTime = m_PP2Logger.Properties.Channel2PulseTime = (Duration)cmbPulseDuration.SelectedItem;
        }

        /// <summary>
        /// Unparsable text keeps the previous time constant.
        /// </summary>
        private void txtTimeConstant_TextChanged(object sender, EventArgs e)
        {
            double dblResult = 0;
            if (double.TryParse(txtTimeConstant.Text, out dblResult))
            {
                m_PP2Logger.Properties.TimeConstant = dblResult;
            }
        }

        /// <summary>
        /// Empty text keeps the previous value; other text goes through Convert.ToInt32, which
        /// throws FormatException for text such as "1.5" and OverflowException beyond the Int32
        /// range.
        /// </summary>
        private void txtSkipThreshold_TextChanged(object sender, EventArgs e)
        {
            if (txtSkipThreshold.Text.Length > 0)
            {
                m_PP2Logger.Properties.SkipThreshold = Convert.ToInt32(txtSkipThreshold.Text);
            }
        }

        private void chkEnergySaveMode_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.EnergySaving = chkEnergySaveMode.Checked;
        }

        /// <summary>
        /// Each output change re-evaluates whether the frequency and pulse-duration settings apply.
        /// </summary>
        private void cmbOutput1_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.Output1 = (Outputs)cmbOutput1.SelectedItem;
            CheckChannelAvailability();
        }

        private void cmbOutput2_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.Output2 = (Outputs)cmbOutput2.SelectedItem;
            CheckChannelAvailability();
        }

        private void txtInsertionFactor_TextChanged(object sender, EventArgs e)
        {
            double dblValue;
            if (double.TryParse(txtInsertionFactor.Text, out dblValue))
                m_PP2Logger.Properties.InsertionFactor = dblValue;
        }

        private void txtProfileFactor_TextChanged(object sender, EventArgs e)
        {
            double dblValue;
            if (double.TryParse(txtProfileFactor.Text, out dblValue))
                m_PP2Logger.Properties.ProfileFactor = dblValue;
        }

        /// <summary>
        /// UpdateFlow uses the velocity text only in velocity mode.
        /// </summary>
        private void txtVelocity_TextChanged(object sender, EventArgs e)
        {
            UpdateFlow();
        }

        #endregion

        /// <summary>
        /// Energy saving follows the mode: a mode value of 0 turns it off and any other value turns
        /// it on, replacing a manual choice; setting the checkbox runs its handler, which writes
        /// the same value again.
        /// </summary>
        private void cmbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.MeasureProfile = (MeasureProfile)cmbMode.SelectedItem;
            chkEnergySaveMode.Checked = m_PP2Logger.Properties.EnergySaving = m_PP2Logger.Properties.MeasureProfile.Value != 0;
        }

        private void chkResetTotalisers_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.ResetTotalisers = chkResetTotalisers.Checked;
        }

        /// <summary>
        /// The button is visible only when UpdateBattery added entries.
        /// </summary>
        private void btnBattery_Click(object sender, EventArgs e)
        {
            mnuBatteries.Show(Control.MousePosition);
        }

        /// <summary>
        /// Converts the typed cut-off to m/s before CalculateCutOffThreshold turns it into the
        /// stored threshold; feet-per-second input is rounded to three decimals after conversion,
        /// e.g. 0.12345 becomes 0.123. Unparsable text keeps the previous threshold.
        /// </summary>
        private void txtCutOff_TextChanged(object sender, EventArgs e)
        {
            double cutOffThreshold = 0.0;
            if (double.TryParse(txtCutOff.Text, out cutOffThreshold))
            {
                cutOffThreshold = DataUnitsType.ConvertUnits(cutOffThreshold, (cmbCutOffUnits.SelectedItem as DataUnitsType).DataUnitsEnum, DataUnitsEnum.MetersPerSecond);

                if ((cmbCutOffUnits.SelectedItem as DataUnitsType).DataUnitsEnum.Equals(DataUnitsEnum.FeetPerSecond))
                {
                    cutOffThreshold = Math.Round(cutOffThreshold, 3);
                }

                m_PP2Logger.Properties.CutOffThreshold = m_PP2Logger.CalculateCutOffThreshold(cutOffThreshold);
            }
        }

        /// <summary>
        /// Programming needs every limit check to pass; failing checks keep their icons and one
        /// message is shown. UpdateVelocity runs first so flow mode programs a matching velocity,
        /// and changes are marked on the controls only when the logger is not on a USB port.
        /// </summary>
        private void btnProgram_Click(object sender, EventArgs e)
        {
            if (CheckLimits() == true)
            {
                UpdateVelocity();

                SetupProgressForm(resourceManager.GetString("srProgram"), ProgramThread());
                m_frmProgress.ShowDialog(this);
                if (m_PP2Logger.isUsingUSBPort == false)
                {
                    ShowInfo(listChanges);
                }
            }
            else
            {
                MessageBox.Show(resourceManager.GetString("srErrorOnPages"));
            }
        }

        /// <summary>
        /// Re-derives the text from the stored millimetre diameter instead of converting the old
        /// text; the new text runs txtPipeDiameter_TextChanged, which stores the diameter again and
        /// refreshes flow. The display unit is saved even when conversion fails.
        /// </summary>
        private void cmbPipeDiameterUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (txtPipeDiameter.Text.Length > 0)
                {
                    UpdatePipeDiameterTextValue();
                }
            }
            catch
            {
                MessageBox.Show(resourceManager.GetString("srUnableToConvert"));
            }
            finally
            {
                m_PP2Logger.Properties.PipeDiameterDisplayUnits = (DataUnitsType)cmbPipeDiameterUnits.SelectedItem;
            }
        }

        /// <summary>
        /// Inches get two decimals and millimetres none; the text is parsed back by
        /// txtPipeDiameter_TextChanged and rounded to whole millimetres again, and two decimals of
        /// an inch are finer than half a millimetre.
        /// </summary>
        private void UpdatePipeDiameterTextValue()
        {
            double pipeDiameter = DataUnitsType.ConvertUnits(Convert.ToDouble(m_PP2Logger.Properties.PipeDiameter), DataUnitsEnum.Millimeters, (cmbPipeDiameterUnits.SelectedItem as DataUnitsType).DataUnitsEnum);

            if ((cmbPipeDiameterUnits.SelectedItem as DataUnitsType).DataUnitsEnum.Equals(DataUnitsEnum.Inch))
            {
                txtPipeDiameter.Text = pipeDiameter.ToString("F2");
            }
            else
            {
                txtPipeDiameter.Text = pipeDiameter.ToString("F0");
            }
        }

        /// <summary>
        /// Ratiometric output lets the user type Fcal; any other type disables the box and fills it
        /// with the computed Fcal. The box is disabled before its text is set, so
        /// txtFCal_TextChanged ignores that text.
        /// </summary>
        private void cmbMaxFrequency_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.MaximumOutputFrequency = new LoggerType(((LoggerInfo)cmbMaxFrequency.SelectedItem).CurrentType);
            if (m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger.CurrentType.Equals(LoggerInfo.eType.RatioMetric))
            {
                txtFCal.Enabled = true;
            }
            else
            {
                txtFCal.Enabled = false;
                CalculateFcal();
                txtFCal.Text = m_PP2Logger.Properties.Channel1Pulses.ToString();
            }
        }

        /// <summary>
        /// Empty text stores 0 in both channels; other text uses Double.Parse, which throws
        /// FormatException for text that is not a number, such as a lone '.'.
        /// </summary>
        private void txtFCal_TextChanged(object sender, EventArgs e)
        {
            if (txtFCal.Enabled == true)
            {
                if (txtFCal.Text.Length > 0)
                {
                    m_PP2Logger.Properties.Channel1Pulses = m_PP2Logger.Properties.Channel2Pulses = Double.Parse(txtFCal.Text);
                }
                else
                {
                    m_PP2Logger.Properties.Channel1Pulses = m_PP2Logger.Properties.Channel2Pulses = 0.0d;
                }
            }
        }

        /// <summary>
        /// Re-derives the cut-off text from the stored threshold in the new unit; an empty box
        /// stays empty, and the unit itself is not stored in the properties.
        /// </summary>
        private void cmbCutOffUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (txtCutOff.Text.Length > 0)
                {
                    UpdateCutOffTextValue();
                }
            }
            catch
            {
                MessageBox.Show(resourceManager.GetString("srUnableToConvert"));
            }
        }

        /// <summary>
        /// Undoes CalculateCutOffThreshold to get m/s, converts to the selected unit and shows
        /// three decimals; the text then runs txtCutOff_TextChanged, which stores the threshold
        /// again from that rounded text.
        /// </summary>
        private void UpdateCutOffTextValue()
        {
            double cutOff = m_PP2Logger.UnCalculateCutOffThreshold(m_PP2Logger.Properties.CutOffThreshold);
            cutOff = DataUnitsType.ConvertUnits(cutOff, DataUnitsEnum.MetersPerSecond, (cmbCutOffUnits.SelectedItem as DataUnitsType).DataUnitsEnum);
            txtCutOff.Text = cutOff.ToString("F3");
        }

        /// <summary>
        /// Re-derives the velocity text from the stored cm/s value; the new text runs
        /// txtVelocity_TextChanged and so UpdateFlow.
        /// </summary>
        private void cmbVelocityUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (txtVelocity.Text.Length > 0)
                {
                    UpdateVelocityTextValue();
                }
            }
            catch
            {
                MessageBox.Show(resourceManager.GetString("srUnableToConvert"));
            }
        }

        /// <summary>
        /// Velocity is stored in cm/s and shown with three decimals in the selected unit.
        /// </summary>
        private void UpdateVelocityTextValue()
        {
            double velocity = DataUnitsType.ConvertUnits(m_PP2Logger.Properties.Velocity, DataUnitsEnum.CentiMetersPerSeconds, (cmbVelocityUnits.SelectedItem as DataUnitsType).DataUnitsEnum);

            txtVelocity.Text = velocity.ToString("F3");
        }

        /// <summary>
        /// Adds a subscription per handler on top of those InitializeComponent creates; each call
        /// adds one more, so a handler subscribed twice runs twice per event, and DisableEvents
        /// removes one subscription per handler.
        /// </summary>
        private void EnableEvents()
        {
            txtPipeDiameter.TextChanged += new EventHandler(txtPipeDiameter_TextChanged);
            txtVelocity.TextChanged += new EventHandler(txtVelocity_TextChanged);
            txtFlow.TextChanged += new EventHandler(txtFlow_TextChanged);
            cmbFlowUnits.SelectedIndexChanged += new EventHandler(cmbFlowUnits_SelectedIndexChanged);
            txtCutOff.TextChanged += new EventHandler(txtCutOff_TextChanged);
            cmbMaxFrequency.SelectedIndexChanged += new EventHandler(cmbMaxFrequency_SelectedIndexChanged);
            cmbPulseDuration.SelectedIndexChanged += new EventHandler(cmbPulseDuration_SelectedIndexChanged);
            chkResetTotalisers.CheckedChanged += new EventHandler(chkResetTotalisers_CheckedChanged);
            chkEmptyPipeDetection.CheckedChanged += new EventHandler(chkEmptyPipeDetection_CheckedChanged);
            chkEnergySaveMode.CheckedChanged += new EventHandler(chkEnergySaveMode_CheckedChanged);
            txtProfileFactor.TextChanged += new EventHandler(txtProfileFactor_TextChanged);
            txtInsertionFactor.TextChanged += new EventHandler(txtInsertionFactor_TextChanged);
            txtTimeConstant.TextChanged += new EventHandler(txtTimeConstant_TextChanged);
            txtSkipThreshold.TextChanged += new EventHandler(txtSkipThreshold_TextChanged);
            cmbPipeDiameterUnits.SelectedIndexChanged += new EventHandler(cmbPipeDiameterUnits_SelectedIndexChanged);
            cmbVelocityUnits.SelectedIndexChanged += new EventHandler(cmbVelocityUnits_SelectedIndexChanged);
            cmbCutOffUnits.SelectedIndexChanged += new EventHandler(cmbCutOffUnits_SelectedIndexChanged);
            txtFCal.TextChanged += new EventHandler(txtFCal_TextChanged);
        }

        private void DisableEvents()
        {
            txtPipeDiameter.TextChanged -= new EventHandler(txtPipeDiameter_TextChanged);
            txtVelocity.TextChanged -= new EventHandler(txtVelocity_TextChanged);
            txtFlow.TextChanged -= new EventHandler(txtFlow_TextChanged);
            cmbFlowUnits.SelectedIndexChanged -= new EventHandler(cmbFlowUnits_SelectedIndexChanged);
            txtCutOff.TextChanged -= new EventHandler(txtCutOff_TextChanged);
            cmbMaxFrequency.SelectedIndexChanged -= new EventHandler(cmbMaxFrequency_SelectedIndexChanged);
            cmbPulseDuration.SelectedIndexChanged -= new EventHandler(cmbPulseDuration_SelectedIndexChanged);
            chkResetTotalisers.CheckedChanged -= new EventHandler(chkResetTotalisers_CheckedChanged);
            chkEmptyPipeDetection.CheckedChanged -= new EventHandler(chkEmptyPipeDetection_CheckedChanged);
            chkEnergySaveMode.CheckedChanged -= new EventHandler(chkEnergySaveMode_CheckedChanged);
            txtProfileFactor.TextChanged -= new EventHandler(txtProfileFactor_TextChanged);
            txtInsertionFactor.TextChanged -= new EventHandler(txtInsertionFactor_TextChanged);
            txtTimeConstant.TextChanged -= new EventHandler(txtTimeConstant_TextChanged);
            txtSkipThreshold.TextChanged -= new EventHandler(txtSkipThreshold_TextChanged);
            cmbPipeDiameterUnits.SelectedIndexChanged -= new EventHandler(cmbPipeDiameterUnits_SelectedIndexChanged);
            cmbVelocityUnits.SelectedIndexChanged -= new EventHandler(cmbVelocityUnits_SelectedIndexChanged);
            cmbCutOffUnits.SelectedIndexChanged -= new EventHandler(cmbCutOffUnits_SelectedIndexChanged);
            txtFCal.TextChanged -= new EventHandler(txtFCal_TextChanged);
        }

        /// <summary>
        /// Unsubscribes from the shared logger so its progress events stop reaching this form after
        /// it closes.
        /// </summary>
        private void PrimeProbe2Program_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_PP2Logger.UpdateProgress -= new ProgressUpdateEvent(PrimeProbe2Program_UpdateProgress);
        }
    }
}

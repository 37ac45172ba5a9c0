/*
 * Binds the logger's flow scale settings to text boxes and drop-down lists on one page. The
 * constructor builds the controls, binds the lists, wires their selection handlers and then runs
 * Update, which copies Properties into the controls. Each TextChanged and SelectedIndexChanged
 * handler then copies its edit back, so the page and Properties stay in step both ways. Text is
 * written only when it parses as a double, and key presses in the two boxes are filtered by
 * PWKeyPress. Through AdvInterface the host marks controls with change messages (ShowInfo,
 * ClearInfo) and checks full scale against its limit (CheckLimits, ClearLimits).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Valmebex.Measure;

namespace Valmebex.Logger.PrimeProbe2.UI
{
    /// <summary>
    /// Flow scale page: full scale and its unit, pulse value, pulse duration and maximum output
    /// frequency, written straight into the logger's Properties.
    /// </summary>
    public class Scales : UserControl, AdvInterface
    {
        /// <summary>
        /// Looked up in this assembly under the Language resources; only PopulateControl reads from
        /// it, for the page title.
        /// </summary>
        private static ResourceManager resources = new ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());

        private Label lblFullScale;
        private TextBox txtFullScale;
        private Label lblFlowUnits;
        private ComboBox cmbFlowUnits;
        private Label lblFCal;
        private TextBox txtFCal;
        private Label lblPulseDuration;
        private ComboBox cmbPulseDuration;
        private Label lblMaxFrequency;
        private ComboBox cmbMaxFrequency;
        /// <summary>
        /// Holds the full scale limit error set by CheckLimits; it is kept apart from infoProvider
        /// so that ClearLimits and ClearInfo each remove only their own marks.
        /// </summary>
        private ErrorProvider errorProvider;
        /// <summary>
        /// Shows the logger's per-command change messages set by ShowInfo.
        /// </summary>
        private ErrorProvider infoProvider;
        private IContainer components;

        /// <summary>
        /// The logger whose Properties every handler writes to; Update replaces it before touching
        /// any control.
        /// </summary>
        PrimeProbe2Logger m_PP2Logger;

        /// <summary>
        /// Controls must exist before PopulateControl binds them, and PopulateControl must run
        /// before Update so the lists hold items to select.
        /// </summary>
        public Scales(PrimeProbe2Logger a_PP2Logger)
        {
            m_PP2Logger = a_PP2Logger;

            InitializeComponent();
            PopulateControl();
            // With no window handle yet, InvokeRequired is false, so this first Update fills the
            // controls at once.
            Update(a_PP2Logger);
        }

        /// <summary>
        /// The container owns both ErrorProviders, which were created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.lblFullScale = new Label();
            this.txtFullScale = new TextBox();
            this.lblFlowUnits = new Label();
            this.cmbFlowUnits = new ComboBox();
            this.lblFCal = new Label();
            this.txtFCal = new TextBox();
            this.lblPulseDuration = new Label();
            this.cmbPulseDuration = new ComboBox();
            this.lblMaxFrequency = new Label();
            this.cmbMaxFrequency = new ComboBox();
            this.errorProvider = new ErrorProvider(this.components);
            this.infoProvider = new ErrorProvider(this.components);
            ((ISupportInitialize)(this.errorProvider)).BeginInit();
            ((ISupportInitialize)(this.infoProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // lblFullScale
            // 
            this.lblFullScale.AutoSize = true;
            this.lblFullScale.Location = new Point(12, 15);
            this.lblFullScale.Name = "lblFullScale";
            this.lblFullScale.Size = new Size(150, 13);
            this.lblFullScale.TabIndex = 0;
            this.lblFullScale.Text = "Full scale";
            // 
            // txtFullScale
            // 
            this.txtFullScale.Location = new Point(185, 12);
            this.txtFullScale.Name = "txtFullScale";
            this.txtFullScale.Size = new Size(120, 20);
            this.txtFullScale.TabIndex = 1;
            this.txtFullScale.TextChanged += new EventHandler(this.txtFullScale_TextChanged);
            this.txtFullScale.KeyPress += new KeyPressEventHandler(this.txtFullScale_KeyPress);
            // 
            // lblFlowUnits
            // 
            this.lblFlowUnits.AutoSize = true;
            this.lblFlowUnits.Location = new Point(12, 42);
            this.lblFlowUnits.Name = "lblFlowUnits";
            this.lblFlowUnits.Size = new Size(150, 13);
            this.lblFlowUnits.TabIndex = 2;
            this.lblFlowUnits.Text = "Flow units";
            // 
            // cmbFlowUnits
            // 
            this.cmbFlowUnits.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbFlowUnits.Location = new Point(185, 39);
            this.cmbFlowUnits.Name = "cmbFlowUnits";
            this.cmbFlowUnits.Size = new Size(200, 21);
            this.cmbFlowUnits.TabIndex = 3;
            // 
            // lblFCal
            // 
            this.lblFCal.AutoSize = true;
            this.lblFCal.Location = new Point(12, 69);
            this.lblFCal.Name = "lblFCal";
            this.lblFCal.Size = new Size(150, 13);
            this.lblFCal.TabIndex = 4;
            this.lblFCal.Text = "Pulse value (litres/pulse)";
            // 
            // txtFCal
            // 
            this.txtFCal.Location = new Point(185, 66);
            this.txtFCal.Name = "txtFCal";
            this.txtFCal.Size = new Size(120, 20);
            this.txtFCal.TabIndex = 5;
            this.txtFCal.TextChanged += new EventHandler(this.txtFCal_TextChanged);
            this.txtFCal.KeyPress += new KeyPressEventHandler(this.txtFCal_KeyPress);
            // 
            // lblPulseDuration
            // 
            this.lblPulseDuration.AutoSize = true;
            this.lblPulseDuration.Location = new Point(12, 96);
            this.lblPulseDuration.Name = "lblPulseDuration";
            this.lblPulseDuration.Size = new Size(150, 13);
            this.lblPulseDuration.TabIndex = 6;
            this.lblPulseDuration.Text = "Pulse duration";
            // 
            // cmbPulseDuration
            // 
            this.cmbPulseDuration.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbPulseDuration.Location = new Point(185, 93);
            this.cmbPulseDuration.Name = "cmbPulseDuration";
            this.cmbPulseDuration.Size = new Size(120, 21);
            this.cmbPulseDuration.TabIndex = 7;
            // 
            // lblMaxFrequency
            // 
            this.lblMaxFrequency.AutoSize = true;
            this.lblMaxFrequency.Location = new Point(12, 123);
            this.lblMaxFrequency.Name = "lblMaxFrequency";
            this.lblMaxFrequency.Size = new Size(150, 13);
            this.lblMaxFrequency.TabIndex = 8;
            this.lblMaxFrequency.Text = "Maximum output frequency";
            // 
            // cmbMaxFrequency
            // 
            this.cmbMaxFrequency.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbMaxFrequency.Location = new Point(185, 120);
            this.cmbMaxFrequency.Name = "cmbMaxFrequency";
            this.cmbMaxFrequency.Size = new Size(120, 21);
            this.cmbMaxFrequency.TabIndex = 9;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // infoProvider
            // 
            this.infoProvider.ContainerControl = this;
            // 
            // Scales
            // 
            this.Controls.Add(this.lblFullScale);
            this.Controls.Add(this.txtFullScale);
            this.Controls.Add(this.lblFlowUnits);
            this.Controls.Add(this.cmbFlowUnits);
            this.Controls.Add(this.lblFCal);
            this.Controls.Add(this.txtFCal);
            this.Controls.Add(this.lblPulseDuration);
            this.Controls.Add(this.cmbPulseDuration);
            this.Controls.Add(this.lblMaxFrequency);
            this.Controls.Add(this.cmbMaxFrequency);
            this.Name = "Scales";
            this.Size = new Size(420, 160);
            ((ISupportInitialize)(this.errorProvider)).EndInit();
            ((ISupportInitialize)(this.infoProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        void PopulateControl()
        {
            this.Text = resources.GetString("srScales");

            cmbFlowUnits.DataSource = FlowUnit.GetUnits();
            cmbFlowUnits.DisplayMember = "Name";

            // ValueMember Index lets Update select the duration through SelectedValue by its
            // Index.
            cmbPulseDuration.DataSource = new PulseDuration().GetUnits(false);
            cmbPulseDuration.DisplayMember = "Info";
            cmbPulseDuration.ValueMember = "Index";

            // Items are LoggerInfo entries; the handler turns the selected entry's CurrentType
            // into a new LoggerType.
            cmbMaxFrequency.DataSource = LoggerType.M_arLoggers;
            cmbMaxFrequency.DisplayMember = "Name";
            cmbMaxFrequency.ValueMember = "CurrentType";

            // Wired after binding, which selects each first item: Properties keeps its values
            // until Update selects them.
            cmbFlowUnits.SelectedIndexChanged += new EventHandler(cmbFlowUnits_SelectedIndexChanged);
            cmbPulseDuration.SelectedIndexChanged += new EventHandler(cmbPulseDuration_SelectedIndexChanged);
            cmbMaxFrequency.SelectedIndexChanged += new EventHandler(cmbMaxFrequency_SelectedIndexChanged);
        }

        /// <summary>
        /// Has the same signature as Update, so Update can post itself to the UI thread through
        /// BeginInvoke.
        /// </summary>
        delegate void SetUI(PrimeProbe2Logger a_PP2Logger);

        #region AdvInterface Members

        public void ClearResets()
        {
        }

        public bool ShowInfo(List<ChangeInfo> changeList)
        {
            // Returns false if any change belongs to this page; other commands are ignored.
            bool result = true;

            // Each change is shown on the control paired with its command below. A later change
            // for the same control replaces the earlier message, and an empty list returns true
            // with nothing marked. For example, a Command_Ch1PulseValue change puts its message on
            // txtFCal and makes the result false.
            foreach (ChangeInfo ci in changeList)
            {
                switch (ci.Command)
                {
                    case PrimeProbe2Commands.Commands.Command_TimeConstant:
                        infoProvider.SetError(txtFullScale, ci.Message);
                        result = false;
                        break;

                    case PrimeProbe2Commands.Commands.Command_Ch1PulseTime:
                        infoProvider.SetError(cmbFlowUnits, ci.Message);
                        result = false;
                        break;

                    case PrimeProbe2Commands.Commands.Command_Ch1PulseValue:
                        infoProvider.SetError(txtFCal, ci.Message);
                        result = false;
                        break;

                    case PrimeProbe2Commands.Commands.Command_Ch1Pulses:
                        infoProvider.SetError(cmbPulseDuration, ci.Message);
                        result = false;
                        break;

                    case PrimeProbe2Commands.Commands.Command_UnitFlow:
                        infoProvider.SetError(cmbMaxFrequency, ci.Message);
                        result = false;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// An empty string removes the mark; these are the five controls that ShowInfo can mark.
        /// </summary>
        public void ClearInfo()
        {
            infoProvider.SetError(txtFullScale, "");
            infoProvider.SetError(cmbFlowUnits, "");
            infoProvider.SetError(txtFCal, "");
            infoProvider.SetError(cmbPulseDuration, "");
            infoProvider.SetError(cmbMaxFrequency, "");
        }

        public bool CheckLimits()
        {
            bool result = true;
            // CheckLimit gets the box's raw text and may clear result through ref; the string it
            // returns becomes the mark on the box. Full scale is the only value this page checks.
            errorProvider.SetError(txtFullScale, m_PP2Logger.Properties.FullScaleLimit.CheckLimit(txtFullScale.Text, ref result));
            return result;
        }

        public void ClearLimits()
        {
            errorProvider.SetError(txtFullScale, "");
        }
        #endregion

        public void Update(PrimeProbe2Logger a_PP2Logger)
        {
            // Off the UI thread this re-posts itself and returns before the controls change.
            if (this.InvokeRequired)
            {
                SetUI d = new SetUI(Update);
                this.BeginInvoke(d, new object[] { a_PP2Logger });
                return;
            }

            // Stored before the controls change, because the handlers those changes fire write
            // into m_PP2Logger.
            m_PP2Logger = a_PP2Logger;

            // Setting a control fires its handler, which writes the same value back into
            // Properties.
            cmbFlowUnits.SelectedItem = m_PP2Logger.Properties.FlowUnits;
            // ToString and the handler's TryParse both use the current culture, so the text parses
            // back; for example, 12.5 shows as "12,5" where the comma is the decimal separator.
            txtFullScale.Text = m_PP2Logger.Properties.FullScale.ToString();
            txtFCal.Text = m_PP2Logger.Properties.Channel1Pulses.ToString();
            // Matches by the Index ValueMember set in PopulateControl, not by object identity.
            cmbPulseDuration.SelectedValue = m_PP2Logger.Properties.Channel1PulseTime.Index;

            // With no current logger the first entry is shown; if that changes the index, the
            // handler writes that entry's type into Properties.
            if (m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger != null)
                cmbMaxFrequency.SelectedItem = m_PP2Logger.Properties.MaximumOutputFrequency.CurrentLogger;
            else
                cmbMaxFrequency.SelectedIndex = 0;
        }

        private void txtFullScale_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled to true drops the key before it reaches the box.
            e.Handled = PrimeWorks.CommonLib.PWKeyPress.Validate(txtFullScale.Text, e.KeyChar, true);
        }

        private void txtFCal_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PrimeWorks.CommonLib.PWKeyPress.Validate(txtFCal.Text, e.KeyChar, true);
        }

        private void txtFullScale_TextChanged(object sender, EventArgs e)
        {
            double flow;
            // FullScale is held in FlowUnits. Text that does not parse leaves it unchanged.
            if (double.TryParse(txtFullScale.Text, out flow))
            {
                m_PP2Logger.Properties.FullScale = flow;
            }
        }

        private void cmbFlowUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is one of the Unit objects bound from FlowUnit.GetUnits.
            m_PP2Logger.Properties.FlowUnits = (Unit)cmbFlowUnits.SelectedItem;
        }

        private void txtFCal_TextChanged(object sender, EventArgs e)
        {
            double fcal;
            // Both channels always carry the same pulse value.
            if (double.TryParse(txtFCal.Text, out fcal))
            {
                m_PP2Logger.Properties.Channel1Pulses = m_PP2Logger.Properties.Channel2Pulses = fcal;
            }
        }

        private void cmbPulseDuration_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both channels get the same Duration object from the list.
            m_PP2Logger.Properties.Channel1PulseTime = m_PP2Logger.Properties.Channel2PulseTime = (Duration)cmbPulseDuration.SelectedItem;
        }

        private void cmbMaxFrequency_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new LoggerType is built from the entry's CurrentType rather than storing the list
            // entry itself.
            m_PP2Logger.Properties.MaximumOutputFrequency = new LoggerType(((LoggerInfo)cmbMaxFrequency.SelectedItem).CurrentType);
        }
    }
}

/*
 * Panel for the maximum velocity, the maximum flow and its unit, and the output type, which the
 * host reads and writes through the exposed controls. The panel computes no flow itself. Toggling
 * the automatic check box, editing the velocity text or changing the unit raises UpdateMaxFlow
 * with the raw velocity text, so any calculation happens in the subscriber. IsReadingBack lets the
 * host stop unit changes from raising that event while it loads values. ValidateMaxFlow sets error
 * icons through errorProvider, and ClearErrors removes them.
 */
namespace Valmebex.Logger.PrimeProbe2.UI.Basic
{
    using System;
    using System.Windows.Forms;
    using PrimeWorks.CommonLib;
    using Valmebex.Measure;

    /// <summary>
    /// Flow settings panel with the maximum velocity, the maximum flow and its unit, and the
    /// output type. The maximum flow is calculated from the velocity unless the user types it.
    /// </summary>
    public class FlowSettings : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox chkAutomatic;
        private System.Windows.Forms.Label lblMaxVelocity;
        private System.Windows.Forms.TextBox txtMaxVelocity;
        private System.Windows.Forms.Label lblVelocityUnits;
        private System.Windows.Forms.Label lblMaxFlow;
        private System.Windows.Forms.TextBox txtMaxFlow;
        private System.Windows.Forms.ComboBox cmbUnits;
        private System.Windows.Forms.Label lblOutputType;
        private System.Windows.Forms.ComboBox cmbLoggerType;
        private System.Windows.Forms.ErrorProvider errorProvider;

        /// <summary>
        /// Raised with the velocity text exactly as it stands, so handlers can receive an empty
        /// string and must parse it themselves.
        /// </summary>
        public event FlowSettings.UpdateMaxFlowHandler UpdateMaxFlow;
        /// <summary>
        /// Asked only on unit changes. With no handler attached, every unit change raises
        /// UpdateMaxFlow.
        /// </summary>
        public event FlowSettings.IsReadingBackHandler IsReadingBack;

        public FlowSettings()
        {
            this.InitializeComponent();
            this.Dock = DockStyle.Fill;
            // Binding selects an item and may raise SelectedIndexChanged, but no outside handler
            // can be attached while the constructor runs, so OnUpdateMaxFlow does nothing yet.
            this.cmbUnits.DataSource = FlowUnit.GetUnits();
            this.cmbUnits.DisplayMember = "Name";
            this.cmbUnits.ValueMember = "Name";
            // Litres per second stays the unit until the host selects another one.
            this.cmbUnits.SelectedItem = FlowUnit.GetUnit(FlowUnit.Units.LitresPerSecond);
            this.cmbLoggerType.DataSource = LoggerType.M_arLoggers;
            this.cmbLoggerType.DisplayMember = "Name";
        }

        /// <summary>
        /// Sets an error icon and returns false when the maximum flow is empty, not a number or
        /// outside the full scale limit, or when the velocity is missing in automatic mode. The
        /// pipe diameter is checked by PipeSettings; without it the automatic flow stays empty.
        /// </summary>
        public bool ValidateMaxFlow(string pipeText, PrimeProbe2Logger logger)
        {
            bool valid = true;
            double velocity;
            // CheckLimit returns the no-value message for text that is not a number and "" when
            // the value is in range, which clears the icon.
            this.errorProvider.SetError(this.txtMaxFlow, logger.Properties.FullScaleLimit.CheckLimit(this.txtMaxFlow.Text, ref valid));
            // In manual mode the velocity is ignored and its icon cleared. In automatic mode an
            // empty or non-numeric velocity fails even when the flow passes its limit check:
            // velocity "" with an in-range flow of "10" still returns false.
            if (this.IsAutomatic && !double.TryParse(this.txtMaxVelocity.Text, out velocity))
            {
                this.errorProvider.SetError(this.txtMaxVelocity, resMan.GetString("srNoValue"));
                valid = false;
            }
            else
            {
                this.errorProvider.SetError(this.txtMaxVelocity, "");
            }
            return valid;
        }

        /// <summary>
        /// The null check lets the panel run with no subscriber.
        /// </summary>
        private void OnUpdateMaxFlow()
        {
            if (this.UpdateMaxFlow != null)
            {
                this.UpdateMaxFlow(this.txtMaxVelocity.Text);
            }
        }

        private void chkAutomatic_CheckedChanged(object sender, EventArgs e)
        {
            // Automatic: the flow follows the velocity. Manual: the user types the flow.
            this.txtMaxFlow.ReadOnly = this.chkAutomatic.Checked;
            // Both controls change before the event is raised, so a handler reading IsAutomatic
            // sees the new mode. Switching back to manual also raises the event.
            this.txtMaxVelocity.Enabled = this.chkAutomatic.Checked;
            this.OnUpdateMaxFlow();
        }

        /// <summary>
        /// Runs on each keystroke and on every programmatic Text assignment, including the host's
        /// writes through MaxVelocityBox.
        /// </summary>
        private void txtMaxVelocity_TextChanged(object sender, EventArgs e)
        {
            this.OnUpdateMaxFlow();
        }

        private void cmbUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ReadBack sets the unit read from the probe; nothing is recalculated then.
            if (this.IsReadingBack != null && this.IsReadingBack())
            {
                return;
            }
            this.OnUpdateMaxFlow();
        }

        /// <summary>
        /// A true result from PWKeyPress.Validate swallows the key. The true argument allows a
        /// decimal point.
        /// </summary>
        private void txtMaxVelocity_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(this.txtMaxVelocity.Text, e.KeyChar, true);
        }

        private void txtMaxFlow_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PWKeyPress.Validate(this.txtMaxFlow.Text, e.KeyChar, true);
        }

        #region Properties

        public System.Windows.Forms.TextBox MaxFlowBox
        {
            get
            {
                return this.txtMaxFlow;
            }
        }

        /// <summary>
        /// Writing Text through this box raises TextChanged and therefore UpdateMaxFlow.
        /// </summary>
        public System.Windows.Forms.TextBox MaxVelocityBox
        {
            get
            {
                return this.txtMaxVelocity;
            }
        }

        public System.Windows.Forms.ComboBox UnitsCombo
        {
            get
            {
                return this.cmbUnits;
            }
        }

        public System.Windows.Forms.ComboBox LoggerTypeCombo
        {
            get
            {
                return this.cmbLoggerType;
            }
        }

        /// <summary>
        /// Null when no unit is selected.
        /// </summary>
        public Unit CurrentUnit
        {
            get
            {
                return (Unit)this.cmbUnits.SelectedItem;
            }
        }

        public bool IsAutomatic
        {
            get
            {
                return this.chkAutomatic.Checked;
            }
        }

        #endregion

        #region ControlUpdateHandlers

        /// <summary>
        /// Removes both icons that ValidateMaxFlow can set.
        /// </summary>
        public void ClearErrors()
        {
            this.errorProvider.SetError(this.txtMaxFlow, "");
            this.errorProvider.SetError(this.txtMaxVelocity, "");
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer values match automatic mode: the box is checked, the flow is read-only and
        /// the velocity is enabled with "5". Handlers are wired after these values are set, so no
        /// event fires here, and chkAutomatic_CheckedChanged first runs when the box is toggled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.chkAutomatic = new System.Windows.Forms.CheckBox();
            this.lblMaxVelocity = new System.Windows.Forms.Label();
            this.txtMaxVelocity = new System.Windows.Forms.TextBox();
            this.lblVelocityUnits = new System.Windows.Forms.Label();
            this.lblMaxFlow = new System.Windows.Forms.Label();
            this.txtMaxFlow = new System.Windows.Forms.TextBox();
            this.cmbUnits = new System.Windows.Forms.ComboBox();
            this.lblOutputType = new System.Windows.Forms.Label();
            this.cmbLoggerType = new System.Windows.Forms.ComboBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // chkAutomatic
            // 
            this.chkAutomatic.Checked = true;
            this.chkAutomatic.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutomatic.Location = new System.Drawing.Point(12, 12);
            this.chkAutomatic.Name = "chkAutomatic";
            this.chkAutomatic.Size = new System.Drawing.Size(300, 20);
            this.chkAutomatic.TabIndex = 0;
            this.chkAutomatic.Text = "Calculate maximum flow from velocity";
            this.chkAutomatic.UseVisualStyleBackColor = true;
            this.chkAutomatic.CheckedChanged += new System.EventHandler(this.chkAutomatic_CheckedChanged);
            // 
            // lblMaxVelocity
            // 
            this.lblMaxVelocity.AutoSize = true;
            this.lblMaxVelocity.Location = new System.Drawing.Point(12, 43);
            this.lblMaxVelocity.Name = "lblMaxVelocity";
            this.lblMaxVelocity.Size = new System.Drawing.Size(110, 13);
            this.lblMaxVelocity.TabIndex = 1;
            this.lblMaxVelocity.Text = "Maximum velocity";
            // 
            // txtMaxVelocity
            // 
            this.txtMaxVelocity.Location = new System.Drawing.Point(130, 40);
            this.txtMaxVelocity.Name = "txtMaxVelocity";
            this.txtMaxVelocity.Size = new System.Drawing.Size(80, 20);
            this.txtMaxVelocity.TabIndex = 2;
            this.txtMaxVelocity.Text = "5";
            this.txtMaxVelocity.TextChanged += new System.EventHandler(this.txtMaxVelocity_TextChanged);
            this.txtMaxVelocity.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtMaxVelocity_KeyPress);
            // 
            // lblVelocityUnits
            // 
            this.lblVelocityUnits.AutoSize = true;
            this.lblVelocityUnits.Location = new System.Drawing.Point(236, 43);
            this.lblVelocityUnits.Name = "lblVelocityUnits";
            this.lblVelocityUnits.Size = new System.Drawing.Size(40, 13);
            this.lblVelocityUnits.TabIndex = 3;
            this.lblVelocityUnits.Text = "m/s";
            // 
            // lblMaxFlow
            // 
            this.lblMaxFlow.AutoSize = true;
            this.lblMaxFlow.Location = new System.Drawing.Point(12, 70);
            this.lblMaxFlow.Name = "lblMaxFlow";
            this.lblMaxFlow.Size = new System.Drawing.Size(110, 13);
            this.lblMaxFlow.TabIndex = 4;
            this.lblMaxFlow.Text = "Maximum flow";
            // 
            // txtMaxFlow
            // 
            this.txtMaxFlow.Location = new System.Drawing.Point(130, 67);
            this.txtMaxFlow.Name = "txtMaxFlow";
            this.txtMaxFlow.ReadOnly = true;
            this.txtMaxFlow.Size = new System.Drawing.Size(80, 20);
            this.txtMaxFlow.TabIndex = 5;
            this.txtMaxFlow.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtMaxFlow_KeyPress);
            // 
            // cmbUnits
            // 
            this.cmbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbUnits.Location = new System.Drawing.Point(236, 67);
            this.cmbUnits.Name = "cmbUnits";
            this.cmbUnits.Size = new System.Drawing.Size(190, 21);
            this.cmbUnits.TabIndex = 6;
            this.cmbUnits.SelectedIndexChanged += new System.EventHandler(this.cmbUnits_SelectedIndexChanged);
            // 
            // lblOutputType
            // 
            this.lblOutputType.AutoSize = true;
            this.lblOutputType.Location = new System.Drawing.Point(12, 97);
            this.lblOutputType.Name = "lblOutputType";
            this.lblOutputType.Size = new System.Drawing.Size(110, 13);
            this.lblOutputType.TabIndex = 7;
            this.lblOutputType.Text = "Output type";
            // 
            // cmbLoggerType
            // 
            this.cmbLoggerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLoggerType.Location = new System.Drawing.Point(130, 94);
            this.cmbLoggerType.Name = "cmbLoggerType";
            this.cmbLoggerType.Size = new System.Drawing.Size(120, 21);
            this.cmbLoggerType.TabIndex = 8;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // FlowSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkAutomatic);
            this.Controls.Add(this.lblMaxVelocity);
            this.Controls.Add(this.txtMaxVelocity);
            this.Controls.Add(this.lblVelocityUnits);
            this.Controls.Add(this.lblMaxFlow);
            this.Controls.Add(this.txtMaxFlow);
            this.Controls.Add(this.cmbUnits);
            this.Controls.Add(this.lblOutputType);
            this.Controls.Add(this.cmbLoggerType);
            this.Name = "FlowSettings";
            this.Size = new System.Drawing.Size(440, 130);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region ResourceManager

        private static System.Resources.ResourceManager resMan = new System.Resources.ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", System.Reflection.Assembly.GetExecutingAssembly());
        #endregion

        /// <summary>
        /// The argument is the velocity box text, not a parsed number.
        /// </summary>
        public delegate void UpdateMaxFlowHandler(string maxVelocity);
        public delegate bool IsReadingBackHandler();
    }
}

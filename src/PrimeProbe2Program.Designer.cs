namespace Valmebex.Logger.PrimeProbe2.UI
{
    partial class PrimeProbe2Program
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrimeProbe2Program));
            this.lblPipeDiameter = new System.Windows.Forms.Label();
            this.txtPipeDiameter = new System.Windows.Forms.TextBox();
            this.lblPipeDiameterUnits = new System.Windows.Forms.Label();
            this.lblInsertionPoint = new System.Windows.Forms.Label();
            this.cmbSensorInsertion = new System.Windows.Forms.ComboBox();
            this.lblMode = new System.Windows.Forms.Label();
            this.cmbMode = new System.Windows.Forms.ComboBox();
            this.lblExpectedMaximum = new System.Windows.Forms.Label();
            this.rbtnVelocity = new System.Windows.Forms.RadioButton();
            this.rbtnFlow = new System.Windows.Forms.RadioButton();
            this.txtVelocity = new System.Windows.Forms.TextBox();
            this.lblVelocityUnits = new System.Windows.Forms.Label();
            this.txtFlow = new System.Windows.Forms.TextBox();
            this.cmbFlowUnits = new System.Windows.Forms.ComboBox();
            this.lblCutOff = new System.Windows.Forms.Label();
            this.txtCutOff = new System.Windows.Forms.TextBox();
            this.lblCutOffUnits = new System.Windows.Forms.Label();
            this.lblMaxFrequency = new System.Windows.Forms.Label();
            this.cmbMaxFrequency = new System.Windows.Forms.ComboBox();
            this.lblPulseDuration = new System.Windows.Forms.Label();
            this.cmbPulseDuration = new System.Windows.Forms.ComboBox();
            this.lblOutput1 = new System.Windows.Forms.Label();
            this.cmbOutput1 = new System.Windows.Forms.ComboBox();
            this.lblOutput2 = new System.Windows.Forms.Label();
            this.cmbOutput2 = new System.Windows.Forms.ComboBox();
            this.chkResetTotalisers = new System.Windows.Forms.CheckBox();
            this.chkEmptyPipeDetection = new System.Windows.Forms.CheckBox();
            this.chkEnergySaveMode = new System.Windows.Forms.CheckBox();
            this.grbAdvancedParameters = new System.Windows.Forms.GroupBox();
            this.pnlAutomaticFactor = new System.Windows.Forms.Panel();
            this.txtProfileFactor = new System.Windows.Forms.TextBox();
            this.lblProfileFactor = new System.Windows.Forms.Label();
            this.txtInsertionFactor = new System.Windows.Forms.TextBox();
            this.lblInsertionFactor = new System.Windows.Forms.Label();
            this.pnlChangeDefault = new System.Windows.Forms.Panel();
            this.txtTimeConstant = new System.Windows.Forms.TextBox();
            this.lblTimeConstant = new System.Windows.Forms.Label();
            this.txtSkipThreshold = new System.Windows.Forms.TextBox();
            this.lblSkipThreshold = new System.Windows.Forms.Label();
            this.chkAutomatic = new System.Windows.Forms.CheckBox();
            this.chkChangefromDefault = new System.Windows.Forms.CheckBox();
            this.btnProgram = new System.Windows.Forms.Button();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.pnlMode = new System.Windows.Forms.Panel();
            this.btnBattery = new System.Windows.Forms.Button();
            this.mnuBatteries = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmbPipeDiameterUnits = new System.Windows.Forms.ComboBox();
            this.cmbVelocityUnits = new System.Windows.Forms.ComboBox();
            this.cmbCutOffUnits = new System.Windows.Forms.ComboBox();
            this.txtFCal = new System.Windows.Forms.TextBox();
            this.lblFCalUnits = new System.Windows.Forms.Label();
            this.infoProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.lblBattery1 = new System.Windows.Forms.Label();
            this.lblBattery2 = new System.Windows.Forms.Label();
            this.grbAdvancedParameters.SuspendLayout();
            this.pnlAutomaticFactor.SuspendLayout();
            this.pnlChangeDefault.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.pnlMode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // lblPipeDiameter
            // 
            resources.ApplyResources(this.lblPipeDiameter, "lblPipeDiameter");
            this.lblPipeDiameter.Name = "lblPipeDiameter";
            // 
            // txtPipeDiameter
            // 
            resources.ApplyResources(this.txtPipeDiameter, "txtPipeDiameter");
            this.txtPipeDiameter.Name = "txtPipeDiameter";
            this.txtPipeDiameter.TextChanged += new System.EventHandler(this.txtPipeDiameter_TextChanged);
            this.txtPipeDiameter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPipeDiameter_KeyPress);
            // 
            // lblPipeDiameterUnits
            // 
            resources.ApplyResources(this.lblPipeDiameterUnits, "lblPipeDiameterUnits");
            this.lblPipeDiameterUnits.Name = "lblPipeDiameterUnits";
            // 
            // lblInsertionPoint
            // 
            resources.ApplyResources(this.lblInsertionPoint, "lblInsertionPoint");
            this.lblInsertionPoint.Name = "lblInsertionPoint";
            // 
            // cmbSensorInsertion
            // 
            this.cmbSensorInsertion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSensorInsertion.FormattingEnabled = true;
            resources.ApplyResources(this.cmbSensorInsertion, "cmbSensorInsertion");
            this.cmbSensorInsertion.Name = "cmbSensorInsertion";
            this.cmbSensorInsertion.SelectedIndexChanged += new System.EventHandler(this.cmbSensorInsertion_SelectedIndexChanged);
            // 
            // lblMode
            // 
            resources.ApplyResources(this.lblMode, "lblMode");
            this.lblMode.Name = "lblMode";
            // 
            // cmbMode
            // 
            this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMode.FormattingEnabled = true;
            resources.ApplyResources(this.cmbMode, "cmbMode");
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.SelectedIndexChanged += new System.EventHandler(this.cmbMode_SelectedIndexChanged);
            // 
            // lblExpectedMaximum
            // 
            resources.ApplyResources(this.lblExpectedMaximum, "lblExpectedMaximum");
            this.lblExpectedMaximum.Name = "lblExpectedMaximum";
            // 
            // rbtnVelocity
            // 
            resources.ApplyResources(this.rbtnVelocity, "rbtnVelocity");
            this.rbtnVelocity.Name = "rbtnVelocity";
            this.rbtnVelocity.TabStop = true;
            this.rbtnVelocity.UseVisualStyleBackColor = true;
            this.rbtnVelocity.CheckedChanged += new System.EventHandler(this.rbtnVelocity_CheckedChanged);
            // 
            // rbtnFlow
            // 
            resources.ApplyResources(this.rbtnFlow, "rbtnFlow");
            this.rbtnFlow.Name = "rbtnFlow";
            this.rbtnFlow.TabStop = true;
            this.rbtnFlow.UseVisualStyleBackColor = true;
            this.rbtnFlow.CheckedChanged += new System.EventHandler(this.rbtnFlow_CheckedChanged);
            // 
            // txtVelocity
            // 
            resources.ApplyResources(this.txtVelocity, "txtVelocity");
            this.txtVelocity.Name = "txtVelocity";
            this.txtVelocity.TextChanged += new System.EventHandler(this.txtVelocity_TextChanged);
            this.txtVelocity.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtVelocity_KeyPress);
            // 
            // lblVelocityUnits
            // 
            resources.ApplyResources(this.lblVelocityUnits, "lblVelocityUnits");
            this.lblVelocityUnits.Name = "lblVelocityUnits";
            // 
            // txtFlow
            // 
            resources.ApplyResources(this.txtFlow, "txtFlow");
            this.txtFlow.Name = "txtFlow";
            this.txtFlow.TextChanged += new System.EventHandler(this.txtFlow_TextChanged);
            this.txtFlow.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtFlow_KeyPress);
            // 
            // cmbFlowUnits
            // 
            this.cmbFlowUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbFlowUnits, "cmbFlowUnits");
            this.cmbFlowUnits.FormattingEnabled = true;
            this.cmbFlowUnits.Name = "cmbFlowUnits";
            this.cmbFlowUnits.SelectedIndexChanged += new System.EventHandler(this.cmbFlowUnits_SelectedIndexChanged);
            // 
            // lblCutOff
            // 
            resources.ApplyResources(this.lblCutOff, "lblCutOff");
            this.lblCutOff.Name = "lblCutOff";
            // 
            // txtCutOff
            // 
            resources.ApplyResources(this.txtCutOff, "txtCutOff");
            this.txtCutOff.Name = "txtCutOff";
            this.txtCutOff.TextChanged += new System.EventHandler(this.txtCutOff_TextChanged);
            this.txtCutOff.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCutOff_KeyPress);
            // 
            // lblCutOffUnits
            // 
            resources.ApplyResources(this.lblCutOffUnits, "lblCutOffUnits");
            this.lblCutOffUnits.Name = "lblCutOffUnits";
            // 
            // lblMaxFrequency
            // 
            resources.ApplyResources(this.lblMaxFrequency, "lblMaxFrequency");
            this.lblMaxFrequency.Name = "lblMaxFrequency";
            // 
            // cmbMaxFrequency
            // 
            this.cmbMaxFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMaxFrequency.FormattingEnabled = true;
            resources.ApplyResources(this.cmbMaxFrequency, "cmbMaxFrequency");
            this.cmbMaxFrequency.Name = "cmbMaxFrequency";
            this.cmbMaxFrequency.SelectedIndexChanged += new System.EventHandler(this.cmbMaxFrequency_SelectedIndexChanged);
            // 
            // lblPulseDuration
            // 
            resources.ApplyResources(this.lblPulseDuration, "lblPulseDuration");
            this.lblPulseDuration.Name = "lblPulseDuration";
            // 
            // cmbPulseDuration
            // 
            this.cmbPulseDuration.DisplayMember = "Info";
            this.cmbPulseDuration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPulseDuration.FormattingEnabled = true;
            resources.ApplyResources(this.cmbPulseDuration, "cmbPulseDuration");
            this.cmbPulseDuration.Name = "cmbPulseDuration";
            this.cmbPulseDuration.SelectedIndexChanged += new System.EventHandler(this.cmbPulseDuration_SelectedIndexChanged);
            // 
            // lblOutput1
            // 
            resources.ApplyResources(this.lblOutput1, "lblOutput1");
            this.lblOutput1.Name = "lblOutput1";
            // 
            // cmbOutput1
            // 
            this.cmbOutput1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOutput1.FormattingEnabled = true;
            resources.ApplyResources(this.cmbOutput1, "cmbOutput1");
            this.cmbOutput1.Name = "cmbOutput1";
            this.cmbOutput1.SelectedIndexChanged += new System.EventHandler(this.cmbOutput1_SelectedIndexChanged);
            // 
            // lblOutput2
            // 
            resources.ApplyResources(this.lblOutput2, "lblOutput2");
            this.lblOutput2.Name = "lblOutput2";
            // 
            // cmbOutput2
            // 
            this.cmbOutput2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOutput2.FormattingEnabled = true;
            resources.ApplyResources(this.cmbOutput2, "cmbOutput2");
            this.cmbOutput2.Name = "cmbOutput2";
            this.cmbOutput2.SelectedIndexChanged += new System.EventHandler(this.cmbOutput2_SelectedIndexChanged);
            // 
            // chkResetTotalisers
            // 
            resources.ApplyResources(this.chkResetTotalisers, "chkResetTotalisers");
            this.chkResetTotalisers.Name = "chkResetTotalisers";
            this.chkResetTotalisers.UseVisualStyleBackColor = true;
            this.chkResetTotalisers.CheckedChanged += new System.EventHandler(this.chkResetTotalisers_CheckedChanged);
            // 
            // chkEmptyPipeDetection
            // 
            resources.ApplyResources(this.chkEmptyPipeDetection, "chkEmptyPipeDetection");
            this.chkEmptyPipeDetection.Name = "chkEmptyPipeDetection";
            this.chkEmptyPipeDetection.UseVisualStyleBackColor = true;
            this.chkEmptyPipeDetection.CheckedChanged += new System.EventHandler(this.chkEmptyPipeDetection_CheckedChanged);
            // 
            // chkEnergySaveMode
            // 
            resources.ApplyResources(this.chkEnergySaveMode, "chkEnergySaveMode");
            this.chkEnergySaveMode.Name = "chkEnergySaveMode";
            this.chkEnergySaveMode.UseVisualStyleBackColor = true;
            this.chkEnergySaveMode.CheckedChanged += new System.EventHandler(this.chkEnergySaveMode_CheckedChanged);
            // 
            // grbAdvancedParameters
            // 
            this.grbAdvancedParameters.Controls.Add(this.pnlAutomaticFactor);
            this.grbAdvancedParameters.Controls.Add(this.pnlChangeDefault);
            this.grbAdvancedParameters.Controls.Add(this.chkAutomatic);
            this.grbAdvancedParameters.Controls.Add(this.chkChangefromDefault);
            resources.ApplyResources(this.grbAdvancedParameters, "grbAdvancedParameters");
            this.grbAdvancedParameters.Name = "grbAdvancedParameters";
            this.grbAdvancedParameters.TabStop = false;
            // 
            // pnlAutomaticFactor
            // 
            this.pnlAutomaticFactor.Controls.Add(this.txtProfileFactor);
            this.pnlAutomaticFactor.Controls.Add(this.lblProfileFactor);
            this.pnlAutomaticFactor.Controls.Add(this.txtInsertionFactor);
            this.pnlAutomaticFactor.Controls.Add(this.lblInsertionFactor);
            resources.ApplyResources(this.pnlAutomaticFactor, "pnlAutomaticFactor");
            this.pnlAutomaticFactor.Name = "pnlAutomaticFactor";
            // 
            // txtProfileFactor
            // 
            resources.ApplyResources(this.txtProfileFactor, "txtProfileFactor");
            this.txtProfileFactor.Name = "txtProfileFactor";
            this.txtProfileFactor.TextChanged += new System.EventHandler(this.txtProfileFactor_TextChanged);
            this.txtProfileFactor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtProfileFactor_KeyPress);
            // 
            // lblProfileFactor
            // 
            resources.ApplyResources(this.lblProfileFactor, "lblProfileFactor");
            this.lblProfileFactor.Name = "lblProfileFactor";
            // 
            // txtInsertionFactor
            // 
            resources.ApplyResources(this.txtInsertionFactor, "txtInsertionFactor");
            this.txtInsertionFactor.Name = "txtInsertionFactor";
            this.txtInsertionFactor.TextChanged += new System.EventHandler(this.txtInsertionFactor_TextChanged);
            this.txtInsertionFactor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtInsertionFactor_KeyPress);
            // 
            // lblInsertionFactor
            // 
            resources.ApplyResources(this.lblInsertionFactor, "lblInsertionFactor");
            this.lblInsertionFactor.Name = "lblInsertionFactor";
            // 
            // pnlChangeDefault
            // 
            this.pnlChangeDefault.Controls.Add(this.txtTimeConstant);
            this.pnlChangeDefault.Controls.Add(this.lblTimeConstant);
            this.pnlChangeDefault.Controls.Add(this.txtSkipThreshold);
            this.pnlChangeDefault.Controls.Add(this.lblSkipThreshold);
            resources.ApplyResources(this.pnlChangeDefault, "pnlChangeDefault");
            this.pnlChangeDefault.Name = "pnlChangeDefault";
            // 
            // txtTimeConstant
            // 
            resources.ApplyResources(this.txtTimeConstant, "txtTimeConstant");
            this.txtTimeConstant.Name = "txtTimeConstant";
            this.txtTimeConstant.TextChanged += new System.EventHandler(this.txtTimeConstant_TextChanged);
            this.txtTimeConstant.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtTimeConstant_KeyPress);
            // 
            // lblTimeConstant
            // 
            resources.ApplyResources(this.lblTimeConstant, "lblTimeConstant");
            this.lblTimeConstant.Name = "lblTimeConstant";
            // 
            // txtSkipThreshold
            // 
            resources.ApplyResources(this.txtSkipThreshold, "txtSkipThreshold");
            this.txtSkipThreshold.Name = "txtSkipThreshold";
            this.txtSkipThreshold.TextChanged += new System.EventHandler(this.txtSkipThreshold_TextChanged);
            this.txtSkipThreshold.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSkipThreshold_KeyPress);
            // 
            // lblSkipThreshold
            // 
            resources.ApplyResources(this.lblSkipThreshold, "lblSkipThreshold");
            this.lblSkipThreshold.Name = "lblSkipThreshold";
            // 
            // chkAutomatic
            // 
            resources.ApplyResources(this.chkAutomatic, "chkAutomatic");
            this.chkAutomatic.Name = "chkAutomatic";
            this.chkAutomatic.UseVisualStyleBackColor = true;
            this.chkAutomatic.CheckedChanged += new System.EventHandler(this.ckbAutomatic_CheckedChanged);
            // 
            // chkChangefromDefault
            // 
            resources.ApplyResources(this.chkChangefromDefault, "chkChangefromDefault");
            this.chkChangefromDefault.Name = "chkChangefromDefault";
            this.chkChangefromDefault.UseVisualStyleBackColor = true;
            this.chkChangefromDefault.CheckedChanged += new System.EventHandler(this.ckbChangefromDefault_CheckedChanged);
            // 
            // btnProgram
            // 
            resources.ApplyResources(this.btnProgram, "btnProgram");
            this.btnProgram.Name = "btnProgram";
            this.btnProgram.UseVisualStyleBackColor = true;
            this.btnProgram.Click += new System.EventHandler(this.btnProgram_Click);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // pnlMode
            // 
            this.pnlMode.Controls.Add(this.cmbMode);
            this.pnlMode.Controls.Add(this.lblMode);
            resources.ApplyResources(this.pnlMode, "pnlMode");
            this.pnlMode.Name = "pnlMode";
            // 
            // btnBattery
            // 
            resources.ApplyResources(this.btnBattery, "btnBattery");
            this.btnBattery.Name = "btnBattery";
            this.btnBattery.UseVisualStyleBackColor = true;
            this.btnBattery.Click += new System.EventHandler(this.btnBattery_Click);
            // 
            // mnuBatteries
            // 
            this.mnuBatteries.Name = "mnuBatteries";
            this.mnuBatteries.ShowImageMargin = false;
            resources.ApplyResources(this.mnuBatteries, "mnuBatteries");
            // 
            // cmbPipeDiameterUnits
            // 
            this.cmbPipeDiameterUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPipeDiameterUnits.FormattingEnabled = true;
            resources.ApplyResources(this.cmbPipeDiameterUnits, "cmbPipeDiameterUnits");
            this.cmbPipeDiameterUnits.Name = "cmbPipeDiameterUnits";
            this.cmbPipeDiameterUnits.SelectedIndexChanged += new System.EventHandler(this.cmbPipeDiameterUnits_SelectedIndexChanged);
            // 
            // cmbVelocityUnits
            // 
            this.cmbVelocityUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbVelocityUnits.FormattingEnabled = true;
            resources.ApplyResources(this.cmbVelocityUnits, "cmbVelocityUnits");
            this.cmbVelocityUnits.Name = "cmbVelocityUnits";
            this.cmbVelocityUnits.SelectedIndexChanged += new System.EventHandler(this.cmbVelocityUnits_SelectedIndexChanged);
            // 
            // cmbCutOffUnits
            // 
            this.cmbCutOffUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCutOffUnits.FormattingEnabled = true;
            resources.ApplyResources(this.cmbCutOffUnits, "cmbCutOffUnits");
            this.cmbCutOffUnits.Name = "cmbCutOffUnits";
            this.cmbCutOffUnits.SelectedIndexChanged += new System.EventHandler(this.cmbCutOffUnits_SelectedIndexChanged);
            // 
            // txtFCal
            // 
            resources.ApplyResources(this.txtFCal, "txtFCal");
            this.txtFCal.Name = "txtFCal";
            this.txtFCal.TextChanged += new System.EventHandler(this.txtFCal_TextChanged);
            this.txtFCal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtFCal_KeyPress);
            // 
            // lblFCalUnits
            // 
            resources.ApplyResources(this.lblFCalUnits, "lblFCalUnits");
            this.lblFCalUnits.Name = "lblFCalUnits";
            // 
            // infoProvider
            // 
            this.infoProvider.ContainerControl = this;
            resources.ApplyResources(this.infoProvider, "infoProvider");
            // 
            // lblBattery1
            // 
            resources.ApplyResources(this.lblBattery1, "lblBattery1");
            this.lblBattery1.Name = "lblBattery1";
            // 
            // lblBattery2
            // 
            resources.ApplyResources(this.lblBattery2, "lblBattery2");
            this.lblBattery2.Name = "lblBattery2";
            // 
            // PrimeProbe2Program
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblBattery2);
            this.Controls.Add(this.lblBattery1);
            this.Controls.Add(this.cmbCutOffUnits);
            this.Controls.Add(this.lblFCalUnits);
            this.Controls.Add(this.txtFCal);
            this.Controls.Add(this.cmbVelocityUnits);
            this.Controls.Add(this.cmbPipeDiameterUnits);
            this.Controls.Add(this.btnBattery);
            this.Controls.Add(this.pnlMode);
            this.Controls.Add(this.btnProgram);
            this.Controls.Add(this.grbAdvancedParameters);
            this.Controls.Add(this.chkResetTotalisers);
            this.Controls.Add(this.cmbOutput1);
            this.Controls.Add(this.chkEnergySaveMode);
            this.Controls.Add(this.chkEmptyPipeDetection);
            this.Controls.Add(this.cmbMaxFrequency);
            this.Controls.Add(this.cmbFlowUnits);
            this.Controls.Add(this.cmbPulseDuration);
            this.Controls.Add(this.cmbOutput2);
            this.Controls.Add(this.txtFlow);
            this.Controls.Add(this.lblOutput2);
            this.Controls.Add(this.lblPulseDuration);
            this.Controls.Add(this.lblOutput1);
            this.Controls.Add(this.lblVelocityUnits);
            this.Controls.Add(this.txtVelocity);
            this.Controls.Add(this.lblMaxFrequency);
            this.Controls.Add(this.lblCutOffUnits);
            this.Controls.Add(this.txtCutOff);
            this.Controls.Add(this.rbtnFlow);
            this.Controls.Add(this.rbtnVelocity);
            this.Controls.Add(this.lblExpectedMaximum);
            this.Controls.Add(this.lblCutOff);
            this.Controls.Add(this.cmbSensorInsertion);
            this.Controls.Add(this.lblInsertionPoint);
            this.Controls.Add(this.lblPipeDiameterUnits);
            this.Controls.Add(this.txtPipeDiameter);
            this.Controls.Add(this.lblPipeDiameter);
            this.Name = "PrimeProbe2Program";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PrimeProbe2Program_FormClosing);
            this.grbAdvancedParameters.ResumeLayout(false);
            this.grbAdvancedParameters.PerformLayout();
            this.pnlAutomaticFactor.ResumeLayout(false);
            this.pnlAutomaticFactor.PerformLayout();
            this.pnlChangeDefault.ResumeLayout(false);
            this.pnlChangeDefault.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.pnlMode.ResumeLayout(false);
            this.pnlMode.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblPipeDiameter;
        private System.Windows.Forms.TextBox txtPipeDiameter;
        private System.Windows.Forms.Label lblPipeDiameterUnits;
        private System.Windows.Forms.Label lblInsertionPoint;
        private System.Windows.Forms.ComboBox cmbSensorInsertion;
        private System.Windows.Forms.Label lblMode;
        private System.Windows.Forms.ComboBox cmbMode;
        private System.Windows.Forms.Label lblExpectedMaximum;
        private System.Windows.Forms.RadioButton rbtnVelocity;
        private System.Windows.Forms.RadioButton rbtnFlow;
        private System.Windows.Forms.TextBox txtVelocity;
        private System.Windows.Forms.Label lblVelocityUnits;
        private System.Windows.Forms.TextBox txtFlow;
        private System.Windows.Forms.ComboBox cmbFlowUnits;
        private System.Windows.Forms.Label lblCutOff;
        private System.Windows.Forms.TextBox txtCutOff;
        private System.Windows.Forms.Label lblCutOffUnits;
        private System.Windows.Forms.Label lblMaxFrequency;
        private System.Windows.Forms.ComboBox cmbMaxFrequency;
        private System.Windows.Forms.Label lblPulseDuration;
        private System.Windows.Forms.ComboBox cmbPulseDuration;
        private System.Windows.Forms.Label lblOutput1;
        private System.Windows.Forms.ComboBox cmbOutput1;
        private System.Windows.Forms.Label lblOutput2;
        private System.Windows.Forms.ComboBox cmbOutput2;
        private System.Windows.Forms.CheckBox chkResetTotalisers;
        private System.Windows.Forms.CheckBox chkEmptyPipeDetection;
        private System.Windows.Forms.CheckBox chkEnergySaveMode;
        private System.Windows.Forms.GroupBox grbAdvancedParameters;
        private System.Windows.Forms.CheckBox chkChangefromDefault;
        private System.Windows.Forms.Label lblSkipThreshold;
        private System.Windows.Forms.TextBox txtTimeConstant;
        private System.Windows.Forms.Label lblTimeConstant;
        private System.Windows.Forms.TextBox txtSkipThreshold;
        private System.Windows.Forms.TextBox txtInsertionFactor;
        private System.Windows.Forms.Label lblInsertionFactor;
        private System.Windows.Forms.CheckBox chkAutomatic;
        private System.Windows.Forms.TextBox txtProfileFactor;
        private System.Windows.Forms.Label lblProfileFactor;
        private System.Windows.Forms.Button btnProgram;
        private System.Windows.Forms.Panel pnlChangeDefault;
        private System.Windows.Forms.Panel pnlAutomaticFactor;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.Panel pnlMode;
        private System.Windows.Forms.Button btnBattery;
        private System.Windows.Forms.ErrorProvider infoProvider;
        private System.Windows.Forms.ContextMenuStrip mnuBatteries;
        private System.Windows.Forms.ComboBox cmbPipeDiameterUnits;
        private System.Windows.Forms.ComboBox cmbVelocityUnits;
        private System.Windows.Forms.ComboBox cmbCutOffUnits;
        private System.Windows.Forms.TextBox txtFCal;
        private System.Windows.Forms.Label lblFCalUnits;
        private System.Windows.Forms.Label lblBattery2;
        private System.Windows.Forms.Label lblBattery1;
    }
}

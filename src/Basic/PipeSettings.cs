/*
 * Provides a user control for pipe settings: a diameter text box, a sensor insertion position list
 * and an energy-saving check box, each exposed directly through a property. Keystrokes in the
 * diameter box are filtered by PWKeyPress.Validate, and every text change passes the raw text to
 * UpdateMaxFlow subscribers. Range checking happens only when ValidatePipeDiameter is called,
 * which shows or clears the error icon using messages from the shared resource manager. Writing
 * PipeDiameter from another thread is marshalled onto the control's thread.
 */
namespace Valmebex.Logger.PrimeProbe2.UI.Basic
{
    using System;
    using System.Windows.Forms;
    using PrimeWorks.CommonLib;

    public class PipeSettings : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlBasic;
        private System.Windows.Forms.CheckBox chkEnergySave;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtPipeDiameter;
        private System.Windows.Forms.ComboBox cmbSensorInsertionPostion;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ErrorProvider errorProvider;

        /// <summary>
        /// Raised on each text change, including text written through PipeDiameter, whether or not
        /// the value is valid.
        /// </summary>
        public event PipeSettings.UpdateMaxFlowHandler UpdateMaxFlow;
        private delegate void SetPipeDelegate(int pipe);

        public PipeSettings()
        {
            this.InitializeComponent();
            this.Dock = DockStyle.Fill;
            // The list comes from SensorInsertion.GetPositions(false); Name is shown and Value
            // becomes SelectedValue. Setting SelectedIndex to 0 throws ArgumentOutOfRangeException
            // if that list is empty.
            this.cmbSensorInsertionPostion.DataSource = SensorInsertion.GetPositions(false);
            this.cmbSensorInsertionPostion.DisplayMember = "Name";
            this.cmbSensorInsertionPostion.ValueMember = "Value";
            this.cmbSensorInsertionPostion.SelectedIndex = 0;
        }

        /// <summary>
        /// Accepts 50 to 10000 inclusive. An empty box, text that is not a number, or an
        /// out-of-range value sets an error icon and returns false. A valid value clears the icon.
        /// </summary>
        public bool ValidatePipeDiameter()
        {
            bool valid = true;
            double diameter;
            // Parsing uses the current culture and accepts decimals, so 120.5 passes here while
            // PipeDiameter, which parses as an integer, reads the same text as 0.
            if (!Double.TryParse(this.txtPipeDiameter.Text, out diameter))
            {
                this.errorProvider.SetError(this.txtPipeDiameter, resMan.GetString("srNoValue"));
                valid = false;
            }
            else if ((diameter > 10000.0) || (diameter < 50.0))
            {
                // The message is the localized text followed by the limits, ending in 50-10000.
                string text = $"{resMan.GetString("srOutOfRange")} {50.0}-{10000.0}";
                this.errorProvider.SetError(this.txtPipeDiameter, text);
                valid = false;
            }
            else
            {
                this.errorProvider.SetError(this.txtPipeDiameter, "");
            }
            return valid;
        }

        private void txtPipeDiameter_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled to true drops the typed character before it reaches the box.
            e.Handled = PWKeyPress.Validate(this.txtPipeDiameter.Text, e.KeyChar, false);
        }

        private void txtPipeDiameter_TextChanged(object sender, EventArgs e)
        {
            if (this.UpdateMaxFlow != null)
            {
                this.UpdateMaxFlow(this.txtPipeDiameter.Text);
            }
        }

        #region Properties

        public System.Windows.Forms.TextBox PipeDiameterBox
        {
            get
            {
                return this.txtPipeDiameter;
            }
        }

        public System.Windows.Forms.ComboBox SensorInsertionCombo
        {
            get
            {
                return this.cmbSensorInsertionPostion;
            }
        }

        public System.Windows.Forms.CheckBox EnergySavingCheck
        {
            get
            {
                return this.chkEnergySave;
            }
        }

        public int PipeDiameter
        {
            get
            {
                int result;

                // A failed parse leaves result at 0, so empty or non-integer text such as 12.5
                // reads as 0.
                Int32.TryParse( this.txtPipeDiameter.Text, out result);

                return result;
            }
            set
            {
                this.SetPipeDiameter(value);
            }
        }

        #endregion

        #region ControlUpdateHandlers

        public void ClearErrors()
        {
            this.errorProvider.SetError(this.txtPipeDiameter, "");
        }

        private void SetPipeDiameter(int pipe)
        {
            // Off the UI thread, BeginInvoke queues this same method and returns at once, so the
            // text, and the UpdateMaxFlow event it triggers, change later on the control's thread.
            if(this.txtPipeDiameter.InvokeRequired)
            {
                var setpipe = new SetPipeDelegate(this.SetPipeDiameter);
                this.txtPipeDiameter.BeginInvoke(setpipe, new object[] { pipe });
            }
            else
            {
                this.txtPipeDiameter.Text = pipe.ToString();
            }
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipeSettings));
            this.pnlBasic = new System.Windows.Forms.Panel();
            this.chkEnergySave = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtPipeDiameter = new System.Windows.Forms.TextBox();
            this.cmbSensorInsertionPostion = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.pnlBasic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlBasic
            // 
            this.pnlBasic.AccessibleDescription = null;
            this.pnlBasic.AccessibleName = null;
            resources.ApplyResources(this.pnlBasic, "pnlBasic");
            this.pnlBasic.BackgroundImage = null;
            this.pnlBasic.Controls.Add(this.chkEnergySave);
            this.pnlBasic.Controls.Add(this.label1);
            this.pnlBasic.Controls.Add(this.label4);
            this.pnlBasic.Controls.Add(this.txtPipeDiameter);
            this.pnlBasic.Controls.Add(this.cmbSensorInsertionPostion);
            this.pnlBasic.Controls.Add(this.label2);
            this.errorProvider.SetError(this.pnlBasic, resources.GetString("pnlBasic.Error"));
            this.pnlBasic.Font = null;
            this.errorProvider.SetIconAlignment(this.pnlBasic, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("pnlBasic.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.pnlBasic, ((int)(resources.GetObject("pnlBasic.IconPadding"))));
            this.pnlBasic.Name = "pnlBasic";
            // 
            // chkEnergySave
            // 
            this.chkEnergySave.AccessibleDescription = null;
            this.chkEnergySave.AccessibleName = null;
            resources.ApplyResources(this.chkEnergySave, "chkEnergySave");
            this.chkEnergySave.BackgroundImage = null;
            this.chkEnergySave.Checked = true;
            this.chkEnergySave.CheckState = System.Windows.Forms.CheckState.Checked;
            this.errorProvider.SetError(this.chkEnergySave, resources.GetString("chkEnergySave.Error"));
            this.chkEnergySave.Font = null;
            this.errorProvider.SetIconAlignment(this.chkEnergySave, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("chkEnergySave.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.chkEnergySave, ((int)(resources.GetObject("chkEnergySave.IconPadding"))));
            this.chkEnergySave.Name = "chkEnergySave";
            this.chkEnergySave.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.errorProvider.SetError(this.label1, resources.GetString("label1.Error"));
            this.label1.Font = null;
            this.errorProvider.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding"))));
            this.label1.Name = "label1";
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.errorProvider.SetError(this.label4, resources.GetString("label4.Error"));
            this.label4.Font = null;
            this.errorProvider.SetIconAlignment(this.label4, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label4.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.label4, ((int)(resources.GetObject("label4.IconPadding"))));
            this.label4.Name = "label4";
            // 
            // txtPipeDiameter
            // 
            this.txtPipeDiameter.AccessibleDescription = null;
            this.txtPipeDiameter.AccessibleName = null;
            resources.ApplyResources(this.txtPipeDiameter, "txtPipeDiameter");
            this.txtPipeDiameter.BackgroundImage = null;
            this.errorProvider.SetError(this.txtPipeDiameter, resources.GetString("txtPipeDiameter.Error"));
            this.txtPipeDiameter.Font = null;
            this.errorProvider.SetIconAlignment(this.txtPipeDiameter, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtPipeDiameter.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.txtPipeDiameter, ((int)(resources.GetObject("txtPipeDiameter.IconPadding"))));
            this.txtPipeDiameter.Name = "txtPipeDiameter";
            this.txtPipeDiameter.TextChanged += new System.EventHandler(this.txtPipeDiameter_TextChanged);
            this.txtPipeDiameter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPipeDiameter_KeyPress);
            // 
            // cmbSensorInsertionPostion
            // 
            this.cmbSensorInsertionPostion.AccessibleDescription = null;
            this.cmbSensorInsertionPostion.AccessibleName = null;
            resources.ApplyResources(this.cmbSensorInsertionPostion, "cmbSensorInsertionPostion");
            this.cmbSensorInsertionPostion.BackgroundImage = null;
            this.cmbSensorInsertionPostion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.errorProvider.SetError(this.cmbSensorInsertionPostion, resources.GetString("cmbSensorInsertionPostion.Error"));
            this.cmbSensorInsertionPostion.Font = null;
            this.errorProvider.SetIconAlignment(this.cmbSensorInsertionPostion, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cmbSensorInsertionPostion.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.cmbSensorInsertionPostion, ((int)(resources.GetObject("cmbSensorInsertionPostion.IconPadding"))));
            this.cmbSensorInsertionPostion.Name = "cmbSensorInsertionPostion";
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.errorProvider.SetError(this.label2, resources.GetString("label2.Error"));
            this.label2.Font = null;
            this.errorProvider.SetIconAlignment(this.label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment"))));
            this.errorProvider.SetIconPadding(this.label2, ((int)(resources.GetObject("label2.IconPadding"))));
            this.label2.Name = "label2";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            resources.ApplyResources(this.errorProvider, "errorProvider");
            // 
            // PipeSettings
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.pnlBasic);
            this.errorProvider.SetError(this, resources.GetString("$this.Error"));
            this.Font = null;
            this.errorProvider.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
            this.errorProvider.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
            this.Name = "PipeSettings";
            this.pnlBasic.ResumeLayout(false);
            this.pnlBasic.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region ResourceManager

        /// <summary>
        /// Static, so one manager serves every instance; it reads the Language resources of the
        /// executing assembly.
        /// </summary>
        private static System.Resources.ResourceManager resMan = new System.Resources.ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", System.Reflection.Assembly.GetExecutingAssembly());
        #endregion

        public delegate void UpdateMaxFlowHandler(string strpipe);
    }
}

/*
 * Edits a PrimeProbe2 logger's sensor settings (pipe diameter, sensor insertion position and
 * empty-pipe detection) in a WinForms panel. The constructor builds the controls, binds the
 * insertion-position list, then calls Update to copy the logger's current properties into them.
 * From then on, each control's change handler writes its value straight back into the logger's
 * Properties. The AdvInterface methods let a caller show per-command messages through infoProvider
 * and limit errors through errSensor, and clear either kind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace Valmebex.Logger.PrimeProbe2.UI
{
    public class Sensor : UserControl, AdvInterface
    {
        /// <summary>
        /// Looks up localized strings, such as the panel title, from the assembly's Language
        /// resources.
        /// </summary>
        private static ResourceManager resources = new ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());

        private Label label4;
        private Label label1;
        private TextBox txtPipeDiameter;
        private ComboBox cmbSensorInsertionPostion;
        private Label label2;
        private ErrorProvider errSensor;
        private ErrorProvider infoProvider;
        private CheckBox chkEmptyPipeDetection;
        private IContainer components;

        /// <summary>
        /// Logger whose Properties the change handlers write to; Update replaces it each time it
        /// runs on the UI thread.
        /// </summary>
        PrimeProbe2Logger m_PP2Logger;

        public Sensor(PrimeProbe2Logger a_PP2Logger)
        {
            // Assign first: Update below fires the change handlers, which write into m_PP2Logger.
            m_PP2Logger = a_PP2Logger;

            InitializeComponent();
            PopulateControl();
            Update(a_PP2Logger);
        }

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
            ComponentResourceManager layout = new ComponentResourceManager(typeof(Sensor));
            this.label4 = new Label();
            this.label1 = new Label();
            this.txtPipeDiameter = new TextBox();
            this.cmbSensorInsertionPostion = new ComboBox();
            this.label2 = new Label();
            this.errSensor = new ErrorProvider(this.components);
            this.infoProvider = new ErrorProvider(this.components);
            this.chkEmptyPipeDetection = new CheckBox();
            ((ISupportInitialize)(this.errSensor)).BeginInit();
            ((ISupportInitialize)(this.infoProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // label4
            // 
            layout.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label1
            // 
            layout.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtPipeDiameter
            // 
            this.errSensor.SetIconAlignment(this.txtPipeDiameter, ((ErrorIconAlignment)(layout.GetObject("txtPipeDiameter.IconAlignment"))));
            this.infoProvider.SetIconAlignment(this.txtPipeDiameter, ((ErrorIconAlignment)(layout.GetObject("txtPipeDiameter.IconAlignment1"))));
            this.errSensor.SetIconPadding(this.txtPipeDiameter, ((int)(layout.GetObject("txtPipeDiameter.IconPadding"))));
            layout.ApplyResources(this.txtPipeDiameter, "txtPipeDiameter");
            this.txtPipeDiameter.Name = "txtPipeDiameter";
            this.txtPipeDiameter.TextChanged += new EventHandler(this.txtPipeDiameter_TextChanged);
            this.txtPipeDiameter.KeyPress += new KeyPressEventHandler(this.txtPipeDiameter_KeyPress);
            // 
            // cmbSensorInsertionPostion
            // 
            this.cmbSensorInsertionPostion.DropDownStyle = ComboBoxStyle.DropDownList;
            this.infoProvider.SetIconAlignment(this.cmbSensorInsertionPostion, ((ErrorIconAlignment)(layout.GetObject("cmbSensorInsertionPostion.IconAlignment"))));
            this.errSensor.SetIconAlignment(this.cmbSensorInsertionPostion, ((ErrorIconAlignment)(layout.GetObject("cmbSensorInsertionPostion.IconAlignment1"))));
            layout.ApplyResources(this.cmbSensorInsertionPostion, "cmbSensorInsertionPostion");
            this.cmbSensorInsertionPostion.Name = "cmbSensorInsertionPostion";
            this.cmbSensorInsertionPostion.SelectedIndexChanged += new EventHandler(this.cmbSensorInsertionPostion_SelectedIndexChanged);
            // 
            // label2
            // 
            layout.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // errSensor
            // 
            this.errSensor.ContainerControl = this;
            layout.ApplyResources(this.errSensor, "errSensor");
            // 
            // infoProvider
            // 
            this.infoProvider.ContainerControl = this;
            layout.ApplyResources(this.infoProvider, "infoProvider");
            // 
            // chkEmptyPipeDetection
            // 
            layout.ApplyResources(this.chkEmptyPipeDetection, "chkEmptyPipeDetection");
            this.chkEmptyPipeDetection.Name = "chkEmptyPipeDetection";
            this.chkEmptyPipeDetection.CheckedChanged += new EventHandler(this.chkEmptyPipeDetection_CheckedChanged);
            // 
            // Sensor
            // 
            this.Controls.Add(this.chkEmptyPipeDetection);
            this.Controls.Add(this.cmbSensorInsertionPostion);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtPipeDiameter);
            this.Name = "Sensor";
            layout.ApplyResources(this, "$this");
            ((ISupportInitialize)(this.errSensor)).EndInit();
            ((ISupportInitialize)(this.infoProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        void PopulateControl()
        {
            this.Text = resources.GetString("srSensor");

            // The handler is off while the list is bound, so binding does not write the first
            // position (and its factors) over the logger's own before Update selects it.
            cmbSensorInsertionPostion.SelectedIndexChanged -= new EventHandler(cmbSensorInsertionPostion_SelectedIndexChanged);
            cmbSensorInsertionPostion.DataSource = SensorInsertion.GetPositions(false);
            cmbSensorInsertionPostion.DisplayMember = "Name";
            cmbSensorInsertionPostion.ValueMember = "Value";
            cmbSensorInsertionPostion.SelectedIndex = 0;
            cmbSensorInsertionPostion.SelectedIndexChanged += new EventHandler(cmbSensorInsertionPostion_SelectedIndexChanged);
        }

        delegate void SetUI(PrimeProbe2Logger a_PP2Logger);

        #region AdvInterface Members

        public void ClearResets()
        {
        }

        /// <summary>
        /// Puts each message beside the control for its command and ignores commands for other
        /// controls. A later message for the same command replaces an earlier one. Returns false if
        /// any message was shown, and true for an empty list or one with no matching command.
        /// </summary>
        public bool ShowInfo(List<ChangeInfo> changeList)
        {
            bool result = true;

            foreach (ChangeInfo ci in changeList)
            {
                switch (ci.Command)
                {
                    case PrimeProbe2Commands.Commands.CmdPipeDiameter:
                        {
                            infoProvider.SetError(txtPipeDiameter, ci.Message);
                            result = false;
                        }
                        break;

                    case PrimeProbe2Commands.Commands.CmdSensorInsertion:
                        {
                            infoProvider.SetError(cmbSensorInsertionPostion, ci.Message);
                            result = false;
                        }
                        break;
                }
            }

            return result;
        }

        public void ClearInfo()
        {
            infoProvider.SetError(txtPipeDiameter, "");
            infoProvider.SetError(cmbSensorInsertionPostion, "");
        }

        public bool CheckLimits()
        {
            bool result = true;
            // CheckLimit returns the text shown on the diameter box and clears result through ref
            // when the text fails the limit; the diameter is the only field checked here.
            errSensor.SetError(txtPipeDiameter, m_PP2Logger.Properties.limitPipeDiameter.CheckLimit(txtPipeDiameter.Text, ref result));
            return result;
        }

        public void ClearLimits()
        {
            errSensor.SetError(txtPipeDiameter, "");
        }
        #endregion

        public void Update(PrimeProbe2Logger a_PP2Logger)
        {
            // Called from another thread, it queues itself on the UI thread with BeginInvoke and
            // returns at once, so the values are applied later, not before this call returns.
            if (this.InvokeRequired)
            {
                SetUI d = new SetUI(Update);
                this.BeginInvoke(d, new object[] { a_PP2Logger });
                return;
            }

            m_PP2Logger = a_PP2Logger;

            // Each assignment below raises its control's change handler when the value actually
            // changes, so the logger receives the bound SensorInsertion item, the re-parsed
            // diameter and the checked state back.
            cmbSensorInsertionPostion.SelectedValue = m_PP2Logger.Properties.InsertionPosition.Value;
            txtPipeDiameter.Text = m_PP2Logger.Properties.PipeDiameter.ToString();

            // The box is enabled only when IsVersion3_31orGreater returns true, but Checked still
            // mirrors the stored setting either way.
            chkEmptyPipeDetection.Enabled = m_PP2Logger.IsVersion3_31orGreater();
            chkEmptyPipeDetection.Checked = m_PP2Logger.Properties.EmptyPipeDetection;
        }

        private void txtPipeDiameter_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled to true drops the keystroke; Validate decides this from the current
            // text and the typed character.
            e.Handled = PrimeWorks.CommonLib.PWKeyPress.Validate(txtPipeDiameter.Text, e.KeyChar, false);
        }

        private void txtPipeDiameter_TextChanged(object sender, EventArgs e)
        {
            int diameter;
            // Text that is not a whole int (for example "" or "12a") leaves the stored diameter
            // unchanged, while "250" stores 250.
            if (txtPipeDiameter.Text.Length > 0 && int.TryParse(txtPipeDiameter.Text, out diameter))
            {
                m_PP2Logger.Properties.PipeDiameter = diameter;
            }
        }

        private void cmbSensorInsertionPostion_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast holds because the list's DataSource is the SensorInsertion items from
            // GetPositions.
            m_PP2Logger.Properties.InsertionPosition = (SensorInsertion)cmbSensorInsertionPostion.SelectedItem;
        }

        private void chkEmptyPipeDetection_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.EmptyPipeDetection = chkEmptyPipeDetection.Checked;
        }
    }
}

/*
 * Settings page that edits the measurement properties of a PrimeProbe2Logger in place. Each
 * control's change handler parses its value and writes it straight into Properties, while Update
 * copies Properties back into the controls. The host drives the page through AdvInterface:
 * ShowInfo and ClearInfo mark fields named in a change list, while CheckLimits and ClearLimits
 * mark range errors, each on its own provider. The constructor must run InitializeComponent,
 * PopulateControl and Update in that order, so the profile list exists before a value is selected.
 * The cut-off is shown in m/s and converted by the logger in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace Valmebex.Logger.PrimeProbe2.UI
{
    /// <summary>
    /// Measurement page: measure profile, time constant, skip threshold, cut-off and energy
    /// saving, written straight into the logger's Properties.
    /// </summary>
    public class Measure : UserControl, AdvInterface
    {
        private static ResourceManager resources = new ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());

        private Label lblMode;
        private ComboBox cmbMode;
        private Label lblTimeConstant;
        private TextBox txtTimeConstant;
        private Label lblSkipThreshold;
        private TextBox txtSkipThreshold;
        private Label lblCutOff;
        private TextBox txtCutOff;
        private CheckBox chkEnergySaving;
        /// <summary>
        /// Range errors use errorProvider and change notices use infoProvider, so clearing one kind
        /// leaves the other icons in place.
        /// </summary>
        private ErrorProvider errorProvider;
        private ErrorProvider infoProvider;
        private IContainer components;

        /// <summary>
        /// Every handler writes into this logger's Properties, and Update can swap it for another
        /// instance.
        /// </summary>
        PrimeProbe2Logger m_PP2Logger;

        public Measure(PrimeProbe2Logger a_PP2Logger)
        {
            m_PP2Logger = a_PP2Logger;

            InitializeComponent();
            PopulateControl();
            // Before the control has a handle, InvokeRequired is false, so this first Update runs
            // inline. Its writes fire the text handlers, which store the shown values back: a time
            // constant of 1.23456 is shown as "1.235" and stored as 1.235.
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
            this.lblMode = new Label();
            this.cmbMode = new ComboBox();
            this.lblTimeConstant = new Label();
            this.txtTimeConstant = new TextBox();
            this.lblSkipThreshold = new Label();
            this.txtSkipThreshold = new TextBox();
            this.lblCutOff = new Label();
            this.txtCutOff = new TextBox();
            this.chkEnergySaving = new CheckBox();
            this.errorProvider = new ErrorProvider(this.components);
            this.infoProvider = new ErrorProvider(this.components);
            ((ISupportInitialize)(this.errorProvider)).BeginInit();
            ((ISupportInitialize)(this.infoProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMode
            // 
            this.lblMode.AutoSize = true;
            this.lblMode.Location = new Point(12, 15);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new Size(150, 13);
            this.lblMode.TabIndex = 0;
            this.lblMode.Text = "Measure profile";
            // 
            // cmbMode
            // 
            this.cmbMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbMode.Location = new Point(185, 12);
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.Size = new Size(160, 21);
            this.cmbMode.TabIndex = 1;
            // 
            // lblTimeConstant
            // 
            this.lblTimeConstant.AutoSize = true;
            this.lblTimeConstant.Location = new Point(12, 42);
            this.lblTimeConstant.Name = "lblTimeConstant";
            this.lblTimeConstant.Size = new Size(150, 13);
            this.lblTimeConstant.TabIndex = 2;
            this.lblTimeConstant.Text = "Time constant";
            // 
            // txtTimeConstant
            // 
            this.txtTimeConstant.Location = new Point(185, 39);
            this.txtTimeConstant.Name = "txtTimeConstant";
            this.txtTimeConstant.Size = new Size(100, 20);
            this.txtTimeConstant.TabIndex = 3;
            this.txtTimeConstant.TextChanged += new EventHandler(this.txtTimeConstant_TextChanged);
            this.txtTimeConstant.KeyPress += new KeyPressEventHandler(this.txtTimeConstant_KeyPress);
            // 
            // lblSkipThreshold
            // 
            this.lblSkipThreshold.AutoSize = true;
            this.lblSkipThreshold.Location = new Point(12, 68);
            this.lblSkipThreshold.Name = "lblSkipThreshold";
            this.lblSkipThreshold.Size = new Size(150, 13);
            this.lblSkipThreshold.TabIndex = 4;
            this.lblSkipThreshold.Text = "Skip threshold";
            // 
            // txtSkipThreshold
            // 
            this.txtSkipThreshold.Location = new Point(185, 65);
            this.txtSkipThreshold.Name = "txtSkipThreshold";
            this.txtSkipThreshold.Size = new Size(100, 20);
            this.txtSkipThreshold.TabIndex = 5;
            this.txtSkipThreshold.TextChanged += new EventHandler(this.txtSkipThreshold_TextChanged);
            this.txtSkipThreshold.KeyPress += new KeyPressEventHandler(this.txtSkipThreshold_KeyPress);
            // 
            // lblCutOff
            // 
            this.lblCutOff.AutoSize = true;
            this.lblCutOff.Location = new Point(12, 94);
            this.lblCutOff.Name = "lblCutOff";
            this.lblCutOff.Size = new Size(150, 13);
            this.lblCutOff.TabIndex = 6;
            this.lblCutOff.Text = "Cut-off (m/s)";
            // 
            // txtCutOff
            // 
            this.txtCutOff.Location = new Point(185, 91);
            this.txtCutOff.Name = "txtCutOff";
            this.txtCutOff.Size = new Size(100, 20);
            this.txtCutOff.TabIndex = 7;
            this.txtCutOff.TextChanged += new EventHandler(this.txtCutOff_TextChanged);
            this.txtCutOff.KeyPress += new KeyPressEventHandler(this.txtCutOff_KeyPress);
            // 
            // chkEnergySaving
            // 
            this.chkEnergySaving.Location = new Point(12, 118);
            this.chkEnergySaving.Name = "chkEnergySaving";
            this.chkEnergySaving.Size = new Size(200, 20);
            this.chkEnergySaving.TabIndex = 8;
            this.chkEnergySaving.Text = "Energy saving";
            this.chkEnergySaving.CheckedChanged += new EventHandler(this.chkEnergySaving_CheckedChanged);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // infoProvider
            // 
            this.infoProvider.ContainerControl = this;
            // 
            // Measure
            // 
            this.Controls.Add(this.lblMode);
            this.Controls.Add(this.cmbMode);
            this.Controls.Add(this.lblTimeConstant);
            this.Controls.Add(this.txtTimeConstant);
            this.Controls.Add(this.lblSkipThreshold);
            this.Controls.Add(this.txtSkipThreshold);
            this.Controls.Add(this.lblCutOff);
            this.Controls.Add(this.txtCutOff);
            this.Controls.Add(this.chkEnergySaving);
            this.Name = "Measure";
            this.Size = new Size(400, 150);
            ((ISupportInitialize)(this.errorProvider)).EndInit();
            ((ISupportInitialize)(this.infoProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        void PopulateControl()
        {
            this.Text = resources.GetString("srMeasure");

            cmbMode.DataSource = MeasureProfile.GetCharacteristics();
            cmbMode.DisplayMember = "Name";
            cmbMode.ValueMember = "Value";

            // Wired after binding, which selects the first item: Properties keeps its value until
            // Update selects it.
            cmbMode.SelectedIndexChanged += new EventHandler(cmbMode_SelectedIndexChanged);
        }

        /// <summary>
        /// Matches Update so that Update can be posted back to the UI thread.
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

            // When several changes name the same command, the last message in the list is the one
            // shown.
            foreach (ChangeInfo ci in changeList)
            {
                switch (ci.Command)
                {
                    case PrimeProbe2Commands.Commands.Command_MeasureMode:
                        infoProvider.SetError(cmbMode, ci.Message);
                        result = false;
                        break;

                    case PrimeProbe2Commands.Commands.Command_S_Time_const:
                        infoProvider.SetError(txtTimeConstant, ci.Message);
                        result = false;
                        break;

                    case PrimeProbe2Commands.Commands.Command_S_Skip_Thrhld:
                        infoProvider.SetError(txtSkipThreshold, ci.Message);
                        result = false;
                        break;

                    case PrimeProbe2Commands.Commands.Command_LevelCutoff:
                        infoProvider.SetError(txtCutOff, ci.Message);
                        result = false;
                        break;

                    case PrimeProbe2Commands.Commands.Command_Current_Default:
                        infoProvider.SetError(chkEnergySaving, ci.Message);
                        result = false;
                        break;
                }
            }

            return result;
        }

        public void ClearInfo()
        {
            // Clears all five fields that ShowInfo can mark.
            infoProvider.SetError(cmbMode, "");
            infoProvider.SetError(txtTimeConstant, "");
            infoProvider.SetError(txtSkipThreshold, "");
            infoProvider.SetError(txtCutOff, "");
            infoProvider.SetError(chkEnergySaving, "");
        }

        public bool CheckLimits()
        {
            // Both checks run so both fields are marked at once; the time-constant range depends
            // on firmware 3.31.
            bool result = true;
            Limit limit = m_PP2Logger.IsVersion3_31orGreater() ? m_PP2Logger.Properties.limit331TimeConstant : m_PP2Logger.Properties.limitTimeConstant;
            errorProvider.SetError(txtTimeConstant, limit.CheckLimit(txtTimeConstant.Text, ref result));
            errorProvider.SetError(txtSkipThreshold, m_PP2Logger.Properties.limitSkipThreshold.CheckLimit(txtSkipThreshold.Text, ref result));
            return result;
        }

        public void ClearLimits()
        {
            // Clears only the two fields that CheckLimits marks.
            errorProvider.SetError(txtTimeConstant, "");
            errorProvider.SetError(txtSkipThreshold, "");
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

            m_PP2Logger = a_PP2Logger;

            // Selects by the profile's Value. A change of selection writes the selected item back
            // to Properties through cmbMode_SelectedIndexChanged.
            cmbMode.SelectedValue = m_PP2Logger.Properties.MeasureProfile.Value;
            txtTimeConstant.Text = m_PP2Logger.Properties.TimeConstant.ToString("F3");
            txtSkipThreshold.Text = m_PP2Logger.Properties.SkipThreshold.ToString();
            // Writing the text fires txtCutOff_TextChanged, which encodes the shown m/s again.
            txtCutOff.Text = m_PP2Logger.UnCalculateCutOffThreshold(m_PP2Logger.Properties.CutOffThreshold).ToString("F3");
            // CheckedChanged fires only if the state differs, and then it stores the same value
            // back.
            chkEnergySaving.Checked = m_PP2Logger.Properties.EnergySaving;
        }

        private void txtTimeConstant_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PrimeWorks.CommonLib.PWKeyPress.Validate(txtTimeConstant.Text, e.KeyChar, true);
        }

        private void txtSkipThreshold_KeyPress(object sender, KeyPressEventArgs e)
        {
            // SkipThreshold is a whole number, so no decimal point.
            e.Handled = PrimeWorks.CommonLib.PWKeyPress.Validate(txtSkipThreshold.Text, e.KeyChar, false);
        }

        private void txtCutOff_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = PrimeWorks.CommonLib.PWKeyPress.Validate(txtCutOff.Text, e.KeyChar, true);
        }

        private void cmbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the whole bound item, not just its Value.
            m_PP2Logger.Properties.MeasureProfile = (MeasureProfile)cmbMode.SelectedItem;
        }

        private void txtTimeConstant_TextChanged(object sender, EventArgs e)
        {
            double timeConstant;
            // Text that does not parse, including an empty box, keeps the last stored value; the
            // box text is checked separately by CheckLimits.
            if (double.TryParse(txtTimeConstant.Text, out timeConstant))
            {
                m_PP2Logger.Properties.TimeConstant = timeConstant;
            }
        }

        private void txtSkipThreshold_TextChanged(object sender, EventArgs e)
        {
            int skipThreshold;
            // A non-integer such as "12.5" fails to parse and leaves SkipThreshold unchanged.
            if (int.TryParse(txtSkipThreshold.Text, out skipThreshold))
            {
                m_PP2Logger.Properties.SkipThreshold = skipThreshold;
            }
        }

        private void txtCutOff_TextChanged(object sender, EventArgs e)
        {
            double cutOff;
            // The box shows metres per second; Properties holds the probe's encoding.
            if (double.TryParse(txtCutOff.Text, out cutOff))
            {
                // Every parsed value is encoded and stored at once.
                m_PP2Logger.Properties.CutOffThreshold = m_PP2Logger.CalculateCutOffThreshold(cutOff);
            }
        }

        private void chkEnergySaving_CheckedChanged(object sender, EventArgs e)
        {
            // Stored on every toggle, with no validation step.
            m_PP2Logger.Properties.EnergySaving = chkEnergySaving.Checked;
        }
    }
}

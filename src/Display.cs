/*
 * A WinForms user control that shows and edits a PrimeProbe2Logger's language and four counter
 * reset flags. The constructor builds the controls, binds the language list, then calls Update to
 * copy the logger's properties into them. After that, each control's change handler writes its new
 * value straight into the logger's Properties. The AdvInterface members clear the reset boxes,
 * show pending change messages as icons beside the language list, and report limits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

using Valmebex.Logger.PrimeProbe2;

namespace Valmebex.Logger.PrimeProbe2.UI
{
    public class Display: UserControl, AdvInterface
    {
        #region - Data Members -

        private static ResourceManager resourceManager = new ResourceManager(
            "Valmebex.Logger.PrimeProbe2.UI.Language", 
            Assembly.GetExecutingAssembly());

        /// <summary>
        /// The logger whose Properties every handler writes; Update replaces it.
        /// </summary>
        private PrimeProbe2Logger m_PP2Logger;

        #endregion

        #region - Constructor/Destructor -

        public Display(PrimeProbe2Logger a_PP2Logger)
        {
            // Assign the logger first: Update below raises the change handlers, which write into
            // m_PP2Logger.
            m_PP2Logger = a_PP2Logger;
            InitializeComponent();
            PopulateControl();
            this.Update(a_PP2Logger);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private CheckBox chkTotalNegReset;
        private CheckBox chkPartPosReset;
        private CheckBox chkTotalPosReset;
        private CheckBox chkPartNegReset;
        private ErrorProvider infoProvider;
        private Label label1;
        private Label lblAutozeroReset;
        private Label label6;
        private Label lblEmptyPipeCal;
        private Label label3;
        private ComboBox cmbLanguage;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Texts, positions and each control's icon alignment and padding come from the Display
        /// resource file through ApplyResources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Display));
            this.label1 = new System.Windows.Forms.Label();
            this.cmbLanguage = new System.Windows.Forms.ComboBox();
            this.chkPartNegReset = new System.Windows.Forms.CheckBox();
            this.lblAutozeroReset = new System.Windows.Forms.Label();
            this.chkTotalNegReset = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.chkPartPosReset = new System.Windows.Forms.CheckBox();
            this.lblEmptyPipeCal = new System.Windows.Forms.Label();
            this.chkTotalPosReset = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.infoProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.infoProvider.SetError(this.label1, resources.GetString("label1.Error"));
            this.label1.Font = null;
            this.infoProvider.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
            this.infoProvider.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding"))));
            this.label1.Name = "label1";
            // 
            // cmbLanguage
            // 
            this.cmbLanguage.AccessibleDescription = null;
            this.cmbLanguage.AccessibleName = null;
            resources.ApplyResources(this.cmbLanguage, "cmbLanguage");
            this.cmbLanguage.BackgroundImage = null;
            this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.infoProvider.SetError(this.cmbLanguage, resources.GetString("cmbLanguage.Error"));
            this.cmbLanguage.Font = null;
            this.infoProvider.SetIconAlignment(this.cmbLanguage, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cmbLanguage.IconAlignment"))));
            this.infoProvider.SetIconPadding(this.cmbLanguage, ((int)(resources.GetObject("cmbLanguage.IconPadding"))));
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.SelectedIndexChanged += new System.EventHandler(this.cmbLanguage_SelectedIndexChanged);
            // 
            // chkPartNegReset
            // 
            this.chkPartNegReset.AccessibleDescription = null;
            this.chkPartNegReset.AccessibleName = null;
            resources.ApplyResources(this.chkPartNegReset, "chkPartNegReset");
            this.chkPartNegReset.BackgroundImage = null;
            this.infoProvider.SetError(this.chkPartNegReset, resources.GetString("chkPartNegReset.Error"));
            this.chkPartNegReset.Font = null;
            this.infoProvider.SetIconAlignment(this.chkPartNegReset, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("chkPartNegReset.IconAlignment"))));
            this.infoProvider.SetIconPadding(this.chkPartNegReset, ((int)(resources.GetObject("chkPartNegReset.IconPadding"))));
            this.chkPartNegReset.Name = "chkPartNegReset";
            this.chkPartNegReset.CheckedChanged += new System.EventHandler(this.chkPartNegReset_CheckedChanged);
            // 
            // lblAutozeroReset
            // 
            this.lblAutozeroReset.AccessibleDescription = null;
            this.lblAutozeroReset.AccessibleName = null;
            resources.ApplyResources(this.lblAutozeroReset, "lblAutozeroReset");
            this.lblAutozeroReset.BackColor = System.Drawing.Color.Transparent;
            this.infoProvider.SetError(this.lblAutozeroReset, resources.GetString("lblAutozeroReset.Error"));
            this.lblAutozeroReset.Font = null;
            this.infoProvider.SetIconAlignment(this.lblAutozeroReset, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblAutozeroReset.IconAlignment"))));
            this.infoProvider.SetIconPadding(this.lblAutozeroReset, ((int)(resources.GetObject("lblAutozeroReset.IconPadding"))));
            this.lblAutozeroReset.Name = "lblAutozeroReset";
            // 
            // chkTotalNegReset
            // 
            this.chkTotalNegReset.AccessibleDescription = null;
            this.chkTotalNegReset.AccessibleName = null;
            resources.ApplyResources(this.chkTotalNegReset, "chkTotalNegReset");
            this.chkTotalNegReset.BackgroundImage = null;
            this.infoProvider.SetError(this.chkTotalNegReset, resources.GetString("chkTotalNegReset.Error"));
            this.chkTotalNegReset.Font = null;
            this.infoProvider.SetIconAlignment(this.chkTotalNegReset, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("chkTotalNegReset.IconAlignment"))));
            this.infoProvider.SetIconPadding(this.chkTotalNegReset, ((int)(resources.GetObject("chkTotalNegReset.IconPadding"))));
            this.chkTotalNegReset.Name = "chkTotalNegReset";
            this.chkTotalNegReset.CheckedChanged += new System.EventHandler(this.chkTotalNegReset_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AccessibleDescription = null;
            this.label6.AccessibleName = null;
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.infoProvider.SetError(this.label6, resources.GetString("label6.Error"));
            this.label6.Font = null;
            this.infoProvider.SetIconAlignment(this.label6, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label6.IconAlignment"))));
            this.infoProvider.SetIconPadding(this.label6, ((int)(resources.GetObject("label6.IconPadding"))));
            this.label6.Name = "label6";
            // 
            // chkPartPosReset
            // 
            this.chkPartPosReset.AccessibleDescription = null;
            this.chkPartPosReset.AccessibleName = null;
            resources.ApplyResources(this.chkPartPosReset, "chkPartPosReset");
            this.chkPartPosReset.BackColor = System.Drawing.SystemColors.Control;
            this.chkPartPosReset.BackgroundImage = null;
            this.infoProvider.SetError(this.chkPartPosReset, resources.GetString("chkPartPosReset.Error"));
            this.chkPartPosReset.Font = null;
            this.infoProvider.SetIconAlignment(this.chkPartPosReset, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("chkPartPosReset.IconAlignment"))));
            this.infoProvider.SetIconPadding(this.chkPartPosReset, ((int)(resources.GetObject("chkPartPosReset.IconPadding"))));
            this.chkPartPosReset.Name = "chkPartPosReset";
            this.chkPartPosReset.UseVisualStyleBackColor = false;
            this.chkPartPosReset.CheckedChanged += new System.EventHandler(this.chkPartPosReset_CheckedChanged);
            // 
            // lblEmptyPipeCal
            // 
            this.lblEmptyPipeCal.AccessibleDescription = null;
            this.lblEmptyPipeCal.AccessibleName = null;
            resources.ApplyResources(this.lblEmptyPipeCal, "lblEmptyPipeCal");
            this.lblEmptyPipeCal.BackColor = System.Drawing.Color.Transparent;
            this.infoProvider.SetError(this.lblEmptyPipeCal, resources.GetString("lblEmptyPipeCal.Error"));
            this.lblEmptyPipeCal.Font = null;
            this.infoProvider.SetIconAlignment(this.lblEmptyPipeCal, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblEmptyPipeCal.IconAlignment"))));
            this.infoProvider.SetIconPadding(this.lblEmptyPipeCal, ((int)(resources.GetObject("lblEmptyPipeCal.IconPadding"))));
            this.lblEmptyPipeCal.Name = "lblEmptyPipeCal";
            // 
            // chkTotalPosReset
            // 
            this.chkTotalPosReset.AccessibleDescription = null;
            this.chkTotalPosReset.AccessibleName = null;
            resources.ApplyResources(this.chkTotalPosReset, "chkTotalPosReset");
            this.chkTotalPosReset.BackgroundImage = null;
            this.infoProvider.SetError(this.chkTotalPosReset, resources.GetString("chkTotalPosReset.Error"));
            this.chkTotalPosReset.Font = null;
            this.infoProvider.SetIconAlignment(this.chkTotalPosReset, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("chkTotalPosReset.IconAlignment"))));
            this.infoProvider.SetIconPadding(this.chkTotalPosReset, ((int)(resources.GetObject("chkTotalPosReset.IconPadding"))));
            this.chkTotalPosReset.Name = "chkTotalPosReset";
            this.chkTotalPosReset.CheckedChanged += new System.EventHandler(this.chkTotalPosReset_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.infoProvider.SetError(this.label3, resources.GetString("label3.Error"));
            this.label3.Font = null;
            this.infoProvider.SetIconAlignment(this.label3, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label3.IconAlignment"))));
            this.infoProvider.SetIconPadding(this.label3, ((int)(resources.GetObject("label3.IconPadding"))));
            this.label3.Name = "label3";
            // 
            // infoProvider
            // 
            this.infoProvider.ContainerControl = this;
            resources.ApplyResources(this.infoProvider, "infoProvider");
            // 
            // Display
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.cmbLanguage);
            this.Controls.Add(this.chkPartNegReset);
            this.Controls.Add(this.lblAutozeroReset);
            this.Controls.Add(this.chkTotalNegReset);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.chkPartPosReset);
            this.Controls.Add(this.lblEmptyPipeCal);
            this.Controls.Add(this.chkTotalPosReset);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.infoProvider.SetError(this, resources.GetString("$this.Error"));
            this.Font = null;
            this.infoProvider.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
            this.infoProvider.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
            this.Name = "Display";
            ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Populate controls

        private void PopulateControl()
        {
            this.Text = resourceManager.GetString("srDisplay");

            // The handler is off while the list is bound, so binding does not write the first
            // language over the logger's own before Update selects it.
            cmbLanguage.SelectedIndexChanged -= new EventHandler(cmbLanguage_SelectedIndexChanged);
            // Each item is later cast to Languages, so the list must hold Languages objects; an
            // empty list makes the SelectedIndex assignment below throw.
            cmbLanguage.DataSource = Languages.GetLanguages();
            cmbLanguage.DisplayMember = "Name";
            cmbLanguage.ValueMember = "Lang";
            cmbLanguage.SelectedIndex = 0;
            cmbLanguage.SelectedIndexChanged += new EventHandler(cmbLanguage_SelectedIndexChanged);
        }

        #endregion

        private void cmbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.Language = (Languages)cmbLanguage.SelectedItem;
        }

        private void chkTotalPosReset_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.TotalFwdReset = chkTotalPosReset.Checked;
        }

        private void chkPartPosReset_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.PartialFwdReset = chkPartPosReset.Checked;
        }

        private void chkTotalNegReset_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.TotalRevReset = chkTotalNegReset.Checked;
        }

        private void chkPartNegReset_CheckedChanged(object sender, EventArgs e)
        {
            m_PP2Logger.Properties.PartialRevReset = chkPartNegReset.Checked;
        }

		delegate void SetUI(PrimeProbe2Logger a_PP2Logger);
		/// <summary>
		/// Callable from any thread; all control access happens on the UI thread.
		/// </summary>
		public void Update(PrimeProbe2Logger a_PP2Logger)
		{
			if (this.InvokeRequired)
			{
				// BeginInvoke queues the call and returns at once, so the caller does not wait for
				// the controls or m_PP2Logger to change.
				SetUI d = new SetUI(Update);
				this.BeginInvoke(d,
					new object[] { a_PP2Logger });

				return;
			}

			m_PP2Logger = a_PP2Logger;
            // Matched against each item's Lang through ValueMember; a new selection raises the
            // handler, which writes the chosen language back into the logger.
            cmbLanguage.SelectedValue = m_PP2Logger.Properties.Language.Lang;
            chkTotalPosReset.Checked = m_PP2Logger.Properties.TotalFwdReset;
            chkPartPosReset.Checked = m_PP2Logger.Properties.PartialFwdReset;
            chkTotalNegReset.Checked = m_PP2Logger.Properties.TotalRevReset;
            chkPartNegReset.Checked = m_PP2Logger.Properties.PartialRevReset;
		}

        #region AdvInterface Members

        public void ClearInfo()
        {
            // An empty message removes the icon.
            infoProvider.SetError(cmbLanguage, "");
        }

        /// <summary>
        /// Each box that changes raises its CheckedChanged handler, so this also sets the matching
        /// logger flag to false.
        /// </summary>
        public void ClearResets()
        {
            chkPartNegReset.Checked = false;
            chkPartPosReset.Checked = false;
            chkTotalNegReset.Checked = false;
            chkTotalPosReset.Checked = false;
        }

        /// <summary>
        /// Returns false when any change carries the SETLANGUAGE command, after placing that
        /// change's message beside the language list; only the first such change is shown. For
        /// example, with a list holding one other command and then SETLANGUAGE, the second change's
        /// message is shown and false is returned; an empty list returns true.
        /// </summary>
        public bool ShowInfo(List<ChangeInfo> changeList)
        {
            bool showUI = true;

            foreach (ChangeInfo change in changeList)
            {
                if (PrimeProbe2Commands.Commands.SETLANGUAGE == change.Command)
                {
                    infoProvider.SetError(cmbLanguage, change.Message);
                    showUI = false;
                    break;
                }
            }

            return showUI;
        }

        /// <summary>
        /// No limits are checked here; the result is always true.
        /// </summary>
        public bool CheckLimits()
        {
            return true;
        }

        public void ClearLimits()
        {
        }

        #endregion
    }
}

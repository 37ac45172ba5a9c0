/*
 * Lets the user pick one of three setup modes with radio buttons and applies matching presets to a
 * PrimeProbe2Logger. The selection lives in selectedsetuptype, which starts as Permanent to match
 * the radio button checked at design time, and each radio change raises TypeChanged with the
 * stored value. SetType reads that field at call time and writes TimeConstant, SkipThreshold,
 * CutOffThreshold and EnergySaving into the logger's Properties, choosing some values by the
 * logger's version checks.
 */
namespace Valmebex.Logger.PrimeProbe2.UI.Basic
{
    using System;
    using System.Windows.Forms;

    public class SetupType : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RadioButton radioProfiling;
        private System.Windows.Forms.RadioButton radioSurvey;
        private System.Windows.Forms.RadioButton radioPermanent;
        private System.Windows.Forms.Panel pnlSetupType;

        private SetupTypes selectedsetuptype = SetupTypes.Permanent;
        public event TypeChangedHandler TypeChanged;

        public SetupType()
        {
            this.InitializeComponent();
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// A null primeProbe throws NullReferenceException, since the field always holds one of the
        /// three cases. For example, SurveyMode on a logger that passes the 3.20 check but not the
        /// 3.31 check gets TimeConstant 40, SkipThreshold 125, CutOffThreshold 0.5 and energy
        /// saving on.
        /// </summary>
        public void SetType(PrimeProbe2Logger primeProbe)
        {
            switch (this.selectedsetuptype)
            {
                case SetupTypes.Permanent:
                    #region

                    // When IsVersion3_20orGreater is true this sets TimeConstant 4 and
                    // SkipThreshold 20; otherwise 30 and 50.
                    if(primeProbe.IsVersion3_20orGreater())
                    {
                        primeProbe.Properties.TimeConstant = 4;
                        primeProbe.Properties.SkipThreshold = 20;
                    }
                    else
                    {
                        primeProbe.Properties.TimeConstant = 30;
                        primeProbe.Properties.SkipThreshold = 50;
                    }

                    primeProbe.Properties.CutOffThreshold = 0.5;
                    primeProbe.Properties.EnergySaving = true;
                    #endregion
                    break;
                case SetupTypes.SurveyMode:
                    #region

                    if(primeProbe.IsVersion3_20orGreater())
                    {
                        // The 3.31 check is reached only when the 3.20 check passes; both true
                        // gives 15, only the first gives 40.
                        if(primeProbe.IsVersion3_31orGreater())
                        {
                            primeProbe.Properties.TimeConstant = 15;
                        }
                        else
                        {
                            primeProbe.Properties.TimeConstant = 40;
                        }
                    }
                    else
                    {
                        primeProbe.Properties.TimeConstant = 30;
                    }
                    primeProbe.Properties.SkipThreshold = 125;
                    primeProbe.Properties.CutOffThreshold = 0.5;
                    primeProbe.Properties.EnergySaving = true;
                    #endregion
                    break;
                case SetupTypes.FlowProfiling:
                    #region
                    // Only this mode writes PipeDiameter, replacing any diameter already in
                    // Properties with 0, so a diameter written before this call is lost.
                    primeProbe.Properties.PipeDiameter = 0;
                    primeProbe.Properties.EnergySaving = false;
                    primeProbe.Properties.SkipThreshold = 125;
                    primeProbe.Properties.CutOffThreshold = 0.5;

                    if(primeProbe.IsVersion3_20orGreater())
                    {
                        primeProbe.Properties.TimeConstant = 4;
                    }
                    else
                    {
                        primeProbe.Properties.TimeConstant = 30;
                    }

                    #endregion
                    break;
            }
        }

        #region Properties

        public SetupTypes SelectedType
        {
            get
            {
                return this.selectedsetuptype;
            }
        }

        #endregion

        #region Controls handlers

        /// <summary>
        /// Switching buttons fires CheckedChanged on both the button gaining and the one losing its
        /// check, so TypeChanged is raised twice; the losing button's handler leaves the field
        /// unchanged and re-sends whatever type is stored at that moment.
        /// </summary>
        private void radioProfiling_CheckedChanged(object sender, EventArgs e)
        {
            if(this.radioProfiling.Checked)
            {
                this.selectedsetuptype = SetupTypes.FlowProfiling;
            }

            if(this.TypeChanged != null)
            {
                this.TypeChanged(this.selectedsetuptype);
            }
        }

        private void radioSurvey_CheckedChanged(object sender, EventArgs e)
        {
            if(this.radioSurvey.Checked)
            {
                this.selectedsetuptype = SetupTypes.SurveyMode;
            }
            
            if(this.TypeChanged != null)
            {
                this.TypeChanged(this.selectedsetuptype);
            }
        }

        private void radioPermanent_CheckedChanged(object sender, EventArgs e)
        {
            if(this.radioPermanent.Checked)
            {
                this.selectedsetuptype = SetupTypes.Permanent;
            }
         
            if(this.TypeChanged != null)
            {
                this.TypeChanged(this.selectedsetuptype);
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

        /// <summary>
        /// radioPermanent.Checked is set before its CheckedChanged handler is attached, so
        /// construction raises no TypeChanged.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupType));
            this.radioProfiling = new System.Windows.Forms.RadioButton();
            this.radioSurvey = new System.Windows.Forms.RadioButton();
            this.radioPermanent = new System.Windows.Forms.RadioButton();
            this.pnlSetupType = new System.Windows.Forms.Panel();
            this.pnlSetupType.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioProfiling
            // 
            this.radioProfiling.AccessibleDescription = null;
            this.radioProfiling.AccessibleName = null;
            resources.ApplyResources(this.radioProfiling, "radioProfiling");
            this.radioProfiling.BackgroundImage = null;
            this.radioProfiling.Font = null;
            this.radioProfiling.Name = "radioProfiling";
            this.radioProfiling.UseVisualStyleBackColor = true;
            this.radioProfiling.CheckedChanged += new System.EventHandler(this.radioProfiling_CheckedChanged);
            // 
            // radioSurvey
            // 
            this.radioSurvey.AccessibleDescription = null;
            this.radioSurvey.AccessibleName = null;
            resources.ApplyResources(this.radioSurvey, "radioSurvey");
            this.radioSurvey.BackgroundImage = null;
            this.radioSurvey.Font = null;
            this.radioSurvey.Name = "radioSurvey";
            this.radioSurvey.UseVisualStyleBackColor = true;
            this.radioSurvey.CheckedChanged += new System.EventHandler(this.radioSurvey_CheckedChanged);
            // 
            // radioPermanent
            // 
            this.radioPermanent.AccessibleDescription = null;
            this.radioPermanent.AccessibleName = null;
            resources.ApplyResources(this.radioPermanent, "radioPermanent");
            this.radioPermanent.BackgroundImage = null;
            this.radioPermanent.Checked = true;
            this.radioPermanent.Font = null;
            this.radioPermanent.Name = "radioPermanent";
            this.radioPermanent.TabStop = true;
            this.radioPermanent.UseVisualStyleBackColor = true;
            this.radioPermanent.CheckedChanged += new System.EventHandler(this.radioPermanent_CheckedChanged);
            // 
            // pnlSetupType
            // 
            this.pnlSetupType.AccessibleDescription = null;
            this.pnlSetupType.AccessibleName = null;
            resources.ApplyResources(this.pnlSetupType, "pnlSetupType");
            this.pnlSetupType.BackgroundImage = null;
            this.pnlSetupType.Controls.Add(this.radioProfiling);
            this.pnlSetupType.Controls.Add(this.radioPermanent);
            this.pnlSetupType.Controls.Add(this.radioSurvey);
            this.pnlSetupType.Font = null;
            this.pnlSetupType.Name = "pnlSetupType";
            // 
            // SetupType
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.pnlSetupType);
            this.Font = null;
            this.Name = "SetupType";
            this.pnlSetupType.ResumeLayout(false);
            this.pnlSetupType.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Nested types
        /// <summary>
        /// Values are implicit: FlowProfiling 0, SurveyMode 1, Permanent 2.
        /// </summary>
        public enum SetupTypes
        {
            FlowProfiling, 
            SurveyMode,
            Permanent
        };

        public delegate void TypeChangedHandler(SetupType.SetupTypes type);

        #endregion
    }
}

/*
 * A WinForms control that shows a logger's insertion and profiling factors and lets the user
 * either accept automatic values or type them in. Update binds it to a logger: it moves the
 * pipe-diameter and sensor-insertion handlers from the logger held so far to the new one, then
 * loads the checkbox and both factors. Those events and the checkbox all lead to UpdateValues,
 * which enables the boxes only in manual mode and, in automatic mode, reloads the factors. Text
 * that parses as a double is written straight back to the properties, and CheckLimits and
 * ClearLimits manage the limit error icons on both boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PrimeWorks.CommonLib;
using Valmebex.Logger.PrimeProbe2;

namespace Valmebex.Logger.PrimeProbe2.UI
{
	/// <summary>
	/// Panel for editing the insertion and profiling factors of a PrimeProbe2 logger.
	/// </summary>
	public class ProfileFactors : UserControl, AdvInterface
	{
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblAutomatic;
		private System.Windows.Forms.CheckBox chkAutomatic;
		private System.Windows.Forms.Label lblInsertion;
		private System.Windows.Forms.Label lblProfiling;
		private System.Windows.Forms.ErrorProvider infoProvider;
		private System.Windows.Forms.TextBox txtProfilingFactor;
		private System.Windows.Forms.TextBox txtInsertionFactor;
		private System.Windows.Forms.ErrorProvider errMeasure;

		/// <summary>
		/// Static, so every instance shares one manager over the Language resources; it supplies
		/// the localized Text set in the constructor.
		/// </summary>
		private static System.Resources.ResourceManager resources = 
			new System.Resources.ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", System.Reflection.Assembly.GetExecutingAssembly());

		private PrimeProbe2Logger m_PP2Logger;
		private int PipeDiameter;

		public ProfileFactors(PrimeProbe2Logger a_PP2Logger)
		{
			// The field must be set before Update runs, because Update first unsubscribes from the
			// held logger; here that is the same logger, so nothing is removed and exactly one
			// pair of handlers is added.
			m_PP2Logger = a_PP2Logger;
			InitializeComponent();
			Text = resources.GetString("srProfileFactors");
            Update(a_PP2Logger);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Removing the handlers stops the logger's properties from calling UpdateValues on
				// a disposed control.
				m_PP2Logger.Properties.PipeDiameterChanged -= new PP2Properties.PipeChangedHandler(Properties_PipeDiameterChanged);
				m_PP2Logger.Properties.SensorInsertionChanged -= new PP2Properties.SensorInsertionChangedHandler(Properties_SensorInsertionChanged);
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager componentResources = new System.ComponentModel.ComponentResourceManager(typeof(ProfileFactors));
			this.lblAutomatic = new System.Windows.Forms.Label();
			this.chkAutomatic = new System.Windows.Forms.CheckBox();
			this.lblInsertion = new System.Windows.Forms.Label();
			this.lblProfiling = new System.Windows.Forms.Label();
			this.infoProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.txtInsertionFactor = new System.Windows.Forms.TextBox();
			this.txtProfilingFactor = new System.Windows.Forms.TextBox();
			this.errMeasure = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.infoProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errMeasure)).BeginInit();
			this.SuspendLayout();
			// 
			// lblAutomatic
			// 
			this.lblAutomatic.AccessibleDescription = null;
			this.lblAutomatic.AccessibleName = null;
			componentResources.ApplyResources(this.lblAutomatic, "lblAutomatic");
			this.infoProvider.SetError(this.lblAutomatic, componentResources.GetString("lblAutomatic.Error"));
			this.errMeasure.SetError(this.lblAutomatic, componentResources.GetString("lblAutomatic.Error1"));
			this.lblAutomatic.Font = null;
			this.infoProvider.SetIconAlignment(this.lblAutomatic, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("lblAutomatic.IconAlignment"))));
			this.errMeasure.SetIconAlignment(this.lblAutomatic, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("lblAutomatic.IconAlignment1"))));
			this.errMeasure.SetIconPadding(this.lblAutomatic, ((int)(componentResources.GetObject("lblAutomatic.IconPadding"))));
			this.infoProvider.SetIconPadding(this.lblAutomatic, ((int)(componentResources.GetObject("lblAutomatic.IconPadding1"))));
			this.lblAutomatic.Name = "lblAutomatic";
			// 
			// chkAutomatic
			// 
			this.chkAutomatic.AccessibleDescription = null;
			this.chkAutomatic.AccessibleName = null;
			componentResources.ApplyResources(this.chkAutomatic, "chkAutomatic");
			this.chkAutomatic.BackgroundImage = null;
			this.chkAutomatic.Checked = true;
			this.chkAutomatic.CheckState = System.Windows.Forms.CheckState.Checked;
			this.infoProvider.SetError(this.chkAutomatic, componentResources.GetString("chkAutomatic.Error"));
			this.errMeasure.SetError(this.chkAutomatic, componentResources.GetString("chkAutomatic.Error1"));
			this.chkAutomatic.Font = null;
			this.errMeasure.SetIconAlignment(this.chkAutomatic, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("chkAutomatic.IconAlignment"))));
			this.infoProvider.SetIconAlignment(this.chkAutomatic, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("chkAutomatic.IconAlignment1"))));
			this.infoProvider.SetIconPadding(this.chkAutomatic, ((int)(componentResources.GetObject("chkAutomatic.IconPadding"))));
			this.errMeasure.SetIconPadding(this.chkAutomatic, ((int)(componentResources.GetObject("chkAutomatic.IconPadding1"))));
			this.chkAutomatic.Name = "chkAutomatic";
			this.chkAutomatic.CheckedChanged += new System.EventHandler(this.chkAutomatic_CheckedChanged);
			// 
			// lblInsertion
			// 
			this.lblInsertion.AccessibleDescription = null;
			this.lblInsertion.AccessibleName = null;
			componentResources.ApplyResources(this.lblInsertion, "lblInsertion");
			this.infoProvider.SetError(this.lblInsertion, componentResources.GetString("lblInsertion.Error"));
			this.errMeasure.SetError(this.lblInsertion, componentResources.GetString("lblInsertion.Error1"));
			this.lblInsertion.Font = null;
			this.infoProvider.SetIconAlignment(this.lblInsertion, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("lblInsertion.IconAlignment"))));
			this.errMeasure.SetIconAlignment(this.lblInsertion, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("lblInsertion.IconAlignment1"))));
			this.errMeasure.SetIconPadding(this.lblInsertion, ((int)(componentResources.GetObject("lblInsertion.IconPadding"))));
			this.infoProvider.SetIconPadding(this.lblInsertion, ((int)(componentResources.GetObject("lblInsertion.IconPadding1"))));
			this.lblInsertion.Name = "lblInsertion";
			// 
			// lblProfiling
			// 
			this.lblProfiling.AccessibleDescription = null;
			this.lblProfiling.AccessibleName = null;
			componentResources.ApplyResources(this.lblProfiling, "lblProfiling");
			this.infoProvider.SetError(this.lblProfiling, componentResources.GetString("lblProfiling.Error"));
			this.errMeasure.SetError(this.lblProfiling, componentResources.GetString("lblProfiling.Error1"));
			this.lblProfiling.Font = null;
			this.infoProvider.SetIconAlignment(this.lblProfiling, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("lblProfiling.IconAlignment"))));
			this.errMeasure.SetIconAlignment(this.lblProfiling, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("lblProfiling.IconAlignment1"))));
			this.errMeasure.SetIconPadding(this.lblProfiling, ((int)(componentResources.GetObject("lblProfiling.IconPadding"))));
			this.infoProvider.SetIconPadding(this.lblProfiling, ((int)(componentResources.GetObject("lblProfiling.IconPadding1"))));
			this.lblProfiling.Name = "lblProfiling";
			// 
			// infoProvider
			// 
			this.infoProvider.ContainerControl = this;
			componentResources.ApplyResources(this.infoProvider, "infoProvider");
			// 
			// txtInsertionFactor
			// 
			this.txtInsertionFactor.AccessibleDescription = null;
			this.txtInsertionFactor.AccessibleName = null;
			componentResources.ApplyResources(this.txtInsertionFactor, "txtInsertionFactor");
			this.txtInsertionFactor.BackgroundImage = null;
			this.infoProvider.SetError(this.txtInsertionFactor, componentResources.GetString("txtInsertionFactor.Error"));
			this.errMeasure.SetError(this.txtInsertionFactor, componentResources.GetString("txtInsertionFactor.Error1"));
			this.txtInsertionFactor.Font = null;
			this.infoProvider.SetIconAlignment(this.txtInsertionFactor, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("txtInsertionFactor.IconAlignment"))));
			this.errMeasure.SetIconAlignment(this.txtInsertionFactor, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("txtInsertionFactor.IconAlignment1"))));
			this.errMeasure.SetIconPadding(this.txtInsertionFactor, ((int)(componentResources.GetObject("txtInsertionFactor.IconPadding"))));
			this.infoProvider.SetIconPadding(this.txtInsertionFactor, ((int)(componentResources.GetObject("txtInsertionFactor.IconPadding1"))));
			this.txtInsertionFactor.Name = "txtInsertionFactor";
			this.txtInsertionFactor.TextChanged += new System.EventHandler(this.txtInsertionFactor_TextChanged);
			this.txtInsertionFactor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtInsertionFactor_KeyPress);
			// 
			// txtProfilingFactor
			// 
			this.txtProfilingFactor.AccessibleDescription = null;
			this.txtProfilingFactor.AccessibleName = null;
			componentResources.ApplyResources(this.txtProfilingFactor, "txtProfilingFactor");
			this.txtProfilingFactor.BackgroundImage = null;
			this.infoProvider.SetError(this.txtProfilingFactor, componentResources.GetString("txtProfilingFactor.Error"));
			this.errMeasure.SetError(this.txtProfilingFactor, componentResources.GetString("txtProfilingFactor.Error1"));
			this.txtProfilingFactor.Font = null;
			this.infoProvider.SetIconAlignment(this.txtProfilingFactor, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("txtProfilingFactor.IconAlignment"))));
			this.errMeasure.SetIconAlignment(this.txtProfilingFactor, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("txtProfilingFactor.IconAlignment1"))));
			this.errMeasure.SetIconPadding(this.txtProfilingFactor, ((int)(componentResources.GetObject("txtProfilingFactor.IconPadding"))));
			this.infoProvider.SetIconPadding(this.txtProfilingFactor, ((int)(componentResources.GetObject("txtProfilingFactor.IconPadding1"))));
			this.txtProfilingFactor.Name = "txtProfilingFactor";
			this.txtProfilingFactor.TextChanged += new System.EventHandler(this.txtProfilingFactor_TextChanged);
			this.txtProfilingFactor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtProfilingFactor_KeyPress);
			// 
			// errMeasure
			// 
			this.errMeasure.ContainerControl = this;
			componentResources.ApplyResources(this.errMeasure, "errMeasure");
			// 
			// ProfileFactors
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			componentResources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.Controls.Add(this.txtProfilingFactor);
			this.Controls.Add(this.txtInsertionFactor);
			this.Controls.Add(this.lblAutomatic);
			this.Controls.Add(this.chkAutomatic);
			this.Controls.Add(this.lblProfiling);
			this.Controls.Add(this.lblInsertion);
			this.infoProvider.SetError(this, componentResources.GetString("$this.Error"));
			this.errMeasure.SetError(this, componentResources.GetString("$this.Error1"));
			this.Font = null;
			this.infoProvider.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("$this.IconAlignment"))));
			this.errMeasure.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(componentResources.GetObject("$this.IconAlignment1"))));
			this.infoProvider.SetIconPadding(this, ((int)(componentResources.GetObject("$this.IconPadding"))));
			this.errMeasure.SetIconPadding(this, ((int)(componentResources.GetObject("$this.IconPadding1"))));
			this.Name = "ProfileFactors";
			((System.ComponentModel.ISupportInitialize)(this.infoProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errMeasure)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Update
		private delegate void SetUI(PrimeProbe2Logger a_PP2Logger);

		public void Update(PrimeProbe2Logger a_PP2Logger)
		{
			// Calls from another thread are queued onto the UI thread with BeginInvoke and return
			// at once, so the control is updated later, not before this call returns.
			if (InvokeRequired)
			{
				SetUI SetUIDelegate = new SetUI(Update);
				BeginInvoke(SetUIDelegate, new object[] 
				{ 
					a_PP2Logger
				});
				return;
			}

			// The handlers are taken off the logger held so far, so each Update leaves one pair.
			m_PP2Logger.Properties.PipeDiameterChanged -= 
				new PP2Properties.PipeChangedHandler(Properties_PipeDiameterChanged);
			m_PP2Logger.Properties.SensorInsertionChanged -= 
				new PP2Properties.SensorInsertionChangedHandler(Properties_SensorInsertionChanged);
			m_PP2Logger = a_PP2Logger;

			m_PP2Logger.Properties.PipeDiameterChanged += 
				new PP2Properties.PipeChangedHandler(Properties_PipeDiameterChanged);
			m_PP2Logger.Properties.SensorInsertionChanged += 
				new PP2Properties.SensorInsertionChangedHandler(Properties_SensorInsertionChanged);
			// If the value differs, this raises CheckedChanged, which writes AutomaticFactors back
			// and calls UpdateValues.
			chkAutomatic.Checked = m_PP2Logger.Properties.AutomaticFactors;

			PipeDiameter = m_PP2Logger.Properties.PipeDiameter;
			// Changed text raises TextChanged, which parses it and stores it again, so a factor of
			// 1.23456 is stored back as 1.2346.
			txtInsertionFactor.Text = m_PP2Logger.Properties.InsertionFactor.ToString("F4");
			txtProfilingFactor.Text = m_PP2Logger.Properties.ProfileFactor.ToString("F4");
		}

		private void Properties_SensorInsertionChanged(SensorInsertion sensorinsertion)
		{
			UpdateValues();
		}

		private void Properties_PipeDiameterChanged(int newDiameter)
		{
			UpdateValues();
		}

		#endregion

		#region textbox event handlers
		private void txtInsertionFactor_KeyPress(object sender, KeyPressEventArgs e)
		{
			// A true result marks the key as handled, so the character is not entered.
			e.Handled = PWKeyPress.Validate(txtInsertionFactor, e.KeyChar);
		}

		private void txtInsertionFactor_TextChanged(object sender, EventArgs e)
		{
            double value = 0.0;
            // A failed parse, as for an empty box, leaves the stored factor unchanged.
            if (double.TryParse(txtInsertionFactor.Text, out value))
            {
                m_PP2Logger.Properties.InsertionFactor = value;
            }
		}

		private void txtProfilingFactor_TextChanged(object sender, EventArgs e)
		{
            double value = 0.0;
            if (double.TryParse(txtProfilingFactor.Text, out value))
            {
                m_PP2Logger.Properties.ProfileFactor = value;
            }
		}

		private void txtProfilingFactor_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = PWKeyPress.Validate(txtProfilingFactor, e.KeyChar);
		}

		private void chkAutomatic_CheckedChanged(object sender, EventArgs e)
		{
			if (chkAutomatic.Checked)
			{
				m_PP2Logger.Properties.PipeDiameter = m_PP2Logger.Properties.PipeDiameter;
			}

			m_PP2Logger.Properties.AutomaticFactors = chkAutomatic.Checked;
			UpdateValues();
		}
		#endregion

		#region ProfilingParameters Members
		private delegate void UpdateValuesCallback();
		private void UpdateValues()
		{
			if (InvokeRequired)
			{
				UpdateValuesCallback updateValuesCB = new UpdateValuesCallback(UpdateValues);
				BeginInvoke(updateValuesCB);
				return;
			}

			// Both boxes are editable only while automatic mode is off.
			txtProfilingFactor.Enabled = !chkAutomatic.Checked;
			txtInsertionFactor.Enabled = !chkAutomatic.Checked;

			if (chkAutomatic.Checked)
			{
				// Setting the text raises TextChanged even on disabled boxes, so the F4-rounded
				// value is written back to the properties.
				txtInsertionFactor.Text = m_PP2Logger.Properties.InsertionFactor.ToString("F4");
				txtProfilingFactor.Text = m_PP2Logger.Properties.ProfileFactor.ToString("F4");
			}
		}

		public void ClearResets() { }

        #region AdvInterface
        public bool ShowInfo(List<ChangeInfo> changeList)
        {
            // Always reports success without showing anything.
            return true;
        }

        public void ClearInfo()
        {
            // Clears only the info icon on the checkbox.
            infoProvider.SetError(chkAutomatic, "");
        }

        public bool CheckLimits()
        {
            bool result = true;
            // On older loggers no check is made and the result stays true.
            if (m_PP2Logger.IsVersion3_10orGreater())
            {
                // The returned string becomes the box's error text; result is passed by ref to
                // both calls, so either check can change it.
                errMeasure.SetError(txtProfilingFactor, m_PP2Logger.Properties.limitProfilingFactor.CheckLimit(txtProfilingFactor.Text, ref result));
                errMeasure.SetError(txtInsertionFactor, m_PP2Logger.Properties.limitProfilingFactor.CheckLimit(txtInsertionFactor.Text, ref result));
            }
            return result;
        }

        public void ClearLimits()
        {
            // Switching back to automatic raises CheckedChanged when the box was unchecked, which
            // also reloads both factors.
            chkAutomatic.Checked = true;
            errMeasure.SetError(txtProfilingFactor, "");
            errMeasure.SetError(txtInsertionFactor, "");
        }
        #endregion


		#endregion
	}
}

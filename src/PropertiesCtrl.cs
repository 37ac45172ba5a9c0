/*
 * Lets the user pick a serial port from 1 to 255, preset from the settings' port when it is at
 * least 1, and read back as a byte.
 */
using System;
using System.Windows.Forms;

namespace Valmebex.Logger.PrimeProbe2.UI
{
	public class PropertiesCtrl : UserControl
	{
		private Label lblPort;
		private NumericUpDown numPort;

		public PropertiesCtrl(UserProperties properties, Valmebex.Logger.SerialSettings settings)
		{
			InitializeComponent();
			if(settings.Port >= 1)
			{
				numPort.Value = settings.Port;
			}
		}

		public byte GetPort()
		{
			return (byte)numPort.Value;
		}

		private void InitializeComponent()
		{
			this.lblPort = new System.Windows.Forms.Label();
			this.numPort = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.numPort)).BeginInit();
			this.SuspendLayout();
			// 
			// lblPort
			// 
			this.lblPort.Location = new System.Drawing.Point(12, 15);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(100, 20);
			this.lblPort.Text = "Serial port";
			// 
			// numPort
			// 
			this.numPort.Location = new System.Drawing.Point(120, 13);
			this.numPort.Maximum = 255;
			this.numPort.Minimum = 1;
			this.numPort.Name = "numPort";
			this.numPort.Size = new System.Drawing.Size(60, 20);
			this.numPort.Value = 1;
			// 
			// PropertiesCtrl
			// 
			this.Controls.Add(this.lblPort);
			this.Controls.Add(this.numPort);
			this.Name = "PropertiesCtrl";
			this.Size = new System.Drawing.Size(300, 100);
			((System.ComponentModel.ISupportInitialize)(this.numPort)).EndInit();
			this.ResumeLayout(false);
		}
	}
}

/*
 * A dialog that reads a logger's settings into a tree of option pages and writes the edited
 * settings back to it. Each button builds a background thread for Readback or Program, passes it
 * to a modal progress form, and the logger's UpdateProgress events drive that form. All pages
 * share one logger object: Readback refreshes them through AdvInterface.Update. After Program, a
 * clone taken before writing is compared with the re-read settings, and the differences go to each
 * page's ShowInfo. A factors page joins or leaves the tree according to the version found on
 * readback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

using PrimeWorks.CommonLib;
using PrimeWorks.PlugIn;
using Valmebex.CommonStuff;
using Progress = Valmebex.CommonStuff.ProgressForm;

namespace Valmebex.Logger.PrimeProbe2.UI
{
	public class ProgramAdv : Form, IPlugInForm
	{
		public ProgramAdv(IPlugBI a_Source, PrimeProbe2Logger a_PP2Logger)
		{
			InitializeComponent();
			m_SourcePlugIn = a_Source;
			m_PP2Logger = a_PP2Logger;
			// Dispose removes this handler, so the shared logger stops calling into the form once
			// it is gone.
			m_PP2Logger.UpdateProgress += m_PP2Logger_UpdateProgress;
			PopulateControl();
		}
        
		UIUpdater UI = new UIUpdater();

		#region PlugIn Members
		private PrimeWorksHeader primeWorksHeader1;
		PropertiesControl m_objPropertiesControl;

		IPlugBI m_SourcePlugIn;
		PrimeProbe2Logger m_PP2Logger;
		/// <summary>
		/// Serial number from the last good readback; Program passes it to ProgramAll, so it stays
		/// empty until a readback succeeds.
		/// </summary>
		string strCurrentSerialNumber = string.Empty;
		/// <summary>
		/// Filled by Program, then read by btnProgram_Click after the progress dialog has closed.
		/// </summary>
		List<ChangeInfo> listChanges = new List<ChangeInfo>();
		// True while Program re-reads the probe; that Readback leaves the dialog to Program.
		bool blnProgramReadback = false;
		#endregion PlugIn Members

		private PrimeWorksHeader primeWorksHeader2;
		private PictureBox pictureBox1;
		private PictureBox pictureBox2;
		private Button btnProgram;
		private Button btnReadback;

		/// <summary>
		/// The current worker thread; cleared when its operation or its dialog ends.
		/// </summary>
		Thread objThread;

		Progress m_frmProgress;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Built with the other pages, but placed in the tree only when Readback finds
		/// IsVersion3_10orGreater true.
		/// </summary>
		private ProfileFactors factorspage;
		private Button btnBatteries;
		/// <summary>
		/// Pages in tree order; every entry must implement AdvInterface, because Readback and the
		/// button handlers cast to it.
		/// </summary>
		List<UserControl> usercontrols = new List<UserControl>();
		ContextMenuStrip mnuBatteries;
		TreeNode trnPrimeProbe2;
		
		private static ResourceManager resourceManager = new ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", System.Reflection.Assembly.GetExecutingAssembly());

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				m_PP2Logger.UpdateProgress -= m_PP2Logger_UpdateProgress;
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgramAdv));
            this.primeWorksHeader1 = new PrimeWorks.CommonLib.PrimeWorksHeader();
            this.m_objPropertiesControl = new PrimeWorks.CommonLib.PropertiesControl();
            this.primeWorksHeader2 = new PrimeWorks.CommonLib.PrimeWorksHeader();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.btnProgram = new System.Windows.Forms.Button();
            this.btnReadback = new System.Windows.Forms.Button();
            this.btnBatteries = new System.Windows.Forms.Button();
            this.mnuBatteries = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            //
            // primeWorksHeader1
            //
            this.primeWorksHeader1.AccessibleDescription = null;
            this.primeWorksHeader1.AccessibleName = null;
            resources.ApplyResources(this.primeWorksHeader1, "primeWorksHeader1");
            this.primeWorksHeader1.BackgroundImage = null;
            this.primeWorksHeader1.Font = null;
            this.primeWorksHeader1.LabelText = "Program";
            this.primeWorksHeader1.Name = "primeWorksHeader1";
            this.primeWorksHeader1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // m_objPropertiesControl
            //
            this.m_objPropertiesControl.AccessibleDescription = null;
            this.m_objPropertiesControl.AccessibleName = null;
            resources.ApplyResources(this.m_objPropertiesControl, "m_objPropertiesControl");
            this.m_objPropertiesControl.BackgroundImage = null;
            this.m_objPropertiesControl.DockFillPages = false;
            this.m_objPropertiesControl.Font = null;
            this.m_objPropertiesControl.Name = "m_objPropertiesControl";
            this.m_objPropertiesControl.SelectedPage = null;
            this.m_objPropertiesControl.TreeWidth = 160;
            //
            // primeWorksHeader2
            //
            this.primeWorksHeader2.AccessibleDescription = null;
            this.primeWorksHeader2.AccessibleName = null;
            resources.ApplyResources(this.primeWorksHeader2, "primeWorksHeader2");
            this.primeWorksHeader2.BackgroundImage = null;
            this.primeWorksHeader2.Font = null;
            this.primeWorksHeader2.LabelText = "";
            this.primeWorksHeader2.Name = "primeWorksHeader2";
            this.primeWorksHeader2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // pictureBox1
            //
            this.pictureBox1.AccessibleDescription = null;
            this.pictureBox1.AccessibleName = null;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Font = null;
            this.pictureBox1.ImageLocation = null;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            //
            // pictureBox2
            //
            this.pictureBox2.AccessibleDescription = null;
            this.pictureBox2.AccessibleName = null;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(114)))), ((int)(((byte)(178)))));
            this.pictureBox2.BackgroundImage = null;
            this.pictureBox2.Font = null;
            this.pictureBox2.ImageLocation = null;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            //
            // btnProgram
            //
            this.btnProgram.AccessibleDescription = null;
            this.btnProgram.AccessibleName = null;
            resources.ApplyResources(this.btnProgram, "btnProgram");
            this.btnProgram.BackgroundImage = null;
            this.btnProgram.Font = null;
            this.btnProgram.Name = "btnProgram";
            this.btnProgram.Click += new System.EventHandler(this.btnProgram_Click);
            //
            // btnReadback
            //
            this.btnReadback.AccessibleDescription = null;
            this.btnReadback.AccessibleName = null;
            resources.ApplyResources(this.btnReadback, "btnReadback");
            this.btnReadback.BackgroundImage = null;
            this.btnReadback.Font = null;
            this.btnReadback.Name = "btnReadback";
            this.btnReadback.Click += new System.EventHandler(this.btnReadback_Click);
            //
            // btnBatteries
            //
            this.btnBatteries.AccessibleDescription = null;
            this.btnBatteries.AccessibleName = null;
            resources.ApplyResources(this.btnBatteries, "btnBatteries");
            this.btnBatteries.BackgroundImage = null;
            this.btnBatteries.Font = null;
            this.btnBatteries.Name = "btnBatteries";
            this.btnBatteries.UseVisualStyleBackColor = true;
            this.btnBatteries.Click += new System.EventHandler(this.btnBatteries_Click);
            //
            // mnuBatteries
            //
            this.mnuBatteries.AccessibleDescription = null;
            this.mnuBatteries.AccessibleName = null;
            resources.ApplyResources(this.mnuBatteries, "mnuBatteries");
            this.mnuBatteries.BackgroundImage = null;
            this.mnuBatteries.Font = null;
            this.mnuBatteries.Name = "mnuBatteries";
            this.mnuBatteries.ShowImageMargin = false;
            //
            // ProgramAdv
            //
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.btnProgram);
            this.Controls.Add(this.btnBatteries);
            this.Controls.Add(this.btnReadback);
            this.Controls.Add(this.primeWorksHeader1);
            this.Controls.Add(this.m_objPropertiesControl);
            this.Controls.Add(this.primeWorksHeader2);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Font = null;
            this.Name = "ProgramAdv";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}			
		#region IPlugInForm Members

		public IPlugBI SourcePlugIn
		{
		  get
		  {
		    return m_SourcePlugIn;
		  }
		}
		
		public bool CloseAfterCreate
		{
		  get
		  {
		    return false;
		  }
		}

		/// <summary>
		/// This form adds no status bar panels, toolbars or property pages to the host.
		/// </summary>
		public PWStatusBarPanel[] StatusBarPanels
		{
		  get
		  {
		    return null;
		  }
		}
		
		public PWToolBar[] ToolBars
		{
		  get
		  {
		    return null;
		  }
		}

		public PWTabPage[] PropertyPages
		{
		  get
		  {
		    return null;
		  }

		}

		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{

		}
		
		#endregion IPlugInForm Members
		
		/// <summary>
		/// Both builders store the thread in objThread and return it unstarted; IsBackground lets
		/// the process exit while the thread still runs.
		/// </summary>
		Thread ReadBackThread()
		{
			objThread = new Thread(Readback);
			objThread.IsBackground = true;
			objThread.Name = "Readback PrimeProbe 2 Advanced";
			return objThread;
		}
		
		Thread ProgramThread()
		{
			objThread = new Thread(Program);
			objThread.IsBackground = true;
			objThread.Name = "Program PrimeProbe 2 Advanced";
			return objThread;
		}
		
		/// <summary>
		/// The Closing handler is attached before the dialog shows, so every close, including
		/// CloseProgress, clears objThread.
		/// </summary>
		private void SetupProgressForm(string a_strTitle, Thread thread)
		{
			m_frmProgress = new Progress(thread);
			m_frmProgress.Text = a_strTitle;
			
			m_frmProgress.Closing += new System.ComponentModel.CancelEventHandler(m_frmProgress_Closing);
		}
		
		/// <summary>
		/// Five pages go into the tree at once and the first is selected.
		/// </summary>
		private void PopulateControl()
		{
			usercontrols.Add(new Sensor(m_PP2Logger));
			usercontrols.Add(new Scales(m_PP2Logger));
			usercontrols.Add(new Measure(m_PP2Logger));
			usercontrols.Add(new OutputsCtrl(m_PP2Logger));
			usercontrols.Add(new Display(m_PP2Logger));
			factorspage = new ProfileFactors(m_PP2Logger);

			trnPrimeProbe2 = m_objPropertiesControl.AddCategory(resourceManager.GetString("srAdvOptions"));
			
			foreach (UserControl usercontrol in usercontrols) 
			{
				m_objPropertiesControl.AddPage(trnPrimeProbe2, usercontrol);
			}
			
			m_objPropertiesControl.SelectedPage = usercontrols[0];
		}

		private delegate void CloseProgressForm();
		private void CloseProgress()
		{
			// Close must run on the UI thread; Invoke waits until the dialog has closed.
			if (m_frmProgress.InvokeRequired)
			{
				CloseProgressForm objDelegate = new CloseProgressForm(CloseProgress);
				Invoke(objDelegate);
				return;
			}
			
			m_frmProgress.Close();
		}
		
		private delegate void SetEnabled(bool blnEnabled);
		private void SetProgramButton(bool blnEnabled)
		{
			if (btnProgram.InvokeRequired)
			{
				SetEnabled objDelegate = new SetEnabled(SetProgramButton);
				BeginInvoke(objDelegate, blnEnabled);
				return;
			}
			
			btnProgram.Enabled = blnEnabled;
		}
		
		/// <summary>
		/// This runs on a worker thread and is also called from Program after writing. Its finally
		/// block closes the progress dialog and reports logger errors, except in Program's re-read,
		/// where Program does both once the change list is complete.
		/// </summary>
		private void Readback()
		{
			try
			{
				SensorModel sensorModel = SensorModel.PrimeProbe2;
				PrimeProbe2Logger.ReadBackResult readbackresult = m_PP2Logger.ReadAll(this, sensorModel, false);
				// With a numeric version, F2 shows two decimals, so 3.1 appears as 3.10.
				this.UI.SetText(this, String.Format("{0} - {1} {2:F2}", resourceManager.GetString("srPrimeProbe2"), m_PP2Logger.Version.LoggerType, m_PP2Logger.Version.Version));
				if(readbackresult == PrimeProbe2Logger.ReadBackResult.ReadbackOk)
				{
						if(m_PP2Logger.IsVersion3_10orGreater())
						{
							// The Contains checks stop repeated readbacks from adding or removing
							// the page twice; the list changes at once, while the tree change is
							// posted to the UI thread.
							if(!usercontrols.Contains(factorspage))
							{
								usercontrols.Add(factorspage);
								AddFactorsPage();
							}
						}
						else
						{
							if(usercontrols.Contains(factorspage))
							{
								usercontrols.Remove(factorspage);
								RemoveFactorsPage();
							}
						}
						
						// Stored only after a good readback, so Program writes to the serial
						// number that was last read.
						strCurrentSerialNumber = m_PP2Logger.SerialNumber;

						//Update all usercontrols
						foreach(UserControl usercontrol in usercontrols)
							((AdvInterface)(usercontrol)).Update(m_PP2Logger);
						
						// A good readback is what enables the Program button.
						SetProgramButton(true);
				}
				
				// Battery levels are shown for any result ReadAll returns.
				UpdateBattery(m_PP2Logger.Properties.Batteries);
				
				if(readbackresult == PrimeProbe2Logger.ReadBackResult.WrongSensorFound)
				{
					// A wrong sensor disables both Program and Readback.
					WrongSensorWarning();
				}			
			}
			catch(Exception ex)
			{
				// Logger exceptions become a message box, so the thread still reaches finally.
				this.UI.ShowMessageBox(this, ex.Message);
			}
			finally
			{
				if(!blnProgramReadback)
				{
					objThread = null;
					CloseProgress();
					ShowLoggerErrors();
				}
			}
		}
		
		delegate void WrongSensorWarningDelegate();
		void WrongSensorWarning()
		{
			if(this.InvokeRequired)
			{
				BeginInvoke((WrongSensorWarningDelegate)WrongSensorWarning);
				return;
			}
			
			MessageBox.Show(this, resourceManager.GetString("srWrongSensor"));
			btnProgram.Enabled = false;
			btnReadback.Enabled = false;
		}
		
		delegate void UpdateFactorsDelegate();
		void RemoveFactorsPage()
		{
			if (this.m_objPropertiesControl.InvokeRequired)
			{
				BeginInvoke((UpdateFactorsDelegate)RemoveFactorsPage);
				return;
			}
			
			this.m_objPropertiesControl.RemovePage(factorspage);
		}
		
		void AddFactorsPage()
		{
			if (this.m_objPropertiesControl.InvokeRequired)
			{
				BeginInvoke((UpdateFactorsDelegate)AddFactorsPage);
				return;
			}
			
			// Add the factors page here because we don't know the version until we've readback
			m_objPropertiesControl.AddPage(trnPrimeProbe2, factorspage);
		}
		
		private void Program()
		{
			// A new list on each run, so a failure before the comparison leaves it empty and stale
			// changes never reach the pages.
			listChanges = new List<ChangeInfo>();
			try
			{
				// The clone holds the values being written; after the re-read, EqualTo compares
				// them with what the logger reports, and its list is what the pages mark.
				PP2Properties savedproperties = (PP2Properties)m_PP2Logger.Properties.Clone();
				
				if(m_PP2Logger.ProgramAll(this, strCurrentSerialNumber))
				{
					// If ProgramAll returns false, no re-read runs and the change list stays
					// empty.
					blnProgramReadback = true;
					Readback(); //Immediate Readback of the Logger Setting                    
					blnProgramReadback = false;
					this.UI.ShowMessageBox(this, resourceManager.GetString("srProgramSuccess"));
					
                    listChanges = savedproperties.EqualTo(m_PP2Logger.Properties);
					
				}
			}
			catch(Exception ex)
			{
				this.UI.ShowMessageBox(this, ex.Message);
			}
			finally
			{
				// Changes are joined one per line into one message, shown before the dialog
				// closes.
				if (listChanges.Count > 0)
				{
					String strInfo = "";
					foreach (ChangeInfo info in listChanges)
						strInfo += info.Message + "\r\n";
					
					this.UI.ShowMessageBox(this, strInfo);
				}
				
				// Closing the dialog lets ShowDialog in btnProgram_Click return, so listChanges is
				// complete when the pages read it.
				CloseProgress();
				ShowLoggerErrors();
			}
            
		}

		delegate void UpdateBatteryEvent(List<int> batteries);
		private void UpdateBattery(List<int> batteries)
		{
			if (this.InvokeRequired)
			{
				UpdateBatteryEvent objDelegate = new UpdateBatteryEvent(UpdateBattery);
				
				BeginInvoke(objDelegate, batteries);
				return;
			}
			
			// The menu is rebuilt with one item per battery; D2 shows 7 as 07 % and 100 as 100 %,
			// and a ProgressBar Value outside 0 to 100 throws.
			this.mnuBatteries.Items.Clear();
			batteries.ForEach(delegate(int bat)
			                  {
								ProgressMenuItemContainer objBattery = new ProgressMenuItemContainer();
								(objBattery.Control as ProgressMenuItem).ProgressBar.Maximum = 100;
								(objBattery.Control as ProgressMenuItem).ProgressBar.Value = bat;
								(objBattery.Control as ProgressMenuItem).Text = String.Format("{0} %", bat.ToString("D2"));
								mnuBatteries.Items.Add(objBattery);
							});
			// The button shows only when at least one battery level was reported.
			btnBatteries.Visible = mnuBatteries.Items.Count > 0;
		}
		#region Event Handlers
		
		private void ShowLoggerErrors()
		{
			// All logger error messages go into one box, one per line.
			if(m_PP2Logger.ErrorMessages.Count > 0)
			{
				string strErrors = "";
				foreach (string errortext in m_PP2Logger.ErrorMessages)
					strErrors += errortext + "\r\n";           	
               	
				this.UI.ShowMessageBox(this, strErrors);
			}
		}
		
		void btnReadback_Click(object sender, EventArgs e)
		{	
			// Marks, limits and resets are cleared on every page before the read.
			foreach (AdvInterface usercontrol in usercontrols)
			{
				usercontrol.ClearLimits();
				usercontrol.ClearInfo();
				usercontrol.ClearResets();
			}
			
			SetupProgressForm(resourceManager.GetString ("srReadback"), ReadBackThread());
			m_frmProgress.ShowDialog(this);
		}
		
		void btnProgram_Click(object sender, EventArgs e)
		{
			bool bAllOk = true;
			
			//Checking Limits
			foreach (UserControl usercontrol in usercontrols)
			{
				// Stops at the first page whose limits fail, and then nothing is programmed.
				if (!((AdvInterface)(usercontrol)).CheckLimits())
				{
					bAllOk = false;
					break;
				}
			}
			
			if (bAllOk)
			{
				SetupProgressForm(resourceManager.GetString("srProgram"), ProgramThread());
				m_frmProgress.ShowDialog(this);
				
				// This loop runs only after ShowDialog returns, once Program has filled
				// listChanges.
				foreach (AdvInterface usercontrol in usercontrols)
				{
					// Each page that returns true becomes the selected page, so when several pages
					// do, the last one stays selected.
					if(usercontrol.ShowInfo(listChanges)) 
					{
						m_objPropertiesControl.SelectedPage = (UserControl)(usercontrol);
					}
					usercontrol.ClearResets();
				}
			}
			else
			{
				MessageBox.Show(resourceManager.GetString("srErrorOnPages"));
			}
		}
		
		void m_frmProgress_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			string strMessage = resourceManager.GetString("srOperationCancelled");
			
			// Closing the dialog, whether by CloseProgress or by the user, only drops the
			// reference; the thread is not stopped here.
			if(objThread != null)
			{
				objThread  = null;
			}
		}

		delegate void UpdateDelegate(object sender, ProgressUpdate e);
		
		private void SetTextDelegate(string a_strMessage)
		{
			m_frmProgress.HeaderText = a_strMessage;                     
		}
		
		private void SetFooterDelegate(string a_strMessage)
		{
			m_frmProgress.FooterText = a_strMessage;                       
		}
		
		private void SetValueDelegate(int a_intValue)
		{
			m_frmProgress.Value = a_intValue;                     
		}
		
		private void SetMaxValueDelegate(int a_intMaxValue)
		{
			m_frmProgress.Max = a_intMaxValue;
		}
		
		private void ClearDelegate()
		{
			m_frmProgress.Value = 0;
		}
		
		private void IncrementDelegate()
		{
			m_frmProgress.Value ++;
		}
		
		private void ProgressCloseDelegate()
		{
			m_frmProgress.Close();                       
		}
		
		/// <summary>
		/// Updates are marshalled to the progress form's thread. SetValue and SetMax expect e.Value
		/// to be an integer string, and Convert.ToInt32 throws on anything else. Updates from
		/// another form's run on the shared logger, while this form's dialog is closed, are dropped.
		/// </summary>
		void m_PP2Logger_UpdateProgress(object sender, ProgressUpdate e)
		{
			if (m_frmProgress != null && m_frmProgress.IsHandleCreated)
			{
				
				if(m_frmProgress.InvokeRequired)
				{
					UpdateDelegate objDelegate = new UpdateDelegate(m_PP2Logger_UpdateProgress);
					m_frmProgress.BeginInvoke(objDelegate, sender, e);
				}
				else
				{
					switch(e.Type)
					{
						case ProgressUpdate.UpdateType.Text:
						SetTextDelegate(e.Value);
						break;
						case ProgressUpdate.UpdateType.Footer:
						SetFooterDelegate(e.Value);                                                    
						break;
						case ProgressUpdate.UpdateType.Value:
						SetValueDelegate(Convert.ToInt32(e.Value));
						break;
						case ProgressUpdate.UpdateType.Max:
						SetMaxValueDelegate(Convert.ToInt32(e.Value));
						break;
						// Increment adds one to the bar and Clear sets it to zero; other types are
						// ignored.
						case ProgressUpdate.UpdateType.Increment:
						IncrementDelegate();
						break;
						case ProgressUpdate.UpdateType.Clear:
						ClearDelegate();
						break;
						default: break;
					}
				}
			}
		}
		#endregion Event Handlers	

		void btnBatteries_Click(object sender, EventArgs e)
		{
			// The battery menu opens at the current mouse position.
			mnuBatteries.Show(Control.MousePosition);
		}
	}
}

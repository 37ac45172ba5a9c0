/*
 * Plugs a PrimeProbe logger into the PrimeWorks host by building its menu items and its single
 * property page, keeping one shared PrimeProbe2Logger and opening its forms through the host. Each
 * menu click asks the host for a form by FormID and passes the shared logger. CreateForm builds
 * that form, disables the menu items for forms that must not be open alongside it, and hooks
 * Closing, which turns them back on. Init reads the serial port number from UserProperties and
 * ApplyProperties updates it. Sleep and Wake Up each connect, act and disconnect within one click.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using Valmebex.Utilities;

using PrimeWorks.PlugIn;
using PrimeWorks.CommonData;

namespace Valmebex.Logger.PrimeProbe2.UI
{
	public class PrimeProbe2Plugin : PrimeWorks.PlugIn.IPlugBI
	{
		/// <summary>
		/// Set only in Init; CreatePropertyPage and ApplyProperties both use it, so Init must run
		/// before the property page is built or applied.
		/// </summary>
		private UserProperties		m_Properties;
		/// <summary>
		/// These fields are replaced on every read of MenuItems; CreateForm and the Closing handler
		/// change Enabled on whichever set was built last.
		/// </summary>
		private PWMenuItem				m_mniProgramBasic;
		private PWMenuItem				m_mniProgramAdv;
		private PWMenuItem				m_mniProgramNew;
		private PWMenuItem				m_mniProgramUSB;
		private PWMenuItem				m_mniCurrentFlowUSB;
		private PWMenuItem				m_mniCurrentStatusUSB;
		private PWMenuItem				m_mniCurrentValues;
		private PWMenuItem				m_mniCurrentFlow;
		private PWMenuItem				m_mniCurrentTotals;
		private PWMenuItem				m_mniSleep;
		private PWMenuItem				m_mniWakeUp;
		private IHostBI			m_objHost;
		private Valmebex.CommonStuff.UIUpdater UI = new Valmebex.CommonStuff.UIUpdater();
		/// <summary>
		/// One logger is shared by every form, menu action and the property page, so a connection
		/// opened on one path is the same object another path disconnects.
		/// </summary>
		private PrimeProbe2Logger pp2Logger = new PrimeProbe2Logger(Valmebex.Logger.CommsType.Serial);
		/// <summary>
		/// The numeric values are the form IDs passed as int to the host's CreatePlugInForm and
		/// cast back in CreateForm.
		/// </summary>
		enum FormID
		{
			Advanced = 0,
			Basic = 1,
			CurrentFlow = 2,
			CurrentTotals = 3,
			Program = 4,
		}
		/// <summary>
		/// Records the type of the form most recently built by CreateForm; the Closing handler
		/// reads it to pick which menu items to re-enable.
		/// </summary>
		FormID eID = FormID.Basic;

		public PrimeProbe2Plugin()
		{
		}

		#region IPlugBI Members

		public PWMenuItem[] MenuItems
		{
			get
			{
				return CreateMenus();
			}
		}

		public void Init()
		{
			// bPort starts at 1 and goes by ref into UserProperties, so the logger gets whatever
			// port value the constructor leaves in it.
			byte bPort = 1;
			m_Properties = new PrimeProbe2.UI.UserProperties(ref bPort, PrimeProbe2Logger.LOGGER_NAME);
			pp2Logger.SerialPort.Settings.Port = bPort;
		}

		public PrimeWorks.PlugIn.PWStatusBarPanel[] StatusBarPanels
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Opening Program disables six items: both Program entries, both Current Flow entries,
		/// Current Totals and Current Status. Basic and Advanced each disable the other plus
		/// Current Values. The result is cast to Form to hook Closing, so each form class built
		/// here must derive from Form.
		/// </summary>
		public PrimeWorks.PlugIn.IPlugInForm CreateForm(int iPlugInFormID, object objData)
		{
			IPlugInForm pfrmPlugIn = null;
			eID = (FormID)iPlugInFormID;
			switch(eID)
			{
				case FormID.Advanced:
					m_mniProgramBasic.Enabled = false;
					m_mniCurrentValues.Enabled = false;
					pfrmPlugIn = new PrimeProbe2.UI.ProgramAdv(this, pp2Logger);
					break;
				case FormID.Basic:
					m_mniProgramAdv.Enabled = false;
					m_mniCurrentValues.Enabled = false;
					pfrmPlugIn = new PrimeProbe2.UI.ProgramBasic(pp2Logger, this);
					break;
				case FormID.CurrentFlow:
					m_mniProgramNew.Enabled = false;
					m_mniCurrentTotals.Enabled = false;
					m_mniProgramUSB.Enabled = false;
					m_mniCurrentStatusUSB.Enabled = false;
					pfrmPlugIn = new PrimeProbe2.UI.CurrentFlow(pp2Logger, this);
					break;
				case FormID.CurrentTotals:
					m_mniCurrentFlow.Enabled = false;
					m_mniCurrentFlowUSB.Enabled = false;
					m_mniProgramNew.Enabled = false;
					m_mniProgramUSB.Enabled = false;
					pfrmPlugIn = new PrimeProbe2.UI.CurrentTotals(pp2Logger, this);
					break;
				case FormID.Program:
					m_mniProgramNew.Enabled = false;
					m_mniProgramUSB.Enabled = false;
					m_mniCurrentFlow.Enabled = false;
					m_mniCurrentFlowUSB.Enabled = false;
					m_mniCurrentTotals.Enabled = false;
					m_mniCurrentStatusUSB.Enabled = false;
					pfrmPlugIn = new PrimeProbe2.UI.PrimeProbe2Program(pp2Logger, this);
					break;
			}
			((Form)pfrmPlugIn).Closing += new System.ComponentModel.CancelEventHandler(PrimeProbe2Plugin_Closing);
			return pfrmPlugIn;
		}

		/// <summary>
		/// Re-enables the same items CreateForm disabled for the form type held in eID, as set by
		/// the latest CreateForm call; closing a Program form also drops a USB connection if one is
		/// in use.
		/// </summary>
		private void PrimeProbe2Plugin_Closing(object sender, CancelEventArgs e)
		{
			switch(eID)
			{
				case FormID.Basic:
					m_mniProgramAdv.Enabled = true;
					m_mniCurrentValues.Enabled = true;
					break;
				case FormID.Advanced:
					m_mniProgramBasic.Enabled = true;
					m_mniCurrentValues.Enabled = true;
					break;
				case FormID.CurrentFlow:
					m_mniProgramNew.Enabled = true;
					m_mniProgramUSB.Enabled = true;
					m_mniCurrentTotals.Enabled = true;
					m_mniCurrentStatusUSB.Enabled = true;
					break;
				case FormID.CurrentTotals:
					m_mniCurrentFlow.Enabled = true;
					m_mniCurrentFlowUSB.Enabled = true;
					m_mniProgramUSB.Enabled = true;
					m_mniProgramNew.Enabled = true;
					break;
				case FormID.Program:
					m_mniProgramUSB.Enabled = true;
					m_mniProgramNew.Enabled = true;
					m_mniCurrentFlow.Enabled = true;
					m_mniCurrentFlowUSB.Enabled = true;
					m_mniCurrentTotals.Enabled = true;
					m_mniCurrentStatusUSB.Enabled = true;
					if(pp2Logger.isUsingUSBPort)
					{
						pp2Logger.DisconnectUSB();
					}
					break;
			}
		}


		public PrimeWorks.PlugIn.PWTabPage[] PropertyPages
		{
			get
			{
				return CreatePropertyPage();
			}
		}

		public PrimeWorks.PlugIn.PWToolBar[] ToolBars
		{
			get
			{
				return null;
			}
		}

		public bool Support(string Action)
		{
			return false;
		}

		public void Term()
		{
		}

		public PrimeWorks.PlugIn.IHostBI Host
		{
			get
			{
				return m_objHost; 
			}
			set
			{
				m_objHost = value; 
			}
		}

		public string PlugID
		{
			get
			{
				return PrimeProbe2Logger.LOGGER_NAME;
			}
		}

		public string Name
		{
			get
			{
				return PrimeProbe2Logger.LOGGER_NAME;
			}
		}

		/// <summary>
		/// The page control must be the PropertiesCtrl built by CreatePropertyPage. Save takes the
		/// port by ref, so the logger gets the value left after saving.
		/// </summary>
		public void ApplyProperties(object sender, PrimeWorks.PlugIn.PlugInPropertiesEventArgs e)
		{
			byte bPort = ((PrimeProbe2.UI.PropertiesCtrl)e.PWTabPageControl.PropertyPageControl).GetPort();
			m_Properties.Save(ref bPort);
			pp2Logger.SerialPort.Settings.Port = bPort;
		}

		public bool Exec(PrimeWorks.PlugIn.PlugCmd Cmd)
		{
			return false;
		}

		public string Version
		{
			get
			{
				return "1.0.0.0";
			}
		}

		public PrimeWorks.PlugIn.PWContextMenuItem[] ContextMenuItems(string a_strLoggerFamily, PrimeWorks.CommonData.PWObject objPWObject)
		{
			return null;
		}

		#endregion

		/// <summary>
		/// Creates new items and handlers on each call and overwrites the fields. The returned
		/// array holds nine items; Current Flow and Current Totals are not in it but are added as
		/// children of Current Values, which has no Click handler. The USB items use fixed English
		/// captions, not resource strings.
		/// </summary>
		private PWMenuItem[] CreateMenus()
		{
			// Current Values
			m_mniCurrentValues = new PWMenuItem(resources.GetString("srCurrentValues"), resources.GetString("srPrimeProbe2"), this);

			// Program - basic and advanced
			m_mniProgramBasic = new PWMenuItem(resources.GetString("srBasic") + "...", resources.GetString("srProgram"), this);
			m_mniProgramBasic.Click += new System.EventHandler(this.m_mniProgramBasic_Click);
			m_mniProgramAdv = new PWMenuItem(resources.GetString("srAdvanced") + "...", resources.GetString("srProgram"), this);
			m_mniProgramAdv.Click += new System.EventHandler(this.m_mniProgramAdv_Click);

			// Program
			m_mniProgramNew = new PWMenuItem(resources.GetString("srProgram") + "...", resources.GetString("srPrimeProbe2"), this);
			m_mniProgramNew.Click += new System.EventHandler(this.m_mniProgramNew_Click);

			// Program - USB
			m_mniProgramUSB = new PWMenuItem("Program",resources.GetString("srPrimeProbe3Plus"), this);
			m_mniProgramUSB.Click += new System.EventHandler(this.m_mniProgramUSB_Click);

			// Current Flow - USB
			m_mniCurrentFlowUSB = new PWMenuItem("Current Flow",resources.GetString("srPrimeProbe3Plus"), this);
			m_mniCurrentFlowUSB.Click += new System.EventHandler(this.m_mniCurrentFlowUSB_Click);

			// Current Status - USB
			m_mniCurrentStatusUSB = new PWMenuItem("Current Status",resources.GetString("srPrimeProbe3Plus"), this);
			m_mniCurrentStatusUSB.Click += new System.EventHandler(this.m_mniCurrentStatusUSB_Click);

			// Current Flow
			m_mniCurrentFlow = new PWMenuItem(resources.GetString("srCurrentFlow") + "...", resources.GetString("srCurrentValues"), this);
			m_mniCurrentFlow.Click += new System.EventHandler(this.m_mniCurrentFlow_Click);
			m_mniCurrentValues.MenuItems.Add(m_mniCurrentFlow);
			// Current Totals
			m_mniCurrentTotals = new PWMenuItem(resources.GetString("srCurrentTotals") + "...", resources.GetString("srCurrentValues"), this);
			m_mniCurrentTotals.Click += new System.EventHandler(this.m_mniCurrentTotals_Click);
			m_mniCurrentValues.MenuItems.Add(m_mniCurrentTotals);

			// Sleep
			m_mniSleep = new PWMenuItem(resources.GetString("srSleep"), resources.GetString("srPrimeProbe2"), this);
			m_mniSleep.Click += new System.EventHandler(this.m_mniSleep_Click);

			// Wake Up
			m_mniWakeUp = new PWMenuItem(resources.GetString("srWakeUp"), resources.GetString("srPrimeProbe2"), this);
			m_mniWakeUp.Click += new System.EventHandler(this.m_mniWakeUp_Click);
	
			return new PWMenuItem[]{m_mniProgramNew,m_mniProgramUSB, m_mniCurrentValues,m_mniSleep,m_mniWakeUp,m_mniCurrentFlowUSB, m_mniCurrentStatusUSB, m_mniProgramBasic, m_mniProgramAdv};
		}

		private void m_mniCurrentFlowUSB_Click(object sender, System.EventArgs e)
		{
			// The cast fails if the host returns another form type.
			var currentFlow = (PrimeProbe2.UI.CurrentFlow)m_objHost.CreatePlugInForm(this, (int)FormID.CurrentFlow, pp2Logger, PlugInFormFlags.None);
			currentFlow.IsPrimeProbe3 = true;
		}

		/// <summary>
		/// The Current Status item reuses the CurrentTotals form with IsPrimeProbe3 true, while
		/// m_mniCurrentTotals_Click opens the same form with it false.
		/// </summary>
		private void m_mniCurrentStatusUSB_Click(object sender, System.EventArgs e)
		{
			var currentTotals = (PrimeProbe2.UI.CurrentTotals)m_objHost.CreatePlugInForm(this, (int)FormID.CurrentTotals, pp2Logger, PlugInFormFlags.None);
			currentTotals.IsPrimeProbe3 = true;
		}

		/// <summary>
		/// No command is sent: a serial connection on the configured port is itself reported as the
		/// wake-up. If serial fails but USB connects, the probe is reported as unsupported. The
		/// finally block disconnects on every path, including after an exception, whose message is
		/// shown.
		/// </summary>
		private void m_mniWakeUp_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(pp2Logger.Connect(null, pp2Logger.SerialPort.Settings.Port))
				{
					UI.ShowMessageBox(m_objHost.MainForm, resources.GetString("srWakeUpSuccess"));
				}
				else if (pp2Logger.ConnectToUSBPort())
				{
					UI.ShowMessageBox(m_objHost.MainForm, resources.GetString("srNotSupportedonthisProbe"));
				}
				else
				{
					UI.ShowMessageBox(m_objHost.MainForm, resources.GetString("srFailedToConnect"));
				}
			}
			catch(Exception ex)
			{
				UI.ShowMessageBox(m_objHost.MainForm, ex.Message);
			}
			finally
			{
				pp2Logger.Disconnect();
			}
		}

		/// <summary>
		/// Uses the same connect order as Wake Up; on serial, the standby command goes out only
		/// when the probe reports version 3.10 or later, otherwise it is reported unsupported.
		/// </summary>
		private void m_mniSleep_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(pp2Logger.Connect(null, pp2Logger.SerialPort.Settings.Port))
				{
					if(pp2Logger.IsVersion3_10orGreater())
					{
						pp2Logger.SendCommand("STBYC=1\r\n", "Sending Sleep command");
						UI.ShowMessageBox(m_objHost.MainForm, resources.GetString("srSleepSuccess"));
					}
					else
					{
						UI.ShowMessageBox(m_objHost.MainForm, resources.GetString("srNotSupportedonthisProbe"));
					}
				}
				else if (pp2Logger.ConnectToUSBPort())
				{
					UI.ShowMessageBox(m_objHost.MainForm, resources.GetString("srNotSupportedonthisProbe"));
				}
				else
				{
					UI.ShowMessageBox(m_objHost.MainForm, resources.GetString("srFailedToConnect"));
				}
			}
			catch(Exception ex)
			{
				UI.ShowMessageBox(m_objHost.MainForm, ex.Message);
			}
			finally
			{
				pp2Logger.Disconnect();
			}
		}

		private void m_mniCurrentTotals_Click(object sender, System.EventArgs e)
		{
			var currentTotals = (PrimeProbe2.UI.CurrentTotals)m_objHost.CreatePlugInForm(this, (int)FormID.CurrentTotals, pp2Logger, PlugInFormFlags.None);
			currentTotals.IsPrimeProbe3 = false;
		}

		/// <summary>
		/// The control gets m_Properties and the logger's live serial settings, so Init must
		/// already have run.
		/// </summary>
		private PWTabPage[] CreatePropertyPage()
		{
			PWTabPage[] tabpProperties = new PWTabPage[1];
			PrimeProbe2.UI.PropertiesCtrl ppcProperties = new PrimeProbe2.UI.PropertiesCtrl(m_Properties, pp2Logger.SerialPort.Settings);
			tabpProperties[0] = new PWTabPage(resources.GetString("srPrimeProbe2"), this, ppcProperties);
			return tabpProperties;
		}

		private void m_mniProgramBasic_Click(object sender, System.EventArgs e)
		{
			m_objHost.CreatePlugInForm(this, (int)FormID.Basic, pp2Logger, PlugInFormFlags.None);
		}

		private void m_mniProgramAdv_Click(object sender, System.EventArgs e)
		{
			m_objHost.CreatePlugInForm(this, (int)FormID.Advanced, pp2Logger, PlugInFormFlags.None);
		}

		private void m_mniCurrentFlow_Click(object sender, System.EventArgs e)
		{
			m_objHost.CreatePlugInForm(this, (int)FormID.CurrentFlow, pp2Logger, PlugInFormFlags.None);
		}

		/// <summary>
		/// Titles the form for PrimeProbe 3+ and starts a USB readback. On failure it disconnects
		/// USB first and then closes the form. A null form skips all of this.
		/// </summary>
		private void m_mniProgramUSB_Click(object sender, System.EventArgs e)
		{
			PrimeProbe2.UI.PrimeProbe2Program pfrmProgram = (PrimeProbe2.UI.PrimeProbe2Program)m_objHost.CreatePlugInForm(this, (int)FormID.Program, pp2Logger, PlugInFormFlags.None);
			if(pfrmProgram != null)
			{	
				pfrmProgram.Text = "PrimeProbe 3+";
				if(pfrmProgram.StartUSBReadback() == false)
				{
					pp2Logger.DisconnectUSB();
					pfrmProgram.Close();
				}
			}
		}
		/// <summary>
		/// Tries a serial readback up to three times. After three failures iTries is 3 and bCont
		/// false, so the message is shown and the form closed. A success on the second try ends the
		/// loop with iTries at 2.
		/// </summary>
		private void m_mniProgramNew_Click(object sender, System.EventArgs e)
		{
			PrimeProbe2.UI.PrimeProbe2Program pfrmProgram = (PrimeProbe2.UI.PrimeProbe2Program)m_objHost.CreatePlugInForm(this, (int)FormID.Program, pp2Logger, PlugInFormFlags.None);
			bool bCont = false;
			int iTries = 0;
			if(pfrmProgram != null)
			{	
				do
				{
					bCont = pfrmProgram.StartReadback();
					iTries++;
				}
				while(bCont == false && iTries < 3);

				if(bCont == false)
				{
					System.Windows.Forms.MessageBox.Show("Failed to connect to probe. If the connection is via USB, please select to program PrimeProbe3+");
					pfrmProgram.Close();
				}
			}
		}

		/// <summary>
		/// Static, so it exists before any instance builds menus or shows messages; strings are
		/// looked up by key, such as srProgram.
		/// </summary>
		private static Valmebex.Utilities.ResourceManagerEx resources = new Valmebex.Utilities.ResourceManagerEx("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());
	}
}

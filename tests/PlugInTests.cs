/*
 * Drives the plug-in through HostSession as a user would: each test starts a session with a probe
 * description, clicks a menu path, finds the form that opened, reaches its private controls by
 * field name, and lets the message loop run until the expected text or message appears. Results
 * are then checked against what the probe holds (session.Probe[key]), the commands it received and
 * the message texts shown. Expected texts come from the plug-in's own language resources, and
 * every test gets an empty settings folder of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using NUnit.Framework;
using PrimeWorks.PlugIn;
using Valmebex.Logger.PrimeProbe2;
using Valmebex.Logger.PrimeProbe2.UI;
using Valmebex.Logger.PrimeProbe2.UI.Basic;
using Valmebex.Measure;

namespace Tests
{
	/// <summary>
	/// Each menu item run from the host stand-in's menus against the probe stand-in.
	/// </summary>
	[TestFixture, RequiresSTA]
	public class PlugInTests
	{
		/// <summary>
		/// Fields are separated by semicolons. Firmware 3.40 allows Sleep and the sixth Advanced
		/// page, flow 12.5 shows as "12.50", and the first total 1500 shows as "1500.00 l".
		/// </summary>
		private const string SERIAL_PROBE = "link=serial:1;firmware=3.40;model=16;serial=PP2-1001;batteries=85,60;flow=12.5;totals=1500,20,150,2";
		/// <summary>
		/// This probe answers only on usb, so it is reached through the PrimeProbe3+ menu; the Wake
		/// Up item reports it as not supported.
		/// </summary>
		private const string USB_PROBE = "link=usb;model=24;serial=PP3-2001;flow=4.2;totals=300,1,30,0";

		/// <summary>
		/// Messages are matched by their resource texts in the current UI culture, so the checks
		/// follow whatever text the forms show.
		/// </summary>
		private static readonly ResourceManager Language = new ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", typeof(PrimeProbe2Plugin).Assembly);

		private static T Field<T>(object owner, string name)
		{
			return HostSession.Field<T>(owner, name);
		}

		/// <summary>
		/// Texts are kept in menu order, so CollectionAssert.AreEqual checks the order of the items
		/// as well as their texts.
		/// </summary>
		private static List<string> Texts(Menu menu)
		{
			List<string> texts = new List<string>();
			foreach (MenuItem item in menu.MenuItems)
			{
				texts.Add(item.Text);
			}
			return texts;
		}

		[SetUp]
		public void KeepSettingsApart()
		{
			// A new GUID folder becomes the config home for each test, so settings saved by one
			// test cannot reach another, while the two sessions inside one test share it.
			string folder = Path.Combine(Path.GetTempPath(), "pp2-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
		}

		[Test]
		public void MenusNestUnderTheirParentTexts()
		{
			using (HostSession session = new HostSession(null))
			{
				Menu bar = session.Host.Menu;
				// Top-level items first, then the items of the first menu, the submenu of its
				// second item, and the second and third menus.
				CollectionAssert.AreEqual(new[] { "PrimeProbe2", "PrimeProbe3+", "Program", "Tools" }, Texts(bar));
				CollectionAssert.AreEqual(new[] { "Program...", "Current Values", "Sleep", "Wake Up" }, Texts(bar.MenuItems[0]));
				CollectionAssert.AreEqual(new[] { "Current Flow...", "Current Totals..." }, Texts(bar.MenuItems[0].MenuItems[1]));
				CollectionAssert.AreEqual(new[] { "Program", "Current Flow", "Current Status" }, Texts(bar.MenuItems[1]));
				CollectionAssert.AreEqual(new[] { "Basic...", "Advanced..." }, Texts(bar.MenuItems[2]));
			}
		}

		[Test]
		public void PropertiesPageKeepsThePortAcrossStarts()
		{
			// The probe answers only on port 3, while ProbeLink starts at port 1, so Wake Up
			// succeeds only once the applied page has moved the link to port 3.
			using (HostSession session = new HostSession("link=serial:3"))
			{
				PWTabPage page = session.PlugIn.PropertyPages[0];
				Field<NumericUpDown>(page.PropertyPageControl, "numPort").Value = 3;
				session.PlugIn.ApplyProperties(session.Host, new PlugInPropertiesEventArgs(page));
				session.Click("PrimeProbe2", "Wake Up");
				Assert.IsTrue(session.Said(Language.GetString("srWakeUpSuccess")));
			}
			// This session has no probe, so the 3 can only come from the setting that the first
			// session saved.
			using (HostSession session = new HostSession(null))
			{
				Assert.AreEqual(3, Field<NumericUpDown>(session.PlugIn.PropertyPages[0].PropertyPageControl, "numPort").Value);
			}
		}

		/// <summary>
		/// The full scale the probe holds, in the unit it holds, is the flow of the pipe at its velocity.
		/// </summary>
		private static void AssertFullScale(HostSession session, double litresPerSecond)
		{
			// FUNIT is an index into GetUnits' order and FSCAL is read with the invariant culture,
			// so the check holds whichever unit the plug-in stored.
			FlowUnit unit = FlowUnit.GetUnits()[int.Parse(session.Probe["FUNIT"])];
			double fullScale = double.Parse(session.Probe["FSCAL"], System.Globalization.CultureInfo.InvariantCulture);
			Assert.AreEqual(litresPerSecond, unit.ConvertTo(fullScale, FlowUnit.GetUnit(FlowUnit.Units.LitresPerSecond)), 0.01);
		}

		[Test]
		public void ProgramReadsBackWritesAndMarksWhatTheProbeHoldsDifferently()
		{
			using (HostSession session = new HostSession(SERIAL_PROBE))
			{
				// Setting 150 first makes the readback visible, since an untouched probe shows
				// 100; the time constant is shown with three decimals.
				session.Probe["PIPED"] = "150";
				session.Click("PrimeProbe2", "Program...");
				PrimeProbe2Program form = session.OpenForm<PrimeProbe2Program>();
				TextBox pipe = Field<TextBox>(form, "txtPipeDiameter");
				TextBox timeConstant = Field<TextBox>(form, "txtTimeConstant");
				session.WaitFor(() => pipe.Text == "150" && timeConstant.Text == "4.000");

				pipe.Text = "200";
				// 2.55 is typed but the probe stores 2.6, a difference the info provider marks on
				// the time constant box, while the pipe written as typed stays unmarked.
				timeConstant.Text = "2.55";
				HostSession.Press(form, "btnProgram");
				// The FCAL message ends a serial Program run, so the probe's values are complete
				// once it has shown.
				session.WaitFor(() => session.Said(Language.GetString("strFCALisSetTo")));

				Assert.AreEqual("200", session.Probe["PIPED"]);
				Assert.AreEqual("2.6", session.Probe["TCONST"]);
				// 200 mm at the probe's 100 cm/s is 31.416 l/s.
				AssertFullScale(session, 31.416);
				ErrorProvider info = Field<ErrorProvider>(form, "infoProvider");
				StringAssert.Contains("Time constant", info.GetError(timeConstant));
				Assert.AreEqual("", info.GetError(pipe));

				// A second form after the closed one reads the probe again.
				form.Close();
				session.Click("PrimeProbe2", "Program...");
				// Opening the form a second time must show neither a message mentioning Invoke nor
				// a failed connection.
				Assert.IsFalse(session.Said("Invoke") || session.Said("Failed to connect"));
				PrimeProbe2Program second = session.OpenForm<PrimeProbe2Program>();
				TextBox secondPipe = Field<TextBox>(second, "txtPipeDiameter");
				session.WaitFor(() => secondPipe.Text == "200");

				// After a run that succeeded, a run or read that fails reports no success.
				HostSession.Press(second, "btnProgram");
				// Two successes: the first run and this one.
				session.WaitFor(() => Successes(session) == 2);
				// Clearing the setting leaves no probe for the next run to find.
				Environment.SetEnvironmentVariable(Valmebex.Logger.Probe.ProbeStandIn.SETTING, null);
				HostSession.Press(second, "btnProgram");
				// The run is over only when the failure text has shown and the progress dialog has
				// closed.
				session.WaitFor(() => session.Said("close dialog and try again") && session.OpenForm<Valmebex.CommonStuff.ProgressForm>() == null);
				Assert.IsFalse(second.StartReadback());
				// Neither the failed run nor the failed readback added a success message.
				Assert.AreEqual(2, Successes(session));
			}
		}

		private static int Successes(HostSession session)
		{
			// A run counts as a success when its message holds the FCAL text.
			return session.Messages.FindAll(message => message.Contains(Language.GetString("strFCALisSetTo"))).Count;
		}

		[Test]
		public void ProgramRefusesValuesOutOfRange()
		{
			using (HostSession session = new HostSession(SERIAL_PROBE))
			{
				session.Click("PrimeProbe2", "Program...");
				PrimeProbe2Program form = session.OpenForm<PrimeProbe2Program>();
				TextBox pipe = Field<TextBox>(form, "txtPipeDiameter");
				session.WaitFor(() => pipe.Text == "100");
				// 20 is below the pipe diameter limit's lower bound of 50, so the press must stop
				// at the form's own checks.
				pipe.Text = "20";
				// The count of commands the probe has received so far, so that any later command
				// would show.
				int sent = session.Probe.Received.Count;

				HostSession.Press(form, "btnProgram");

				Assert.IsTrue(session.Said(Language.GetString("srErrorOnPages")));
				Assert.AreNotEqual("", Field<ErrorProvider>(form, "errorProvider").GetError(pipe));
				// No command reached the probe after the refusal.
				Assert.AreEqual(sent, session.Probe.Received.Count);

				// In inches a lone decimal point can be typed; it is no diameter.
				Field<ComboBox>(form, "cmbPipeDiameterUnits").SelectedIndex = 1;
				pipe.Text = ".";
				HostSession.Press(form, "btnProgram");
				Assert.AreNotEqual("", Field<ErrorProvider>(form, "errorProvider").GetError(pipe));
				Assert.AreEqual(sent, session.Probe.Received.Count);
			}
		}

		[Test]
		public void ProgramWithoutAProbeClosesTheForm()
		{
			// With no probe, opening fails with a message and the Program form does not stay open.
			using (HostSession session = new HostSession(null))
			{
				session.Click("PrimeProbe2", "Program...");
				Assert.IsTrue(session.Said("Failed to connect to probe"));
				Assert.IsNull(session.OpenForm<PrimeProbe2Program>());
			}
		}

		[Test]
		public void ProgramOverUSB()
		{
			using (HostSession session = new HostSession(USB_PROBE))
			{
				session.Click("PrimeProbe3+", "Program");
				PrimeProbe2Program form = session.OpenForm<PrimeProbe2Program>();
				TextBox pipe = Field<TextBox>(form, "txtPipeDiameter");
				session.WaitFor(() => pipe.Text == "100");
				pipe.Text = "250";
				HostSession.Press(form, "btnProgram");
				session.WaitFor(() => session.Said(Language.GetString("srProgramSuccess")));
				Assert.AreEqual("250", session.Probe["PIPED"]);
				// 250 mm at 100 cm/s is 49.087 l/s.
				AssertFullScale(session, 49.087);
			}
			// The PrimeProbe3+ menu does not reach a probe that answers only on serial.
			using (HostSession session = new HostSession(SERIAL_PROBE))
			{
				session.Click("PrimeProbe3+", "Program");
				Assert.IsTrue(session.Said("Failed to connect to probe"));
				Assert.IsNull(session.OpenForm<PrimeProbe2Program>());
			}
		}

		/// <summary>
		/// While the form runs, the probe's ENSAVE is 0; once the run has stopped, shown by btnRun
		/// being enabled again, it is back at 1. The flow is steady, so the current and average
		/// labels both show it to two decimals.
		/// </summary>
		private static void RunAndStop(HostSession session, CurrentFlow form, string flow)
		{
			Label value = Field<Label>(form, "txtFlow");
			Label average = Field<Label>(form, "txtAverageFlow");
			HostSession.Press(form, "btnRun");
			session.WaitFor(() => value.Text == flow && average.Text == flow);
			Assert.AreEqual("0", session.Probe["ENSAVE"]);

			HostSession.Press(form, "btnStop");
			session.WaitFor(() => Field<Button>(form, "btnRun").Enabled);
			Assert.AreEqual("1", session.Probe["ENSAVE"]);
		}

		[Test]
		public void CurrentFlowShowsTheFlowAndRestoresEnergySaving()
		{
			using (HostSession session = new HostSession(SERIAL_PROBE))
			{
				session.Click("PrimeProbe2", "Current Values", "Current Flow...");
				RunAndStop(session, session.OpenForm<CurrentFlow>(), "12.50");
			}
		}

		[Test]
		public void CurrentFlowOverUSB()
		{
			using (HostSession session = new HostSession(USB_PROBE))
			{
				session.Click("PrimeProbe3+", "Current Flow");
				RunAndStop(session, session.OpenForm<CurrentFlow>(), "4.20");
			}
		}

		[Test]
		public void CurrentTotalsOverSerialAndStatusOverUSB()
		{
			using (HostSession session = new HostSession(SERIAL_PROBE))
			{
				session.Click("PrimeProbe2", "Current Values", "Current Totals...");
				Label total = Field<Label>(session.OpenForm<CurrentTotals>(), "txtTotalFwd");
				// The first total, 1500, is shown with two decimals and the unit l.
				session.WaitFor(() => total.Text == "1500.00 l");
			}
			using (HostSession session = new HostSession(USB_PROBE))
			{
				session.Click("PrimeProbe3+", "Current Status");
				Label total = Field<Label>(session.OpenForm<CurrentTotals>(), "txtTotalFwd");
				session.WaitFor(() => total.Text == "300.00 l");
			}
		}

		[Test]
		public void SleepIsSentFromFirmware3_10()
		{
			using (HostSession session = new HostSession(SERIAL_PROBE))
			{
				session.Click("PrimeProbe2", "Sleep");
				// Firmware 3.40 is sent STBYC=1 and a success message follows.
				Assert.Contains("STBYC=1", session.Probe.Received);
				Assert.IsTrue(session.Said(Language.GetString("srSleepSuccess")));
			}
			// The same click on firmware 3.05 sends nothing and reports the command as not
			// supported.
			using (HostSession session = new HostSession("link=serial:1;firmware=3.05"))
			{
				session.Click("PrimeProbe2", "Sleep");
				CollectionAssert.DoesNotContain(session.Probe.Received, "STBYC=1");
				Assert.IsTrue(session.Said(Language.GetString("srNotSupportedonthisProbe")));
			}
		}

		[Test]
		public void WakeUpOverUSBIsNotSupportedAndWithoutAProbeFails()
		{
			using (HostSession session = new HostSession(USB_PROBE))
			{
				// Wake Up on a usb probe is reported as not supported, and with no probe as a
				// failed connection.
				session.Click("PrimeProbe2", "Wake Up");
				Assert.IsTrue(session.Said(Language.GetString("srNotSupportedonthisProbe")));
			}
			using (HostSession session = new HostSession(null))
			{
				session.Click("PrimeProbe2", "Wake Up");
				Assert.IsTrue(session.Said(Language.GetString("srFailedToConnect")));
			}
		}

		[Test]
		public void BasicWizardReadsAndProgramsTheFlowOfTheProgramForm()
		{
			using (HostSession session = new HostSession(SERIAL_PROBE))
			{
				session.Click("Program", "Basic...");
				ProgramBasic form = session.OpenForm<ProgramBasic>();
				HostSession.Press(form, "btnRead");
				// Page 0 picks the mode, page 1 holds the pipe settings and page 2 the flow
				// settings.
				List<Control> pages = Field<List<Control>>(form, "controls");
				PipeSettings pipeSettings = (PipeSettings)pages[1];
				FlowSettings flowSettings = (FlowSettings)pages[2];
				session.WaitFor(() => pipeSettings.PipeDiameterBox.Text == "100");

				Field<RadioButton>(pages[0], "radioSurvey").Checked = true;
				// The first Next moves to the pipe page and the second to the flow page, where the
				// maximum velocity is typed.
				HostSession.Press(form, "btnNext");
				pipeSettings.PipeDiameterBox.Text = "200";
				HostSession.Press(form, "btnNext");
				flowSettings.MaxVelocityBox.Text = "2";
				HostSession.Press(form, "btnProgram");
				session.WaitFor(() => session.Said(Language.GetString("srProgramSuccess")) && session.OpenForm<ProgramBasic>() == null);

				// 200 mm at 2 m/s is 62.83 l/s; at 1 Hz the Program form's FCal for it is 62.83 litres/pulse.
				PrimeProbe2Logger logger = Field<PrimeProbe2Logger>(form, "m_logger");
				// CalculateFlow takes a velocity in cm/s, so 2 m/s is given as 200.
				double fcal = logger.CalculateFcal(logger.CalculateFlow(200, 200), (LoggerInfo)flowSettings.LoggerTypeCombo.SelectedItem);
				Assert.AreEqual(62.83, fcal, 0.01);
				Assert.AreEqual("200", session.Probe["PIPED"]);
				// P1VAL must hold the FCal that the Program form computes from the same pipe,
				// velocity and logger type.
				Assert.AreEqual(fcal, double.Parse(session.Probe["P1VAL"], System.Globalization.CultureInfo.InvariantCulture), 0.000001);
			}
		}

		[Test]
		public void BasicWizardRefusesAnEmptyPipeDiameter()
		{
			using (HostSession session = new HostSession(SERIAL_PROBE))
			{
				session.Click("Program", "Basic...");
				ProgramBasic form = session.OpenForm<ProgramBasic>();
				List<Control> pages = Field<List<Control>>(form, "controls");
				// The program button is pressed without going through the pages with Next.
				Field<RadioButton>(pages[0], "radioProfiling").Checked = true;
				PipeSettings pipeSettings = (PipeSettings)pages[1];
				pipeSettings.PipeDiameterBox.Text = "";
				HostSession.Press(form, "btnProgram");
				Assert.IsTrue(session.Said(Language.GetString("srNoValue")));
				// A refused value sends the probe nothing at all.
				CollectionAssert.IsEmpty(session.Probe.Received);

				// Pasted text that is no number is refused the same way.
				session.Messages.Clear();
				pipeSettings.PipeDiameterBox.Text = ".";
				HostSession.Press(form, "btnProgram");
				// The messages were cleared, so this text comes from the "." press alone.
				Assert.IsTrue(session.Said(Language.GetString("srNoValue")));
				CollectionAssert.IsEmpty(session.Probe.Received);

				// Before any readback no probe is the one read back: nothing is programmed.
				pipeSettings.PipeDiameterBox.Text = "200";
				((FlowSettings)pages[2]).MaxVelocityBox.Text = "2";
				HostSession.Press(form, "btnProgram");
				// The extra half second lets any write that came late reach the probe before PIPED
				// is checked.
				DateTime settled = DateTime.Now.AddSeconds(0.5);
				session.WaitFor(() => session.Said(Language.GetString("srDifferentSerialNumber")) && DateTime.Now > settled
					&& session.OpenForm<Valmebex.CommonStuff.ProgressForm>() == null);
				Assert.IsFalse(session.Said(Language.GetString("srProgramSuccess")));
				// The probe keeps its 100 and the wizard stays open.
				Assert.AreEqual("100", session.Probe["PIPED"]);
				Assert.IsNotNull(session.OpenForm<ProgramBasic>());
			}
		}

		[Test]
		public void AdvancedReadsBackAndProgramsEveryPage()
		{
			using (HostSession session = new HostSession(SERIAL_PROBE))
			{
				session.Click("Program", "Advanced...");
				ProgramAdv form = session.OpenForm<ProgramAdv>();
				HostSession.Press(form, "btnReadback");
				List<UserControl> pages = Field<List<UserControl>>(form, "usercontrols");
				Measure measure = (Measure)pages[2];
				TextBox timeConstant = Field<TextBox>(measure, "txtTimeConstant");
				// Page 2 holds the time constant, and the six pages are complete once the readback
				// of firmware 3.40 has finished.
				session.WaitFor(() => pages.Count == 6 && timeConstant.Text == "4.000");

				timeConstant.Text = "2.55";
				HostSession.Press(form, "btnProgram");
				session.WaitFor(() => session.Said(Language.GetString("srProgramSuccess")));
				// As on the Program form, 2.55 is stored as 2.6 and the Measure page's info
				// provider marks the difference.
				Assert.AreEqual("2.6", session.Probe["TCONST"]);
				StringAssert.Contains("Time constant", Field<ErrorProvider>(measure, "infoProvider").GetError(timeConstant));
			}
			using (HostSession session = new HostSession("link=serial:1;firmware=3.05"))
			{
				session.Click("Program", "Advanced...");
				ProgramAdv form = session.OpenForm<ProgramAdv>();
				HostSession.Press(form, "btnReadback");
				// Firmware 3.05 gets one page fewer.
				Assert.AreEqual(5, Field<List<UserControl>>(form, "usercontrols").Count);
			}
		}

		[Test]
		public void AdvancedPagesKeepTheSettingsTheLoggerHolds()
		{
			using (HostSession session = new HostSession(SERIAL_PROBE))
			{
				// None of these is the first entry of its list.
				session.Probe["INSPOS"] = "1";
				session.Probe["LANG"] = "2";
				session.Click("PrimeProbe2", "Program...");
				PrimeProbe2Program program = session.OpenForm<PrimeProbe2Program>();
				session.WaitFor(() => Field<TextBox>(program, "txtPipeDiameter").Text == "100");

				// Opening the Advanced form beside it leaves the shared settings as they were read.
				session.Click("Program", "Advanced...");
				HostSession.Press(program, "btnProgram");
				session.WaitFor(() => session.Said(Language.GetString("strFCALisSetTo")));
				// Each value the Program form writes back is the one it read, including the
				// entries past the first of their lists.
				Assert.AreEqual("1", session.Probe["INSPOS"]);
				Assert.AreEqual("1", session.Probe["OUT1"]);
				Assert.AreEqual("2", session.Probe["OUT2"]);
				Assert.AreEqual("2", session.Probe["LANG"]);

				// With the Program form still open, the Advanced form reads the probe.
				ProgramAdv advanced = session.OpenForm<ProgramAdv>();
				HostSession.Press(advanced, "btnReadback");
				// The Advanced form opens while the Program form stays open, and its readback must
				// finish with six pages and no message mentioning Invoke.
				session.WaitFor(() => Field<List<UserControl>>(advanced, "usercontrols").Count == 6);
				Assert.IsFalse(session.Said("Invoke"));
			}
		}

		[Test]
		public void AdvancedRefusesAWrongSensor()
		{
			using (HostSession session = new HostSession("link=serial:1;model=24"))
			{
				session.Click("Program", "Advanced...");
				ProgramAdv form = session.OpenForm<ProgramAdv>();
				HostSession.Press(form, "btnReadback");
				session.WaitFor(() => session.Said(Language.GetString("srWrongSensor")));
				// A model 24 on serial is refused, and both the program and readback buttons are
				// left disabled.
				Assert.IsFalse(Field<Button>(form, "btnProgram").Enabled);
				Assert.IsFalse(Field<Button>(form, "btnReadback").Enabled);
			}
		}
	}
}

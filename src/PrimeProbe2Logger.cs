using System;
using System.Collections.Generic;
using System.Globalization;
using Valmebex.Measure;

namespace Valmebex.Logger.PrimeProbe2
{
	public class LoggerVersion
	{
		public LoggerVersion(string loggerType, double version)
		{
			LoggerType = loggerType;
			Version = version;
		}

		public string LoggerType { get; private set; }
		public double Version { get; private set; }
	}

	/// <summary>
	/// The probe's answer to a write.
	/// </summary>
	public class CommandResult
	{
		public CommandResult(bool accepted)
		{
			Accepted = accepted;
		}

		public bool Accepted { get; private set; }

		/// <summary>
		/// Throws with the given text when the probe refused the write.
		/// </summary>
		public void CheckReturn(string text)
		{
			if (!Accepted)
			{
				throw new Exception(text);
			}
		}
	}

	/// <summary>
	/// Talks to a PrimeProbe over the serial link (PrimeProbe2/3) or the USB link (PrimeProbe3+). Each
	/// setting is a register of the probe, written as "KEY=value\r\n" and read as "KEY?\r\n".
	/// </summary>
	public class PrimeProbe2Logger
	{
		public const string LOGGER_NAME = "PrimeProbe2";

		public enum ReadBackResult
		{
			ReadbackOk,
			WrongSensorFound,
			ReadbackFail,
			ReadbackFail3,
			ModomInstallError,
		}

		/// <summary>
		/// US gallons per minute in one cubic metre per second.
		/// </summary>
		private const double USGPM_PER_M3S = 15850.323141;

		/// <summary>
		/// Litres per second in one US gallon per minute.
		/// </summary>
		private const double LPS_PER_USGPM = 3.785411784 / 60.0;

		private ProbeLink m_SerialPort = new ProbeLink(CommsType.Serial);
		private ProbeLink m_USBPort = new ProbeLink(CommsType.USB);
		private List<string> m_ErrorMessages = new List<string>();
		private PP2Properties m_Properties = new PP2Properties();

		public event ProgressUpdateEvent UpdateProgress;

		public PrimeProbe2Logger(CommsType comms)
		{
			isUsingUSBPort = comms == CommsType.USB;
		}

		#region Properties
		public ProbeLink SerialPort
		{
			get { return m_SerialPort; }
		}

		/// <summary>
		/// True while the reads and writes go over the USB link.
		/// </summary>
		public bool isUsingUSBPort { get; set; }

		public LoggerVersion Version { get; private set; }
		public string SerialNumber { get; private set; }

		/// <summary>
		/// A PrimeProbe3 reports its type as PP3.
		/// </summary>
		public bool ISProbe3
		{
			get { return Version != null && Version.LoggerType.StartsWith("PP3"); }
		}

		public List<string> ErrorMessages
		{
			get { return m_ErrorMessages; }
		}

		public PP2Properties Properties
		{
			get { return m_Properties; }
		}

		private ProbeLink Link
		{
			get { return isUsingUSBPort ? m_USBPort : m_SerialPort; }
		}
		#endregion

		#region Connection
		/// <summary>
		/// Opens the serial link on the port and reads who answers; false when no probe does.
		/// </summary>
		public bool Connect(object owner, int port)
		{
			isUsingUSBPort = false;
			m_SerialPort.Settings.Port = (byte)port;
			return Open(m_SerialPort);
		}

		public bool ConnectToUSBPort()
		{
			isUsingUSBPort = true;
			return Open(m_USBPort);
		}

		/// <summary>
		/// Closes whichever link is open.
		/// </summary>
		public void Disconnect()
		{
			m_SerialPort.Close();
			DisconnectUSB();
		}

		public void DisconnectUSB()
		{
			m_USBPort.Close();
			isUsingUSBPort = false;
		}

		private bool Open(ProbeLink link)
		{
			Version = null;
			if (!link.Open())
			{
				return false;
			}
			string[] version = Read("VER").Split(',');
			Version = new LoggerVersion(version[0], ParseNumber(version[1]));
			SerialNumber = Read("SN");
			return true;
		}

		/// <summary>
		/// Sends one command line and returns the probe's answer.
		/// </summary>
		public string SendCommand(string command, string description)
		{
			ProgressUpdate.SetText(UpdateProgress, this, description);
			return Link.Send(command);
		}

		public bool IsVersion3_10orGreater()
		{
			return IsVersionOrGreater(3.10);
		}

		public bool IsVersion3_20orGreater()
		{
			return IsVersionOrGreater(3.20);
		}

		public bool IsVersion3_31orGreater()
		{
			return IsVersionOrGreater(3.31);
		}

		public bool IsVersion3_40orGreater()
		{
			return IsVersionOrGreater(3.40);
		}

		private bool IsVersionOrGreater(double version)
		{
			return Version != null && Version.Version >= version - 0.0001;
		}
		#endregion

		#region Registers
		private string Read(string register)
		{
			string answer = Link.Send(register + "?\r\n").Trim();
			if (!answer.StartsWith(register + "="))
			{
				throw new Exception(string.Format("The probe did not answer the {0} read ({1})", register, answer));
			}
			return answer.Substring(register.Length + 1);
		}

		private double ReadNumber(string register)
		{
			return ParseNumber(Read(register));
		}

		private CommandResult Write(string register, object value)
		{
			string text = string.Format(CultureInfo.InvariantCulture, "{0}={1}\r\n", register, value);
			return new CommandResult(Link.Send(text).Trim() == "OK");
		}

		private static double ParseNumber(string text)
		{
			return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A refused write in ProgramAll is listed and the others still go on.
		/// </summary>
		private void WriteChecked(string register, object value, string setting)
		{
			if (!Write(register, value).Accepted)
			{
				m_ErrorMessages.Add(string.Format("The probe refused the {0}", setting));
			}
		}
		#endregion

		#region Settings
		public int GetPipeDiameter()
		{
			return (int)ReadNumber("PIPED");
		}

		public CommandResult SetPipeDiameter(int pipeDiameter)
		{
			return Write("PIPED", pipeDiameter);
		}

		public int GetSensorModel()
		{
			return (int)ReadNumber("MODEL");
		}

		public SensorInsertion GetSensorInsertionPosition()
		{
			int value = (int)ReadNumber("INSPOS");
			return SensorInsertion.GetPositions(true).Find(delegate(SensorInsertion position) { return position.Value == value; });
		}

		public CommandResult SetSensorInsertionPosition(int value)
		{
			return Write("INSPOS", value);
		}

		/// <summary>
		/// The probe holds its flow unit as the index in FlowUnit.GetUnits().
		/// </summary>
		public Unit GetFlowUnits()
		{
			return FlowUnit.GetUnits()[(int)ReadNumber("FUNIT")];
		}

		public CommandResult SetFlowUnits(Unit unit)
		{
			return Write("FUNIT", FlowUnit.GetUnits().IndexOf((FlowUnit)unit));
		}

		public bool GetEnergySaving()
		{
			return ReadNumber("ENSAVE") != 0;
		}

		public CommandResult SetEnergySaving(bool energySaving)
		{
			return Write("ENSAVE", energySaving ? 1 : 0);
		}

		/// <summary>
		/// In the probe's flow unit.
		/// </summary>
		public double GetFlowRateFullScale1()
		{
			return ReadNumber("FSCAL");
		}

		public CommandResult SetFlowRateFullScale1(double fullScale)
		{
			return Write("FSCAL", fullScale);
		}

		public CommandResult SetChannel1PulseValue(double litresPerPulse)
		{
			return Write("P1VAL", litresPerPulse);
		}

		public CommandResult SetChannel2PulseValue(double litresPerPulse)
		{
			return Write("P2VAL", litresPerPulse);
		}

		public CommandResult SetCutOffThreshold(double cutOffThreshold)
		{
			return Write("CUTOFF", cutOffThreshold);
		}

		public CommandResult SetSkipThreshold(int skipThreshold)
		{
			return Write("SKIPT", skipThreshold);
		}

		public CommandResult SetTimeConstant(double timeConstant)
		{
			return Write("TCONST", timeConstant);
		}

		public BatteryStatusEventArgs GetBatteryStatus()
		{
			List<int> batteries = new List<int>();
			foreach (string battery in Read("BATT").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				batteries.Add((int)ParseNumber(battery));
			}
			return new BatteryStatusEventArgs(batteries);
		}

		/// <summary>
		/// The current flow in the probe's flow unit.
		/// </summary>
		public FlowRateEventArgs GetFlowRateValueTechnicalUnits()
		{
			return new FlowRateEventArgs(ReadNumber("FLOW"));
		}

		/// <summary>
		/// The totals in the volume of the probe's flow unit.
		/// </summary>
		public TotalisersEventArgs GetTotalisers()
		{
			TotalisersEventArgs totals = new TotalisersEventArgs();
			totals.TotalFwd = ReadNumber("TOTF");
			totals.TotalRev = ReadNumber("TOTR");
			totals.PartialFwd = ReadNumber("PARTF");
			totals.PartialRev = ReadNumber("PARTR");
			return totals;
		}
		#endregion

		#region Readback / Program
		/// <summary>
		/// Connects over the link asked for and reads every setting into Properties. A serial link is closed
		/// afterwards; a USB link stays open for the program that follows.
		/// </summary>
		public ReadBackResult ReadAll(object owner, SensorModel sensorModel, bool isUSB)
		{
			m_ErrorMessages.Clear();
			ProgressUpdate.SetMax(UpdateProgress, this, 6);
			ProgressUpdate.SetValue(UpdateProgress, this, 0);
			ProgressUpdate.SetText(UpdateProgress, this, "Connecting");
			bool connected = isUSB ? ((isUsingUSBPort && m_USBPort.IsOpen) || ConnectToUSBPort()) : Connect(owner, m_SerialPort.Settings.Port);
			if (!connected)
			{
				return ReadBackResult.ReadbackFail;
			}
			try
			{
				ProgressUpdate.Step(UpdateProgress, this);
				int model = GetSensorModel();
				// A PrimeProbe3+ is only reached over USB; a serial readback takes any model unless one is asked for.
				int expected = (sensorModel != SensorModel.Unknown) ? (int)sensorModel : (isUSB ? (int)SensorModel.PrimeProbe3Plus : model);
				if (model != expected)
				{
					return ReadBackResult.WrongSensorFound;
				}

				PP2Properties properties = m_Properties;
				properties.SensorModel = model;
				ProgressUpdate.SetText(UpdateProgress, this, "Reading pipe settings");
				properties.AutomaticFactors = ReadNumber("AUTOF") != 0;
				properties.PipeDiameter = GetPipeDiameter();
				properties.InsertionPosition = GetSensorInsertionPosition();
				properties.InsertionFactor = ReadNumber("INSF");
				properties.ProfileFactor = ReadNumber("PROFF");
				properties.EmptyPipeDetection = ReadNumber("EMPTYP") != 0;
				properties.PipeDiameterDisplayUnits = IsVersion3_40orGreater() ? new DataUnitsType((DataUnitsEnum)(int)ReadNumber("PDUNIT")) : null;
				ProgressUpdate.Step(UpdateProgress, this);

				ProgressUpdate.SetText(UpdateProgress, this, "Reading scales");
				properties.FlowUnits = GetFlowUnits();
				properties.FullScale = GetFlowRateFullScale1();
				properties.Velocity = ReadNumber("VELO");
				properties.Channel1Pulses = ReadNumber("P1VAL");
				properties.Channel2Pulses = ReadNumber("P2VAL");
				List<Duration> durations = new PulseDuration().GetUnits(isUSB || model == (int)SensorModel.PrimeProbe3Plus);
				properties.Channel1PulseTime = durations[(int)ReadNumber("P1DUR")];
				properties.Channel2PulseTime = durations[(int)ReadNumber("P2DUR")];
				properties.MaximumOutputFrequency = new LoggerType((LoggerInfo.eType)(int)ReadNumber("MAXF"));
				properties.Output1 = FindOutput((int)ReadNumber("OUT1"));
				properties.Output2 = FindOutput((int)ReadNumber("OUT2"));
				ProgressUpdate.Step(UpdateProgress, this);

				ProgressUpdate.SetText(UpdateProgress, this, "Reading measurement");
				int profile = (int)ReadNumber("PROF");
				properties.MeasureProfile = MeasureProfile.GetCharacteristics().Find(delegate(MeasureProfile p) { return p.Value == profile; });
				properties.TimeConstant = ReadNumber("TCONST");
				properties.SkipThreshold = (int)ReadNumber("SKIPT");
				properties.CutOffThreshold = ReadNumber("CUTOFF");
				properties.EnergySaving = GetEnergySaving();
				properties.Language = Languages.GetLanguages()[(int)ReadNumber("LANG")];
				ProgressUpdate.Step(UpdateProgress, this);

				properties.Batteries = GetBatteryStatus().Batteries;
				ProgressUpdate.Step(UpdateProgress, this);
				return ReadBackResult.ReadbackOk;
			}
			catch (Exception ex)
			{
				m_ErrorMessages.Add(ex.Message);
				return ReadBackResult.ReadbackFail3;
			}
			finally
			{
				ProgressUpdate.Step(UpdateProgress, this);
				if (!isUSB)
				{
					Disconnect();
				}
			}
		}

		private static Outputs FindOutput(int funct)
		{
			return Outputs.GetOutputs3_40().Find(delegate(Outputs output) { return output.Funct == funct; });
		}

		/// <summary>
		/// Writes every setting in Properties to the probe that was read back, which the serial number
		/// identifies. False when no probe answers or another one does.
		/// </summary>
		public bool ProgramAll(object owner, string serialNumber)
		{
			m_ErrorMessages.Clear();
			bool usb = isUsingUSBPort;
			ProgressUpdate.SetMax(UpdateProgress, this, 5);
			ProgressUpdate.SetValue(UpdateProgress, this, 0);
			ProgressUpdate.SetText(UpdateProgress, this, "Connecting");
			bool connected = usb ? (m_USBPort.IsOpen || ConnectToUSBPort()) : Connect(owner, m_SerialPort.Settings.Port);
			if (!connected)
			{
				return false;
			}
			try
			{
				if (SerialNumber != serialNumber)
				{
					m_ErrorMessages.Add(string.Format("Probe {0} is not the probe read back ({1})", SerialNumber, serialNumber));
					return false;
				}
				PP2Properties properties = m_Properties;
				ProgressUpdate.SetText(UpdateProgress, this, "Programming pipe settings");
				WriteChecked("AUTOF", properties.AutomaticFactors ? 1 : 0, "automatic factors");
				WriteChecked("PIPED", properties.PipeDiameter, "pipe diameter");
				WriteChecked("INSPOS", properties.InsertionPosition.Value, "sensor insertion");
				WriteChecked("INSF", properties.InsertionFactor, "insertion factor");
				WriteChecked("PROFF", properties.ProfileFactor, "profile factor");
				WriteChecked("EMPTYP", properties.EmptyPipeDetection ? 1 : 0, "empty pipe detection");
				if (IsVersion3_40orGreater() && properties.PipeDiameterDisplayUnits != null)
				{
					WriteChecked("PDUNIT", (int)properties.PipeDiameterDisplayUnits.DataUnitsEnum, "pipe diameter unit");
				}
				ProgressUpdate.Step(UpdateProgress, this);

				ProgressUpdate.SetText(UpdateProgress, this, "Programming scales");
				WriteChecked("FUNIT", FlowUnit.GetUnits().IndexOf((FlowUnit)properties.FlowUnits), "flow units");
				WriteChecked("FSCAL", properties.FullScale, "full scale");
				WriteChecked("VELO", properties.Velocity, "velocity");
				WriteChecked("P1VAL", properties.Channel1Pulses, "channel 1 pulse value");
				WriteChecked("P2VAL", properties.Channel2Pulses, "channel 2 pulse value");
				WriteChecked("P1DUR", properties.Channel1PulseTime.Index, "channel 1 pulse duration");
				WriteChecked("P2DUR", properties.Channel2PulseTime.Index, "channel 2 pulse duration");
				WriteChecked("MAXF", (int)properties.MaximumOutputFrequency.CurrentLogger.CurrentType, "maximum output frequency");
				WriteChecked("OUT1", properties.Output1.Funct, "output 1");
				WriteChecked("OUT2", properties.Output2.Funct, "output 2");
				ProgressUpdate.Step(UpdateProgress, this);

				ProgressUpdate.SetText(UpdateProgress, this, "Programming measurement");
				WriteChecked("PROF", properties.MeasureProfile.Value, "measure profile");
				WriteChecked("TCONST", properties.TimeConstant, "time constant");
				WriteChecked("SKIPT", properties.SkipThreshold, "skip threshold");
				WriteChecked("CUTOFF", properties.CutOffThreshold, "cut-off");
				WriteChecked("ENSAVE", properties.EnergySaving ? 1 : 0, "energy saving");
				WriteChecked("LANG", Languages.GetLanguages().FindIndex(delegate(Languages l) { return l.Lang == properties.Language.Lang; }), "language");
				ProgressUpdate.Step(UpdateProgress, this);

				// Each reset is sent only when asked for; ResetTotalisers asks for all four.
				if (properties.TotalFwdReset || properties.ResetTotalisers)
				{
					WriteChecked("RSTTOTF", 1, "forward total reset");
				}
				if (properties.PartialFwdReset || properties.ResetTotalisers)
				{
					WriteChecked("RSTPARTF", 1, "forward partial total reset");
				}
				if (properties.TotalRevReset || properties.ResetTotalisers)
				{
					WriteChecked("RSTTOTR", 1, "reverse total reset");
				}
				if (properties.PartialRevReset || properties.ResetTotalisers)
				{
					WriteChecked("RSTPARTR", 1, "reverse partial total reset");
				}
				ProgressUpdate.Step(UpdateProgress, this);
				return true;
			}
			finally
			{
				if (!usb)
				{
					Disconnect();
				}
			}
		}
		#endregion

		#region Calculations
		/// <summary>
		/// The flow in US gallons per minute through a pipe of the diameter (mm) at the velocity (cm/s).
		/// </summary>
		public double CalculateFlow(double pipeDiameter, double velocity)
		{
			double area = Math.PI * Math.Pow(pipeDiameter / 1000.0, 2) / 4.0;
			return area * velocity / 100.0 * USGPM_PER_M3S;
		}

		/// <summary>
		/// The velocity in cm/s that gives the flow (US gallons per minute) in a pipe of the diameter (mm);
		/// 0 without a diameter.
		/// </summary>
		public double CalculateVelocity(double pipeDiameter, double flow)
		{
			double area = Math.PI * Math.Pow(pipeDiameter / 1000.0, 2) / 4.0;
			return (area > 0) ? flow / USGPM_PER_M3S / area * 100.0 : 0.0;
		}

		/// <summary>
		/// Litres per pulse so that the flow (US gallons per minute) gives the output type's maximum frequency.
		/// </summary>
		public double CalculateFcal(double flow, LoggerInfo loggerInfo)
		{
			return flow * LPS_PER_USGPM / loggerInfo.MaxFrequency;
		}

		/// <summary>
		/// The probe holds the cut-off velocity (m/s) in centimetres per second.
		/// </summary>
		public double CalculateCutOffThreshold(double cutOff)
		{
			return cutOff * 100.0;
		}

		public double UnCalculateCutOffThreshold(double cutOffThreshold)
		{
			return cutOffThreshold / 100.0;
		}
		#endregion
	}
}

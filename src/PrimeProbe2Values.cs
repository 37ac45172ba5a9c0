using System;
using System.Collections.Generic;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// The sensor model a readback expects; the number is the model the probe reports.
	/// </summary>
	public enum SensorModel
	{
		Unknown = 0,
		PrimeProbe2 = 16,
		PrimeProbe3Plus = 24,
	}

	public class PrimeProbe2Commands
	{
		/// <summary>
		/// One bit a probe command. Several pages name a command in their own way; equal values are one
		/// command.
		/// </summary>
		[Flags]
		public enum Commands : ulong
		{
			Command_PipeDiameter = 8,
			Command_FullScale = 16,
			Command_TimeConstant = 32,
			Command_UnitFlow = 64,
			Command_Ch1PulseTime = 512,
			Command_Ch1Pulses = 16384,
			Command_S_Time_const = 65536,
			Command_LevelCutoff = 131072,
			Command_S_Skip_Prec = 524288,
			Command_Energy_Save = 1048576,
			Command_S_Skip_Thrhld = 536870912,
			Command_Current_Default = 2147483648,
			Command_MeasureMode = 17592186044416,
			SETLANGUAGE = 35184372088832,
			Command_Ch1PulseValue = 70368744177664,
			CmdPipeDiameter = Command_PipeDiameter,
			CmdSensorInsertion = Command_FullScale,
			ProgramOutput1 = Command_S_Skip_Prec,
			ProgramOutput2 = Command_Energy_Save,
		}
	}

	/// <summary>
	/// One setting that the probe holds differently from what was sent.
	/// </summary>
	public class ChangeInfo
	{
		public ChangeInfo(PrimeProbe2Commands.Commands command, string message)
		{
			Command = command;
			Message = message;
		}

		public PrimeProbe2Commands.Commands Command { get; private set; }
		public string Message { get; private set; }
	}

	public class SensorInsertion
	{
		public SensorInsertion(int value, string name, double depth)
		{
			Value = value;
			Name = name;
			Depth = depth;
		}

		public int Value { get; private set; }
		public string Name { get; private set; }

		/// <summary>
		/// How far the sensor reaches into the pipe, as a share of the diameter.
		/// </summary>
		public double Depth { get; private set; }

		/// <summary>
		/// The USB list (PrimeProbe3+) adds the short insertion.
		/// </summary>
		public static List<SensorInsertion> GetPositions(bool usb)
		{
			List<SensorInsertion> positions = new List<SensorInsertion>();
			positions.Add(new SensorInsertion(0, "Centre line", 0.5));
			positions.Add(new SensorInsertion(1, "0.121 x diameter", 0.121));
			if (usb)
			{
				positions.Add(new SensorInsertion(2, "Short insertion", 0.05));
			}
			return positions;
		}
	}

	public class Outputs
	{
		public Outputs(int funct, string description, bool pulses)
		{
			Funct = funct;
			Description = description;
			m_blnPulses = pulses;
		}

		private bool m_blnPulses;

		public int Funct { get; private set; }
		public string Description { get; private set; }

		/// <summary>
		/// True when the output uses a pulse channel.
		/// </summary>
		public bool IsChannelAvailable()
		{
			return m_blnPulses;
		}

		public static List<Outputs> GetOutputs()
		{
			List<Outputs> outputs = new List<Outputs>();
			outputs.Add(new Outputs(0, "Off", false));
			outputs.Add(new Outputs(1, "Pulses forward", true));
			outputs.Add(new Outputs(2, "Pulses reverse", true));
			outputs.Add(new Outputs(3, "Flow direction", false));
			return outputs;
		}

		/// <summary>
		/// Firmware 3.40 adds the alarm outputs.
		/// </summary>
		public static List<Outputs> GetOutputs3_40()
		{
			List<Outputs> outputs = GetOutputs();
			outputs.Add(new Outputs(4, "Low battery alarm", false));
			outputs.Add(new Outputs(5, "Empty pipe alarm", false));
			return outputs;
		}
	}

	public class Duration
	{
		public Duration(int index, string info)
		{
			Index = index;
			Info = info;
		}

		public int Index { get; private set; }
		public string Info { get; private set; }
	}

	public class PulseDuration
	{
		public List<Duration> GetUnits(bool usb)
		{
			List<Duration> durations = new List<Duration>();
			string[] infos = usb ? new string[] { "1 ms", "10 ms", "50 ms", "100 ms" } : new string[] { "10 ms", "50 ms", "100 ms", "500 ms" };
			for (int i = 0; i < infos.Length; i++)
			{
				durations.Add(new Duration(i, infos[i]));
			}
			return durations;
		}
	}

	public class LoggerInfo
	{
		public enum eType
		{
			Hz1 = 0,
			Hz10 = 1,
			Hz100 = 2,
			RatioMetric = 3,
		}

		public LoggerInfo(eType type, string name, double maxFrequency)
		{
			CurrentType = type;
			Name = name;
			MaxFrequency = maxFrequency;
		}

		public eType CurrentType { get; private set; }
		public string Name { get; private set; }

		/// <summary>
		/// Pulses per second at full-scale flow.
		/// </summary>
		public double MaxFrequency { get; private set; }
	}

	/// <summary>
	/// The maximum output frequency. Ratiometric pulses take the factor the user types, so the one
	/// calculated for it assumes one pulse a second at full scale.
	/// </summary>
	public class LoggerType
	{
		public static readonly List<LoggerInfo> M_arLoggers = new List<LoggerInfo>
		{
			new LoggerInfo(LoggerInfo.eType.Hz1, "1 Hz", 1),
			new LoggerInfo(LoggerInfo.eType.Hz10, "10 Hz", 10),
			new LoggerInfo(LoggerInfo.eType.Hz100, "100 Hz", 100),
			new LoggerInfo(LoggerInfo.eType.RatioMetric, "Ratiometric", 1),
		};

		public LoggerType(LoggerInfo.eType type)
		{
			CurrentLogger = M_arLoggers.Find(delegate(LoggerInfo info) { return info.CurrentType == type; });
		}

		public LoggerInfo CurrentLogger { get; private set; }
	}

	/// <summary>
	/// Profile 0 measures continuously; the others sample and save energy between samples.
	/// </summary>
	public class MeasureProfile
	{
		public MeasureProfile(int value, string name)
		{
			Value = value;
			Name = name;
		}

		public int Value { get; private set; }
		public string Name { get; private set; }

		public static List<MeasureProfile> GetCharacteristics()
		{
			List<MeasureProfile> profiles = new List<MeasureProfile>();
			profiles.Add(new MeasureProfile(0, "Continuous"));
			profiles.Add(new MeasureProfile(1, "Sample every 15 s"));
			profiles.Add(new MeasureProfile(2, "Sample every 60 s"));
			return profiles;
		}
	}

	/// <summary>
	/// The probe's display language; the probe holds its index in this list.
	/// </summary>
	public class Languages
	{
		public Languages(string lang, string name)
		{
			Lang = lang;
			Name = name;
		}

		public string Lang { get; private set; }
		public string Name { get; private set; }

		public static List<Languages> GetLanguages()
		{
			List<Languages> languages = new List<Languages>();
			languages.Add(new Languages("en", "English"));
			languages.Add(new Languages("de", "Deutsch"));
			languages.Add(new Languages("fr", "Français"));
			languages.Add(new Languages("es", "Español"));
			return languages;
		}
	}

	public class BatteryStatusEventArgs : EventArgs
	{
		public BatteryStatusEventArgs(List<int> batteries)
		{
			Batteries = batteries;
		}

		/// <summary>
		/// Each battery's charge in percent.
		/// </summary>
		public List<int> Batteries { get; private set; }
	}

	public class FlowRateEventArgs : EventArgs
	{
		public FlowRateEventArgs(double currentValue)
		{
			CurrentValue = currentValue;
		}

		public double CurrentValue { get; private set; }
	}

	public class TotalisersEventArgs : EventArgs
	{
		public double TotalFwd { get; set; }
		public double TotalRev { get; set; }
		public double PartialFwd { get; set; }
		public double PartialRev { get; set; }
	}
}

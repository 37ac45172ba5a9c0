using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Valmebex.Measure;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// A range that a setting must lie in.
	/// </summary>
	public class Limit
	{
		private static ResourceManager resources = new ResourceManager("Valmebex.Logger.PrimeProbe2.UI.Language", Assembly.GetExecutingAssembly());

		public Limit(double min, double max)
		{
			Min = min;
			Max = max;
		}

		public double Min { get; private set; }
		public double Max { get; private set; }

		/// <summary>
		/// Returns "" when the text is a number in range; otherwise the message to show, and ok is cleared.
		/// </summary>
		public string CheckLimit(string text, ref bool ok)
		{
			double value;
			if (!double.TryParse(text, out value))
			{
				ok = false;
				return resources.GetString("srNoValue");
			}
			return CheckLimit(value, ref ok);
		}

		public string CheckLimit(double value, ref bool ok)
		{
			if (value < Min || value > Max)
			{
				ok = false;
				return string.Format("{0} {1}-{2}", resources.GetString("srOutOfRange"), Min, Max);
			}
			return "";
		}
	}

	/// <summary>
	/// Every setting of a probe, as read back or as it will be programmed.
	/// </summary>
	public class PP2Properties : ICloneable
	{
		public delegate void PipeChangedHandler(int newDiameter);
		public delegate void SensorInsertionChangedHandler(SensorInsertion sensorinsertion);

		public event PipeChangedHandler PipeDiameterChanged;
		public event SensorInsertionChangedHandler SensorInsertionChanged;

		/// <summary>
		/// Outside diameter of the sensor's stem, in millimetres; it blocks part of the pipe.
		/// </summary>
		private const double SENSOR_DIAMETER = 25.0;

		private int m_PipeDiameter = 100;
		private SensorInsertion m_InsertionPosition = SensorInsertion.GetPositions(false)[0];
		private bool m_AutomaticFactors = true;

		#region Limits
		public Limit limitPipeDiameter = new Limit(50, 10000);
		public Limit FullScaleLimit = new Limit(0.001, 1000000);
		public Limit limitProfilingFactor = new Limit(0.5, 1.5);
		public Limit limitTimeConstant = new Limit(1, 60);
		public Limit limit331TimeConstant = new Limit(0.1, 120);
		public Limit limitSkipThreshold = new Limit(1, 1000);
		#endregion

		public PP2Properties()
		{
			FlowUnits = FlowUnit.GetUnit(FlowUnit.Units.LitresPerSecond);
			Channel1PulseTime = Channel2PulseTime = new PulseDuration().GetUnits(false)[0];
			MaximumOutputFrequency = new LoggerType(LoggerInfo.eType.Hz10);
			Output1 = Outputs.GetOutputs()[1];
			Output2 = Outputs.GetOutputs()[0];
			MeasureProfile = MeasureProfile.GetCharacteristics()[0];
			Language = Languages.GetLanguages()[0];
			Batteries = new List<int>();
			VelocityEnabled = true;
			UpdateFactors();
		}

		#region Pipe and sensor
		/// <summary>
		/// In whole millimetres.
		/// </summary>
		public int PipeDiameter
		{
			get { return m_PipeDiameter; }
			set
			{
				m_PipeDiameter = value;
				UpdateFactors();
				if (PipeDiameterChanged != null)
				{
					PipeDiameterChanged(value);
				}
			}
		}

		public DataUnitsType PipeDiameterDisplayUnits { get; set; }

		public SensorInsertion InsertionPosition
		{
			get { return m_InsertionPosition; }
			set
			{
				m_InsertionPosition = value;
				UpdateFactors();
				if (SensorInsertionChanged != null)
				{
					SensorInsertionChanged(value);
				}
			}
		}

		public int SensorModel { get; set; }
		public List<int> Batteries { get; set; }
		public bool EmptyPipeDetection { get; set; }
		#endregion

		#region Factors
		/// <summary>
		/// While on, the insertion and profile factors follow the pipe diameter and insertion position.
		/// </summary>
		public bool AutomaticFactors
		{
			get { return m_AutomaticFactors; }
			set
			{
				m_AutomaticFactors = value;
				UpdateFactors();
			}
		}

		public double InsertionFactor { get; set; }
		public double ProfileFactor { get; set; }

		/// <summary>
		/// The stem blocks the pipe in proportion to its share of the diameter and how far it reaches in. The
		/// velocity at 0.121 x diameter from the wall is the mean velocity; at the centre line of a fully
		/// developed profile (power law 1/7) the mean is 0.8167 of it.
		/// </summary>
		private void UpdateFactors()
		{
			if (!m_AutomaticFactors || m_InsertionPosition == null)
			{
				return;
			}
			double blockage = (m_PipeDiameter > SENSOR_DIAMETER) ? SENSOR_DIAMETER / m_PipeDiameter : 0.0;
			InsertionFactor = Math.Round(1.0 - blockage * m_InsertionPosition.Depth, 4);
			ProfileFactor = (m_InsertionPosition.Depth >= 0.5) ? 0.8167 : 1.0;
		}
		#endregion

		#region Scales
		/// <summary>
		/// Centimetres per second at full scale.
		/// </summary>
		public double Velocity { get; set; }
		public bool VelocityEnabled { get; set; }

		public void ResetVelocity()
		{
			Velocity = 0;
		}

		/// <summary>
		/// Full-scale flow in FlowUnits.
		/// </summary>
		public double FullScale { get; set; }
		public Unit FlowUnits { get; set; }

		/// <summary>
		/// Litres per pulse.
		/// </summary>
		public double Channel1Pulses { get; set; }
		public double Channel2Pulses { get; set; }
		public Duration Channel1PulseTime { get; set; }
		public Duration Channel2PulseTime { get; set; }
		public LoggerType MaximumOutputFrequency { get; set; }
		public Outputs Output1 { get; set; }
		public Outputs Output2 { get; set; }
		#endregion

		#region Measure
		public MeasureProfile MeasureProfile { get; set; }
		public double TimeConstant { get; set; }
		public int SkipThreshold { get; set; }

		/// <summary>
		/// The probe's encoding of the cut-off velocity (see PrimeProbe2Logger.CalculateCutOffThreshold).
		/// </summary>
		public double CutOffThreshold { get; set; }
		public bool EnergySaving { get; set; }
		#endregion

		#region Display
		public Languages Language { get; set; }
		public bool TotalFwdReset { get; set; }
		public bool PartialFwdReset { get; set; }
		public bool TotalRevReset { get; set; }
		public bool PartialRevReset { get; set; }
		public bool ResetTotalisers { get; set; }
		#endregion

		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// One change for each setting that other holds differently, under the command by which the pages'
		/// ShowInfo place the info icon beside that setting's field.
		/// </summary>
		public List<ChangeInfo> EqualTo(PP2Properties other)
		{
			List<ChangeInfo> changes = new List<ChangeInfo>();
			Compare(changes, PrimeProbe2Commands.Commands.CmdPipeDiameter, "Pipe diameter", PipeDiameter, other.PipeDiameter);
			Compare(changes, PrimeProbe2Commands.Commands.CmdSensorInsertion, "Sensor insertion", InsertionPosition.Name, other.InsertionPosition.Name);
			Compare(changes, PrimeProbe2Commands.Commands.Command_TimeConstant, "Full scale", FullScale, other.FullScale);
			Compare(changes, PrimeProbe2Commands.Commands.Command_Ch1PulseTime, "Flow units", FlowUnits.Name, other.FlowUnits.Name);
			Compare(changes, PrimeProbe2Commands.Commands.Command_UnitFlow, "Maximum output frequency", MaximumOutputFrequency.CurrentLogger.Name, other.MaximumOutputFrequency.CurrentLogger.Name);
			Compare(changes, PrimeProbe2Commands.Commands.Command_Ch1Pulses, "Pulse duration", Channel1PulseTime.Info, other.Channel1PulseTime.Info);
			Compare(changes, PrimeProbe2Commands.Commands.Command_Ch1PulseValue, "Pulse value", Channel1Pulses, other.Channel1Pulses);
			Compare(changes, PrimeProbe2Commands.Commands.Command_S_Time_const, "Time constant", TimeConstant, other.TimeConstant);
			Compare(changes, PrimeProbe2Commands.Commands.Command_S_Skip_Thrhld, "Skip threshold", SkipThreshold, other.SkipThreshold);
			Compare(changes, PrimeProbe2Commands.Commands.Command_LevelCutoff, "Cut-off", CutOffThreshold, other.CutOffThreshold);
			Compare(changes, PrimeProbe2Commands.Commands.Command_Current_Default, "Energy saving", EnergySaving, other.EnergySaving);
			Compare(changes, PrimeProbe2Commands.Commands.Command_MeasureMode, "Measure profile", MeasureProfile.Name, other.MeasureProfile.Name);
			Compare(changes, PrimeProbe2Commands.Commands.ProgramOutput1, "Output 1", Output1.Description, other.Output1.Description);
			Compare(changes, PrimeProbe2Commands.Commands.ProgramOutput2, "Output 2", Output2.Description, other.Output2.Description);
			Compare(changes, PrimeProbe2Commands.Commands.SETLANGUAGE, "Language", Language.Name, other.Language.Name);
			return changes;
		}

		private static void Compare(List<ChangeInfo> changes, PrimeProbe2Commands.Commands command, string setting, object sent, object held)
		{
			bool equal = (sent is double) ? Math.Abs((double)sent - (double)held) < 1e-9 : object.Equals(sent, held);
			if (!equal)
			{
				changes.Add(new ChangeInfo(command, string.Format(CultureInfo.CurrentCulture, "{0} was sent as {1} and the probe holds {2}", setting, sent, held)));
			}
		}
	}
}

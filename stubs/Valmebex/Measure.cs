// Stand-in for the maker's shared units library (Valmebex.Measure), called members only; not the real library.
using System;
using System.Collections.Generic;

namespace Valmebex.Measure
{
	/// <summary>
	/// A unit of one quantity, held as its factor to that quantity's base unit (m3/s for flow).
	/// </summary>
	public class Unit
	{
		private readonly string m_Quantity;
		private readonly string m_Name;
		private readonly string m_Abreviation;
		private readonly double m_Factor;

		protected Unit( string quantity, string name, string abreviation, double factor )
		{
			m_Quantity = quantity;
			m_Name = name;
			m_Abreviation = abreviation;
			m_Factor = factor;
		}

		public string Name { get { return m_Name; } }
		public string Abreviation { get { return m_Abreviation; } }

		public double ConvertTo( double value, Unit to )
		{
			if ( to.m_Quantity != m_Quantity )
			{
				throw new InvalidOperationException( "Cannot convert " + m_Name + " to " + to.m_Name );
			}
			return value * m_Factor / to.m_Factor;
		}

		public override bool Equals( object obj )
		{
			Unit other = obj as Unit;
			return other != null && other.m_Quantity == m_Quantity && other.m_Name == m_Name;
		}

		public override int GetHashCode()
		{
			return m_Name.GetHashCode();
		}

		public override string ToString()
		{
			return m_Name;
		}
	}

	public class FlowUnit : Unit
	{
		// GetUnits() returns the units in this order; index 25 (LitresPerSecond) is CurrentFlow's default.
		public enum Units
		{
			meter3_second,
			meter3_minute,
			meter3_hour,
			meter3_day,
			LitresPerMinute,
			LitresPerHour,
			LitresPerDay,
			USGallonsPerSecond,
			USGallonsPerMinute,
			USGallonsPerHour,
			USGallonsPerDay,
			USMillionGallonsPerDay,
			ImperialGallonsPerSecond,
			ImperialGallonsPerMinute,
			ImperialGallonsPerHour,
			ImperialGallonsPerDay,
			ImperialMillionGallonsPerDay,
			Feet3PerSecond,
			Feet3PerMinute,
			Feet3PerHour,
			Feet3PerDay,
			MegalitresPerDay,
			AcreFeetPerDay,
			BarrelsPerHour,
			BarrelsPerDay,
			LitresPerSecond
		}

		private const double LITRE = 0.001;
		private const double US_GALLON = 0.003785411784;
		private const double IMP_GALLON = 0.00454609;
		private const double FOOT3 = 0.028316846592;
		private const double ACRE_FOOT = 1233.48183754752;
		private const double BARREL = 42 * US_GALLON;
		private const double MINUTE = 60, HOUR = 3600, DAY = 86400;

		private static readonly object[,] m_Table = new object[,]
		{
			{ "Cubic metres per second", "m3/s", 1.0 },
			{ "Cubic metres per minute", "m3/min", 1.0 / MINUTE },
			{ "Cubic metres per hour", "m3/h", 1.0 / HOUR },
			{ "Cubic metres per day", "m3/day", 1.0 / DAY },
			{ "Litres per minute", "l/min", LITRE / MINUTE },
			{ "Litres per hour", "l/h", LITRE / HOUR },
			{ "Litres per day", "l/day", LITRE / DAY },
			{ "US gallons per second", "USgps", US_GALLON },
			{ "US gallons per minute", "USgpm", US_GALLON / MINUTE },
			{ "US gallons per hour", "USgph", US_GALLON / HOUR },
			{ "US gallons per day", "USgpd", US_GALLON / DAY },
			{ "US million gallons per day", "USMgd", 1e6 * US_GALLON / DAY },
			{ "Imperial gallons per second", "Igps", IMP_GALLON },
			{ "Imperial gallons per minute", "Igpm", IMP_GALLON / MINUTE },
			{ "Imperial gallons per hour", "Igph", IMP_GALLON / HOUR },
			{ "Imperial gallons per day", "Igpd", IMP_GALLON / DAY },
			{ "Imperial million gallons per day", "IMgd", 1e6 * IMP_GALLON / DAY },
			{ "Cubic feet per second", "ft3/s", FOOT3 },
			{ "Cubic feet per minute", "ft3/min", FOOT3 / MINUTE },
			{ "Cubic feet per hour", "ft3/h", FOOT3 / HOUR },
			{ "Cubic feet per day", "ft3/day", FOOT3 / DAY },
			{ "Megalitres per day", "Ml/day", 1e6 * LITRE / DAY },
			{ "Acre-feet per day", "acre-ft/day", ACRE_FOOT / DAY },
			{ "Barrels per hour", "bbl/h", BARREL / HOUR },
			{ "Barrels per day", "bbl/day", BARREL / DAY },
			{ "Litres per second", "l/s", LITRE }
		};

		public FlowUnit( Units unit )
			: base( "flow", (string)m_Table[(int)unit, 0], (string)m_Table[(int)unit, 1], (double)m_Table[(int)unit, 2] )
		{
		}

		public static List<FlowUnit> GetUnits()
		{
			List<FlowUnit> units = new List<FlowUnit>();
			foreach ( Units unit in Enum.GetValues( typeof( Units ) ) )
			{
				units.Add( new FlowUnit( unit ) );
			}
			return units;
		}

		public static FlowUnit GetUnit( Units unit )
		{
			return new FlowUnit( unit );
		}
	}

	public enum DataUnitsEnum
	{
		Millimeters,
		Inch,
		MetersPerSecond,
		FeetPerSecond,
		CentiMetersPerSeconds,
		InchPerSecond
	}

	public class DataUnitsType
	{
		// Per DataUnitsEnum value: display text, factor to the base unit (m or m/s), and whether it is a velocity.
		private static readonly string[] m_Text = { "mm", "inch", "m/s", "ft/s", "cm/s", "in/s" };
		private static readonly double[] m_Factor = { 0.001, 0.0254, 1.0, 0.3048, 0.01, 0.0254 };
		private static readonly bool[] m_Velocity = { false, false, true, true, true, true };

		private readonly DataUnitsEnum m_Unit;

		public DataUnitsType( DataUnitsEnum unit )
		{
			m_Unit = unit;
		}

		public DataUnitsEnum DataUnitsEnum { get { return m_Unit; } }

		public static double ConvertUnits( double value, DataUnitsEnum from, DataUnitsEnum to )
		{
			if ( m_Velocity[(int)from] != m_Velocity[(int)to] )
			{
				throw new InvalidOperationException( "Cannot convert " + m_Text[(int)from] + " to " + m_Text[(int)to] );
			}
			return value * m_Factor[(int)from] / m_Factor[(int)to];
		}

		public override bool Equals( object obj )
		{
			DataUnitsType other = obj as DataUnitsType;
			return other != null && other.m_Unit == m_Unit;
		}

		public override int GetHashCode()
		{
			return (int)m_Unit;
		}

		public override string ToString()
		{
			return m_Text[(int)m_Unit];
		}
	}
}

// Stand-in for the probe itself (a device): answers on the far side of the serial or USB link, in-process.
// It is attached only when the environment variable PRIMEPROBE_STANDIN describes it, e.g.
//   PRIMEPROBE_STANDIN="link=serial:1;firmware=3.40;model=16;serial=PP2-1001;batteries=85,60;flow=12.5;totals=1500,20,150,2"
// (link serial:<port> or usb). It keeps what is written, to its registers' resolution, and answers reads from it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Valmebex.Logger.Probe
{
	public class ProbeStandIn
	{
		public const string SETTING = "PRIMEPROBE_STANDIN";

		private static ProbeStandIn s_Attached;
		private static string s_AttachedSetting;

		/// <summary>
		/// Decimals each numeric register keeps; a value written with more is stored rounded.
		/// </summary>
		private static readonly Dictionary<string, int> s_Decimals = new Dictionary<string, int>
		{
			{ "PIPED", 0 }, { "INSPOS", 0 }, { "FUNIT", 0 }, { "FSCAL", 3 }, { "P1VAL", 6 }, { "P2VAL", 6 },
			{ "P1DUR", 0 }, { "P2DUR", 0 }, { "MAXF", 0 }, { "OUT1", 0 }, { "OUT2", 0 }, { "PROF", 0 },
			{ "TCONST", 1 }, { "SKIPT", 0 }, { "CUTOFF", 1 }, { "ENSAVE", 0 }, { "EMPTYP", 0 }, { "AUTOF", 0 },
			{ "INSF", 4 }, { "PROFF", 4 }, { "LANG", 0 }, { "VELO", 3 }, { "PDUNIT", 0 }
		};

		private static readonly string[] s_Totals = { "TOTF", "TOTR", "PARTF", "PARTR" };

		private readonly Dictionary<string, string> m_Registers = new Dictionary<string, string>();
		private readonly List<string> m_Received = new List<string>();

		public CommsType Link { get; private set; }
		public int Port { get; private set; }
		public double Firmware { get; private set; }

		/// <summary>
		/// Every line the probe received, in order.
		/// </summary>
		public List<string> Received
		{
			get { return m_Received; }
		}

		public ProbeStandIn( string setting )
		{
			Link = CommsType.Serial;
			Port = 1;
			Firmware = 0;
			string[] defaults = { "PIPED=100", "INSPOS=0", "FUNIT=25", "FSCAL=10.00", "P1VAL=1.000", "P2VAL=1.000", "P1DUR=0",
				"P2DUR=0", "MAXF=1", "OUT1=1", "OUT2=2", "PROF=1", "TCONST=4.0", "SKIPT=20", "CUTOFF=0.5", "ENSAVE=1", "EMPTYP=0",
				"AUTOF=1", "INSF=1.0000", "PROFF=1.0000", "LANG=0", "VELO=100.0", "PDUNIT=0", "MODEL=16", "SN=PP2-0001",
				"BATT=100", "FLOW=0", "TOTF=0", "TOTR=0", "PARTF=0", "PARTR=0" };
			foreach ( string line in defaults )
			{
				string[] pair = line.Split( '=' );
				m_Registers[pair[0]] = pair[1];
			}

			foreach ( string part in setting.Split( ';' ) )
			{
				string[] pair = part.Split( new char[] { '=' }, 2 );
				if ( pair.Length != 2 )
				{
					continue;
				}
				string value = pair[1].Trim();
				switch ( pair[0].Trim().ToLowerInvariant() )
				{
					case "link":
						string[] link = value.Split( ':' );
						Link = link[0].Equals( "usb", StringComparison.OrdinalIgnoreCase ) ? CommsType.USB : CommsType.Serial;
						Port = link.Length > 1 ? int.Parse( link[1] ) : 1;
						break;
					case "firmware":
						Firmware = double.Parse( value, CultureInfo.InvariantCulture );
						break;
					case "model":
						m_Registers["MODEL"] = value;
						break;
					case "serial":
						m_Registers["SN"] = value;
						break;
					case "batteries":
						m_Registers["BATT"] = value;
						break;
					case "flow":
						m_Registers["FLOW"] = value;
						break;
					case "totals":
						string[] totals = value.Split( ',' );
						for ( int i = 0; i < totals.Length && i < s_Totals.Length; i++ )
						{
							m_Registers[s_Totals[i]] = totals[i];
						}
						break;
				}
			}
			// A PrimeProbe3+ (USB) counts its firmware from 1.00.
			if ( Firmware == 0 )
			{
				Firmware = ( Link == CommsType.USB ) ? 1.00 : 3.40;
			}
		}

		/// <summary>
		/// The probe attached to the given link, or null. The same probe (and what it holds) answers until the
		/// setting changes.
		/// </summary>
		public static ProbeStandIn Find( CommsType link, int port )
		{
			ProbeStandIn probe = Attached;
			if ( probe == null || probe.Link != link || ( link == CommsType.Serial && probe.Port != port ) )
			{
				return null;
			}
			return probe;
		}

		public static ProbeStandIn Attached
		{
			get
			{
				string setting = Environment.GetEnvironmentVariable( SETTING );
				lock ( typeof( ProbeStandIn ) )
				{
					if ( string.IsNullOrEmpty( setting ) )
					{
						s_Attached = null;
					}
					else if ( s_Attached == null || setting != s_AttachedSetting )
					{
						s_Attached = new ProbeStandIn( setting );
					}
					s_AttachedSetting = setting;
					return s_Attached;
				}
			}
		}

		/// <summary>
		/// The register's value as the probe holds it.
		/// </summary>
		public string this[string register]
		{
			get { return m_Registers[register]; }
			set { m_Registers[register] = value; }
		}

		/// <summary>
		/// Answers one command line: "KEY?" reads a register ("KEY=value"), "KEY=value" writes one ("OK"),
		/// anything the probe does not know gets "ERR".
		/// </summary>
		public string Receive( string line )
		{
			lock ( this )
			{
				line = line.Trim();
				m_Received.Add( line );
				if ( line == "VER?" )
				{
					return "VER=" + ( Link == CommsType.USB ? "PP3+" : "PP2" ) + "," + Firmware.ToString( "F2", CultureInfo.InvariantCulture );
				}
				if ( line.EndsWith( "?" ) )
				{
					string key = line.TrimEnd( '?' );
					return m_Registers.ContainsKey( key ) ? key + "=" + m_Registers[key] : "ERR";
				}

				int equals = line.IndexOf( '=' );
				if ( equals < 0 )
				{
					return "ERR";
				}
				string register = line.Substring( 0, equals );
				string value = line.Substring( equals + 1 );
				if ( register == "STBYC" )
				{
					return Firmware >= 3.10 ? "OK" : "ERR";
				}
				if ( register.StartsWith( "RST" ) && Array.IndexOf( s_Totals, register.Substring( 3 ) ) >= 0 )
				{
					if ( value == "1" )
					{
						m_Registers[register.Substring( 3 )] = "0";
					}
					return "OK";
				}

				int decimals;
				double number;
				if ( !s_Decimals.TryGetValue( register, out decimals ) ||
					!double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out number ) )
				{
					return "ERR";
				}
				m_Registers[register] = number.ToString( "F" + decimals, CultureInfo.InvariantCulture );
				return "OK";
			}
		}
	}
}

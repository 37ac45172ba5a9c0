// Stand-in for the maker's shared logger library (Valmebex.Logger): the serial and USB links and progress
// updates, called members only; not the real library. The links reach the probe stand-in (stubs/Probe).
using System;
using Valmebex.Logger.Probe;

namespace Valmebex.Logger
{
	public enum CommsType
	{
		Serial,
		USB
	}

	public class SerialSettings
	{
		public byte Port { get; set; }
	}

	/// <summary>
	/// A line-based link to a probe: each command is one ASCII line ending in "\r\n", and the probe answers
	/// with one line.
	/// </summary>
	public class ProbeLink
	{
		private readonly CommsType m_Type;
		private ProbeStandIn m_Probe;

		public ProbeLink( CommsType type )
		{
			m_Type = type;
			Settings = new SerialSettings();
			Settings.Port = 1;
		}

		public SerialSettings Settings { get; private set; }

		public bool IsOpen
		{
			get { return m_Probe != null; }
		}

		/// <summary>
		/// Opens the link; false when no probe answers on it.
		/// </summary>
		public bool Open()
		{
			m_Probe = ProbeStandIn.Find( m_Type, Settings.Port );
			return m_Probe != null;
		}

		public void Close()
		{
			m_Probe = null;
		}

		public string Send( string line )
		{
			if ( m_Probe == null )
			{
				throw new InvalidOperationException( "The link is not open" );
			}
			return m_Probe.Receive( line );
		}
	}

	public delegate void ProgressUpdateEvent( object sender, ProgressUpdate e );

	public class ProgressUpdate : EventArgs
	{
		/// <summary>
		/// Callers name the same update in several ways; equal values are one update.
		/// </summary>
		public enum UpdateType
		{
			Text,
			SetText = Text,
			Value,
			SetValue = Value,
			Max,
			Footer,
			SetVelocity = Footer,
			Title,
			SetVelocityText = Title,
			Clear,
			Increment
		}

		public ProgressUpdate( UpdateType type, string value )
		{
			Type = type;
			Value = value;
		}

		public UpdateType Type { get; private set; }

		public string Value { get; private set; }

		private static void Raise( ProgressUpdateEvent handler, object sender, UpdateType type, string value )
		{
			if ( handler != null )
			{
				handler( sender, new ProgressUpdate( type, value ) );
			}
		}

		public static void SetText( ProgressUpdateEvent handler, object sender, string text )
		{
			Raise( handler, sender, UpdateType.Text, text );
		}

		public static void SetFooter( ProgressUpdateEvent handler, object sender, string text )
		{
			Raise( handler, sender, UpdateType.Footer, text );
		}

		public static void SetTitle( ProgressUpdateEvent handler, object sender, string text )
		{
			Raise( handler, sender, UpdateType.Title, text );
		}

		public static void SetValue( ProgressUpdateEvent handler, object sender, double value )
		{
			Raise( handler, sender, UpdateType.Value, value.ToString( System.Globalization.CultureInfo.CurrentCulture ) );
		}

		public static void SetMax( ProgressUpdateEvent handler, object sender, int max )
		{
			Raise( handler, sender, UpdateType.Max, max.ToString() );
		}

		public static void Step( ProgressUpdateEvent handler, object sender )
		{
			Raise( handler, sender, UpdateType.Increment, null );
		}
	}
}

/*
 * Loads the port at construction into the caller's variable only when the file exists and its
 * trimmed text parses as a byte, otherwise leaving it unchanged; Save creates the folder if needed
 * and overwrites the file.
 */
using System;
using System.IO;

namespace Valmebex.Logger.PrimeProbe2.UI
{
	/// <summary>
	/// Keeps the serial port per user in <ApplicationData>/<name>/<name>.port.
	/// </summary>
	public class UserProperties
	{
		private string m_strFile;

		public UserProperties(ref byte port, string name)
		{
			m_strFile = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name), name + ".port");
			byte bSaved;
			if(File.Exists(m_strFile) && byte.TryParse(File.ReadAllText(m_strFile).Trim(), out bSaved))
			{
				port = bSaved;
			}
		}

		public void Save(ref byte port)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(m_strFile));
			File.WriteAllText(m_strFile, port.ToString());
		}
	}
}

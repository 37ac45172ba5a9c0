// Stand-in for the maker's shared utilities library (Valmebex.Utilities), called members only; not the real library.
using System;
using System.Reflection;
using System.Resources;

namespace Valmebex.Utilities
{
	public class ResourceManagerEx : ResourceManager
	{
		public ResourceManagerEx( string baseName, Assembly assembly )
			: base( baseName, assembly )
		{
		}
	}

	public static class ADSUtilities
	{
		/// <summary>
		/// Off unless the environment variable PRIMEPROBE_ADS is "1".
		/// </summary>
		public static bool IsADSVersion()
		{
			return Environment.GetEnvironmentVariable( "PRIMEPROBE_ADS" ) == "1";
		}
	}
}

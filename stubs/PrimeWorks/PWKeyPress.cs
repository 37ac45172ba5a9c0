// Stand-in for the host program's key press filter for number boxes (PrimeWorks.CommonLib); not the real library.
using System.Globalization;
using System.Windows.Forms;

namespace PrimeWorks.CommonLib
{
	public static class PWKeyPress
	{
		/// <summary>
		/// Returns true (drop the key) unless the key is a control key, a digit, or the first
		/// decimal point when allowDecimal is set.
		/// </summary>
		public static bool Validate(string text, char key, bool allowDecimal)
		{
			if(char.IsControl(key) || char.IsDigit(key))
			{
				return false;
			}
			string strPoint = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
			if(allowDecimal && key.ToString() == strPoint && !text.Contains(strPoint))
			{
				return false;
			}
			return true;
		}

		public static bool Validate(TextBox box, char key)
		{
			return Validate(box.Text, key, true);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Host;
using PrimeWorks.PlugIn;
using Valmebex.Logger.Probe;

namespace Tests
{
	/// <summary>
	/// The plug-in loaded in the host stand-in with a probe stand-in attached as the setting describes. Message
	/// boxes are answered (OK) and their texts kept, as a user would read and close them.
	/// </summary>
	public class HostSession : IDisposable
	{
		public readonly HostWindow Host;
		public readonly List<string> Messages = new List<string>();
		private readonly Timer m_Timer = new Timer();

		public HostSession(string probe)
		{
			Environment.SetEnvironmentVariable(ProbeStandIn.SETTING, probe);
			Host = new HostWindow();
			Host.LoadPlugIn();
			m_Timer.Interval = 50;
			m_Timer.Tick += delegate { CloseMessageBoxes(); };
			m_Timer.Start();
		}

		public ProbeStandIn Probe
		{
			get { return ProbeStandIn.Attached; }
		}

		public IPlugBI PlugIn
		{
			get { return Host.PlugIn; }
		}

		/// <summary>
		/// Clicks the menu item reached through the given texts, e.g. "PrimeProbe2", "Program...".
		/// </summary>
		public void Click(params string[] path)
		{
			Menu menu = Host.Menu;
			MenuItem item = null;
			foreach (string text in path)
			{
				item = null;
				foreach (MenuItem child in menu.MenuItems)
				{
					if (child.Text == text)
					{
						item = child;
					}
				}
				Assert(item != null, "no menu item " + text);
				menu = item;
			}
			item.PerformClick();
		}

		public T OpenForm<T>() where T : Form
		{
			for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
			{
				if (Application.OpenForms[i] is T)
				{
					return (T)Application.OpenForms[i];
				}
			}
			return null;
		}

		/// <summary>
		/// A private field of the form, e.g. a button to press.
		/// </summary>
		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		public static void Press(object owner, string button)
		{
			Field<Button>(owner, button).PerformClick();
		}

		/// <summary>
		/// Lets the message loop run until the condition holds (ten seconds at most).
		/// </summary>
		public void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!condition() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			string open = "";
			foreach (Form form in Application.OpenForms)
			{
				open += " " + form.GetType().Name;
			}
			Assert(condition(), "timed out with these forms open:" + open);
		}

		/// <summary>
		/// True when a message box has shown text containing the part.
		/// </summary>
		public bool Said(string part)
		{
			return Messages.Exists(delegate(string message) { return message.Contains(part); });
		}

		private void CloseMessageBoxes()
		{
			for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
			{
				Form form = Application.OpenForms[i];
				if (form.GetType().Name == "MessageBoxForm")
				{
					FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					Messages.Add((string)text.GetValue(form));
					form.DialogResult = DialogResult.OK;
				}
			}
		}

		private static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				throw new InvalidOperationException(message);
			}
		}

		public void Dispose()
		{
			m_Timer.Stop();
			for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
			{
				Application.OpenForms[i].Close();
			}
			Host.Dispose();
			Environment.SetEnvironmentVariable(ProbeStandIn.SETTING, null);
			// Looking with no setting detaches the probe, so the next session starts with a new one.
			Assert(ProbeStandIn.Attached == null, "probe still attached");
		}
	}
}

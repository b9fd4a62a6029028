/*
 * Builds a startup-tips window in code and links its checkbox to a per-user registry value. The
 * checkbox starts from ShowStartupPage, and each toggle writes the new value back at once.
 */
namespace Zalvazo.ProfileEditorControl
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// The startup tips page, with its "show at startup" choice kept for the user.
	/// </summary>
	public class StartupPage : Form
	{
		private const string SettingsKey = @"Software\SmartTechnology";
		private const string ShowValue = "ShowStartupPage";

		private readonly CheckBox m_showAtStartup = new CheckBox();

		public StartupPage()
		{
			Label tips = new Label();
			tips.Text = "Tips:\n\n- Plug in your controller, and the editor shows it.\n- Press a control on the controller to select it in the editor.\n- Save your profile, then press Profile to send it to the controller.\n- Test runs the profile on the controller until you press OK.";
			tips.Dock = DockStyle.Fill;
			tips.Padding = new Padding(10);

			this.m_showAtStartup.Text = "Show this page at startup";
			this.m_showAtStartup.Dock = DockStyle.Bottom;
			this.m_showAtStartup.Checked = ShowStartupPage;
			// Writes to the registry on every change, not when the form closes.
			this.m_showAtStartup.CheckedChanged += delegate { ShowStartupPage = this.m_showAtStartup.Checked; };

			this.Text = "Startup tips";
			this.ClientSize = new Size(400, 220);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Controls.Add(tips);
			// The Fill label is added before the Bottom checkbox, so the checkbox docks first and
			// the label fills the space that remains.
			this.Controls.Add(this.m_showAtStartup);
		}

		public static bool ShowStartupPage
		{
			get
			{
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(SettingsKey))
				{
					object value = (key == null) ? null : key.GetValue(ShowValue);
					// A missing key or value counts as true, a stored 0 as false and any other
					// number as true.
					return (value == null) || Convert.ToInt32(value) != 0;
				}
			}
			set
			{
				// CreateSubKey opens the key or creates it, so the first write works on a fresh
				// user profile.
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(SettingsKey))
				{
					key.SetValue(ShowValue, value ? 1 : 0);
				}
			}
		}
	}
}

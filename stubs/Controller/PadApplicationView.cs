// Stand-in for a controller's plug-in dll: the application view, the main window's content (WPF, code only).
namespace StandInPad
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Forms.Integration;

	using SaiNode.Schema.SD;

	using Zalvazo.CustomArgs;
	using Zalvazo.DeviceSeeds;
	using Zalvazo.Interfaces;

	/// <summary>
	/// A bar of buttons, the seed list and the version strings above the re-hosted editor.
	/// The help buttons pass empty urls, so the program's own addresses apply.
	/// </summary>
	internal class PadApplicationView : UserControl, IApplicationView
	{
		private readonly WindowsFormsHost	m_editor = new WindowsFormsHost();
		private readonly ComboBox			m_seeds = new ComboBox();
		private readonly TextBlock			m_driverVersion = new TextBlock();
		private readonly TextBlock			m_softwareVersion = new TextBlock();

		public event EventHandler							Close_Clicked;
		public event EventHandler							Maximize_Clicked;
		public event EventHandler							Minimize_Clicked;
		public event EventHandler							ShowTips_Clicked;
		public event EventHandler							ProgrammingVisible_Changed;
		public event EventHandler<ContactUsArgs>			ContactUs_Clicked;
		public event EventHandler<DownloadProfilesArgs>		DownloadProfiles_Clicked;
		public event EventHandler<DownloadSoftwareArgs>		DownloadSoftware_Clicked;
		public event EventHandler<ViewManualArgs>			ViewManual_Clicked;

		public PadApplicationView()
		{
			StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal };
			this.AddButton(bar, "Close", () => Raise(this.Close_Clicked, EventArgs.Empty));
			this.AddButton(bar, "Maximize", () => Raise(this.Maximize_Clicked, EventArgs.Empty));
			this.AddButton(bar, "Minimize", () => Raise(this.Minimize_Clicked, EventArgs.Empty));
			this.AddButton(bar, "Tips", () => Raise(this.ShowTips_Clicked, EventArgs.Empty));
			this.AddButton(bar, "Contact us", () => Raise(this.ContactUs_Clicked, new ContactUsArgs(string.Empty)));
			this.AddButton(bar, "Profiles", () => Raise(this.DownloadProfiles_Clicked, new DownloadProfilesArgs(string.Empty)));
			this.AddButton(bar, "Software", () => Raise(this.DownloadSoftware_Clicked, new DownloadSoftwareArgs(string.Empty)));
			this.AddButton(bar, "Manual", () => Raise(this.ViewManual_Clicked, new ViewManualArgs(string.Empty, string.Empty)));
			bar.Children.Add(this.m_seeds);
			bar.Children.Add(this.m_driverVersion);
			bar.Children.Add(this.m_softwareVersion);
			this.m_seeds.SelectionChanged += (sender, e) => Seeds.Instance.CurIndex = this.m_seeds.SelectedIndex;
			this.m_editor.IsVisibleChanged += (sender, e) => Raise(this.ProgrammingVisible_Changed, EventArgs.Empty, sender);

			DockPanel.SetDock(bar, Dock.Top);
			DockPanel layout = new DockPanel();
			layout.Children.Add(bar);
			layout.Children.Add(this.m_editor);
			this.Content = layout;
		}

		public List<Seed>			SeedList
		{
			set { this.m_seeds.ItemsSource = value; }
		}

		public WindowsFormsHost		ProfileEditor
		{
			get { return this.m_editor; }
		}

		public bool					WindowResizeable
		{
			get { return true; }
		}

		public int					WindowWidth
		{
			get { return 750; }
		}

		public int					WindowHeight
		{
			get { return 750; }
		}

		public string				DriverVersionString
		{
			set { this.m_driverVersion.Text = value; }
		}

		public string				SoftwareVersionString
		{
			set { this.m_softwareVersion.Text = value; }
		}

		/// <summary>Shows the current seed in the seed list.</summary>
		public void					Initialize(Controller controller, Profile profile)
		{
			this.m_seeds.SelectedIndex = Seeds.Instance.CurIndex;
		}

		/// <summary>Lets the editor go, so that the next application view can host it.</summary>
		public void					Uninitialize()
		{
			this.m_editor.Child = null;
		}

		private void				AddButton(Panel bar, string text, Action click)
		{
			Button button = new Button { Content = text, Margin = new Thickness(2) };
			button.Click += (sender, e) => click();
			bar.Children.Add(button);
		}

		private void				Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
		{
			if (handler != null)
				handler(this, args);
		}

		private void				Raise(EventHandler handler, EventArgs args, object sender = null)
		{
			if (handler != null)
				handler(sender ?? this, args);
		}
	}
}

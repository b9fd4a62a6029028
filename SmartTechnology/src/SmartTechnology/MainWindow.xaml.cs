using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Reflection;


using Zalvazo.Devices;
using Zalvazo.Interfaces;
using Zalvazo.ProfileEditorControl;

namespace SmartTechnology
{
    /// <summary>
    /// Interaction logic for SmartTechnology.xaml
    /// </summary>
    public sealed partial class MainWindow
    {
        private const string Identifier = "ST: ";
        private const int WindowMinimumWidthConst = 750;
        private const int WindowMinimumHeightConst = 750;

        private Zalvazo.ProfileEditorControl.MainForm m_mainForm;
        private bool m_windowSizedChanged = false;
        private bool m_editorNeedsDevicePluggedIn = true;
        private bool m_showStartupTip = true;
        private string m_connectedDevice = null;
        private WindowRestore m_windowRestore;
        private List<Zalvazo.DeviceSeeds.Seed> m_seeds;
        private string m_currentSkinId = string.Empty;
        private string m_singleControllerDllFilename = string.Empty;
        private IProfileDevice m_loadedControllerDll = null;
        private IApplicationView m_loadedApplicationView = null;
        private Guid m_linkAlias = Guid.Empty;
        private Guid m_linkBalias = Guid.Empty;
        private bool m_showingError = false;
        private Guid m_defaultAlias;
        private Guid m_defaultBalias;
        private System.Windows.SplashScreen m_splashScreen;
        private IProfileEvents m_profileEvents;
        private ViewManager m_viewManager = ViewManager.Instance.Manager;
        private VersionInfo m_driverVersion;
        private System.Version m_softwareVersion;
        private System.Threading.ManualResetEvent m_waitForControllDllToLoad = new System.Threading.ManualResetEvent(false);

        public MainWindow()
        {
            WindowMinimumWidth = WindowMinimumWidthConst;
            WindowMinimumHeight = WindowMinimumHeightConst;

            try
            {
                // Reading any saved setting forces the user settings file to load, so a damaged
                // file shows up here, before the splash screen or any plug-in exists.
                double a = SmartTechnology.Properties.Settings.Default.left;        
            }
            catch (Exception ex)
            {
                // The settings exception carries the failing file's path between parentheses in
                // its inner exception's text; words[1] is the text inside the first pair. An
                // exception with no inner exception, or with no parentheses in that text, throws
                // again from inside this handler.
                string str = ex.InnerException.ToString();
                var words = str.Split(new Char[] { '(', ')' });
                string FileName = words[1];
                if (File.Exists(FileName))
                {
                    // Deleting the settings file and starting a fresh copy of this executable lets
                    // the new process begin with default settings.
                    File.Delete(FileName);
                    System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo(System.Reflection.Assembly.GetExecutingAssembly().Location));
                }
                // This process always ends here, whether or not the file was found and a new copy
                // was started.
                throw new SystemException("SilentlyShutDown");
            }

            // The splash screen is shown without auto-close, so it stays up until
            // CloseSplashScreen runs in OnApplyTemplate or in Event_Window_Closing.
            m_splashScreen = new System.Windows.SplashScreen("SplashScreen.png");
            m_splashScreen.Show(false);

            // ensure this thread is in english as we have to call GrabInterface() from various places 
            // and if its not in english when GrabInterface() tries to load a profile editor dll we will
            // get a file not found error.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");

            // ensure the localization stuff is restored BEFORE any of the profile editor dlls get loaded.
            Zalvazo.Localization.Language.RestoreLocalization();

            // this was the original problem for mouse drag issue after install. This sets up the mouse 
            // hook object.
            m_profileEvents = Zalvazo.ProfileEvents.EventsInstance.Events;

            // The event hookups below name controls from the XAML, so they have to come after
            // InitializeComponent.
            InitializeComponent();

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(Event_IsVisibleChanged);
            this.SourceInitialized += new EventHandler(Event_SourceInitialized);
            ContextMenu_Close.Click += new RoutedEventHandler(Event_CloseButton_Clicked);
            ContextMenu_Maximize.Click += new RoutedEventHandler(Event_MaximizeButton_Clicked);
            ContextMenu_Minimize.Click += new RoutedEventHandler(Event_MinimizeButton_Clicked);

            // The title follows the executable's file name, so renaming the executable renames the
            // window.
            Window.Title = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// These are static, so every MainWindow shares them. WindowResizable and
        /// WindowNotResizable keep them equal to the window's MinWidth and MinHeight.
        /// </summary>
        public static int WindowMinimumWidth { get; set; }

        public static int WindowMinimumHeight { get; set; }
       
        private bool IsSingleInstanceDll
        {
            get
            {
                return !string.IsNullOrEmpty(m_singleControllerDllFilename);
            }
        }

        /// <summary>
        /// Setting this property also pushes the new text to the loaded application view, so
        /// callers should not need a separate UpdateDriverVersion call.
        /// </summary>
        private VersionInfo DriverVersion
        {
            get
            {
                return m_driverVersion;
            }
            set
            {
                m_driverVersion = value;
                UpdateDriverVersion();
            }
        }

        public override void OnApplyTemplate()
        {
            // close the splash screen right BEFORE the profile editor is about to
            // show itself. This is the perfect time to close as its just before
            // the application is about to be seen by the user.
            CloseSplashScreen();

            base.OnApplyTemplate();
            
            // The editor host starts hidden on every pass and is only made visible again further
            // down when no error grid is showing.
            this.ProfileEditor.Visibility = Visibility.Hidden;

            // Once an error grid is showing, later template passes leave the window as it is. This
            // also skips starting the device manager and the wait below.
            if (m_showingError)
                return;

            // shows a grid with an OK button that tells the user to contact tech support.
            if (Zalvazo.DeviceSeeds.Seeds.Instance.SeedCount == 0)
            {
                this.w_noSeeds.Visibility = Visibility.Visible;
                m_showingError = true;
                WindowNotResizable((int)this.w_noSeeds.Width, (int)this.w_noSeeds.Height);
            }


            // profile editor is now waiting for a device to be plugged in.
            if (Zalvazo.DeviceSeeds.Seeds.Instance.ShowSeedList)
            {
                m_editorNeedsDevicePluggedIn = false;
            }

            // if there is no seed plugged in this means that the profile editor was run with -auto
            // but with the wrong device plugged in
            if (!Zalvazo.DeviceSeeds.Seeds.Instance.CurSeedPluggedIn && !m_showingError)
            {
                if (m_editorNeedsDevicePluggedIn)
                {
                    w_noControllers.Visibility = Visibility.Visible;
                    m_showingError = true;
                    WindowNotResizable((int)this.w_noControllers.Width, (int)this.w_noControllers.Height);
                }
            }

            if (!m_showingError)
            {
                ProfileEditor.Visibility = Visibility.Visible;
                // Fixed 500 by 500 values are passed here. The window's minimum size stays at the
                // values set in the constructor unless a resize call changes it.
                this.m_windowRestore = new WindowRestore(this, 500, 500, this.Left, this.Top, this.WindowState);
            }

            // Device plug and unplug events start arriving only after this call. Handlers
            // registered in ProfileEditor_Initialized are already in place by then.
            ConnectedDevicesManager.Instance.Manager.Start();
            ApplyLocalizationStrings();

            // make suer that we cant have the situation where a user pulls out the usb connector as we
            // are loading the dll as an interface, if this happens before the dll ends up in the appDomain
            // then the application will exit (normally).
            m_waitForControllDllToLoad.WaitOne(2000);
        }
       
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (m_mainForm != null)
            {
                // Controller input is routed to the hosted form only while this window is active.
                m_mainForm.ActiveHidControlInput();
            }
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            if (m_mainForm != null)
            {
                m_mainForm.DeactivateHidControlInput();
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            // dont show any startup yet if there is no controller detected, wait until there is one.
            if (m_showingError)
                return;

            Guid balias = Zalvazo.DeviceSeeds.Seeds.Instance.CurBalias;

            // Startup tips are never shown for these two balias values, or when single-dll startup
            // has already cleared m_showStartupTip.
            if (balias.Equals( new Guid("49a934cf-79af-4ad0-8971-84735cec20e1")))
                m_showStartupTip = false;

            if( balias.Equals( new Guid("c265e53d-8e01-4623-82df-a6f16047a580")))
                m_showStartupTip = false;

            if (m_showStartupTip)
            {
                if (StartupPage.ShowStartupPage)
                {
                    StartupPage ps = new StartupPage();
                    ps.Show();
                }
            }
        }

        protected override void OnMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // With no resize, the window is sized to an error grid or to a fixed-size view.
            // Marking the event handled stops it from going further.
            if (Window.ResizeMode == ResizeMode.NoResize)
            {
                e.Handled = true;
            }
            base.OnMouseRightButtonUp(e);
        }

        /// <summary>
        /// Loads the controller dll interface for the given balias, falling back to the
        /// default controller dll when there is none for the device.
        /// </summary>
        /// <param name="balias"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static IProfileDevice GetDeviceInterface(Guid balias, out string filename)
        {
            IProfileDevice controllerDll = null;

            string deviceFile = Zalvazo.File.Filenames.MakeDeviceDLLFilename(balias);
            string defaultFile = Zalvazo.File.Filenames.MakeDeviceDLLFilename("default");

            filename = string.Empty;

            controllerDll = MainWindow.GetDeviceInterface(deviceFile);
            if (controllerDll != null)
            {
                filename = deviceFile;
            }
            else
            {
                controllerDll = MainWindow.GetDeviceInterface(defaultFile);
                if (controllerDll != null)
                {
                    filename = defaultFile;
                }
            }

            return controllerDll;
        }

        /// <summary>
        /// Loads the controller dll interface from the given file, if the file exists.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static IProfileDevice GetDeviceInterface(string filename)
        {
            IProfileDevice controllerDll = null;

            // A missing file gives null instead of an exception. GrabInterface is only reached for
            // files that exist.
            if (File.Exists(filename))
            {
                controllerDll = Zalvazo.Helpers.Reflection.GrabInterface(filename, "IProfileDevice") as IProfileDevice;
            }

            return controllerDll;
        }

        /// <summary>
        /// This function returns the assembly version of the file.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static System.Version GetFileVersion(string filename)
        {
            System.Version version = null;

            if (File.Exists(filename))
            {
                // LoadFile loads the assembly into the current AppDomain only to read its version.
                // It returns null when the file is missing.
                version = Assembly.LoadFile(filename).GetName().Version;
            }

            return version;
        }

        /// <summary>
        /// Checks if there is only one controller dll. If so its filename is returned,
        /// otherwise an empty string.
        /// </summary>
        /// <returns></returns>
        private static string CheckForSingleInstanceDllStartup()
        {
            // Exactly one dll in the controllers folder turns on single-instance mode. Zero or two
            // or more dlls fall back to the seed list.
            string[] files = System.IO.Directory.GetFiles(Zalvazo.Folders.Controllers, "*.dll");
            if (files.Length == 1)
            {
                return files[0];
            }

            return string.Empty;
        }

        /// <summary>
        /// Changes the window so its resizeable, the minimum height and width are decreased.
        /// The last window size is retrived and used, and the window changed flag is set.
        /// </summary>
        private void WindowResizable()
        {
            WindowMinimumWidth = WindowMinimumWidthConst;
            WindowMinimumHeight = WindowMinimumHeightConst;
            this.MinWidth = WindowMinimumWidthConst;
            this.MinHeight = WindowMinimumHeightConst;
            Window.ResizeMode = ResizeMode.CanResizeWithGrip;

            // m_windowSizedChanged is set so the next switch to a fixed size saves this resizable
            // size first.
            WindowRestore.RestoreWindowSize(this);

            m_windowSizedChanged = true;
        }

        /// <summary>
        /// Changes the window so its becomes non resizeable, minium window height is set to 0.
        /// And if the window size has changed the window state is saved.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void WindowNotResizable(int width, int height)
        {
            // The size is saved only while coming from the resizable layout, so a fixed error or
            // view size never overwrites the user's remembered size.
            if (m_windowSizedChanged)
            {
                m_windowSizedChanged = false;
                WindowRestore.Save(this);
            }

            WindowMinimumWidth = 0;
            WindowMinimumHeight = 0;
            this.MinWidth = 0;
            this.MinHeight = 0;
            // Un-maximizing first lets the explicit Width and Height take effect.
            this.WindowState = WindowState.Normal;
            Window.Width = width;
            Window.Height = height;
            Window.ResizeMode = ResizeMode.NoResize;
        }

        private void CloseSplashScreen()
        {
            if (m_splashScreen != null)
            {
                try
                {
                    // Close is called three times with a 500 ms fade. Any exception is swallowed,
                    // and the field is nulled only when all three calls succeed.
                    m_splashScreen.Close(new TimeSpan(0, 0, 0,0, 500));
                    m_splashScreen.Close(new TimeSpan(0, 0, 0,0, 500));
                    m_splashScreen.Close(new TimeSpan(0, 0, 0,0, 500));
                    m_splashScreen = null;
                }
                catch 
                {
                    // should never happen, but possibly could. Its a splash screen and thats that, dont worry.
                }
            }
        }

        private void ProfileEditor_Initialized(object sender, EventArgs e)
        {
            IProfileEvents events = Zalvazo.ProfileEvents.EventsInstance.Events;

            // The handlers are registered before seeds are loaded and the initial seed is set
            // below, so any events raised during that work reach this window.
            events.SeedChanged.Register(Event_SeedChanged);
            events.LanguageChanged.Register(Event_LanguageChanged);
            events.HidDevicePluggedIn.Register(Event_HidDevicePluggedIn);
            events.HidDeviceRemoved.Register(Event_HidDeviceRemoved);
            events.ProfileRenamed.Register(Event_ProfileRenamed);

            m_mainForm = new Zalvazo.ProfileEditorControl.MainForm();
            // The form has to be parented to the host before CreateControl, so its handle is made
            // inside the WPF window.
            ProfileEditor.Child = m_mainForm;
            m_mainForm.Font = System.Drawing.SystemFonts.DefaultFont;
            m_mainForm.CreateControl();
            
            
            m_singleControllerDllFilename = CheckForSingleInstanceDllStartup();
            if (!IsSingleInstanceDll)
            {
                Zalvazo.ProfileEditorControl.ProfileDoc.Instance.Profile.SetInitialDirectory(Zalvazo.Folders.Profile);
                // PopulateProductList calls LoadSeeds again, so seeds are loaded twice on this
                // path.
                Zalvazo.DeviceSeeds.Seeds.Instance.LoadSeeds();

                PopulateProductList();
            }
            else
            {
                // this is basically for the Radio panel user interface(basically a single device to show)
                // however we will start the system as event driven also.
                IControllerDllContainsSeed seedContainer = (IControllerDllContainsSeed)Zalvazo.Helpers.Reflection.GrabInterface(m_singleControllerDllFilename, "IControllerDllContainsSeed");
                // In single-dll mode the dll supplies its own seed into an empty list. The editor
                // then opens without a device and without tips. If the dll has no seed container,
                // the seed list is left untouched.
                if (seedContainer != null)
                {
                    Zalvazo.DeviceSeeds.Seeds.Instance.InitializeAnEmptySeedList();
                    seedContainer.InstallSeed();
                    m_editorNeedsDevicePluggedIn = false;
                    m_showStartupTip = false;
                }
            }

            // When no initial seed can be chosen, the first seed is selected.
            if (!Zalvazo.DeviceSeeds.Seeds.Instance.SetInitialSeed())
            {
                Zalvazo.DeviceSeeds.Seeds.Instance.CurIndex = 0;
            }
        }

        private void ApplyLocalizationStrings()
        {
            UpdateDriverVersion();
            UpdateSoftwareVersion();
        }

        private void SetDevice(Zalvazo.DeviceSeeds.Seed seed, string suggestedLinkName)
        {
            Device device = null;
            Guid linkAlias = Guid.Empty;
            Guid linkBalias = Guid.Empty;

            if (!string.IsNullOrEmpty(Zalvazo.DeviceSeeds.Seeds.Instance.CmdLineLink))
            {
                // The command-line link's alias and balias are read only once and cached in
                // m_linkAlias and m_linkBalias. If reading them fails, they stay empty and the
                // read is tried again on the next call.
                if (m_linkAlias == Guid.Empty)
                {
                    try
                    {
                        TorontoDevice linkDevice = new TorontoDevice(Zalvazo.DeviceSeeds.Seeds.Instance.CmdLineLink);
                        m_linkAlias = linkDevice.Alias;
                        m_linkBalias = linkDevice.Balias;
                        linkDevice.Close();
                    }
                    catch
                    {
                    }
                }
            }

            // Before any link is resolved m_linkBalias is Guid.Empty, so this branch applies only
            // to a seed whose Guid is empty, or to the seed of the command-line link device.
            if (seed.Guid == m_linkBalias)
            {
                Guid alias = TorontoDevice.GetAlias(Zalvazo.DeviceSeeds.Seeds.Instance.CmdLineLink);

                if (alias != Guid.Empty)
                {
                    foreach (Device dev in Zalvazo.DeviceSeeds.Seeds.Instance.DeviceList.Devices)
                    {
                        if (string.Compare(dev.LinkName, Zalvazo.DeviceSeeds.Seeds.Instance.CmdLineLink, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            device = dev;
                            break;
                        }
                    }
                }
                else
                {
                    device = Zalvazo.DeviceSeeds.Seeds.Instance.FindPluggedInDeviceWithAlias(m_linkAlias);
                }

                // only changes to the device if its not already loaded.
                if (device != null && string.Compare(m_connectedDevice, device.LinkName, true, CultureInfo.InvariantCulture) != 0)
                {
                    FireDeviceChangedEvent(device);
                }
            }
            else
            {
                if (device == null)
                {
                    // we need to handle the story of -link=meat: and -auto. We dont have a meat device
                    // for it, so we just fire away...
                    if (!string.IsNullOrEmpty(suggestedLinkName))
                    {
                        try
                        {
                            TorontoDevice linkDevice = new TorontoDevice(suggestedLinkName);
                            linkAlias = linkDevice.Alias;
                            linkBalias = linkDevice.Balias;
                            linkDevice.Close();
                        }
                        catch
                        {
                        }
                    }
                }

                // next handle the story of running -auto with -link=.....blah
                // handle the default seed story
                if (device == null)
                {
                    // client is using the default seed, but is attempting to use an unknown
                    // device, so we ignore it.
                    if (seed.Guid == m_defaultBalias)
                    {
                        // This inner check always holds, since the outer block was entered with
                        // device equal to null.
                        if (device == null)
                        {
                            // if the default seed is built, and the calling patameters specify a
                            // link and it matches the device specified on the command line then 
                            // we need to fire the event with the unknown link.
                            if (seed.Guid == linkBalias)
                            {
                                device = Zalvazo.DeviceSeeds.Seeds.Instance.FindDeviceWithLinkName(suggestedLinkName);
                            }

                            if (device != null)
                            {
                                if (string.Compare(m_connectedDevice, device.LinkName, true, CultureInfo.InvariantCulture) != 0)
                                {
                                    FireDeviceChangedEvent(device);
                                }
                            }
                        }

                        // bundled seeds always have undefined link aliases. they should not try to find any.
                        return;
                    }
                }

                // handle the story of -link=meat: and -auto.
                // this is a preference such that if it specifies a device to be meat: and profile editor
                // is not already connected to a meat connection. It now is.
                if (device == null)
                {
                    // if the default seed is built, and the calling patameters specify a
                    // link and it matches the device specified on the command line then 
                    // we need to fire the event with the unknown link.
                    if (seed.Guid == linkBalias)
                    {
                        device = Zalvazo.DeviceSeeds.Seeds.Instance.FindDeviceWithLinkName(suggestedLinkName);
                    }

                    if (device == null)
                    {
                        // common...simple...just find the first device that has the same bias as the seed...
                        device = Zalvazo.DeviceSeeds.Seeds.Instance.FindPluggedInDeviceWithBalias(seed.Guid);
                    }
                }

                if (device == null)
                {
                    // its the first start up, but the expected controller isnt plugged in.
                    FireDeviceChangedEvent(null);
                }
                else if (string.Compare(m_connectedDevice, device.LinkName, true, CultureInfo.InvariantCulture) != 0)
                {
                    FireDeviceChangedEvent(device);
                }
            }
        }

        /// <param name="device">
        /// the device we are trying to connect to if null it means we want to load the default seed
        /// without a device plugged In.
        /// </param>
        private void FireDeviceChangedEvent(Device device)
        {
            TorontoDevice torontoDevice = null;

            // This is cleared before the attempt, so a device that fails to open leaves the window
            // with no connected device.
            m_connectedDevice = string.Empty;
             
            try
            {
                if (device != null)
                {
                    // there may be errors finding out what the balias/alias for the device.
                    torontoDevice = new TorontoDevice(device.LinkName);
                    m_connectedDevice = device.LinkName;
                }
            }
            catch
            {
            }

            if (torontoDevice == null)
            {
                DriverVersion = null;
                UpdateDriverVersion();

                // only reload the loaded controller dll if we have a change from a real device to the default
                // device.
                // and false positive might happen here when switching away from a seed that wasnt plugged in
                // as we wont know when that device will be plugged in, if this is the case we 
                // the current device isnt plugged in at all, and we will fire ths event up with a null torontoDevice
                // so the controller dll will be updated with this information.
                if (Zalvazo.DeviceSeeds.Seeds.Instance.CurBalias != m_defaultBalias)//important
                {
                    Guid alias = Guid.Empty;
                    if (m_linkBalias != Guid.Empty)
                    {
                        if (m_linkBalias == Zalvazo.DeviceSeeds.Seeds.Instance.CurBalias)
                        {
                            alias = m_linkAlias;
                        }
                    }

                    // this only takes the balias, so any profile devices choices made by the customer will
                    // be lost
                    if (!LoadControllerDLL(Zalvazo.DeviceSeeds.Seeds.Instance.CurSeed.Guid, alias))
                    {
                        // A controller dll that fails to initialize closes the whole window.
                        Close();
                    }
                }
            }
            else
            {
                DriverVersion = torontoDevice.Version;
                // The dll is reloaded only when the alias differs from the one recorded last. The
                // new alias and balias become the defaults compared against next time.
                if (torontoDevice.Alias != m_defaultAlias)
                {
                    if (!LoadControllerDLL(Zalvazo.DeviceSeeds.Seeds.Instance.CurSeed.Guid, torontoDevice.Alias))
                    {
                        Close();
                    }
                }

                m_defaultAlias = torontoDevice.Alias;
                m_defaultBalias = torontoDevice.Balias;
            }

            // The broadcast goes out even when torontoDevice is null, so listeners also learn that
            // the device was removed.
            Zalvazo.ProfileEvents.EventsInstance.Events.DeviceChanged.Broadcast(new Zalvazo.CustomArgs.DeviceChangedArgs(torontoDevice));

            GC.Collect();
        }

        private bool LoadControllerDLL(Guid balias, Guid alias)
        {
            bool initialized = false;
            string fileName = string.Empty;
            bool loadingDefault = false;

            try
            {
                if (IsSingleInstanceDll)
                {

                    // In single-instance mode the dll is loaded and initialized once. After that
                    // the call reports success and only ShowController runs again.
                    if (m_loadedControllerDll == null)  // only load/initialized if necessary.
                    {
                        m_loadedControllerDll = GetDeviceInterface(m_singleControllerDllFilename);
                        initialized = InitializeControllerDLL(m_loadedControllerDll, alias.ToString());
                        m_softwareVersion = GetFileVersion(m_singleControllerDllFilename);
                    }
                    else
                    {
                        initialized = true;
                    }
                }
                else
                {
                    m_loadedControllerDll = GetDeviceInterface(balias, out fileName);
                    m_softwareVersion = GetFileVersion(fileName);
                    initialized = InitializeControllerDLL(m_loadedControllerDll, alias.ToString());
                }

                if (initialized)
                {
                    m_mainForm.ShowController(m_loadedControllerDll, alias);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                MessageBox.Show(ex.Message + " " +  ex.StackTrace);
                // Any exception shows two message boxes, closes the window, and returns false. The
                // caller may then call Close a second time.
                this.Close();
            }

            return initialized;
        }

        private bool InitializeControllerDLL(IProfileDevice device, string skinId)
        {
            bool initialized = false;

            // A non-empty skin id that matches the current one returns success right away, so the
            // view is not rebuilt. skinId has to parse as a Guid, or the constructor throws.
            if (Guid.Empty != new Guid(skinId))
            {
                if (string.Compare(m_currentSkinId, skinId, true, CultureInfo.InvariantCulture) == 0)
                    return true;
            }

            if (device == null)
            {
                ShowError("The Smart Technology profile editor has failed to start correctly. The most common cause for this problem is missing files. Please check your installation.");
                return false;
            }

            IApplicationView applicationView = null;
            try
            {
                applicationView = device.ApplicationView(skinId);
            }
            catch (Exception ex)
            {
                ShowError(ex.ToString());
            }

            if (applicationView == null)
                return false;

            // Handlers are unhooked from the old view before it is uninitialized, so the old view
            // cannot raise events into this window.
            if (m_loadedApplicationView != null)
            {
                m_loadedApplicationView.Close_Clicked -= Event_CloseButton_Clicked;
                m_loadedApplicationView.Maximize_Clicked -= Event_MaximizeButton_Clicked;
                m_loadedApplicationView.Minimize_Clicked -= Event_MinimizeButton_Clicked;
                m_loadedApplicationView.ContactUs_Clicked -= Event_ContactUs_Clicked;
                m_loadedApplicationView.DownloadProfiles_Clicked -= Event_DownloadProfiles_Clicked;
                m_loadedApplicationView.DownloadSoftware_Clicked -= Event_DownloadSoftware_Clicked;
                m_loadedApplicationView.ViewManual_Clicked -= Event_ShowManual_Click;
                m_loadedApplicationView.ShowTips_Clicked -= Event_ShowStartupTipsPage_Click;
                m_loadedApplicationView.ProgrammingVisible_Changed -= Event_ProgrammingVisible_Changed;

                m_loadedApplicationView.Uninitialize();
            }

            m_loadedApplicationView = applicationView;

            if (m_loadedApplicationView != null)
            {
                // m_seeds is filled only by PopulateProductList. In single-instance mode it stays
                // null.
                m_loadedApplicationView.SeedList = m_seeds;
                m_loadedApplicationView.Close_Clicked += Event_CloseButton_Clicked;
                m_loadedApplicationView.Maximize_Clicked += Event_MaximizeButton_Clicked;
                m_loadedApplicationView.Minimize_Clicked += Event_MinimizeButton_Clicked;
                m_loadedApplicationView.ContactUs_Clicked += Event_ContactUs_Clicked;
                m_loadedApplicationView.DownloadProfiles_Clicked += Event_DownloadProfiles_Clicked;
                m_loadedApplicationView.DownloadSoftware_Clicked += Event_DownloadSoftware_Clicked;
                m_loadedApplicationView.ViewManual_Clicked += Event_ShowManual_Click;
                m_loadedApplicationView.ShowTips_Clicked += Event_ShowStartupTipsPage_Click;
                m_loadedApplicationView.ProgrammingVisible_Changed += Event_ProgrammingVisible_Changed;
                m_loadedApplicationView.Initialize(ProfileDoc.Instance.Profile.CurrentController, ProfileDoc.Instance.Profile.CurrentProfile);

                // wpf<->winforms interop. so set up the profile editor piece..
                if (m_mainForm != null && m_loadedApplicationView.ProfileEditor != null)
                {
                    // hide the console so it doesnt flicker whilst we are positioning controls
                    // and command handlers.
                    m_viewManager.ViewsVisible = false;                   
                    // The same WinForms form is moved from one host to the next, so there is only
                    // ever one editor instance.
                    m_loadedApplicationView.ProfileEditor.Child = m_mainForm;
                }

                if (m_loadedApplicationView.WindowResizeable)
                {
                    WindowResizable();
                }
                else
                {
                    WindowNotResizable(m_loadedApplicationView.WindowWidth, m_loadedApplicationView.WindowHeight);
                }

                // The application view replaces the whole layout, including the original host and
                // the error grids.
                LayoutRoot.Children.Clear();
                LayoutRoot.Children.Add(m_loadedApplicationView as UserControl);

                initialized = true;
            }
            else
            {
                ShowError("LoadControllerDll: Failed to find an application view for id:" + skinId);
            }

            UpdateDriverVersion();
            UpdateSoftwareVersion();
            // the driver is now in to the appDomain
            m_waitForControllDllToLoad.Set();
            // The skin id is recorded even when no view was loaded.
            m_currentSkinId = skinId;
            return initialized;
        }

        private void ShowError(string message)
        {
            // DefaultDesktopOnly shows the box on the default desktop without an owner window, so
            // it can appear while this window is not usable.
            System.Windows.MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
        }

#region APP

        private void UpdateDriverVersion()
        {
            if (m_loadedApplicationView != null)
            {
                if (DriverVersion == null)
                    m_loadedApplicationView.DriverVersionString = ProfileEditorForms.Localize.DriverNotLoaded != null ? ProfileEditorForms.Localize.DriverNotLoaded : string.Empty;
                else
                    m_loadedApplicationView.DriverVersionString = ProfileEditorForms.Localize.DriverVersion + " - " + DriverVersion.ToString();
            }
        }

        private void UpdateSoftwareVersion()
        {
            if (m_loadedApplicationView != null)
            {
                if (m_softwareVersion != null)
                {
                    m_loadedApplicationView.SoftwareVersionString = m_softwareVersion.ToString();
                }
            }
        }

        /// <summary>
        /// This function populates the Profile Editor with the list of devices to be used for
        /// profile editing.
        /// </summary>
        private void PopulateProductList()
        {
            Zalvazo.DeviceSeeds.Seeds.Instance.LoadSeeds();
            Zalvazo.DeviceSeeds.Seeds seeds = Zalvazo.DeviceSeeds.Seeds.Instance;
            m_seeds = new List<Zalvazo.DeviceSeeds.Seed>();

            // This copies the seeds into a plain list, so later handing it to a view does not
            // expose the Seeds singleton.
            foreach (Zalvazo.DeviceSeeds.Seed seed in seeds)
            {
                m_seeds.Add(seed);
            }
        }
#endregion
        
#region EVENTS
        private void Event_SourceInitialized(object sender, EventArgs e)
        {
            // The hook is installed once the window's handle exists, which is the earliest point a
            // WndProc hook can attach.
            MaximiseWindow.InstallWndProcHook();
        }

        private void Event_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (m_mainForm != null)
            {
                // Views are hidden together with this window, but only after the editor form
                // exists.
                m_viewManager.ViewsVisible = this.IsVisible;
            }
        }

        private void Event_CloseButton_Clicked(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Event_MinimizeButton_Clicked(object sender, EventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Event_MaximizeButton_Clicked(object sender, EventArgs e)
        {
            switch (this.WindowState)
            {
                case WindowState.Maximized:
                    this.WindowState = WindowState.Normal;
                    break;
                default:
                    this.WindowState = WindowState.Maximized;
                    break;
            }
        }

        /// <summary>
        /// One of the 'tools/panels' that are available with the device has changed its
        /// visibility.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Event_ProgrammingVisible_Changed(object sender, EventArgs e)
        {
            UIElement element = sender as UIElement;
            if (element != null)
            {
                m_viewManager.ViewsVisible = element.IsVisible;
            }
            else
            {
                // A sender that is not a UIElement makes the views visible again.
                m_viewManager.ViewsVisible = true;
            }
        }

        private void Event_SeedChanged(Zalvazo.CustomArgs.SeedChangedArgs args)
        {
            // Clearing the recorded aliases makes the next FireDeviceChangedEvent treat any device
            // as new, so the dll is reloaded for the new seed.
            m_defaultAlias = Guid.Empty;
            m_defaultBalias = Guid.Empty;
            SetDevice(args.Seed, string.Empty);
        }

        private void Event_HidDevicePluggedIn(Zalvazo.Devices.DeviceChangeEventArgs args)
        {
            SetDevice(Zalvazo.DeviceSeeds.Seeds.Instance.CurSeed, args.Device.LinkName);
        }

        private void Event_HidDeviceRemoved(Zalvazo.Devices.DeviceChangeEventArgs args)
        {
            // if we pull out a device that isnt the one were using, just ignore this event.
            if (!string.IsNullOrEmpty(m_connectedDevice))
            {
                if (string.Compare(args.Device.LinkName, m_connectedDevice, true) != 0)
                {
                    return;
                }
            }
            // Resetting to no device first and then calling SetDevice lets another plugged-in
            // device with the same balias be picked up again. Passing a null link name skips the
            // link lookup.
            FireDeviceChangedEvent(null);
            SetDevice(Zalvazo.DeviceSeeds.Seeds.Instance.CurSeed, null);
        }

        private void Event_LanguageChanged(Zalvazo.CustomArgs.NoArgs args)
        {
            ApplyLocalizationStrings();
        }

        /// <summary>
        /// When a profile defined as the start up profile is renamed we update the registry to
        /// the new name.
        /// </summary>
        /// <param name="args"></param>
        private void Event_ProfileRenamed(Zalvazo.CustomArgs.ProfileRenamedEventArgs args)
        {
            Guid alias = Zalvazo.DeviceSeeds.Seeds.Instance.CurAlias;
            string filename = string.Empty;

            // only set the profile if its the startup profile...
            Zalvazo.Registry.GetStartupProfile(alias, ref filename);
            // The startup profile setting is moved to the new name only when the renamed file was
            // the startup profile for the current alias. The comparison ignores case.
            if (string.Compare(args.OldFilename, filename, true, CultureInfo.InvariantCulture) == 0)
            {
                Zalvazo.Registry.SetStartupProfile(alias, args.NewFilename);
            }
        }

        private void Event_Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CloseSplashScreen();

            // The window size is saved before the editor is asked to confirm the close, so it is
            // saved even when the close is then cancelled.
            WindowRestore.Save(this);

            Zalvazo.ProfileEvents.EventsInstance.Events.EditorClosing.Broadcast(null);

            if (m_viewManager != null)
            {
                // make sure the button bar is un-hooked from the parent, cant let it go yet
                // as the view manager puts it back on the form for us.
                m_viewManager.SaveViewsStatus();
            }

            if (m_mainForm != null)
            {
                if (!m_mainForm.AskForClose())
                {
                    // The user declined to close; the view stays initialized and the window stays
                    // open.
                    e.Cancel = true;
                }
            }
            if (m_loadedApplicationView != null && !e.Cancel)
            {
                try
                {
                    // Errors from the plug-in during shutdown are ignored so that the window can
                    // still close.
                    m_loadedApplicationView.Uninitialize();
                }
                catch
                {
                }
            }
        }

        private void Event_ContactUs_Clicked(object sender, Zalvazo.CustomArgs.ContactUsArgs e)
        {
            Zalvazo.Internet.Url.Launch(e.url, "http://www.vendor.example/uk/info/contact.htm");
        }

        private void Event_DownloadProfiles_Clicked(object sender, Zalvazo.CustomArgs.DownloadProfilesArgs e)
        {
            Zalvazo.Internet.Url.Launch(e.url, "http://www.vendor.example/uk/down/profiles.htm");
        }

        private void Event_DownloadSoftware_Clicked(object sender, Zalvazo.CustomArgs.DownloadSoftwareArgs e)
        {
            Zalvazo.Internet.Url.Launch(e.url, "http://www.vendor.example/uk/down/drivers.php");
        }

        private void Event_ShowManual_Click(object sender, Zalvazo.CustomArgs.ViewManualArgs e)
        {
            // so we try the localized version of the manual first............
            // The localized manual is tried first. If it fails, the fallback path is built from
            // the manuals folder and the localized manual file name.
            bool launched = Zalvazo.Internet.Url.Launch(e.url, e.htmlFile);

            // soooo if that doesnt work for some reason fall back to trying to launch we well no matter what base
            // language we are running as, and this should be an en version manual...............
            if (!launched)
            {
                string manualDirectory = Zalvazo.Folders.Manuals;
                // we trust the application developer to copy with the ISO codes not managed by U.S
                string consoleManualFilename = manualDirectory + ProfileEditorForms.Localize.Manual;
                Zalvazo.Internet.Url.Launch(consoleManualFilename, null);
            }
        }

        private void Event_ShowStartupTipsPage_Click(object sender, EventArgs e)
        {
            StartupPage ps = new StartupPage();
            ps.Show();
        }

#region WPF
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the state is checked first.
            if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Event_CloseButton_Clicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void PR(string message)
        {
        }
#endregion
#endregion

    }
}

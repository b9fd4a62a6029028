/*
 * Holds the single profile document the editor works on: a controller definition cloned from the
 * current seed together with a profile, stored as one XML file. When the editor form loads, the
 * document takes that form as the owner of its dialogs and starts a new profile if a seed is
 * current; a seed change restarts it the same way. StartNew builds fresh data, clears the title's
 * path and dirty flag, then broadcasts NewProfileData on the event hub with the new controller and
 * profile. Data changes and shift-state additions or deletions mark the document dirty. Read
 * accepts a file only when both parts are present.
 */
namespace Zalvazo.ProfileEditorControl
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml;

	using SaiNode;
	using SaiNode.Schema.SD;

	using Zalvazo.CustomArgs;
	using Zalvazo.DeviceSeeds;
	using Zalvazo.ProfileEvents;

	/// <summary>
	/// The profile document the editor edits: the controller definition copied from the seed,
	/// and the profile. Its file is &lt;ProfileFile&gt; holding both.
	/// </summary>
	public class ProfileDoc : SaiDoc.Document
	{
		private const string RootTag = "ProfileFile";

		public class Instance
		{
			/// <summary>
			/// Created once by the type initializer; every caller of Instance.Profile,
			/// ShiftStateManager included, gets this same document.
			/// </summary>
			private static readonly ProfileDoc m_profile = new ProfileDoc();

			public static ProfileDoc Profile
			{
				get { return m_profile; }
			}
		}

		public SaiDoc.Document		Doc
		{
			// Returns the object itself, typed as its base class.
			get { return this; }
		}

		public Controller			CurrentController { get; private set; }
		public Profile				CurrentProfile { get; private set; }

		public override string		FileFilter
		{
			get { return "Profiles (*.profile)|*.profile"; }
		}

		public override string		DefaultExtension
		{
			get { return "profile"; }
		}

		/// <summary>A profile file is open.</summary>
		public bool					IsProfileLoaded
		{
			get { return this.Title.HasTitle; }
		}

		public bool					IsDirty
		{
			get { return this.Title.IsDirty; }
		}

		public void					SetDirty()
		{
			this.Title.IsDirty = true;
		}

		public void					SetInitialDirectory(string directory)
		{
			this.InitialDirectory = directory;
		}

		/// <summary>The editor is up: it owns the dialogs, and the document starts.</summary>
		public void					OnLoadForm(object sender, EventArgs e)
		{
			// Null when the sender is not a window.
			this.Owner = sender as IWin32Window;
			// With no current seed nothing is started here, so CurrentController and
			// CurrentProfile may still be unset.
			if (Seeds.Instance.CurSeed != null)
				this.StartNew();
		}

		/// <summary>
		/// Casts the hub to ProfileEventsClass because NewProfileData is not part of
		/// IProfileEvents.
		/// </summary>
		public override void		OnNewDoc()
		{
			((ProfileEventsClass)EventsInstance.Events).NewProfileData.Broadcast(new NewProfileDataArgs(this.CurrentController, this.CurrentProfile));
		}

		/// <summary>The profile takes the file's name.</summary>
		public override void		OnSavingDoc(string path)
		{
			// For example, saving to "Race.profile" renames the profile to "Race".
			this.CurrentProfile.Name = Path.GetFileNameWithoutExtension(path);
		}

		public void					CurrentSeedChanged(SeedChangedArgs args)
		{
			// The arguments are ignored: the current profile is replaced by a new untitled one for
			// the new seed, whatever IsDirty says.
			this.StartNew();
		}

		public void					DataChangeHandler(ControlDataChangeArgs args)
		{
			this.SetDirty();
		}

		public void					ShiftStateAddedHandler(ShiftStateAddedArgs args)
		{
			this.SetDirty();
		}

		public void					ShiftStateDeletedHandler(ShiftStateDeletedArgs args)
		{
			this.SetDirty();
		}

		/// <summary>The print dialog, then the printed profile.</summary>
		public void					Print(IWin32Window owner)
		{
			Seed seed = Seeds.Instance.CurSeed;
			// With no current seed the device name printed on each page is empty.
			using (WelraVex.ProfilePrintDocument document = new WelraVex.ProfilePrintDocument(seed == null ? string.Empty : seed.Name, this.CurrentController, this.CurrentProfile))
			using (PrintDialog dialog = new PrintDialog())
			{
				dialog.Document = document;
				dialog.UseEXDialog = true;
				// Only OK prints; both the document and the dialog are disposed by the using
				// blocks either way.
				if (dialog.ShowDialog(owner) == DialogResult.OK)
					document.Print();
			}
		}

		/// <summary>A new untitled profile for the current seed's controller.</summary>
		private void				StartNew()
		{
			// NewData runs first so that OnNewDoc broadcasts the new objects; a null path leaves
			// IsProfileLoaded false.
			this.NewData();
			this.Title.Path = null;
			this.Title.IsDirty = false;
			this.OnNewDoc();
		}

		protected internal override void NewData()
		{
			Seed seed = Seeds.Instance.CurSeed;
			// Cloned so that edits do not change the seed's own controller; no seed, or a seed
			// without a controller, yields an empty Controller.
			this.CurrentController = (seed == null || seed.Controller == null) ? new Controller() : (Controller)seed.Controller.Clone();
			this.CurrentProfile = new Profile();
			this.CurrentProfile.Name = ProfileEditorForms.Localize.Untitled;
		}

		protected internal override void Read(string path)
		{
			XmlDocument document = new XmlDocument();
			// With no resolver, no external DTDs or entities are fetched while the file loads.
			document.XmlResolver = null;
			document.Load(path);

			Controller controller = null;
			Profile profile = null;
			// Skips non-element nodes; if a Controller or Profile element appears more than once,
			// the last one wins.
			foreach (XmlNode child in document.DocumentElement.ChildNodes)
			{
				XmlElement element = child as XmlElement;
				if (element == null)
					continue;
				Base node = Base.Read(element);
				controller = (node as Controller) ?? controller;
				profile = (node as Profile) ?? profile;
			}
			// Checked after the loop, and the fields are set only afterwards, so a rejected file
			// leaves the current document unchanged.
			if (document.DocumentElement.Name != RootTag || controller == null || profile == null)
				throw new FormatException(path + " is not a profile file");

			this.CurrentController = controller;
			this.CurrentProfile = profile;
		}

		protected internal override void Write(string path)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(path, settings))
			{
				writer.WriteStartElement(RootTag);
				// The controller is written before the profile; Read accepts either order.
				this.CurrentController.Write(writer);
				this.CurrentProfile.Write(writer);
				writer.WriteEndElement();
			}
		}
	}
}

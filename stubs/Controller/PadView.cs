// Stand-in for a controller's plug-in dll: an editor view, a list of the pad's controls.
namespace StandInPad
{
	using System.Drawing;
	using System.Windows.Forms;

	using SaiNode;
	using SaiNode.Schema.SD;

	using Zalvazo.CustomArgs;
	using Zalvazo.Interfaces;
	using Zalvazo.ProfileEditorControl;
	using Zalvazo.ProfileEvents;

	/// <summary>
	/// Lists the controller's controls, with their assignments in each shift state of the profile
	/// when it shows assignments, and selects the control that ControlSelectionChange names.
	/// It follows each new profile the editor loads. The controls view also shows whether each
	/// latchable button is latched; a double-click on such a button's row toggles its latch.
	/// </summary>
	public class PadView : UserControl, IProfileView
	{
		private readonly ListView		m_list = new ListView();
		private readonly bool			m_assignments;
		private bool					m_closed;

		public PadView(string id, string name, bool assignments)
		{
			this.Id = id;
			this.ViewName = name;
			this.m_assignments = assignments;
			this.Dock = DockStyle.Fill;
			this.m_list.Dock = DockStyle.Fill;
			this.m_list.View = View.Details;
			this.m_list.FullRowSelect = true;
			this.m_list.HideSelection = false;
			this.Controls.Add(this.m_list);
			this.m_list.MouseDoubleClick += this.Event_MouseDoubleClick;
			EventsInstance.Events.ControlSelectionChange.Register(this.Event_ControlSelectionChange);
			((ProfileEventsClass)EventsInstance.Events).NewProfileData.Register(this.Event_NewProfileData);
		}

		public Icon						ViewIcon
		{
			get { return this.m_assignments ? SystemIcons.Information : SystemIcons.Application; }
		}

		public string					ViewName { get; private set; }
		public string					Id { get; private set; }

		/// <summary>The view is done: it no longer follows the selection or new profiles.</summary>
		public void						Close()
		{
			this.m_closed = true;
		}

		/// <summary>Shows the data; the editor's toolbar shows once a view has its data.</summary>
		public void						InitData(Profile profile, Controller controller)
		{
			this.Fill(profile, controller);
			EventsInstance.Events.ToolStripVisible.Broadcast(new ToolStripVisibleArgs(true));
		}

		private void					Fill(Profile profile, Controller controller)
		{
			this.m_list.Clear();
			this.m_list.Columns.Add("Control", 120);
			this.m_list.Columns.Add("Hid", 50);
			ProfileHelper helper = new ProfileHelper(profile);
			if (this.m_assignments)
			{
				foreach (ShiftState state in profile.ShiftStates)
					this.m_list.Columns.Add(state.Name, 120);
			}
			else
				this.m_list.Columns.Add("Latched", 60);

			ControlList controls = controller.FindChildRecursive(ControlList.StaticTag) as ControlList;
			if (controls == null)
				return;
			foreach (NodeControl control in controls.Controls)
			{
				ListViewItem item = new ListViewItem(new string[] { control.Name, control.Hid.ToString() });
				item.Tag = control.Index;
				if (this.m_assignments)
				{
					foreach (ShiftState state in profile.ShiftStates)
						item.SubItems.Add(Assignment(state, control.Index, helper));
				}
				else
					item.SubItems.Add(Latch(control as ControlButton));
				this.m_list.Items.Add(item);
			}
		}

		/// <summary>A button's command name, an axis's or hat's role; empty when unassigned.</summary>
		private static string			Assignment(ShiftState state, int index, ProfileHelper helper)
		{
			foreach (Base child in state)
			{
				NodeControl control = child as NodeControl;
				if (control == null || control.Index != index)
					continue;
				if (control is ControlButton)
					return helper.GetCommandName(((ControlButton)control).Command);
				if (control is ControlAxis)
					return ((ControlAxis)control).RoleType.ToString();
				if (control is ControlHat)
					return ((ControlHat)control).RoleType.ToString();
			}
			return string.Empty;
		}

		private static string			Latch(ControlButton button)
		{
			if (button == null || !button.Latchable)
				return string.Empty;
			return button.Latched ? "Yes" : "No";
		}

		private void					Event_NewProfileData(NewProfileDataArgs args)
		{
			if (!this.m_closed && !this.IsDisposed)
				this.Fill(args.Profile, args.Controller);
		}

		/// <summary>Toggles the latch of the latchable button on that row, in the editor's controller.</summary>
		private void					Event_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ListViewItem item = this.m_list.GetItemAt(e.X, e.Y);
			if (this.m_assignments || item == null)
				return;
			ControlList controls = ProfileDoc.Instance.Profile.CurrentController.FindChildRecursive(ControlList.StaticTag) as ControlList;
			foreach (NodeControl control in controls.Controls)
			{
				ControlButton button = control as ControlButton;
				if (button == null || !button.Latchable || button.Index != (int)item.Tag)
					continue;
				button.Latched = !button.Latched;
				item.SubItems[2].Text = Latch(button);
				((ProfileEventsClass)EventsInstance.Events).ControlDataChange.Broadcast(new ControlDataChangeArgs());
				return;
			}
		}

		private void					Event_ControlSelectionChange(ControlSelectionChangeArgs args)
		{
			if (this.m_closed || this.IsDisposed)
				return;
			foreach (ListViewItem item in this.m_list.Items)
				item.Selected = (int)item.Tag == args.Index;
		}
	}
}

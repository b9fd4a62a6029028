namespace SaiClickPowerRadioFix
{
	using System.Collections.Generic;

	using SaiNode;
	using SaiNode.Schema.SD;

	using Zalvazo.Devices;
	using Zalvazo.ProfileEditorControl;

	/// <summary>
	/// The controller's quirky controls: a control of the controller definition whose input
	/// arrives under other hids (its OddInput children) is reported under its own hid and value.
	/// </summary>
	public class OddControls
	{
		private readonly List<IOddControl> m_controls = new List<IOddControl>();

		private class OddControl : IOddControl
		{
			private readonly NodeControl m_control;

			public OddControl(NodeControl control)
			{
				this.m_control = control;
			}

			public bool Contains(uint id)
			{
				return this.Find(id) != null;
			}

			public HidControl GetHidControl(HidControlEventArgs args)
			{
				OddInput input = this.Find(args.Id);
				int value = (args.Value > 0) ? input.Value : 0;
				return new HidControl(args.Sender == null ? null : args.Sender.ParentHidReader, this.m_control.Hid, value, 0);
			}

			private OddInput Find(uint id)
			{
				foreach (Base child in this.m_control)
				{
					OddInput input = child as OddInput;
					if (input != null && input.Hid == id)
						return input;
				}
				return null;
			}
		}

		public void SetNewController(Controller controller)
		{
			this.m_controls.Clear();
			ControlList list = (controller == null) ? null : controller.FindChildRecursive(ControlList.StaticTag) as ControlList;
			if (list == null)
				return;

			foreach (NodeControl control in list.Controls)
			{
				foreach (Base child in control)
				{
					if (child is OddInput)
					{
						this.m_controls.Add(new OddControl(control));
						break;
					}
				}
			}
		}

		public bool IsOddControl(uint id)
		{
			return this.m_controls.Exists(control => control.Contains(id));
		}

		public HidControl GetOddControl(HidControlEventArgs args)
		{
			IOddControl control = this.m_controls.Find(current => current.Contains(args.Id));
			return (control == null) ? null : control.GetHidControl(args);
		}
	}
}

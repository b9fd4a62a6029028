namespace SaiNode.Schema.SD
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// The node classes of a profile document: the controller definition (its control list) and
	/// the profile (its commands and shift states, each holding the controls' assignments).
	/// </summary>
	internal static class Schema
	{
		private static readonly Dictionary<string, Func<Base>> m_classes = new Dictionary<string, Func<Base>>
		{
			{ "Controller", () => new Controller() },
			{ "Profile", () => new Profile() },
			{ ControlList.StaticTag, () => new ControlList() },
			{ "ControlButton", () => new ControlButton() },
			{ "ControlAxis", () => new ControlAxis() },
			{ "ControlHat", () => new ControlHat() },
			{ "Bands", () => new Bands() },
			{ "Band", () => new Band() },
			{ "Directional", () => new Directional() },
			{ "MouseX", () => new MouseX() },
			{ "MouseY", () => new MouseY() },
			{ "Mouse", () => new Mouse() },
			{ "Commands", () => new Commands() },
			{ "Command", () => new Command() },
			{ "ShiftState", () => new ShiftState() },
			{ "OddInput", () => new OddInput() },
		};

		public static Base Create(string tag)
		{
			Func<Base> create;
			return m_classes.TryGetValue(tag, out create) ? create() : null;
		}
	}

	public class PersistRole
	{
		public enum EnumRoleType { View, Directional, MouseX, MouseY, Mouse }
	}

	public class Controller : Base
	{
		public Controller() : base("Controller") { }
	}

	public class ControlList : Base
	{
		public static string StaticTag { get { return "ControlList"; } }

		public ControlList() : base(StaticTag) { }

		public IEnumerable Controls
		{
			get
			{
				foreach (Base child in this)
				{
					if (child is NodeControl)
						yield return child;
				}
			}
		}
	}

	/// <summary>
	/// A control: in the controller's control list its definition (index, hid, name), in a
	/// shift state its assignment there (found by the same index).
	/// </summary>
	public class NodeControl : Base
	{
		protected NodeControl(string tag) : base(tag) { }

		public int		Index { get { return this.GetInt("Index"); } set { this.SetInt("Index", value); } }
		public uint		Hid { get { return this.GetUInt("Hid"); } set { this.SetUInt("Hid", value); } }
		public string	Name { get { return this.GetAttribute("Name"); } set { this.SetAttribute("Name", value); } }
	}

	public class ControlButton : NodeControl
	{
		public ControlButton() : base("ControlButton") { }

		public bool		Latchable { get { return this.GetBool("Latchable"); } set { this.SetBool("Latchable", value); } }
		public bool		Latched { get { return this.GetBool("Latched"); } set { this.SetBool("Latched", value); } }
		public string	Command { get { return this.GetAttribute("Command"); } set { this.SetAttribute("Command", value); } }
	}

	public class ControlAxis : NodeControl
	{
		public ControlAxis() : base("ControlAxis") { }

		public PersistRole.EnumRoleType RoleType
		{
			get { return ParseRole(this.GetAttribute("RoleType")); }
			set { this.SetAttribute("RoleType", value.ToString()); }
		}

		internal static PersistRole.EnumRoleType ParseRole(string value)
		{
			PersistRole.EnumRoleType role;
			return Enum.TryParse(value, out role) ? role : PersistRole.EnumRoleType.View;
		}
	}

	public class ControlHat : NodeControl
	{
		public ControlHat() : base("ControlHat") { }

		public PersistRole.EnumRoleType RoleType
		{
			get { return ControlAxis.ParseRole(this.GetAttribute("RoleType")); }
			set { this.SetAttribute("RoleType", value.ToString()); }
		}

		/// <summary>An 8-way hat; a 4-way one has no diagonals.</summary>
		public bool		Way8 { get { return this.GetBool("Way8"); } set { this.SetBool("Way8", value); } }
	}

	/// <summary>
	/// An input of a quirky control that arrives under another hid: while that hid is pressed,
	/// the control has the given value.
	/// </summary>
	public class OddInput : Base
	{
		public OddInput() : base("OddInput") { }

		public uint		Hid { get { return this.GetUInt("Hid"); } set { this.SetUInt("Hid", value); } }
		public int		Value { get { return this.GetInt("Value"); } set { this.SetInt("Value", value); } }
	}

	public class Bands : Base
	{
		public Bands() : base("Bands") { }
	}

	/// <summary>
	/// A band of an axis (its upper bound in percent) or a position of a hat (0 to 8), and the
	/// command it sends.
	/// </summary>
	public class Band : Base
	{
		public Band() : base("Band") { }

		public uint		Value { get { return this.GetUInt("Value"); } set { this.SetUInt("Value", value); } }
		public string	Command { get { return this.GetAttribute("Command"); } set { this.SetAttribute("Command", value); } }
	}

	public class Directional : Base
	{
		public Directional() : base("Directional") { }

		public uint		Sensitivity { get { return this.GetUInt("Sensitivity"); } set { this.SetUInt("Sensitivity", value); } }
		public string	Up { get { return this.GetAttribute("Up"); } set { this.SetAttribute("Up", value); } }
		public string	Down { get { return this.GetAttribute("Down"); } set { this.SetAttribute("Down", value); } }
	}

	public class MouseX : Base
	{
		public MouseX() : base("MouseX") { }

		public uint		Sensitivity { get { return this.GetUInt("Sensitivity"); } set { this.SetUInt("Sensitivity", value); } }
	}

	public class MouseY : Base
	{
		public MouseY() : base("MouseY") { }

		public uint		Sensitivity { get { return this.GetUInt("Sensitivity"); } set { this.SetUInt("Sensitivity", value); } }
	}

	public class Mouse : Base
	{
		public Mouse() : base("Mouse") { }

		public uint		XSensitivity { get { return this.GetUInt("XSensitivity"); } set { this.SetUInt("XSensitivity", value); } }
		public uint		YSensitivity { get { return this.GetUInt("YSensitivity"); } set { this.SetUInt("YSensitivity", value); } }
	}

	/// <summary>
	/// The profile: its name, its named commands and its shift states.
	/// </summary>
	public class Profile : Base
	{
		public Profile() : base("Profile") { }

		public string	Name { get { return this.GetAttribute("Name"); } set { this.SetAttribute("Name", value); } }

		public IEnumerable<ShiftState> ShiftStates
		{
			get
			{
				foreach (Base child in this)
				{
					ShiftState state = child as ShiftState;
					if (state != null)
						yield return state;
				}
			}
		}
	}

	public class Commands : Base
	{
		public Commands() : base("Commands") { }
	}

	/// <summary>A named command; assignments name it by its Id.</summary>
	public class Command : Base
	{
		public Command() : base("Command") { }

		public string	Id { get { return this.GetAttribute("Id"); } set { this.SetAttribute("Id", value); } }
		public string	Name { get { return this.GetAttribute("Name"); } set { this.SetAttribute("Name", value); } }
	}

	/// <summary>
	/// A shift state: its name, the command sent on entering it, the state it falls back to,
	/// the hid of the button that shifts into it (0: none), and the controls' assignments.
	/// </summary>
	public class ShiftState : Base
	{
		public ShiftState() : base("ShiftState") { }

		public string	Name { get { return this.GetAttribute("Name"); } set { this.SetAttribute("Name", value); } }
		public string	Command { get { return this.GetAttribute("Command"); } set { this.SetAttribute("Command", value); } }
		public string	Fallback { get { return this.GetAttribute("Fallback"); } set { this.SetAttribute("Fallback", value); } }
		public uint		ShiftButton { get { return this.GetUInt("ShiftButton"); } set { this.SetUInt("ShiftButton", value); } }
	}

	/// <summary>
	/// Looks up the names of a profile's commands.
	/// </summary>
	public class ProfileHelper
	{
		private readonly Profile m_profile;

		public ProfileHelper(Profile profile)
		{
			this.m_profile = profile;
		}

		/// <summary>The name of the command with that id; empty when unassigned or unknown.</summary>
		public string GetCommandName(string command)
		{
			if (string.IsNullOrEmpty(command) || this.m_profile == null)
				return string.Empty;

			Base commands = this.m_profile.FindChildRecursive("Commands");
			if (commands != null)
			{
				foreach (Base child in commands)
				{
					Command current = child as Command;
					if (current != null && current.Id == command)
						return current.Name ?? string.Empty;
				}
			}
			return string.Empty;
		}
	}
}

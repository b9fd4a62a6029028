namespace Zalvazo.ProfileEditorControl
{
	using SaiNode.Schema.SD;

	/// <summary>
	/// Answers questions about the shift states of the editor's current profile.
	/// </summary>
	public class ShiftStateManager
	{
		/// <summary>A shift state of the current profile has that button as its shift button.</summary>
		public bool IsShiftButton(uint hid)
		{
			return IsShiftButton(ProfileDoc.Instance.Profile.CurrentProfile, hid);
		}

		/// <summary>A shift state of the profile has that button as its shift button (hid 0: none).</summary>
		internal static bool IsShiftButton(Profile profile, uint hid)
		{
			if (profile == null || hid == 0)
				return false;

			foreach (ShiftState state in profile.ShiftStates)
			{
				if (state.ShiftButton == hid)
					return true;
			}
			return false;
		}
	}
}

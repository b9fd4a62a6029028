/*
 * Declares an internal contract: get a HidControl from event arguments, and test membership by id.
 */
namespace Zalvazo.ProfileEditorControl
{
    internal interface IOddControl
    {
        Zalvazo.Devices.HidControl GetHidControl(Zalvazo.Devices.HidControlEventArgs args);
        bool Contains(uint id);
    }
}

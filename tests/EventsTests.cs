/*
 * Checks the order in which handlers of the New command run: first the editor's own handler, then
 * the ones registered here, in the order they were registered.
 */
using System.Collections.Generic;
using Xunit;
using Zalvazo.CustomArgs;
using Zalvazo.ProfileEditorControl;
using Zalvazo.ProfileEvents;

public class EventsTests
{
    [Fact]
    public void EditorsFirstHandlerRunsBeforeTheRegisteredOnesInTheirOrder()
    {
        var seen = new List<string>();
        Ui.Run(() =>
        {
            var doc = ProfileDoc.Instance.Profile.Doc;
            doc.Title.Path = System.IO.Path.Combine(Ui.Root, "files", "ordering.profile");
            // The profile is clean and titled before New, so handler A can tell the untitled
            // result of the editor's New apart from the state before it.
            doc.Title.IsDirty = false;
            var events = (ProfileEventsClass)EventsInstance.Events;
            events.Command_NewProfile.Register(args => seen.Add("A " + (doc.Title.HasTitle ? "titled" : "untitled")));
            events.Command_NewProfile.Register(args => seen.Add("B"));
            events.Command_NewProfile.Broadcast(new NoArgs());
        });
        // The editor's New ran first: the later handlers see the new, untitled profile.
        Assert.Equal(new[] { "A untitled", "B" }, seen);
    }
}

/*
 * Checks that startup profiles are stored per alias, that a lookup without an entry leaves its ref
 * argument unchanged, and that removal matches the file path without regard to case.
 */
using System;
using Xunit;

public class StartupProfileTests
{
    [Fact]
    public void StartupProfileIsKeptPerAliasAndDroppedByFileName()
    {
        Guid first = Guid.NewGuid(), second = Guid.NewGuid(), none = Guid.NewGuid();
        Zalvazo.Registry.SetStartupProfile(first, "/p/Race.profile");
        Zalvazo.Registry.SetStartupProfile(second, "/p/Fly.profile");

        string filename = "kept";
        Zalvazo.Registry.GetStartupProfile(none, ref filename);
        Assert.Equal("kept", filename);

        // Differs from the stored path only in case, yet it still drops that entry.
        Zalvazo.Registry.RemoveStartupProfile("/P/RACE.profile");
        filename = "kept";
        Zalvazo.Registry.GetStartupProfile(first, ref filename);
        Assert.Equal("kept", filename);
        Zalvazo.Registry.GetStartupProfile(second, ref filename);
        Assert.Equal("/p/Fly.profile", filename);
    }
}

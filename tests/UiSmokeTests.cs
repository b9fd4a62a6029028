using Xunit;

public class UiSmokeTests
{
    [Fact]
    public void EditorLoads()
    {
        Assert.False(Ui.Run(() => Ui.Editor.IsDisposed));
    }
}

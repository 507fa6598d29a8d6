using Xunit;

public class SmokeTests : Driver
{
    [Fact]
    public void MenuOpens()
    {
        Open("MenuScene");
        Assert.Contains("Material Text: Aluminium", Screen());
    }
}

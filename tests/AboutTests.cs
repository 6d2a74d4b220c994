using FenneDor;
using Xamarin.Forms;
using Xunit;

public class AboutTests
{
    [Fact]
    public void AboutShowsTheVersionInAnAlert_AndEachTextOnItsOwnPage()
    {
        var app = new Running();
        app.Tap("About");
        Assert.Equal(new[] { "Version", "1.0.0.0", "How to Use", "Learn More", "Copyright", "Licenses and Credits" }, app.Texts);

        app.Tap("Version");
        Assert.Equal(new[] { "Version: 1.0.0.0 [OK]" }, app.Alerts);

        app.Tap("Copyright");
        Assert.IsType<AboutDetailPage>(app.Top);
        Assert.Equal(new[] { "Copyright", "Copyright the developers of FenneDor. All rights reserved." }, app.Texts);
        Assert.Equal("Copyright", app.Top.Title);
    }

    [Fact]
    public void AboutOnIos_HasTheAppleStandardEula()
    {
        var app = new Running();
        Device.RuntimePlatform = Device.iOS;
        app.Tap("About");
        app.Tap("Apple Standard EULA");
        Assert.Equal("Apple Standard EULA", app.Top.Title);
    }

    [Fact]
    public void HowToUseLinkOpensTheHowToText()
    {
        var app = new Running();
        app.Tap("How to Use");
        Assert.Equal("How to Use", app.Top.Title);
        Assert.Contains("Hold the camera over the QR code on the certificate.", app.Texts);
    }
}

using FenneDor;
using Xunit;
using ZXing.Net.Mobile.Forms;

public class StartTests
{
    [Fact]
    public void AppShowsMainPage_AndReadCertificateOpensTheScanner()
    {
        var app = new Running();

        Assert.IsType<MainPage>(app.Top);
        Assert.Equal(new[] { "[About]", "[Read Certificate]", "How to Use" }, app.Texts);
        app.Tap("Read Certificate");
        Assert.IsType<ZXingScannerPage>(app.Top);
    }
}

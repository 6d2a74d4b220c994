using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;

// One App at a time: Application.Current and the platform are the whole process's.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The app started as the example starts it, with its alerts and the texts of the page on top.
class Running
{
    public readonly List<string> Alerts = new List<string>();
    public readonly NavigationPage Navigation;

    public Running()
    {
        var app = Phone.Start();
        app.AlertShown += (title, message, button) => Alerts.Add(title + ": " + message + " [" + button + "]");
        Navigation = Assert.IsType<NavigationPage>(app.MainPage);
    }

    public Page Top => Navigation.CurrentPage;
    public List<string> Texts => Phone.Items(Top).Select(item => item.Text).ToList();

    public void Tap(string text) => Assert.True(Phone.Tap(Top, text), "nothing on the page shows " + text);

    public void Scan(string qrText)
    {
        Tap("Read Certificate");
        Assert.IsType<ZXingScannerPage>(Top).ReadCode(qrText);
    }
}

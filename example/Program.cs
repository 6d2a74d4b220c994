// Starts the app as a phone would, then reads commands from standard input, one a line, and prints
// the page on top after each: "tap TEXT", "scan FILE" (the camera reads a QR code whose text is
// FILE's content) and "back".
using System;
using System.IO;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

var app = Phone.Start();
app.AlertShown += (title, message, button) => Console.WriteLine($"ALERT: {title}: {message}");
var navigation = (NavigationPage)app.MainPage;
Show(navigation.CurrentPage);
string command;
while ((command = Console.ReadLine()) != null)
{
    if (command.StartsWith("tap "))
    {
        if (!Phone.Tap(navigation.CurrentPage, command.Substring(4)))
        {
            Console.WriteLine("Nothing to tap shows: " + command.Substring(4));
        }
    }
    else if (command.StartsWith("scan ") && navigation.CurrentPage is ZXingScannerPage scanner)
    {
        scanner.ReadCode(File.ReadAllText(command.Substring(5)).Trim());
    }
    else if (command == "back")
    {
        await navigation.PopAsync();
    }
    else if (command.Trim().Length > 0)
    {
        Console.WriteLine("Not a command here: " + command);
    }
    Show(navigation.CurrentPage);
}

static void Show(Page page)
{
    Console.WriteLine($"== {page.Title ?? page.GetType().Name} ==");
    foreach (var item in Phone.Items(page))
    {
        Console.WriteLine(item.Text);
    }
}

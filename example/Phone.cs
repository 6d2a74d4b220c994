// The phone's part, played on a console: what a phone's platform does before the app starts, and
// the screen, which shows each visible text of the page on top and takes a tap on one of them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using FenneDor;
using Xamarin.Forms;

public static class Phone
{
    public static App Start()
    {
        Device.RuntimePlatform = Device.Android;
        AppSettings.VersionString = typeof(App).Assembly.GetName().Version.ToString();
        AppSettings.AssetPath = Path.Combine(AppContext.BaseDirectory, "Assets");
        var key = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "development_key.txt"));
        AppSettings.Base64Modulus = key[0];
        AppSettings.Base64D = key[1];
        return new App();
    }

    // Each visible text of the page in order, with what a tap on it does (null where it does nothing).
    public static IEnumerable<(string Text, Action Tap)> Items(Page page)
    {
        var toolbar = page.ToolbarItems.Select(item => (Text: "[" + item.Text + "]", Tap: (Action)item.Activate));
        return toolbar.Concat(page is ContentPage content ? Walk(content.Content) : Enumerable.Empty<(string Text, Action Tap)>())
            .Where(item => !string.IsNullOrEmpty(item.Text));
    }

    public static bool Tap(Page page, string text)
    {
        var tap = Items(page).FirstOrDefault(item => item.Tap != null && (item.Text == text || item.Text == "[" + text + "]")).Tap;
        tap?.Invoke();
        return tap != null;
    }

    static IEnumerable<(string Text, Action Tap)> Walk(View view)
    {
        if (view == null || !view.IsVisible)
        {
            yield break;
        }
        switch (view)
        {
            case Label label:
                var recognizer = label.GestureRecognizers.FirstOrDefault();
                yield return (label.Text, recognizer == null ? null : () => recognizer.Tap(label));
                break;
            case Button button:
                yield return ("[" + button.Text + "]", button.Click);
                break;
            case StackLayout stack:
                foreach (var item in stack.Children.SelectMany(Walk))
                {
                    yield return item;
                }
                break;
            case ScrollView scroll:
                foreach (var item in Walk(scroll.Content))
                {
                    yield return item;
                }
                break;
            case ListView list:
                foreach (var row in list.ItemsSource)
                {
                    var cell = (ViewCell)list.ItemTemplate.CreateContent();
                    cell.BindingContext = row;
                    foreach (var item in Walk(cell.View))
                    {
                        yield return (item.Text, () => list.TapItem(row));
                    }
                }
                break;
            case WebView web:
                var html = (web.Source as HtmlWebViewSource)?.Html ?? "";
                foreach (var line in Regex.Replace(html, "<[^>]*>", "\n").Split('\n'))
                {
                    yield return (WebUtility.HtmlDecode(line.Trim()), null);
                }
                break;
        }
    }
}

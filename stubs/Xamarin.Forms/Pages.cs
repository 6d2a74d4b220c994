// Stand-in for the Xamarin.Forms package, which is not served here: pages, the navigation stack
// and the application. An alert is handed to the host through Application.AlertShown.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        public string Title { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();

        // The NavigationPage whose stack holds this page.
        public NavigationPage Navigation { get; internal set; }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            Application.Current?.ShowAlert(title, message, cancel);
            return Task.CompletedTask;
        }

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        internal void SendAppearing()
        {
            OnAppearing();
        }

        internal void SendDisappearing()
        {
            OnDisappearing();
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public View Content { get; set; }
    }

    public class NavigationPage : Page
    {
        readonly List<Page> _stack = new List<Page>();

        public NavigationPage(Page root)
        {
            root.Navigation = this;
            _stack.Add(root);
        }

        public Page CurrentPage => _stack[_stack.Count - 1];

        public Task PushAsync(Page page)
        {
            CurrentPage.SendDisappearing();
            page.Navigation = this;
            _stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (_stack.Count == 1)
            {
                return Task.FromResult<Page>(null);
            }
            var page = CurrentPage;
            _stack.Remove(page);
            page.SendDisappearing();
            CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }
    }

    public class Application : BindableObject
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public Page MainPage { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        // An alert for the platform to show: its title, message and button.
        public event Action<string, string, string> AlertShown;

        internal void ShowAlert(string title, string message, string cancel)
        {
            AlertShown?.Invoke(title, message, cancel);
        }
    }
}

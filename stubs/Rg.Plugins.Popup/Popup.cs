// Stand-in for the Rg.Plugins.Popup library, which no package registry serves here: only the members this app calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A page shown above the current page by PopupNavigation.</summary>
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    /// <summary>The stack of popups on screen, last pushed on top.</summary>
    public sealed class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        private readonly List<PopupPage> stack = new List<PopupPage>();

        private PopupNavigation() { }

        /// <summary>The popups on screen, bottom first.</summary>
        public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

        /// <summary>Shows the page on top: it joins the application and raises Appearing, which
        /// the application passes on through its PageAppearing event.</summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            if (stack.Contains(page))
                throw new InvalidOperationException("The popup page is already on the popup stack.");
            stack.Add(page);
            page.Parent = Application.Current;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        /// <summary>Removes the top popup: it raises Disappearing and leaves the application.</summary>
        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                throw new InvalidOperationException("The popup stack is empty.");
            PopupPage page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}

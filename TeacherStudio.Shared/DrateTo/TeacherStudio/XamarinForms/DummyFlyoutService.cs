using System;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.XamarinForms
{
    /// <summary>
    /// Placeholder flyout service, and every member throws when it is called.
    /// </summary>
    internal class DummyFlyoutService : IFlyoutService
    {
        public bool CloseFlyout(DialogResult dialogResult)
        {
            throw new NotImplementedException();
        }

        public void ShowFlyout(object frameworkElement, object dataContext, string template, string title = "", Action onClosed = null)
        {
            throw new NotImplementedException();
        }

        public Task ShowFlyoutAsync(object frameworkElement, object dataContext, string template, string title = "")
        {
            throw new NotImplementedException();
        }
    }
}

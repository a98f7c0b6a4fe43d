using System;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.XamarinForms.Services
{
    /// <summary>
    /// Every member throws NotImplementedException, so callers on this platform must not use the
    /// menu or window sizing.
    /// </summary>
    public class ShellService : IShellService
    {
        public object MenuControl { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public void ToggleHamburgerMenu()
        {
            throw new NotImplementedException();
        }

        public void SetWindowSize(double width, double height)
        {
            throw new NotImplementedException();
        }
    }
}

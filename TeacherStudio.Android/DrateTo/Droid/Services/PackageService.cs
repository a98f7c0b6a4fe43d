using Android.App;
using DrateTo.ServiceInterfaces;
using System;

namespace DrateTo.Droid.Services
{
    public class PackageService : IPackageService
    {
        /// <summary>
        /// The Android package name is what the store URLs use as the app id.
        /// </summary>
        public String FamilyName => Application.Context.PackageName;
    }
}

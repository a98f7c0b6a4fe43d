using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Droid.Services
{
    public class NotificationService : INotificationService
    {
        /// <summary>
        /// The counter starts at 10 but nothing in this class uses it.
        /// </summary>
        private int _currentId = 10;
        public NotificationService()
        {
        }

        /// <summary>
        /// Always true, so no pre-Oreo path is taken.
        /// </summary>
        bool IsAndroidOreoOrHigher => true;

        /// <summary>
        /// Showing a notification does nothing here, and callers get no error.
        /// </summary>
        public void Show(string caption, string message, string channel = "", DateTimeOffset? expirationTime = null)
        {

        }

        public void ShowInteractive(string caption,
                                    string message,
                                    Dictionary<string, QueryString> actions,
                                    string channel = "",
                                    string imageUri = "",
                                    DateTimeOffset? expirationTime = null)
        {
            // This overload forwards with an empty tag. The tagged version does nothing.
            ShowInteractiveWithTag(caption,
                                    message,
                                    actions,
                                    string.Empty,
                                    channel,
                                    imageUri,
                                    expirationTime);
        }

        public void ShowInteractiveWithTag(string caption,
                                           string message,
                                           Dictionary<string, QueryString> actions,
                                           string tag,
                                           string channel = "",
                                           string imageUri = "",
                                           DateTimeOffset? expirationTime = null)
        {
        }



        /// <summary>
        /// Removing a notification does nothing here either.
        /// </summary>
        public void RemoveNotification (string tag)
        {
        }
    }

}

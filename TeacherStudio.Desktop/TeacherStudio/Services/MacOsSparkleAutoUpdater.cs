/*
 * Wraps a NetSparkle updater. Init must run before CheckForUpdate, because the updater field stays
 * null until Init builds it. Init points the updater at the appcast feed and checks Ed25519
 * signatures on software downloads only. It also shows Avalonia update windows on the main thread,
 * forces TLS 1.2 and starts the background check loop. CheckForUpdate then asks for a quiet check.
 */
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.SignatureVerifiers;
using System.Net;
using System.Threading.Tasks;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace TeacherStudio.Services
{
    public class MacOsSparkleAutoUpdater : IAutoUpdater
    {
        private SparkleUpdater _sparkle;
        public bool IsAutoUpdateSupported => true;

        
        public void Init(object icon)
        {
            _sparkle = new SparkleUpdater("https://updates.example/ts-files/appcast.xml",
            new Ed25519Checker(SecurityMode.OnlyVerifySoftwareDownloads, "qUsrrwztgTm4ybC4X86i8RkdTpuY5RzclM2B+MHSc2w=", "NetSparkle_Ed25519.pub"))
            {
                UIFactory = new AvaloniaUiFactory(icon as global::Avalonia.Controls.WindowIcon, "",""),
                ShowsUIOnMainThread = true,
            };
            _sparkle.SecurityProtocolType = SecurityProtocolType.Tls12;
            _sparkle.StartLoop(true, true);
        }

        public async Task CheckForUpdate()
        {
            await _sparkle.CheckForUpdatesQuietly();
        }
    }
}

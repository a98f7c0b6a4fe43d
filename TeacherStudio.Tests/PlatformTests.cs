using System.Security.Cryptography;
using DrateTo.TeacherStudio.Services;
using TeacherStudio.Services;
using Xunit;

namespace TeacherStudio.Tests;

// Tests that set HOME join this collection, so they don't run at the same time.
[Collection("HOME")]
public class PlatformTests
{
    [Fact]
    public void SettingsWrittenByOneRunAreReadByTheNext()
    {
        var home = Environment.GetEnvironmentVariable("HOME");
        // Settings go into a fresh temporary home, never the user's own; the old HOME is restored
        // in the finally block.
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("ts-home").FullName);
        try
        {
            var first = new TeacherStudioSettingsService(new SettingsService());
            first.Language = "de";
            first.SortByFirstName = true;
            first.CalendarMode = 3;
            first.ScheduleZoomFactor = 1.5f;
            first.LastSyncDate = new DateTime(2024, 3, 5, 14, 7, 9, DateTimeKind.Utc);
            first.WebDavInMemoryPassword = "secret";
            var id = first.Id;

            // A second pair of services stands for the next run and must read what the first one
            // wrote.
            var next = new TeacherStudioSettingsService(new SettingsService());
            Assert.Equal("de", next.Language);
            Assert.True(next.SortByFirstName);
            Assert.Equal(3, next.CalendarMode);
            Assert.Equal(1.5f, next.ScheduleZoomFactor);
            Assert.Equal(first.LastSyncDate, next.LastSyncDate);
            Assert.Equal(id, next.Id);
            // The in-memory password is never written, so the next run sees it empty.
            Assert.Empty(next.WebDavInMemoryPassword);
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }

    [Fact]
    public void EncryptedDataComesBackOnlyWithTheSamePassword()
    {
        var encryption = new EncryptionService();
        byte[] data = [1, 2, 3, 250];

        var encrypted = encryption.Encrypt("pass", data);
        Assert.Equal(data, encryption.Decrypt("pass", encrypted));
        // A wrong password throws instead of returning other bytes; ThrowsAny also accepts derived
        // exception types.
        Assert.ThrowsAny<CryptographicException>(() => encryption.Decrypt("wrong", encrypted));

        // The text overload is keyed the same way, here with a settings id as the password.
        var text = encryption.Encrypt("settings-id", "WebDav-Passwort");
        Assert.Equal("WebDav-Passwort", encryption.Decrypt("settings-id", text));
        Assert.ThrowsAny<CryptographicException>(() => encryption.Decrypt("other-id", text));

        var hash = encryption.GetHash("login");
        Assert.True(encryption.VerifyHash(hash, "login"));
        // Hash verification is case-sensitive.
        Assert.False(encryption.VerifyHash(hash, "Login"));
    }
}

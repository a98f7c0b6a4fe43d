using System;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace DrateTo.Droid.Services
{
    /// <summary>
    /// None of the tile operations are supported on this platform, and each one throws.
    /// </summary>
    public class TileService : ITileService
    {
        public bool IsPinned(string id)
        {
            throw new System.NotImplementedException();
        }

        public Task PinToStart(string id, string text, string arguments, Uri squareLogo150x150Logo, Uri wide310x150Logo, string backgroundColor)
        {
            throw new System.NotImplementedException();
        }

        public Task Unpin(string id)
        {
            throw new System.NotImplementedException();
        }
    }
}

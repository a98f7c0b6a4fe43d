using System;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Services
{
    /// <summary>
    /// The desktop has no start tiles; each operation throws.
    /// </summary>
    public class TileService : ITileService
    {
        /// <summary>
        /// Even this query throws rather than returning false, so callers have to check the
        /// platform before using any member.
        /// </summary>
        public bool IsPinned(string id)
        {
            throw new NotSupportedException();
        }

        public Task PinToStart(string id, string text, string arguments, Uri squareLogo150x150Logo, Uri wide310x150Logo, string backgroundColor)
        {
            throw new NotSupportedException();
        }

        public Task Unpin(string id)
        {
            throw new NotSupportedException();
        }
    }
}

using DrateTo.Common;
using WebDav;

namespace DrateTo.CrossPlatform.Services
{
    public static class WebDavResourceExtensions
    {
        /// <summary>
        /// Trailing slashes are trimmed first, so a folder URI such as ".../docs/" yields "docs"
        /// and not an empty name.
        /// </summary>
        public static string Name(this WebDavResource resource)
        {
            return resource.Uri.TrimEnd('/').LastSeparatedPart('/');
        }
    }
}

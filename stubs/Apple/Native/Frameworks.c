/* Stands in for the two macOS system functions MacOsDeviceNameRetriever imports:
   SCDynamicStoreCopyComputerName (SystemConfiguration) gives this machine's host name, as UTF-8
   text that NSString.FromHandle reads; CFRelease (CoreFoundation) frees it. */
#include <stdlib.h>
#include <unistd.h>

char *SCDynamicStoreCopyComputerName(void *store, void *encoding)
{
    char *name = calloc(256, 1);
    if (name != NULL && gethostname(name, 255) != 0)
    {
        free(name);
        return NULL;
    }
    return name;
}

void CFRelease(void *cf)
{
    free(cf);
}

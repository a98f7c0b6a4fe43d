// Stands in for the base class of the generated Resource designer (Microsoft.Android's
// _Microsoft.Android.Resource.Designer assembly).
namespace _Microsoft.Android.Resource.Designer;

public class ResourceConstant
{
}

// Stand-in for the resource designer class the Android build generates (_Microsoft.Android.Resource.Designer):
// the app reads no resource ids, so it has no constants.
namespace _Microsoft.Android.Resource.Designer;

public class ResourceConstant
{
}

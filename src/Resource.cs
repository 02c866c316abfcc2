/*
 * Exposes the generated Android resource constants as an instantiable class in the app namespace.
 */
namespace DranoRen
{
    public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
    {
        public Resource()
        {
        }
    }
}

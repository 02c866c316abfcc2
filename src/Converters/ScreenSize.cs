/*
 * Three screen size classes, small, medium and large, for converters.
 */
namespace DranoRen.Converters
{
    internal enum ScreenSize
    {
        Small,
        Medium,
        Large
    }
}

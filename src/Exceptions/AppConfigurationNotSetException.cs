/*
 * Exception with only a message, passed unchanged to the base Exception.
 */
namespace DranoRen.Exceptions;

public class AppConfigurationNotSetException : Exception
{
    public AppConfigurationNotSetException(string message) : base(message)
    {
    }
}

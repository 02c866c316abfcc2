/*
 * Contract for moving between app routes, with or without parameters.
 */
namespace DranoRen.Services.Navigation;

public interface INavigationService
{
    Task GoToAsync(string route);

    Task GoToAsync(string route, IDictionary<string, object> parameters);

    Task GoBackAsync();
}

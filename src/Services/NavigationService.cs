using DranoRen.Services.Navigation;

namespace DranoRen.Services;

/// <summary>
/// Shell-based navigation, so view models navigate by route name without knowing the shell.
/// </summary>
public class NavigationService : INavigationService
{
    public Task GoToAsync(string route)
    {
        return Shell.Current.GoToAsync(route);
    }

    public Task GoToAsync(string route, IDictionary<string, object> parameters)
    {
        return Shell.Current.GoToAsync(route, parameters);
    }

    public Task GoBackAsync()
    {
        // ".." pops the current page off the shell's navigation stack.
        return Shell.Current.GoToAsync("..");
    }
}

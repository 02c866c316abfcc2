// Stand-in for AndroidX.Lifecycle (androidx.lifecycle.LifecycleOwner).
namespace AndroidX.Lifecycle;

/// <summary>Something with a lifecycle a camera can be bound to; activities are such owners.</summary>
public interface ILifecycleOwner { }

// Stand-in for the AndroidX CameraX bindings (androidx.camera.lifecycle.ProcessCameraProvider,
// androidx.camera.core Preview/CameraSelector), androidx.core.content.ContextCompat and Guava's
// ListenableFuture. The device's camera frames reach the barcode view through its own stand-in.
using Android.Content;
using Device = Android.StandIn.Device;
using Java.Lang;
using Java.Util.Concurrent;

namespace Google.Common.Util.Concurrent
{
    public interface IListenableFuture
    {
        void AddListener(IRunnable listener, IExecutor executor);
        Java.Lang.Object? Get();
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>Runs work on the app's main thread.</summary>
        public static IExecutor GetMainExecutor(Context context) => new MainExecutor();

        sealed class MainExecutor : Java.Lang.Object, IExecutor
        {
            public void Execute(IRunnable command) => Device.PostToMain(command.Run);
        }
    }
}

namespace AndroidX.Camera.Core
{
    /// <summary>A use case bound to the camera.</summary>
    public abstract class UseCase : Java.Lang.Object;

    public sealed class Preview : UseCase
    {
        Preview() { }

        public sealed class Builder : Java.Lang.Object
        {
            public Preview Build() => new();
        }
    }

    public sealed class CameraSelector : Java.Lang.Object
    {
        CameraSelector() { }

        public static CameraSelector DefaultBackCamera { get; } = new();
    }

    public interface ICamera;
}

namespace AndroidX.Camera.Core.Impl
{
    public interface ICameraInternal : AndroidX.Camera.Core.ICamera
    {
        void Close();
    }
}

namespace AndroidX.Camera.Lifecycle
{
    using AndroidX.Camera.Core;
    using AndroidX.Camera.Core.Impl;
    using Google.Common.Util.Concurrent;

    /// <summary>
    /// The process's one camera provider; the device has a back camera, whose frames the device
    /// hands to the barcode view itself, so binding keeps no state here.
    /// </summary>
    public sealed class ProcessCameraProvider : Java.Lang.Object
    {
        static readonly ProcessCameraProvider s_instance = new();

        ProcessCameraProvider() { }

        /// <summary>The provider is ready at once; listeners still run on their executor.</summary>
        public static IListenableFuture GetInstance(Context context) => new Ready(s_instance);

        public bool HasCamera(CameraSelector cameraSelector) => true;

        public ICamera BindToLifecycle(AndroidX.Lifecycle.ILifecycleOwner lifecycleOwner, CameraSelector cameraSelector, params UseCase[] useCases) =>
            new Camera();

        public void UnbindAll() { }

        sealed class Camera : Java.Lang.Object, ICameraInternal
        {
            public void Close() { }
        }

        sealed class Ready(Java.Lang.Object value) : IListenableFuture
        {
            public void AddListener(IRunnable listener, IExecutor executor) => executor.Execute(listener);
            public Java.Lang.Object? Get() => value;
        }
    }
}

/*
 * Starts the Android application by building the MAUI app from MauiProgram.CreateMauiApp.
 */
using Android.App;
using Android.Runtime;
using System;

namespace DranoRen
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}

// Stand-in for Android.Runtime of Mono.Android (JNI handle ownership, Java stream wrappers).
namespace Android.Runtime;

public enum JniHandleOwnership
{
    DoNotTransfer = 0,
    TransferLocalRef = 1,
    TransferGlobalRef = 2,
}

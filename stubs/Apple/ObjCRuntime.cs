// Stands in for ObjCRuntime's NativeHandle: the pointer to a native object, as NSObject.Handle gives it.
namespace ObjCRuntime;

public readonly record struct NativeHandle(IntPtr Handle)
{
    public static implicit operator IntPtr(NativeHandle handle) => handle.Handle;
    public static implicit operator NativeHandle(IntPtr handle) => new(handle);
}

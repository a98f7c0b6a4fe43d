/*
 * Exposes an NSView to Avalonia's native control host: Handle gives the view's native pointer, or
 * zero after Destroy has disposed the view and dropped the reference.
 */
using AppKit;
using Avalonia.Controls.Platform;
using ObjCRuntime;
using System;

namespace TeacherStudio.Avalonia.macOS.Controls
{
    internal class MacOSViewHandle : INativeControlHostDestroyableControlHandle
    {
        private NSView? _view;

        public MacOSViewHandle(NSView view)
        {
            _view = view;
        }
        
        public nint Handle => _view?.Handle ?? IntPtr.Zero;

        public string HandleDescriptor => "NSView";

        public void Destroy()
        {
            _view.Dispose();
            _view = null;
        }
    }
}

// Stand-in for the Shell32 COM interop ("Microsoft Shell Controls And Automation"), which no
// package registry serves. It declares only Shell.ToggleDesktop, the one member the start menu
// calls. Shell is a late-bound IDispatch interface: on Windows the shell's Shell object, created
// from its CLSID, answers the call by name; there is no COM on Mono.
using System.Runtime.InteropServices;

namespace Shell32
{
    [ComImport, Guid("00020400-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Shell
    {
        void ToggleDesktop();
    }
}

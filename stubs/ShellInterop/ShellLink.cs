// Stand-in for the shell-link part of the Windows API Code Pack (Microsoft.WindowsAPICodePack.Shell),
// which no registry serves: the COM declarations of the Windows shell link object that
// ToastPresenter uses to write its Start-menu shortcut. On Windows they reach the real shell.
using System;
using System.Runtime.InteropServices;
using System.Text;
using MS.WindowsAPICodePack.Internal;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>The shell's ShellLink coclass (CLSID_ShellLink).</summary>
    [ComImport, Guid("00021401-0000-0000-C000-000000000046"), ClassInterface(ClassInterfaceType.None)]
    public class CShellLink
    {
    }

    /// <summary>IShellLinkW, all slots in vtable order; ToastPresenter calls SetPath and SetArguments.</summary>
    [ComImport, Guid("000214F9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellLinkW
    {
        [PreserveSig] HResult GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, IntPtr pfd, uint fFlags);
        [PreserveSig] HResult GetIDList(out IntPtr ppidl);
        [PreserveSig] HResult SetIDList(IntPtr pidl);
        [PreserveSig] HResult GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);
        [PreserveSig] HResult SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
        [PreserveSig] HResult GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);
        [PreserveSig] HResult SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
        [PreserveSig] HResult GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);
        [PreserveSig] HResult SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
        [PreserveSig] HResult GetHotKey(out short wHotKey);
        [PreserveSig] HResult SetHotKey(short wHotKey);
        [PreserveSig] HResult GetShowCmd(out uint iShowCmd);
        [PreserveSig] HResult SetShowCmd(uint iShowCmd);
        [PreserveSig] HResult GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int iIcon);
        [PreserveSig] HResult SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
        [PreserveSig] HResult SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);
        [PreserveSig] HResult Resolve(IntPtr hwnd, uint fFlags);
        [PreserveSig] HResult SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
    }

    /// <summary>IPersistFile with HRESULT returns; ToastPresenter calls Save.</summary>
    [ComImport, Guid("0000010b-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPersistFile
    {
        [PreserveSig] HResult GetClassID(out Guid pClassID);
        [PreserveSig] HResult IsDirty();
        [PreserveSig] HResult Load([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, uint dwMode);
        [PreserveSig] HResult Save([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, [MarshalAs(UnmanagedType.Bool)] bool fRemember);
        [PreserveSig] HResult SaveCompleted([MarshalAs(UnmanagedType.LPWStr)] string pszFileName);
        [PreserveSig] HResult GetCurFile([MarshalAs(UnmanagedType.LPWStr)] out string ppszFileName);
    }
}

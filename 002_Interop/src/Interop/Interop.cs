/*
 * Declares a managed record of per-application profile values and a list type that holds them. It
 * also declares a set of opaque, fixed-size value types marked as native C++ classes. Managed code
 * can hold and copy these types by value but cannot read any of their contents. None of these
 * types have methods or shared state, so no call order applies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

// Disable missing XML comment warnings
#pragma warning disable   1591

namespace Interop
{
   /// <summary>
   /// A plain holder with public fields and no validation: every string field starts as null, and
   /// so does rcApp until a value is assigned.
   /// </summary>
   public class ProfileAppData
      {
      public string       strApp;
      public string       strDesktop;
      public string       strCmdLine;
      public string       strModernAppPath;
      /// <summary>
      /// Typed as ValueType, so it holds a boxed copy of any struct; reading it back needs a cast
      /// to the exact boxed type, or unboxing throws InvalidCastException.
      /// </summary>
      public ValueType    rcApp;
      }

   /// <summary>
   /// DefaultMember names the inherited List indexer as the default member for late-bound callers;
   /// the class adds no members, so indexing and null entries behave exactly as in
   /// List&lt;ProfileAppData&gt;.
   /// </summary>
   [System.Reflection.DefaultMember("Item")]
   public class ProfileAppDataList : List<ProfileAppData>
      {
      }
}

/// <summary>
/// Size fixes the struct at 1490080 bytes; the lone private field is its only declared member, so
/// the remaining bytes cannot be addressed from managed code. UnsafeValueType marks the type as
/// holding an unmanaged buffer that could be overrun.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=1490080)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute]
internal struct DMDesktopArray
{
    /// <summary>
    /// Its only effect visible here is to give the struct int alignment.
    /// </summary>
    private int alignment;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=186260)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute]
internal struct DMDesktopGridInfo
{
    private int alignment;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=1192)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute]
internal struct DMDesktopInfo
{
    private int alignment;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8384)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute]
internal struct DMPerMonitorWallpaperData
{
    private int alignment;
}

/// <summary>
/// Size 8 with one int field leaves four padding bytes, and this type carries no UnsafeValueType
/// marking.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
internal struct DMSettings
{
    private int alignment;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=5634)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute]
internal struct DisplayNames
{
    /// <summary>
    /// A short field gives 2-byte alignment, and 5634 is an even size (2817 shorts), so the two
    /// fit.
    /// </summary>
    private short alignment;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=184)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute]
internal struct DisplayRects
{
    private int alignment;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=4)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
internal struct GridSettings
{
    private int alignment;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=536)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute]
internal struct MonitorName
{
    private int alignment;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=1524)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute]
internal struct PMAppData
{
    private int alignment;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=1539144)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
[System.Runtime.CompilerServices.UnsafeValueTypeAttribute]
internal struct PMProfileInfo
{
    /// <summary>
    /// A long field gives 8-byte alignment, and 1539144 divides evenly by 8 (192393 longs).
    /// </summary>
    private long alignment;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=16)]
[System.Runtime.CompilerServices.NativeCppClassAttribute]
internal struct UserSettings
{
    private int alignment;
}

namespace Interop
{
    /// <summary>
    /// Unlike the structs above, which sit in the global namespace, this one and enumData sit in
    /// Interop, and each is exactly one long wide.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
    [System.Runtime.CompilerServices.NativeCppClassAttribute]
    internal struct WinEnumerator
    {
        private long alignment;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
    [System.Runtime.CompilerServices.NativeCppClassAttribute]
    internal struct enumData
    {
        private long alignment;
    }
}

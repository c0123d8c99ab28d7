/*
 * A type-equivalent local declaration of Word's Cell COM interface that exposes only Range, the
 * default member at dispatch id 0.
 */
namespace Microsoft.Office.Interop.Word
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, DefaultMember("Range"), Guid("0002094E-0000-0000-C000-000000000046"), CompilerGenerated, TypeIdentifier]
    public interface Cell
    {
        [DispId(0)]
        Range Range { [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}

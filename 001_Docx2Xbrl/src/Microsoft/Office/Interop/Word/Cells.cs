/*
 * A local declaration of Word's Cells collection that exposes only enumeration: dispatch id -4
 * returns the COM enumerator, and the custom marshaler wraps it as an IEnumerator so foreach can
 * walk the cells.
 */
namespace Microsoft.Office.Interop.Word
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [CompilerGenerated, DefaultMember("Item"), ComImport, Guid("0002094A-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface Cells : IEnumerable
    {
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalCookie="", MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
    }
}

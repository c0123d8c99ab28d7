/*
 * A local declaration of Word's Documents collection that keeps only Open, at dispatch id 0x13,
 * and the collection enumeration through IEnumerable. Each argument is a by-reference object
 * marshaled as a VARIANT, so values such as the file name are boxed into object variables before
 * the call. The result comes back as a Document interface pointer.
 */
namespace Microsoft.Office.Interop.Word
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [DefaultMember("Item"), CompilerGenerated, TypeIdentifier, ComImport, Guid("0002096C-0000-0000-C000-000000000046")]
    public interface Documents : IEnumerable
    {
        /// <summary>
        /// FileName is the only required argument; the others are marked Optional and may be left
        /// out when calling from C#.
        /// </summary>
        [DispId(0x13)][return: MarshalAs(UnmanagedType.Interface)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Document Open([MarshalAs(UnmanagedType.Struct), In] ref object FileName, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object ConfirmConversions, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object ReadOnly, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object AddToRecentFiles, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object PasswordDocument, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object PasswordTemplate, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object Revert, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object WritePasswordDocument, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object WritePasswordTemplate, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object Format, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object Encoding, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object Visible, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object OpenAndRepair, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object DocumentDirection, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object NoEncodingDialog, [Optional, MarshalAs(UnmanagedType.Struct), In] ref object XMLTransform);
    }
}

/*
 * Declares the creatable COM class for a recordset, whose Guid is the CLSID the runtime uses to
 * create the COM object when new RecordsetClass() runs. Every method shown is extern with
 * InternalCall and the Runtime code type, so none has a managed body. The runtime forwards each
 * call to the COM object and marshals object arguments as VARIANTs, strings as BSTRs and recordset
 * results as interface pointers. The class implements _Recordset, Recordset and
 * RecordsetEvents_Event, so one instance serves both method calls and event subscription. The
 * DispIds match those declared on Recordset21, so each member maps to the same COM member
 * whichever type the caller holds.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ADODB
{
    /// <summary>
    /// ComSourceInterfaces takes a null-separated list of event interface names ending in a double
    /// null; here it names one interface. ClassInterfaceType.None means no class interface is
    /// generated, so COM clients reach the object only through the interfaces it implements.
    /// FCanCreate and FLicensed are carried over as type-library flags.
    /// </summary>
    [ComImport]
    [Guid("00000535-0000-0010-8000-00AA006D2EA4")]
    [ComSourceInterfaces("ADODB.RecordsetEvents\0\0")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FLicensed)]
    public class RecordsetClass : _Recordset, Recordset, RecordsetEvents_Event
    {
        /// <summary>
        /// SpecialName keeps this a property put accessor called as a method. It is virtual extern
        /// like every member here, so the runtime supplies the call into the COM object under
        /// DispId 1001.
        /// </summary>
        [SpecialName]
        [DispId(1001)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void let_ActiveConnection([MarshalAs(UnmanagedType.Struct), In] object pvar);

        [SpecialName]
        [DispId(1011)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void let_Source([MarshalAs(UnmanagedType.BStr), In] string pvSource);

        /// <summary>
        /// Leaving out FieldList or Values makes the compiler pass Type.Missing, and the marshaler
        /// sends that as a VARIANT.
        /// </summary>
        [DispId(1012)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void AddNew([MarshalAs(UnmanagedType.Struct), In, Optional] object FieldList, [MarshalAs(UnmanagedType.Struct), In, Optional] object Values);

        [DispId(1013)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void CancelUpdate();

        [DispId(1014)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Close();

        /// <summary>
        /// Delete defaults to adAffectCurrent, while UpdateBatch, CancelBatch and Resync default to
        /// adAffectAll. A bare Delete() therefore sends adAffectCurrent, but a bare UpdateBatch()
        /// sends adAffectAll.
        /// </summary>
        [DispId(1015)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Delete([In, ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectCurrent);

        /// <summary>
        /// Rows defaults to -1 and is sent unchanged. The VARIANT the COM object returns arrives as
        /// an object whose runtime type the caller must check before casting.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(1016)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern object GetRows([In, Optional, DefaultParameterValue(-1)] int Rows, [MarshalAs(UnmanagedType.Struct), In, Optional] object Start, [MarshalAs(UnmanagedType.Struct), In, Optional] object Fields);

        /// <summary>
        /// NumRecords is a 32-bit int here; the ComAliasName only records the type-library alias
        /// and does not change how the value is marshaled.
        /// </summary>
        [DispId(1017)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Move([In, ComAliasName("ADODB.ADO_LONGPTR")] int NumRecords, [MarshalAs(UnmanagedType.Struct), In, Optional] object Start);

        [DispId(1018)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MoveNext();

        [DispId(1019)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MovePrevious();

        [DispId(1020)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MoveFirst();

        [DispId(1021)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void MoveLast();

        /// <summary>
        /// Only omitted arguments take defaults. Open(src, conn) sends adOpenUnspecified,
        /// adLockUnspecified and -1, whereas Open(src, conn, CursorTypeEnum.adOpenUnspecified,
        /// LockTypeEnum.adLockUnspecified, 0) sends 0 for Options.
        /// </summary>
        [DispId(1022)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Open([MarshalAs(UnmanagedType.Struct), In, Optional] object Source, [MarshalAs(UnmanagedType.Struct), In, Optional] object ActiveConnection, [In, ComAliasName("ADODB.CursorTypeEnum")] CursorTypeEnum CursorType = CursorTypeEnum.adOpenUnspecified, [In, ComAliasName("ADODB.LockTypeEnum")] LockTypeEnum LockType = LockTypeEnum.adLockUnspecified, [In, Optional, DefaultParameterValue(-1)] int Options);

        [DispId(1023)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Requery([In, Optional, DefaultParameterValue(-1)] int Options);

        /// <summary>
        /// Marked FRestricted, which matches the flag value 64 on the same member in Recordset21;
        /// Resync under DispId 1024 is the public counterpart with an extra ResyncValues parameter.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [DispId(1610809378)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void _xResync([In, ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        [DispId(1025)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Update([MarshalAs(UnmanagedType.Struct), In, Optional] object Fields, [MarshalAs(UnmanagedType.Struct), In, Optional] object Values);

        /// <summary>
        /// Restricted like _xResync; Clone under DispId 1034 adds a LockType parameter that
        /// defaults to adLockUnspecified.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [DispId(1610809392)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern Recordset _xClone();

        [DispId(1035)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void UpdateBatch([In, ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        [DispId(1049)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void CancelBatch([In, ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        /// <summary>
        /// The out VARIANT is always assigned when the call returns, so callers can pass an out
        /// variable even though the parameter is also marked Optional.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1052)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern Recordset NextRecordset([MarshalAs(UnmanagedType.Struct), Optional] out object RecordsAffected);

        [DispId(1036)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool Supports([In, ComAliasName("ADODB.CursorOptionEnum")] CursorOptionEnum CursorOptions);

        /// <summary>
        /// Criteria is sent as a BSTR. SkipRecords defaults to 0 and SearchDirection to
        /// adSearchForward, and an omitted Start becomes Type.Missing.
        /// </summary>
        [DispId(1058)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Find([MarshalAs(UnmanagedType.BStr), In] string Criteria, [In, Optional, DefaultParameterValue(0), ComAliasName("ADODB.ADO_LONGPTR")] int SkipRecords, [In, Optional, DefaultParameterValue(SearchDirectionEnum.adSearchForward), ComAliasName("ADODB.SearchDirectionEnum")] SearchDirectionEnum SearchDirection, [MarshalAs(UnmanagedType.Struct), In, Optional] object Start);

        [DispId(1055)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Cancel();

        /// <summary>
        /// The restricted save takes the file name as a BSTR; FileName and PersistFormat default to
        /// an empty string and adPersistADTG.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FRestricted)]
        [DispId(1610874883)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void _xSave([MarshalAs(UnmanagedType.BStr), In] string FileName = "", [In, ComAliasName("ADODB.PersistFormatEnum")] PersistFormatEnum PersistFormat = PersistFormatEnum.adPersistADTG);

        /// <summary>
        /// Every parameter has a default, so GetString() alone sends adClipString, -1 for NumRows
        /// and empty BSTRs for both delimiters and NullExpr. The result is returned as a BSTR
        /// converted to a managed string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1062)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern string GetString([In, ComAliasName("ADODB.StringFormatEnum")] StringFormatEnum StringFormat = StringFormatEnum.adClipString, [In] int NumRows = -1, [MarshalAs(UnmanagedType.BStr), In] string ColumnDelimeter = "", [MarshalAs(UnmanagedType.BStr), In] string RowDelimeter = "", [MarshalAs(UnmanagedType.BStr), In] string NullExpr = "");

        [return: ComAliasName("ADODB.CompareEnum")]
        [DispId(1065)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern CompareEnum CompareBookmarks([MarshalAs(UnmanagedType.Struct), In] object Bookmark1, [MarshalAs(UnmanagedType.Struct), In] object Bookmark2);

        /// <summary>
        /// The returned recordset is a separate COM interface pointer; its LockType defaults to
        /// adLockUnspecified when omitted.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1034)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern Recordset Clone([In, ComAliasName("ADODB.LockTypeEnum")] LockTypeEnum LockType = LockTypeEnum.adLockUnspecified);

        /// <summary>
        /// Both enum arguments have defaults, so Resync() sends adAffectAll and adResyncAllValues.
        /// </summary>
        [DispId(1024)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Resync([In, ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll, [In, ComAliasName("ADODB.ResyncEnum")] ResyncEnum ResyncValues = ResyncEnum.adResyncAllValues);

        /// <summary>
        /// KeyValues is required and travels as a VARIANT, so a single key or an array of keys can
        /// both be passed as one object; SeekOption defaults to adSeekFirstEQ.
        /// </summary>
        [DispId(1066)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Seek([MarshalAs(UnmanagedType.Struct), In] object KeyValues, [In, ComAliasName("ADODB.SeekEnum")] SeekEnum SeekOption = SeekEnum.adSeekFirstEQ);

        /// <summary>
        /// Save takes its destination as a VARIANT rather than the BSTR file name of _xSave, and
        /// uses the same adPersistADTG default format; an omitted Destination is passed as
        /// Type.Missing.
        /// </summary>
        [DispId(1057)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Save([MarshalAs(UnmanagedType.Struct), In, Optional] object Destination, [In, ComAliasName("ADODB.PersistFormatEnum")] PersistFormatEnum PersistFormat = PersistFormatEnum.adPersistADTG);
    }
}

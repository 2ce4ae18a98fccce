/*
 * Describes an ADO recordset COM interface to the .NET runtime so managed code can open a row set,
 * move its cursor, edit, batch-update, search and close it through a COM object. No member has a
 * managed body: each is an InternalCall stub that the runtime forwards to the object's COM slot.
 * On the way, object arguments become VARIANTs, strings become BSTRs and enums become their
 * integer values, as the attributes say. All members act on one cursor shared inside the COM
 * object, so a move changes which record a later Update, Delete or Find starts from. A failing
 * HRESULT from any call comes back as a thrown exception.
 */
namespace ADODB
{
    /// <summary>
    /// Casting a COM object to this type makes the runtime call QueryInterface with this GUID; if
    /// the object does not answer it, the cast throws InvalidCastException. For a ComImport
    /// interface the runtime assigns COM slots in declaration order, so inserting, reordering or
    /// removing a member shifts every later call onto the wrong slot.
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("0000050E-0000-0010-8000-00AA006D2EA4")]
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.TypeLibType(4304)]
    public interface Recordset15 : _ADO
    {
        /// <summary>
        /// Takes the connection as a VARIANT (UnmanagedType.Struct), so any value the marshaler can
        /// wrap, such as a string or a COM object, is accepted as object. SpecialName with the let_
        /// prefix marks it as a property-put accessor that callers invoke as an ordinary method.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1001)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.CompilerServices.SpecialName]
        void let_ActiveConnection([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object pvar);

        /// <summary>
        /// The source text goes across as a BSTR; a null C# string is passed as a null BSTR.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1011)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.CompilerServices.SpecialName]
        void let_Source([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pvSource);

        /// <summary>
        /// Both arguments are optional VARIANTs with no default. When a C# caller leaves one out,
        /// Type.Missing is passed and marshaled as VT_ERROR with DISP_E_PARAMNOTFOUND, which COM
        /// reads as not supplied; passing null instead sends VT_EMPTY, a different value. So
        /// AddNew() starts a blank record, while AddNew("Name", "x") also fills one field.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1012)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddNew([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object FieldList, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Values);

        /// <summary>
        /// Discards the pending edit begun by AddNew or by changing fields, leaving the record as
        /// it was before the edit.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1013)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CancelUpdate();

        [global::System.Runtime.InteropServices.DispId(1014)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Close();

        /// <summary>
        /// Unlike UpdateBatch, CancelBatch and _xResync, whose AffectRecords defaults to
        /// adAffectAll, a bare Delete() sends adAffectCurrent and so removes only the record under
        /// the cursor.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1015)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Delete([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectCurrent);

        /// <summary>
        /// Rows defaults to -1 through DefaultParameterValue, so GetRows() compiles to GetRows(-1,
        /// Missing, Missing). The rows come back inside one VARIANT unmarshaled into object, and
        /// callers cast it to the array type they expect.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1016)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetRows([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.DefaultParameterValue(-1)] int Rows, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Start, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Fields);

        /// <summary>
        /// NumRecords is a 32-bit int whatever the ComAliasName says, so offsets beyond int range
        /// cannot be expressed. The value is relative: with the cursor on the 10th record, Move(-2)
        /// lands on the 8th, and a Start bookmark changes the reference point.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1017)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Move([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.ADO_LONGPTR")] int NumRecords, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Start);

        [global::System.Runtime.InteropServices.DispId(1018)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void MoveNext();

        /// <summary>
        /// Moving backward needs a cursor type that allows it, which Supports can report before the
        /// call.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1019)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void MovePrevious();

        [global::System.Runtime.InteropServices.DispId(1020)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void MoveFirst();

        [global::System.Runtime.InteropServices.DispId(1021)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void MoveLast();

        /// <summary>
        /// Every default here is a C# constant baked into the caller at compile time: Source and
        /// ActiveConnection go as Missing, CursorType and LockType as their Unspecified members,
        /// and Options as -1. Changing a default therefore affects only callers that are
        /// recompiled.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1022)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Open([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Source, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object ActiveConnection, [global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.CursorTypeEnum")] CursorTypeEnum CursorType = CursorTypeEnum.adOpenUnspecified, [global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.LockTypeEnum")] LockTypeEnum LockType = LockTypeEnum.adLockUnspecified, [global::System.Runtime.InteropServices.In] int Options = -1);

        /// <summary>
        /// Options is sent as -1 when omitted, the same default as Open.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1023)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Requery([global::System.Runtime.InteropServices.In] int Options = -1);

        /// <summary>
        /// Carries a TypeLibFunc flag and a DispId outside the 10xx range used by most members
        /// here. It accepts only AffectRecords, defaulting to adAffectAll; Recordset20 adds Resync
        /// with a second argument.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1610809378)]
        [global::System.Runtime.InteropServices.TypeLibFunc(64)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void _xResync([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        /// <summary>
        /// Fields and Values go as VARIANTs, so each can hold a single field name and value or
        /// matching arrays; leaving both out commits the edits already made on the current record.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1025)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Update([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Fields, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Values);

        /// <summary>
        /// The returned interface pointer is wrapped as a Recordset runtime-callable wrapper;
        /// unlike Clone in Recordset20, this takes no lock-type argument.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1610809392)]
        [global::System.Runtime.InteropServices.TypeLibFunc(64)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        Recordset _xClone();

        /// <summary>
        /// Sends pending batch changes; with the default adAffectAll every changed record is
        /// included, not just the current one.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1035)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void UpdateBatch([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        [global::System.Runtime.InteropServices.DispId(1049)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CancelBatch([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        /// <summary>
        /// RecordsAffected is marked Optional yet is an out parameter, so C# callers still supply a
        /// variable. A null result means no further result set remains.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1052)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        Recordset NextRecordset([global::System.Runtime.InteropServices.Out][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] out object RecordsAffected);

        /// <summary>
        /// The bool result is marshaled from a COM VARIANT_BOOL, the default for bool in COM
        /// interface methods.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1036)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool Supports([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.CursorOptionEnum")] CursorOptionEnum CursorOptions);

        /// <summary>
        /// SkipRecords defaults to 0 and SearchDirection to adSearchForward via
        /// DefaultParameterValue. SkipRecords counts from the current record or from Start:
        /// Find("Name = 'x'", 1) begins testing at the row after the current one, so a repeated
        /// search does not match the same row again.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1058)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Find([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Criteria, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.DefaultParameterValue(0)][global::System.Runtime.InteropServices.Optional] [global::System.Runtime.InteropServices.ComAliasName("ADODB.ADO_LONGPTR")] int SkipRecords, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.DefaultParameterValue(SearchDirectionEnum.adSearchForward)][global::System.Runtime.InteropServices.Optional] [global::System.Runtime.InteropServices.ComAliasName("ADODB.SearchDirectionEnum")] SearchDirectionEnum SearchDirection, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Start);
    }
}

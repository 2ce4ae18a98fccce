/*
 * Extends the recordset interface with a newer COM interface that the object hands out under a
 * different GUID. The runtime builds a ComImport interface's slot table only from the members that
 * interface itself declares. For that reason every inherited member is repeated with new, in the
 * base's order and with the base's DispIds, before the added members. Calls through a Recordset20
 * reference use these redeclared slots, while calls through a Recordset15 reference use the base
 * slots, and both reach the same COM method.
 */
namespace ADODB
{
    /// <summary>
    /// A COM object that exposes only the older interface fails a cast to this type with
    /// InvalidCastException.
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("0000054F-0000-0010-8000-00AA006D2EA4")]
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.TypeLibType(4304)]
    public interface Recordset20 : Recordset15
    {
        /// <summary>
        /// new hides the Recordset15 member of the same name; DispId 1001 matches the base, so a
        /// late-bound call by name or DispId reaches the same COM member through either interface.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1001)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.CompilerServices.SpecialName]
        new void let_ActiveConnection([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object pvar);

        /// <summary>
        /// Marshaling has to match the base declaration, or the same call would send different data
        /// depending on which reference type the caller holds.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1011)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.CompilerServices.SpecialName]
        new void let_Source([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pvSource);

        /// <summary>
        /// Default and Optional attributes are not inherited by a new member, so each redeclaration
        /// repeats them; an omitted argument here is still sent as Missing.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1012)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void AddNew([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object FieldList, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Values);

        /// <summary>
        /// Kept between AddNew and Close exactly as in the base, since each slot position is fixed
        /// by the members before it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1013)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void CancelUpdate();

        [global::System.Runtime.InteropServices.DispId(1014)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void Close();

        /// <summary>
        /// Defaults bind at compile time by the reference's static type. If this adAffectCurrent
        /// ever differed from the base's, Delete() through a Recordset20 reference and through a
        /// Recordset15 reference would delete different sets of records.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1015)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void Delete([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectCurrent);

        /// <summary>
        /// GetRows() through this interface compiles to GetRows(-1, Missing, Missing), the same
        /// call the base produces.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1016)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
        new object GetRows([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.DefaultParameterValue(-1)] int Rows, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Start, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Fields);

        /// <summary>
        /// The int keeps record offsets within int range; for example, Move(3) from the 1st record
        /// reaches the 4th.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1017)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void Move([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.ADO_LONGPTR")] int NumRecords, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Start);

        /// <summary>
        /// MoveNext through MoveLast keep DispIds 1018 to 1021 and the base order, and none of them
        /// returns a value.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1018)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void MoveNext();

        [global::System.Runtime.InteropServices.DispId(1019)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void MovePrevious();

        [global::System.Runtime.InteropServices.DispId(1020)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void MoveFirst();

        [global::System.Runtime.InteropServices.DispId(1021)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void MoveLast();

        /// <summary>
        /// CursorType and LockType are typed enums, so an int must be cast to them; ComAliasName
        /// only records the type-library name and does not change how the value is marshaled.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1022)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void Open([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Source, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object ActiveConnection, [global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.CursorTypeEnum")] CursorTypeEnum CursorType = CursorTypeEnum.adOpenUnspecified, [global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.LockTypeEnum")] LockTypeEnum LockType = LockTypeEnum.adLockUnspecified, [global::System.Runtime.InteropServices.In] int Options = -1);

        /// <summary>
        /// Options again goes as -1 when left out.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1023)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void Requery([global::System.Runtime.InteropServices.In] int Options = -1);

        /// <summary>
        /// Still declared even though Resync at the end of this interface takes more arguments,
        /// because removing it would move every later slot by one.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1610809378)]
        [global::System.Runtime.InteropServices.TypeLibFunc(64)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void _xResync([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        /// <summary>
        /// Nothing on the managed side checks that Fields and Values match; the COM object decides,
        /// and a failure surfaces as an exception.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1025)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void Update([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Fields, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Values);

        /// <summary>
        /// Returns the declared Recordset type, not Recordset20, so reaching the added members on
        /// the copy needs a further cast.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1610809392)]
        [global::System.Runtime.InteropServices.TypeLibFunc(64)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        new Recordset _xClone();

        /// <summary>
        /// AffectRecords defaults to adAffectAll, so UpdateBatch() sends every pending change in
        /// one call.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1035)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void UpdateBatch([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        /// <summary>
        /// CancelBatch() likewise drops every pending batch change by default.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1049)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void CancelBatch([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        /// <summary>
        /// As with _xClone, the result is typed as Recordset; a null result ends a loop that walks
        /// several result sets.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1052)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        new Recordset NextRecordset([global::System.Runtime.InteropServices.Out][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] out object RecordsAffected);

        /// <summary>
        /// Takes a CursorOptionEnum value or flags combined with |, and answers whether the COM
        /// object's cursor allows all of them.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1036)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new bool Supports([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.CursorOptionEnum")] CursorOptionEnum CursorOptions);

        /// <summary>
        /// Criteria goes as a BSTR; a search that finds nothing does not throw but leaves the
        /// cursor past the end or before the start, depending on SearchDirection.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1058)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        new void Find([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string Criteria, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.DefaultParameterValue(0)][global::System.Runtime.InteropServices.Optional] [global::System.Runtime.InteropServices.ComAliasName("ADODB.ADO_LONGPTR")] int SkipRecords, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.DefaultParameterValue(SearchDirectionEnum.adSearchForward)][global::System.Runtime.InteropServices.Optional] [global::System.Runtime.InteropServices.ComAliasName("ADODB.SearchDirectionEnum")] SearchDirectionEnum SearchDirection, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.Optional][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Start);

        /// <summary>
        /// First member absent from the base, so its slot sits directly after Find; it stops an
        /// asynchronous operation still running on the object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1055)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Cancel();

        /// <summary>
        /// FileName and PersistFormat get their defaults through DefaultParameterValue, with
        /// adPersistADTG as the format. Like the other _x members, it carries a TypeLibFunc flag
        /// and a DispId outside the 10xx range.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1610874883)]
        [global::System.Runtime.InteropServices.TypeLibFunc(64)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void _xSave([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] [global::System.Runtime.InteropServices.DefaultParameterValue("")][global::System.Runtime.InteropServices.Optional] string FileName, [global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.PersistFormatEnum")] [global::System.Runtime.InteropServices.DefaultParameterValue(PersistFormatEnum.adPersistADTG)] [global::System.Runtime.InteropServices.Optional] PersistFormatEnum PersistFormat);

        /// <summary>
        /// All five parameters carry C# defaults, so GetString() compiles to
        /// GetString(adClipString, -1, "", "", ""). Named arguments must use the spellings
        /// ColumnDelimeter and RowDelimeter exactly as declared. The whole result is marshaled back
        /// from one BSTR into a string.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1062)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetString([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.StringFormatEnum")] StringFormatEnum StringFormat = StringFormatEnum.adClipString, [global::System.Runtime.InteropServices.In] int NumRows = -1, [global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ColumnDelimeter = "", [global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string RowDelimeter = "", [global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string NullExpr = "");

        /// <summary>
        /// Both bookmarks go as VARIANTs and must come from this recordset or its clones. The
        /// answer is a CompareEnum value rather than a number, so callers switch on its members.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1065)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.ComAliasName("ADODB.CompareEnum")]
        CompareEnum CompareBookmarks([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Bookmark1, [global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Bookmark2);

        /// <summary>
        /// Unlike _xClone, this takes a LockType, which defaults to adLockUnspecified; the copy is
        /// wrapped as a Recordset like the other returned recordsets here.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1034)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
        Recordset Clone([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.LockTypeEnum")] [global::System.Runtime.InteropServices.DefaultParameterValue(LockTypeEnum.adLockUnspecified)][global::System.Runtime.InteropServices.Optional] LockTypeEnum LockType);

        /// <summary>
        /// Both arguments default through DefaultParameterValue, so Resync() sends (adAffectAll,
        /// adResyncAllValues); _xResync can only send the first of these.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1024)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Resync([global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.AffectEnum")] [global::System.Runtime.InteropServices.DefaultParameterValue(AffectEnum.adAffectAll)][global::System.Runtime.InteropServices.Optional] AffectEnum AffectRecords, [global::System.Runtime.InteropServices.In] [global::System.Runtime.InteropServices.ComAliasName("ADODB.ResyncEnum")] [global::System.Runtime.InteropServices.DefaultParameterValue(ResyncEnum.adResyncAllValues)][global::System.Runtime.InteropServices.Optional] ResyncEnum ResyncValues);
    }
}

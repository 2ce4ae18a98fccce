/*
 * Declares the COM interface for a recordset, with each member bound to a DispId and reached
 * through the interface's function table. A ComImport interface gets table slots only for the
 * members it declares itself. That is why members inherited from Recordset20 are redeclared here
 * with new, in slot order. Reordering, removing or inserting a member shifts every later slot and
 * sends calls to the wrong method. Arguments typed object travel as VARIANTs, strings as BSTRs and
 * returned recordsets as COM interface pointers.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ADODB
{
    /// <summary>
    /// The Guid is the interface ID the runtime asks the COM object for when a reference is cast to
    /// this type, so it must match the interface the object actually exposes.
    /// </summary>
    [ComImport]
    [Guid("00000555-0000-0010-8000-00AA006D2EA4")]
    [TypeLibType(4304)]
    public interface Recordset21 : Recordset20
    {
        /// <summary>
        /// SpecialName marks this as a property put accessor, so C# code calls let_ActiveConnection
        /// as an ordinary method, with the value wrapped in a VARIANT.
        /// </summary>
        [SpecialName]
        [DispId(1001)]
        new void let_ActiveConnection([MarshalAs(UnmanagedType.Struct), In] object pvar);

        [SpecialName]
        [DispId(1011)]
        new void let_Source([MarshalAs(UnmanagedType.BStr), In] string pvSource);

        /// <summary>
        /// Both parameters are Optional objects without defaults, so the C# compiler passes
        /// Type.Missing for any argument the caller leaves out.
        /// </summary>
        [DispId(1012)]
        new void AddNew([MarshalAs(UnmanagedType.Struct), In, Optional] object FieldList, [MarshalAs(UnmanagedType.Struct), In, Optional] object Values);

        [DispId(1013)]
        new void CancelUpdate();

        [DispId(1014)]
        new void Close();

        [DispId(1015)]
        new void Delete([In, ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectCurrent);

        /// <summary>
        /// Rows defaults to -1, which is sent to the COM object unchanged, and the VARIANT result
        /// comes back as a plain object the caller must cast.
        /// </summary>
        [DispId(1016)]
        [return: MarshalAs(UnmanagedType.Struct)]
        new object GetRows([In, Optional, DefaultParameterValue(-1)] int Rows, [MarshalAs(UnmanagedType.Struct), In, Optional] object Start, [MarshalAs(UnmanagedType.Struct), In, Optional] object Fields);

        [DispId(1017)]
        new void Move([In, ComAliasName("ADODB.ADO_LONGPTR")] int NumRecords, [MarshalAs(UnmanagedType.Struct), In, Optional] object Start);

        [DispId(1018)]
        new void MoveNext();

        [DispId(1019)]
        new void MovePrevious();

        [DispId(1020)]
        new void MoveFirst();

        [DispId(1021)]
        new void MoveLast();

        /// <summary>
        /// An Open(src, conn) call sends adOpenUnspecified, adLockUnspecified and -1 for the three
        /// trailing parameters.
        /// </summary>
        [DispId(1022)]
        new void Open([MarshalAs(UnmanagedType.Struct), In, Optional] object Source, [MarshalAs(UnmanagedType.Struct), In, Optional] object ActiveConnection, [In, ComAliasName("ADODB.CursorTypeEnum")] CursorTypeEnum CursorType = CursorTypeEnum.adOpenUnspecified, [In, ComAliasName("ADODB.LockTypeEnum")] LockTypeEnum LockType = LockTypeEnum.adLockUnspecified, [In, Optional, DefaultParameterValue(-1)] int Options);

        [DispId(1023)]
        new void Requery([In, Optional, DefaultParameterValue(-1)] int Options);

        /// <summary>
        /// This member is restricted and has a large DispId, yet it still occupies its slot, so it
        /// must stay between Requery and Update.
        /// </summary>
        [TypeLibFunc(64)]
        [DispId(1610809378)]
        new void _xResync([In, ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        [DispId(1025)]
        new void Update([MarshalAs(UnmanagedType.Struct), In, Optional] object Fields, [MarshalAs(UnmanagedType.Struct), In, Optional] object Values);

        [TypeLibFunc(64)]
        [DispId(1610809392)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new Recordset _xClone();

        [DispId(1035)]
        new void UpdateBatch([In, ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        [DispId(1049)]
        new void CancelBatch([In, ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll);

        /// <summary>
        /// RecordsAffected is an out VARIANT written by the COM object, and the next recordset is
        /// returned as an interface pointer.
        /// </summary>
        [DispId(1052)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new Recordset NextRecordset([MarshalAs(UnmanagedType.Struct), Optional] out object RecordsAffected);

        [DispId(1036)]
        new bool Supports([In, ComAliasName("ADODB.CursorOptionEnum")] CursorOptionEnum CursorOptions);

        /// <summary>
        /// Only Criteria is required: SkipRecords defaults to 0, SearchDirection to forward, and an
        /// omitted Start is passed as Type.Missing.
        /// </summary>
        [DispId(1058)]
        new void Find([MarshalAs(UnmanagedType.BStr), In] string Criteria, [In, Optional, DefaultParameterValue(0), ComAliasName("ADODB.ADO_LONGPTR")] int SkipRecords, [In, Optional, DefaultParameterValue(SearchDirectionEnum.adSearchForward), ComAliasName("ADODB.SearchDirectionEnum")] SearchDirectionEnum SearchDirection, [MarshalAs(UnmanagedType.Struct), In, Optional] object Start);

        [DispId(1055)]
        new void Cancel();

        [TypeLibFunc(64)]
        [DispId(1610874883)]
        new void _xSave([MarshalAs(UnmanagedType.BStr), In] string FileName = "", [In, ComAliasName("ADODB.PersistFormatEnum")] PersistFormatEnum PersistFormat = PersistFormatEnum.adPersistADTG);

        [DispId(1062)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string GetString([In, ComAliasName("ADODB.StringFormatEnum")] StringFormatEnum StringFormat = StringFormatEnum.adClipString, [In] int NumRows = -1, [MarshalAs(UnmanagedType.BStr), In] string ColumnDelimeter = "", [MarshalAs(UnmanagedType.BStr), In] string RowDelimeter = "", [MarshalAs(UnmanagedType.BStr), In] string NullExpr = "");

        [DispId(1065)]
        [return: ComAliasName("ADODB.CompareEnum")]
        new CompareEnum CompareBookmarks([MarshalAs(UnmanagedType.Struct), In] object Bookmark1, [MarshalAs(UnmanagedType.Struct), In] object Bookmark2);

        [DispId(1034)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new Recordset Clone([In, ComAliasName("ADODB.LockTypeEnum")] LockTypeEnum LockType = LockTypeEnum.adLockUnspecified);

        /// <summary>
        /// A call with no arguments sends adAffectAll and adResyncAllValues.
        /// </summary>
        [DispId(1024)]
        new void Resync([In, ComAliasName("ADODB.AffectEnum")] AffectEnum AffectRecords = AffectEnum.adAffectAll, [In, ComAliasName("ADODB.ResyncEnum")] ResyncEnum ResyncValues = ResyncEnum.adResyncAllValues);

        [DispId(1066)]
        new void Seek([MarshalAs(UnmanagedType.Struct), In] object KeyValues, [In, ComAliasName("ADODB.SeekEnum")] SeekEnum SeekOption = SeekEnum.adSeekFirstEQ);
    }
}

-- Account tables (database UFDATA_<acc>_<year>) that the login BO's account checks read: the account's version flags,
-- its languages, companies, user-to-employee links and budget control accounts. The SQL Server stand-in runs this
-- script into every account database at start. (The demo check's module tables are not here: see the README.)
CREATE TABLE AccInformation (
    cSysID nvarchar(2) NOT NULL,
    cName nvarchar(50) NOT NULL,
    cValue nvarchar(255) NULL,
    cCaption nvarchar(255) NULL
)
GO
CREATE TABLE U8LangDefine (
    LocaleID nvarchar(10) NOT NULL PRIMARY KEY,
    Name nvarchar(50) NULL
)
GO
CREATE TABLE company (
    cComCode nvarchar(20) NOT NULL PRIMARY KEY
)
GO
CREATE TABLE UserHrPersonContro (
    cUser_id nvarchar(20) NOT NULL,
    cPsn_num nvarchar(20) NULL
)
GO
CREATE TABLE BG_CtrlAccount (
    cCode nvarchar(20) NOT NULL PRIMARY KEY
)
GO

-- System tables (database UFSystem) that the login BO reads; ua_account is read by the workflow admin (011) and the
-- file manager (012) too. The SQL Server stand-in runs this script into UFSystem at start and enters the accounts of its
-- settings into ua_account.
CREATE TABLE ua_account (
    cAcc_Id nvarchar(3) NOT NULL PRIMARY KEY,
    cAcc_Name nvarchar(60) NULL,
    iYear smallint NULL,
    cIsCompanyVer nvarchar(1) NULL,
    iSysID nvarchar(30) NULL
)
GO
CREATE TABLE UA_HoldAuth (
    cAcc_Id nvarchar(3) NOT NULL,
    iYear int NOT NULL,
    cUser_Id nvarchar(20) NOT NULL,
    cAuth_Id nvarchar(50) NOT NULL
)
GO
CREATE TABLE ua_role (
    cUser_Id nvarchar(20) NOT NULL,
    cGroup_Id nvarchar(20) NOT NULL
)
GO
CREATE TABLE UA_UPGRADEBATCH (
    iVer int NOT NULL,
    iIndex int NOT NULL,
    cBatch nvarchar(60) NULL
)
GO
CREATE TABLE ua_information (
    cSysId nvarchar(2) NOT NULL,
    cName nvarchar(50) NOT NULL,
    cValue nvarchar(255) NULL
)
GO

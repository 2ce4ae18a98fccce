-- System tables (database UFSystem) that only the workflow admin reads: the account's year databases and periods, and the
-- subsystems whose business objects the process model lists show. The SQL Server stand-in runs this script into UFSystem
-- at start and enters the accounts of its settings into UA_AccountDatabase and ua_period.
CREATE TABLE UA_AccountDatabase (
    cAcc_Id nvarchar(3) NOT NULL,
    cDatabase nvarchar(30) NOT NULL,
    iBeginYear int NOT NULL,
    iEndYear int NULL
)
GO
CREATE TABLE ua_period (
    cAcc_Id nvarchar(3) NOT NULL,
    iYear int NOT NULL,
    iId int NOT NULL,
    bIsDelete bit NOT NULL DEFAULT (0)
)
GO
CREATE TABLE UA_Account_sub (
    cAcc_Id nvarchar(3) NOT NULL,
    cSub_Id nvarchar(2) NOT NULL,
    dSubSysUsed datetime NULL
)
GO
CREATE TABLE UA_Subsys (
    cSub_Id nvarchar(2) NOT NULL PRIMARY KEY,
    nType int NULL
)
GO
CREATE TABLE ua_subsys_base (
    cSub_Id nvarchar(2) NOT NULL,
    LocaleId nvarchar(10) NOT NULL,
    iOrder int NULL
)
GO

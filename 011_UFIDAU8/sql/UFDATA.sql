-- Workflow and log tables of an account database (UFDATA_<acc>_<year>) that the workflow admin reads and writes:
-- engines and their parameters, the engine's living log and its archives, process models (design, release,
-- release history, kinds, templates), running instances with their state, messages, locks and timers, tasks,
-- and the business objects an instance belongs to. The SQL Server stand-in runs this script into every account
-- database at start.
CREATE TABLE wf_engine (
    engineid uniqueidentifier NOT NULL PRIMARY KEY,
    servername nvarchar(100) NOT NULL,
    enginedes nvarchar(255) NULL,
    inuse nvarchar(1) NULL
)
GO
CREATE TABLE Table_EngineParam (
    cParamID nvarchar(100) NOT NULL,
    cParamName nvarchar(100) NULL,
    cParamType tinyint NULL,
    cParamValue nvarchar(2000) NULL
)
GO
CREATE TABLE WF_CurrentLog (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PIID nvarchar(40) NULL,
    LogApp int NULL,
    MesType int NOT NULL DEFAULT (0),
    MesInfo ntext NULL,
    ErrType nvarchar(255) NULL,
    ErrMsg ntext NULL,
    StackTrace ntext NULL,
    LogFromPC nvarchar(100) NULL,
    ThreadID nvarchar(50) NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate())
)
GO
CREATE TABLE wf_hisLogIndex (
    HisLogsID nvarchar(40) NOT NULL PRIMARY KEY,
    KeepInTime nvarchar(50) NULL,
    KeepInUser nvarchar(50) NULL,
    EngineServerName nvarchar(100) NULL
)
GO
CREATE TABLE wf_hislog (
    ID int NOT NULL,
    HisLogsID nvarchar(40) NOT NULL,
    PIID nvarchar(40) NULL,
    LogApp int NULL,
    MesType int NOT NULL DEFAULT (0),
    MesInfo ntext NULL,
    ErrType nvarchar(255) NULL,
    ErrMsg ntext NULL,
    StackTrace ntext NULL,
    LogFromPC nvarchar(100) NULL,
    ThreadID nvarchar(50) NULL,
    CreateTime datetime NOT NULL
)
GO
CREATE TABLE wf_auditcurrentlog (
    id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PIID nvarchar(40) NULL,
    MesInfo ntext NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate())
)
GO
CREATE TABLE Table_Kind (
    KindID nvarchar(40) NOT NULL PRIMARY KEY,
    FatherID nvarchar(40) NULL,
    KindName nvarchar(100) NULL
)
GO
CREATE TABLE Table_Template (
    id nvarchar(40) NOT NULL PRIMARY KEY,
    BinaryData image NULL
)
GO
CREATE TABLE Table_WorkFlow (
    WK_ID uniqueidentifier NOT NULL PRIMARY KEY,
    ProcessID nvarchar(100) NULL,
    KindID nvarchar(40) NULL,
    cAcc_Id nvarchar(3) NULL,
    cYear smallint NULL,
    SL_ID nvarchar(40) NULL,
    SolutionID nvarchar(40) NULL,
    WorkflowName nvarchar(255) NULL,
    Description nvarchar(255) NULL,
    Version int NOT NULL DEFAULT (1),
    BinaryData image NULL,
    XML ntext NULL,
    EventID nvarchar(100) NULL,
    RuleID nvarchar(100) NULL,
    RouterExp ntext NULL,
    cBizObjectId nvarchar(50) NULL,
    cBizEventId nvarchar(50) NULL,
    LastUpdatedDateTime datetime NULL,
    bModifyBizData bit NULL,
    bCheckDataPopedom bit NULL,
    Status int NOT NULL DEFAULT (0)
)
GO
CREATE TABLE Table_WorkFlowRelease (
    PDID uniqueidentifier NOT NULL PRIMARY KEY,
    WK_ID uniqueidentifier NOT NULL,
    ProcessID nvarchar(100) NULL,
    KindID nvarchar(40) NULL,
    cAcc_Id nvarchar(3) NULL,
    cYear smallint NULL,
    SL_ID nvarchar(40) NULL,
    SolutionID nvarchar(40) NULL,
    WorkflowName nvarchar(255) NULL,
    Description nvarchar(255) NULL,
    DesignVersion int NULL,
    Version int NOT NULL DEFAULT (1),
    BinaryData image NULL,
    XML ntext NULL,
    EventID nvarchar(100) NULL,
    RuleID nvarchar(100) NULL,
    RouterExp ntext NULL,
    cBizObjectId nvarchar(50) NULL,
    cBizEventId nvarchar(50) NULL,
    ReleaseTime datetime NULL,
    LastUpdatedDateTime datetime NULL,
    bModifyBizData bit NULL,
    bCheckDataPopedom bit NULL,
    Status int NOT NULL DEFAULT (0)
)
GO
CREATE TABLE Table_WorkFlowReleaseHistory (
    UniqueKey int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PDID uniqueidentifier NULL,
    WK_ID uniqueidentifier NOT NULL,
    ProcessID nvarchar(100) NULL,
    KindID nvarchar(40) NULL,
    cAcc_Id nvarchar(3) NULL,
    cYear smallint NULL,
    SL_ID nvarchar(40) NULL,
    SolutionID nvarchar(40) NULL,
    WorkflowName nvarchar(255) NULL,
    Description nvarchar(255) NULL,
    DesignVersion int NULL,
    Version int NULL,
    BinaryData image NULL,
    XML ntext NULL,
    EventID nvarchar(100) NULL,
    RuleID nvarchar(100) NULL,
    RouterExp ntext NULL,
    cBizObjectId nvarchar(50) NULL,
    cBizEventId nvarchar(50) NULL,
    ReleaseTime datetime NULL,
    LastUpdatedDateTime datetime NULL,
    bModifyBizData bit NULL,
    bCheckDataPopedom bit NULL
)
GO
CREATE TABLE WF_ActiveFlow (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PIID uniqueidentifier NOT NULL,
    PDID uniqueidentifier NULL,
    Version int NULL,
    FlagCode int NOT NULL DEFAULT (0),
    ResultCode int NULL,
    StatusCode int NULL,
    StartTime datetime NULL,
    StartPerformer nvarchar(50) NULL,
    VoucherCode nvarchar(50) NULL,
    VoucherType nvarchar(50) NULL,
    VoucherId nvarchar(50) NULL,
    cBizEventId nvarchar(50) NULL,
    cBizObjectId nvarchar(50) NULL,
    Instance image NULL
)
GO
CREATE TABLE WF_FlowState (
    id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    piid uniqueidentifier NOT NULL,
    Instance image NULL
)
GO
CREATE TABLE WF_ActiveMessage (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    PIID uniqueidentifier NOT NULL,
    FlagCode int NOT NULL DEFAULT (0)
)
GO
CREATE TABLE wf_pilock (
    PIID uniqueidentifier NOT NULL,
    lockflag int NOT NULL DEFAULT (0)
)
GO
CREATE TABLE wf_timemanagement (
    id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    piid nvarchar(40) NULL,
    aid nvarchar(40) NULL,
    manualcount int NOT NULL DEFAULT (0),
    timeexpr datetime NULL,
    nexttime datetime NULL,
    state int NOT NULL DEFAULT (0)
)
GO
CREATE TABLE Table_Task (
    cTK_ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    cProcInstID uniqueidentifier NULL,
    cUserID nvarchar(20) NULL,
    cTK_State int NOT NULL DEFAULT (0)
)
GO
CREATE TABLE hr_hi_person (
    cPsn_Num nvarchar(20) NOT NULL PRIMARY KEY,
    cPsn_Name nvarchar(40) NULL
)
GO
CREATE TABLE AuditBizObjects (
    cBizObjectId nvarchar(50) NOT NULL PRIMARY KEY,
    cBizObjectName nvarchar(100) NULL,
    cClassName nvarchar(50) NULL,
    srcTable nvarchar(100) NULL,
    stateID nvarchar(100) NULL,
    srcID nvarchar(100) NULL,
    fShowOrder int NULL
)
GO
CREATE TABLE AuditBizObjects_Lang (
    cBizObjectId nvarchar(50) NOT NULL,
    Lang_ID nvarchar(10) NOT NULL,
    cBizObjectName nvarchar(100) NULL
)
GO
CREATE TABLE cClassName_Lang (
    cClassName nvarchar(50) NOT NULL,
    Lang_ID nvarchar(10) NOT NULL,
    cClassNameDesc nvarchar(100) NULL
)
GO

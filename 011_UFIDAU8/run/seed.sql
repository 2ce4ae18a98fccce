-- Run data for the workflow admin's jobs (README): run into the account database of the SQL Server stand-in
-- with sqlite3 .run/sqlserver/UFDATA_001_2024.db < 011_UFIDAU8/run/seed.sql
-- one released flow, one running instance, 120 engine log rows (3 pages of 50)
insert into Table_WorkFlowRelease (PDID,WK_ID,cAcc_Id,cYear,WorkflowName,Version,Status) values ('11111111-1111-1111-1111-111111111111','22222222-2222-2222-2222-222222222222','001',2024,'Purchase order approval',1,0);
insert into WF_ActiveFlow (PIID,PDID,Version,FlagCode,StatusCode,StartTime,StartPerformer) values ('AAAAAAAA-0000-0000-0000-000000000001','11111111-1111-1111-1111-111111111111',1,0,0,'2024-05-01 09:00:00.000','demo');
with recursive n(i) as (select 1 union all select i+1 from n where i<120)
insert into WF_CurrentLog (PIID,LogApp,MesType,MesInfo,ErrType,ErrMsg,StackTrace,LogFromPC,ThreadID,CreateTime)
select 'AAAAAAAA-0000-0000-0000-000000000001',1,i%2,'engine message '||i,case when i%2=1 then 'ActivityError' else '' end,case when i%2=1 then 'activity failed '||i else '' end,'','U8SERVER','7',printf('2024-05-01 10:%02d:%02d.000',i/60,i%60) from n;
-- the released model and the instance's state; a finished flow (FlagCode=3) for data compress to delete
-- the model is the diagram file the instance window opens (GraphLib stand-in's <Graph>), found by its DesignVersion
update Table_WorkFlowRelease set DesignVersion = 1, BinaryData = cast('<Graph><Node ID="s" Text="Start"/><Node ID="a1" Text="Submit"/><Node ID="a2" Text="Approve"/><Node ID="e" Text="End"/><Connection From="s" To="a1"/><Connection From="a1" To="a2"/><Connection From="a2" To="e"/></Graph>' as blob) where WorkflowName='Purchase order approval';
update WF_ActiveFlow set Instance = cast('<Process State="0"><Variable Name="amount" Type="System.Decimal" Value="12" /><Activity ID="a1" Name="Submit" State="2" /><Step ID="a1" /></Process>' as blob);
insert into WF_ActiveFlow (PIID,PDID,Version,FlagCode,StatusCode,StartTime,StartPerformer,Instance) values ('AAAAAAAA-0000-0000-0000-000000000002','11111111-1111-1111-1111-111111111111',1,3,0,'2024-04-01 09:00:00.000','demo',cast('<Process State="3"/>' as blob));

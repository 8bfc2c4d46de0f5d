-- Procedures that the server's start calls before its WCF services open (WinNccServerController.Start):
-- ServerStateService.ResetDbLockState / EnableDbBlock / ClearDbBlock go through ServerLockWrapper to
-- [Ncc].[usp_SetLock]. (The connection test, the version check, the id generator and the licence load
-- send plain queries.)

-- usp_SetLock @isLocked, @lockTypeId -> one row, first column int: 1 = done, 0 = refused.
-- Taking the lock (isLocked true) succeeds only while no lock is held (LockTypeId 0), so two servers or
-- sessions never hold it together; the row lock makes the test-and-set atomic. Releasing always succeeds
-- and sets LockTypeId back to 0 (InternalLockState.None). LockDate is the time of the last change.
create or replace function ncc.usp_setlock(islocked boolean, locktypeid integer)
returns table("Result" integer)
language plpgsql as $$
#variable_conflict use_variable
declare
    n integer;
begin
    insert into aux.criticalsection (id, locktypeid, lockdate) values (1, 0, null) on conflict (id) do nothing;
    if islocked then
        update aux.criticalsection cs set locktypeid = usp_setlock.locktypeid, lockdate = now()
         where cs.id = 1 and cs.locktypeid = 0;
    else
        update aux.criticalsection cs set locktypeid = 0, lockdate = now() where cs.id = 1;
    end if;
    get diagnostics n = row_count;
    return query select n;
end $$;

-- usp_GetAppliedTaskCodesByGroupId @AppliedTaskGroupID -> the role codes of the group (a list of
-- AppliedTaskNumber). Called by ServiceLocatorManager.Initialize (applied-task validation rules).
create or replace function ncc.usp_getappliedtaskcodesbygroupid(appliedtaskgroupid integer)
returns table("Code" integer)
language plpgsql as $$
begin
    return query
    select g.code from ncc.appliedtaskgroup_appliedtask g
     where g.appliedtaskgroupid = usp_getappliedtaskcodesbygroupid.appliedtaskgroupid
     order by g.code;
end $$;

-- Stored procedures (PostgreSQL stands in for SQL Server) called by Lantevan.WinNcc.Edm/src/EntityRepository.cs,
-- EntityRepository.AmountsAppliedTasksCoordinators.cs, .DefaultNamesDnsEntities.cs and .LinksExportsNetworkGroups.cs:
-- conflict checks, default names, link and collective queries, applied-task groups, counts, key information, name
-- masks and the import link queries.
-- Names and parameter names are the callers'; result columns are named (quoted) where the callers read them by name.
-- Bodies are worked out from the callers, their comments and the domain; columns are always qualified, so the bare
-- names in the bodies are the parameters.
-- Procedures run for their effect (the callers' UniqueResult() ignores the result) return an empty setof integer:
-- SQL Server's procedure gave no result set, and NHibernate reads a void column as an error.

-- ============================================================================================================
-- Conflicts (EntityRepository.cs, .AmountsAppliedTasksCoordinators, .DefaultNamesDnsEntities). Conflict types are
-- ConflictTypeNumber (Contracts); Ncc.ConflictType.ID = number.
-- ============================================================================================================

-- Clears every conflict before a check (ConflictManager.Check).
create or replace function ncc.usp_clearconflicts()
returns setof integer language plpgsql as $$
begin
    delete from ncc.conflictparticipant;
    delete from ncc.conflict;
end $$;

-- Workstations (1, WorkstationNotRegInAppliedTask) and coordinators (10, CoordinatorNotRegInAppliedTask) of the own
-- network with no applied task registered. NetworkNodeIds: nodes being deleted, left out.
create or replace function ncc.usp_createappliedtaskconflicts(networknodeids int[] default null)
returns setof integer language plpgsql as $$
declare
    ids int[];
    cid integer;
    kind integer;
begin
    foreach kind in array array[1, 10] loop
        ids := array(
            select nn.id
            from ncc.networknode nn
            join ncc.networkobject o on o.id = nn.id
            join ncc.network n on n.id = o.networkid
            where n.isownnetwork
              and nn.id <> all (coalesce(networknodeids, '{}'))
              and ((kind = 1 and exists (select 1 from ncc.workstation w where w.id = nn.id))
                or (kind = 10 and exists (select 1 from ncc.coordinator c where c.id = nn.id)))
              and not exists (select 1 from ncc.networknode_appliedtask r where r.networknodeid = nn.id)
            order by nn.id);
        if cardinality(ids) > 0 then
            insert into ncc.conflict (properties, conflicttypeid) values (null, kind) returning id into cid;
            insert into ncc.conflictparticipant (conflictid, networkobjectid) select cid, x from unnest(ids) x;
        end if;
    end loop;
end $$;

-- Own-network nodes exported to the trusted network with no applied task registered (23, ExportedNodesWithoutAppliedTask).
create or replace function ncc.usp_createexportednodeswithoutappliedtaskconflicts(trustednetworkid integer)
returns setof integer language plpgsql as $$
declare
    ids int[];
    cid integer;
begin
    ids := array(
        select nn.id
        from ncc.networknode nn
        join ncc.exportedobject e on e.networkobjectid = nn.id and e.networkid = trustednetworkid
        join ncc.networkobject o on o.id = nn.id
        join ncc.network n on n.id = o.networkid
        where n.isownnetwork
          and not exists (select 1 from ncc.networknode_appliedtask r where r.networknodeid = nn.id)
        order by nn.id);
    if cardinality(ids) > 0 then
        insert into ncc.conflict (properties, conflicttypeid) values (null, 23) returning id into cid;
        insert into ncc.conflictparticipant (conflictid, networkobjectid) select cid, x from unnest(ids) x;
    end if;
end $$;

-- One conflict (6, RolesCountLicenseLimit) per licensed role whose registrations in the own network exceed
-- MaxInstallations; the role is the applied task with that code and those licence attributes; properties = the code.
create or replace function ncc.usp_createlicenserolescountconflicts(appliedtasklicensecount ncc.roleLicenseInfo[] default null)
returns setof integer language plpgsql as $$
declare
    r ncc.roleLicenseInfo;
    ids int[];
    cid integer;
begin
    foreach r in array coalesce(appliedtasklicensecount, array[]::ncc.roleLicenseInfo[]) loop
        ids := array(
            select distinct reg.networknodeid
            from ncc.networknode_appliedtask reg
            join ncc.appliedtask t on t.id = reg.appliedtaskid
            join ncc.networkobject o on o.id = reg.networknodeid
            join ncc.network n on n.id = o.networkid
            where n.isownnetwork
              and t.code = r.code
              and t.maxversion is not distinct from r.maxversion
              and t.activationdate is not distinct from r.activationdate
              and t.expirationdate is not distinct from r.expirationdate
              and t.licenseobjectid is not distinct from r.licenseobjectid);
        if cardinality(ids) > coalesce(r.maxinstallations, 0) then
            insert into ncc.conflict (properties, conflicttypeid) values (r.code::text, 6) returning id into cid;
            insert into ncc.conflictparticipant (conflictid, networkobjectid) select cid, x from unnest(ids) x;
        end if;
    end loop;
end $$;

-- Own-network nodes registered in an applied task whose licence has expired. ConflictType 19 (BasicRoleExpired):
-- roles of the Basic group (AppliedTaskGroup.Basic = 23); 20 (AdditionalRoleExpired): the other roles.
create or replace function ncc.usp_createlicenserolesexpiredconflicts(conflicttype integer)
returns setof integer language plpgsql as $$
declare
    ids int[];
    cid integer;
begin
    ids := array(
        select distinct reg.networknodeid
        from ncc.networknode_appliedtask reg
        join ncc.appliedtask t on t.id = reg.appliedtaskid
        join ncc.networkobject o on o.id = reg.networknodeid
        join ncc.network n on n.id = o.networkid
        where n.isownnetwork
          and t.expirationdate is not null and t.expirationdate < localtimestamp
          and (exists (select 1 from ncc.appliedtaskgroup_appliedtask g
                       where g.appliedtaskgroupid = 23 and g.code = t.code)) = (conflicttype = 19));
    if cardinality(ids) > 0 then
        insert into ncc.conflict (properties, conflicttypeid) values (null, conflicttype) returning id into cid;
        insert into ncc.conflictparticipant (conflictid, networkobjectid) select cid, x from unnest(ids) x;
    end if;
end $$;

-- Own-network nodes with no user registered: workstations (2, NoUsersOnWorkstation), coordinators
-- (8, NoUsersOnCoordinator), the NCC's node (9, NoUserOnNcc: the workstation with applied task 4 when no user is
-- registered on it). NetworkNodeIds: nodes being deleted, left out.
create or replace function ncc.usp_createnoderegistrationconflict(networknodeids int[] default null)
returns setof integer language plpgsql as $$
declare
    ids int[];
    cid integer;
    kind integer;
begin
    foreach kind in array array[2, 8, 9] loop
        ids := array(
            select nn.id
            from ncc.networknode nn
            join ncc.networkobject o on o.id = nn.id
            join ncc.network n on n.id = o.networkid
            where n.isownnetwork
              and nn.id <> all (coalesce(networknodeids, '{}'))
              and not exists (select 1 from ncc.collective c join ncc."user" u on u.id = c.linkablenetworkobjectid
                              where c.networknodeid = nn.id)
              and ((kind = 2 and exists (select 1 from ncc.workstation w where w.id = nn.id))
                or (kind = 8 and exists (select 1 from ncc.coordinator c where c.id = nn.id))
                or (kind = 9 and exists (select 1 from ncc.networknode_appliedtask reg
                                         join ncc.appliedtask t on t.id = reg.appliedtaskid
                                         where reg.networknodeid = nn.id and t.code = 4)))
            order by nn.id);
        if cardinality(ids) > 0 then
            insert into ncc.conflict (properties, conflicttypeid) values (null, kind) returning id into cid;
            insert into ncc.conflictparticipant (conflictid, networkobjectid) select cid, x from unnest(ids) x;
        end if;
    end loop;
end $$;

-- Own-network users registered on no node (11, UserWithNoNode). UserIds: users being deleted, left out.
create or replace function ncc.usp_createuserregistrationconflict(userids int[] default null)
returns setof integer language plpgsql as $$
declare
    ids int[];
    cid integer;
begin
    ids := array(
        select u.id
        from ncc."user" u
        join ncc.networkobject o on o.id = u.id
        join ncc.network n on n.id = o.networkid
        where n.isownnetwork
          and u.id <> all (coalesce(userids, '{}'))
          and not exists (select 1 from ncc.collective c where c.linkablenetworkobjectid = u.id)
        order by u.id);
    if cardinality(ids) > 0 then
        insert into ncc.conflict (properties, conflicttypeid) values (null, 11) returning id into cid;
        insert into ncc.conflictparticipant (conflictid, networkobjectid) select cid, x from unnest(ids) x;
    end if;
end $$;

-- Own-network coordinators with dynamic NAT firewall settings whose connection server (input connections
-- coordinator) is not set or is no coordinator (ConnectionServerRequired).
create or replace function ncc.usp_checkconflictsfordyncoordinatorwithoutconnectionserver()
returns setof integer language plpgsql as $$
begin
    return query
    select c.id
    from ncc.coordinator c
    join ncc.firewallsettings fs on fs.id = c.firewallsettingsid
    join ncc.networkobject o on o.id = c.id
    join ncc.network n on n.id = o.networkid
    left join ncc.vw_nodefirewallsettings v on v.nodeid = c.id
    where n.isownnetwork
      and fs.settings like '%DynamicNAT%'
      and not exists (select 1 from ncc.coordinator s
                      where s.id = coalesce(v.inputconnectioncoordinatorid, v.firewallcoordinatorid) and s.id <> c.id)
    order by c.id;
end $$;

-- Own-network coordinators with dynamic NAT firewall settings when neither they nor their connection server have an
-- access (own IP) address (CoordinatorAccessAddresses).
create or replace function ncc.usp_checkconflictsfordyncoordinatoraccessaddresses()
returns setof integer language plpgsql as $$
begin
    return query
    select c.id
    from ncc.coordinator c
    join ncc.firewallsettings fs on fs.id = c.firewallsettingsid
    join ncc.networkobject o on o.id = c.id
    join ncc.network n on n.id = o.networkid
    left join ncc.vw_nodefirewallsettings v on v.nodeid = c.id
    where n.isownnetwork
      and fs.settings like '%DynamicNAT%'
      and not exists (select 1 from ncc.ownipaddress a
                      where a.networknodeid in (c.id, coalesce(v.inputconnectioncoordinatorid, v.firewallcoordinatorid, c.id)))
    order by c.id;
end $$;

-- DNS servers (nodes owning a DNS address) in the own network with no DNS segment, when segments are in use
-- (SetDnsSegmentsForDnsServers).
create or replace function ncc.usp_checkconflictfordnssegments()
returns setof integer language plpgsql as $$
begin
    return query
    select distinct a.networknodeid
    from ncc.dnswinsaddress a
    join ncc.networkobject o on o.id = a.networknodeid
    join ncc.network n on n.id = o.networkid
    where a.type = 'DNS' and a.dnssegmentid is null and n.isownnetwork
      and exists (select 1 from ncc.dnssegment s);
end $$;

-- Nodes whose connection server (or firewall coordinator) is the given node (their dictionaries are rebuilt).
create or replace function ncc.usp_getcoordinatorclientswhousesconnectionserverips(connectionserverid integer)
returns setof integer language plpgsql as $$
begin
    return query
    select distinct v.nodeid
    from ncc.vw_nodefirewallsettings v
    where (v.inputconnectioncoordinatorid = connectionserverid or v.firewallcoordinatorid = connectionserverid)
      and v.nodeid <> connectionserverid;
end $$;

-- ============================================================================================================
-- Maintenance, dictionaries, DNS (EntityRepository.cs)
-- ============================================================================================================

-- Previous-coordinator records whose dictionary envelope to the new coordinator went out more than DelayInHours ago.
create or replace function ncc.usp_cleanpreviouscoordinators(delayinhours integer)
returns setof integer language plpgsql as $$
begin
    delete from ncc.previouscoordinator p
    where p.newcoordinatorenvelopesendtime < localtimestamp - make_interval(hours => delayinhours);
end $$;

-- Deletes the common dictionaries; the transitions dictionary (DictionaryType.NMatrix = 14) only when DeleteNMatrix.
create or replace function ncc.usp_deleteallcommondictionaries(deletenmatrix boolean default false)
returns setof integer language plpgsql as $$
begin
    delete from ncc.commondictionary d where d.typeid <> 14 or deletenmatrix;
end $$;

-- Nodes that use, as DNS server, an address of one of the segments about to be deleted (their DnsResolving is reset).
create or replace function ncc.usp_getaffectednodesafterdnssegmentdeletion(segmentids int[])
returns setof integer language plpgsql as $$
begin
    return query
    select distinct s.networknodeid
    from ncc.networknodednsserver s
    join ncc.dnswinsaddress a on a.id = s.addressid
    where a.dnssegmentid = any (segmentids);
end $$;

-- Deletes a collective (registration of a linkable object on a node) with what refers to it: its legacy
-- collective links and main-collective marks.
create or replace function ncc.usp_collective_legacycollective_delete(collectiveid integer)
returns setof integer language plpgsql as $$
begin
    delete from ncc.collective_collective cc
    where usp_collective_legacycollective_delete.collectiveid in (cc.collective1id, cc.collective2id);
    delete from ncc.usermaincollective m where m.collectiveid = usp_collective_legacycollective_delete.collectiveid;
    delete from ncc.collective c where c.id = usp_collective_legacycollective_delete.collectiveid;
end $$;

-- Ids of the listed nodes whose name contains NameFilter (positional: @NodeList, @NameFilter).
create or replace function ncc.usp_filternetworknodesbyname(nodelist int[], namefilter varchar default null)
returns setof integer language plpgsql as $$
begin
    return query
    select nn.id
    from ncc.networknode nn
    where nn.id = any (nodelist)
      and (namefilter is null or strpos(lower(nn.name), lower(namefilter)) > 0)
    order by nn.id;
end $$;

-- ============================================================================================================
-- Counts between two networks (EntityRepository.AmountsAppliedTasksCoordinators.cs, .DefaultNamesDnsEntities.cs).
-- Links are counted in both directions.
-- ============================================================================================================

create or replace function ncc.usp_getamountofcoordinatorlinkswithcoordinatorsinothernetwork(firstnetworkid integer, secondnetworkid integer)
returns integer language plpgsql as $$
begin
    return (select count(*)::integer
            from ncc.networknode_networknode l
            join ncc.coordinator c1 on c1.id = l.networknode1id
            join ncc.coordinator c2 on c2.id = l.networknode2id
            join ncc.networkobject o1 on o1.id = l.networknode1id
            join ncc.networkobject o2 on o2.id = l.networknode2id
            where (o1.networkid = firstnetworkid and o2.networkid = secondnetworkid)
               or (o1.networkid = secondnetworkid and o2.networkid = firstnetworkid));
end $$;

create or replace function ncc.usp_getamountofworkstationlinkswithworkstationsinothernetwork(firstnetworkid integer, secondnetworkid integer)
returns integer language plpgsql as $$
begin
    return (select count(*)::integer
            from ncc.networknode_networknode l
            join ncc.workstation w1 on w1.id = l.networknode1id
            join ncc.workstation w2 on w2.id = l.networknode2id
            join ncc.networkobject o1 on o1.id = l.networknode1id
            join ncc.networkobject o2 on o2.id = l.networknode2id
            where (o1.networkid = firstnetworkid and o2.networkid = secondnetworkid)
               or (o1.networkid = secondnetworkid and o2.networkid = firstnetworkid));
end $$;

create or replace function ncc.usp_getamountofnodelinkswithnodesinothernetwork(firstnetworkid integer, secondnetworkid integer)
returns integer language plpgsql as $$
begin
    return (select count(*)::integer
            from ncc.networknode_networknode l
            join ncc.networkobject o1 on o1.id = l.networknode1id
            join ncc.networkobject o2 on o2.id = l.networknode2id
            where (o1.networkid = firstnetworkid and o2.networkid = secondnetworkid)
               or (o1.networkid = secondnetworkid and o2.networkid = firstnetworkid));
end $$;

-- User-user links and user-division links between the two networks.
create or replace function ncc.usp_getamountofuserlinkswithusersanddivisionsinothernetworks(firstnetworkid integer, secondnetworkid integer)
returns integer language plpgsql as $$
begin
    return (select count(*)::integer
            from ncc.user_user_link l
            join ncc.networkobject o1 on o1.id = l.user1id
            join ncc.networkobject o2 on o2.id = l.user2id
            where (o1.networkid = firstnetworkid and o2.networkid = secondnetworkid)
               or (o1.networkid = secondnetworkid and o2.networkid = firstnetworkid))
         + ncc.usp_getamountofdivisionlinkswithusersinothernetwork(firstnetworkid, secondnetworkid);
end $$;

create or replace function ncc.usp_getamountofdivisionlinkswithusersinothernetwork(firstnetworkid integer, secondnetworkid integer)
returns integer language plpgsql as $$
begin
    return (select count(*)::integer
            from ncc.user_division_link l
            join ncc.networkobject ou on ou.id = l.userid
            join ncc.networkobject od on od.id = l.divisionid
            where (od.networkid = firstnetworkid and ou.networkid = secondnetworkid)
               or (od.networkid = secondnetworkid and ou.networkid = firstnetworkid));
end $$;

-- Coordinators of the first network linked with nodes of the second network (read as "ID").
create or replace function ncc.usp_getcoordinatorslinkedwithnodesinothernetwork(firstnetworkid integer, secondnetworkid integer)
returns table("ID" integer) language plpgsql as $$
begin
    return query
    select distinct c.id
    from ncc.coordinator c
    join ncc.networkobject oc on oc.id = c.id and oc.networkid = firstnetworkid
    join ncc.networknode_networknode l on c.id in (l.networknode1id, l.networknode2id)
    join ncc.networkobject other
      on other.id = case when l.networknode1id = c.id then l.networknode2id else l.networknode1id end
    where other.networkid = secondnetworkid;
end $$;

-- Divisions of the first network linked with users of the second network (AliasToBean<Division>: Id, Name).
create or replace function ncc.usp_getdivisionslinkedusersinothernetwork(firstnetworkid integer, secondnetworkid integer)
returns table("Id" integer, "Name" varchar) language plpgsql as $$
begin
    return query
    select distinct d.id, d.name::varchar
    from ncc.division d
    join ncc.networkobject od on od.id = d.id and od.networkid = firstnetworkid
    join ncc.user_division_link l on l.divisionid = d.id
    join ncc.networkobject ou on ou.id = l.userid and ou.networkid = secondnetworkid;
end $$;

-- Per trusted network that the network's objects are exported to, the number of exported objects.
create or replace function ncc.usp_getamountofexportedobjectsfornetwork(networkid integer)
returns setof integer language plpgsql as $$
begin
    return query
    select count(*)::integer
    from ncc.exportedobject e
    join ncc.networkobject o on o.id = e.networkobjectid
    where o.networkid = usp_getamountofexportedobjectsfornetwork.networkid
    group by e.networkid
    order by e.networkid;
end $$;

-- Tunnels in use in the own network: the tunnel counts of its coordinators and endpoints.
create or replace function ncc.usp_getamountofnotfixedtunnels()
returns integer language plpgsql as $$
begin
    return coalesce((select sum(x.tunnelscount)::integer
                     from (select c.id, c.tunnelscount from ncc.coordinator c
                           union all
                           select e.id, e.tunnelscount from ncc.endpoint e) x
                     join ncc.networkobject o on o.id = x.id
                     join ncc.network n on n.id = o.networkid
                     where n.isownnetwork), 0);
end $$;

-- ============================================================================================================
-- Applied tasks (EntityRepository.AmountsAppliedTasksCoordinators.cs, .DefaultNamesDnsEntities.cs)
-- ============================================================================================================

-- The groups (ncc.appliedtaskgroup_appliedtask, 01_schema.sql) that hold the role code. (usp_GetAppliedTaskCodesByGroupId,
-- the other way round, is 10_start.sql's.)
create or replace function ncc.usp_getappliedtaskgroupbyappliedtaskcode(appliedtaskcode integer)
returns setof integer language plpgsql as $$
begin
    return query
    select g.appliedtaskgroupid from ncc.appliedtaskgroup_appliedtask g
    where g.code = usp_getappliedtaskgroupbyappliedtaskcode.appliedtaskcode
    order by g.appliedtaskgroupid;
end $$;

-- Per applied task, the registrations on the nodes of the network (positional :NetworkId).
create or replace function ncc.usp_getappliedtaskslicensecountstatistics(networkid integer)
returns table("ID" integer, "Code" integer, "Count" integer, "MaxVersion" varchar, "ActivationDate" timestamp,
              "ExpirationDate" timestamp, "LicenseObjectId" varchar)
language plpgsql as $$
begin
    return query
    select t.id, t.code, count(reg.id)::integer, t.maxversion::varchar, t.activationdate::timestamp,
           t.expirationdate::timestamp, t.licenseobjectid::varchar
    from ncc.appliedtask t
    join ncc.networknode_appliedtask reg on reg.appliedtaskid = t.id
    join ncc.networkobject o on o.id = reg.networknodeid
    where o.networkid = usp_getappliedtaskslicensecountstatistics.networkid
    group by t.id, t.code, t.maxversion, t.activationdate, t.expirationdate, t.licenseobjectid
    order by t.id;
end $$;

-- Per applied task ("id"), the number of nodes registered in it ("value").
create or replace function ncc.usp_getcountofallnodesregisteredinappliedtask()
returns table("id" integer, "value" integer) language plpgsql as $$
#variable_conflict use_column
begin
    return query
    select t.id, count(distinct reg.networknodeid)::integer
    from ncc.appliedtask t
    join ncc.networknode_appliedtask reg on reg.appliedtaskid = t.id
    group by t.id
    order by t.id;
end $$;

create or replace function ncc.usp_getcountofnodesregisteredinappliedtask(appliedtaskid integer)
returns integer language plpgsql as $$
begin
    return (select count(distinct reg.networknodeid)::integer from ncc.networknode_appliedtask reg
            where reg.appliedtaskid = usp_getcountofnodesregisteredinappliedtask.appliedtaskid);
end $$;

create or replace function ncc.usp_getcountofregistrationintask(appliedtaskid integer)
returns integer language plpgsql as $$
begin
    return (select count(*)::integer from ncc.networknode_appliedtask reg
            where reg.appliedtaskid = usp_getcountofregistrationintask.appliedtaskid);
end $$;

-- Coordinators among the listed nodes.
create or replace function ncc.usp_getcoordinatorscount(nodelist int[])
returns integer language plpgsql as $$
begin
    return (select count(*)::integer from ncc.coordinator c where c.id = any (nodelist));
end $$;

-- Coordinators among the listed nodes that have no role (applied task code) of RoleList.
create or replace function ncc.usp_getcoordinatorscountexceptroles(nodelist int[], rolelist int[])
returns integer language plpgsql as $$
begin
    return (select count(*)::integer from ncc.coordinator c
            where c.id = any (nodelist)
              and not exists (select 1 from ncc.networknode_appliedtask reg
                              join ncc.appliedtask t on t.id = reg.appliedtaskid
                              where reg.networknodeid = c.id and t.code = any (rolelist)));
end $$;

-- ============================================================================================================
-- Collectives and links (EntityRepository.AmountsAppliedTasksCoordinators.cs, .LinksExportsNetworkGroups.cs)
-- ============================================================================================================

-- When a user leaves a division: the user's collectives on the nodes where the division is registered.
create or replace function ncc.usp_getcollectivesfordeletingonuserdivisionregistrationdeleting(divisionid integer, userid integer)
returns table("ID" integer) language plpgsql as $$
begin
    return query
    select c.id
    from ncc.collective c
    where c.linkablenetworkobjectid = userid
      and exists (select 1 from ncc.collective d
                  where d.linkablenetworkobjectid = divisionid and d.networknodeid = c.networknodeid)
    order by c.id;
end $$;

-- Collectives linked with a collective on the node (through a user-user link, or a legacy collective link), the
-- collective on the node first: FirstLinkableNetworkObjectID, FirstNetworkNodeID, SecondLinkableNetworkObjectID,
-- SecondNetworkNodeID.
create or replace function ncc.usp_getlinkedcollectivesbynetworknodeid(networknodeid integer)
returns table("FirstLinkableNetworkObjectID" integer, "FirstNetworkNodeID" integer,
              "SecondLinkableNetworkObjectID" integer, "SecondNetworkNodeID" integer)
language plpgsql as $$
begin
    return query
    select c1.linkablenetworkobjectid, c1.networknodeid, c2.linkablenetworkobjectid, c2.networknodeid
    from ncc.user_user_link l
    join ncc.collective c1 on c1.linkablenetworkobjectid in (l.user1id, l.user2id)
    join ncc.collective c2
      on c2.linkablenetworkobjectid = case when c1.linkablenetworkobjectid = l.user1id then l.user2id else l.user1id end
    where c1.networknodeid = usp_getlinkedcollectivesbynetworknodeid.networknodeid
      and l.user1id <> l.user2id
    union
    select c1.linkablenetworkobjectid, c1.networknodeid, c2.linkablenetworkobjectid, c2.networknodeid
    from ncc.collective_collective cc
    join ncc.collective c1 on c1.id in (cc.collective1id, cc.collective2id)
    join ncc.collective c2 on c2.id = case when c1.id = cc.collective1id then cc.collective2id else cc.collective1id end
    where c1.networknodeid = usp_getlinkedcollectivesbynetworknodeid.networknodeid
    order by 1, 3, 4;
end $$;

-- Node pairs where the two linkable objects are registered: (node of link1, node of link2), different nodes.
create or replace function ncc.usp_getnetworknodelinksbylinkedlinkablenetworkobjects(link1 integer, link2 integer)
returns table("NetworkNode1ID" integer, "NetworkNode2ID" integer) language plpgsql as $$
begin
    return query
    select c1.networknodeid, c2.networknodeid
    from ncc.collective c1
    join ncc.collective c2 on c2.linkablenetworkobjectid = link2
    where c1.linkablenetworkobjectid = link1 and c1.networknodeid <> c2.networknodeid
    order by 1, 2;
end $$;

-- Node pairs to link for a link between two users: each node of the first user with each node of the second,
-- different nodes not linked yet.
create or replace function ncc.usp_getnetworknodeidsforlinking(user1id integer, user2id integer)
returns table("FirstNetworkNodeId" integer, "SecondNetworkNodeId" integer) language plpgsql as $$
begin
    return query
    select distinct c1.networknodeid, c2.networknodeid
    from ncc.collective c1
    join ncc.collective c2 on c2.linkablenetworkobjectid = user2id
    where c1.linkablenetworkobjectid = user1id
      and c1.networknodeid <> c2.networknodeid
      and not exists (select 1 from ncc.networknode_networknode l
                      where (l.networknode1id = c1.networknodeid and l.networknode2id = c2.networknodeid)
                         or (l.networknode1id = c2.networknodeid and l.networknode2id = c1.networknodeid))
    order by 1, 2;
end $$;

-- Network groups that hold both nodes (Dapper NetworkGroupDto; positional @Node1ID, @Node2ID).
create or replace function ncc.usp_getgroupswhichlinknetworknodes(node1id integer, node2id integer)
returns table("Id" integer, "Name" varchar, "InnerNetworkIdentifier" integer, "NetworkId" integer,
              "Description" varchar, "ChangeStamp" bytea)
language plpgsql as $$
begin
    return query
    select g.id, g.name::varchar, g.innernetworkidentifier, o.networkid, o.description::varchar, o.changestamp
    from ncc.networkgroup g
    join ncc.networkobject o on o.id = g.id
    where exists (select 1 from ncc.networkgroup_networknode a where a.networkgroupid = g.id and a.networknodeid = node1id)
      and exists (select 1 from ncc.networkgroup_networknode b where b.networkgroupid = g.id and b.networknodeid = node2id)
    order by g.id;
end $$;

-- Firewall settings used by the node, with the node that owns each of them (settings id -> owner node id).
create or replace function ncc.usp_getfirewallsettingsidsassociatedwithnetworknodesids(networknodeid integer)
returns table("FirewallSettingsID" integer, "NetworkNodeID" integer) language plpgsql as $$
begin
    return query
    select distinct on (x.fsid) x.fsid, x.nodeid
    from (select c.firewallsettingsid as fsid, c.id as nodeid from ncc.coordinator c
          union all select c.workstationfirewallsettingsid, c.id from ncc.coordinator c
          union all select e.firewallsettingsid, e.id from ncc.endpoint e
          union all select wf.firewallsettingsid, wf.workstationid from ncc.workstation_firewallsettings wf) x
    join ncc.networknode_firewallsettings u
      on u.firewallsettingsid = x.fsid and u.networknodeid = usp_getfirewallsettingsidsassociatedwithnetworknodesids.networknodeid
    where x.fsid is not null
    order by x.fsid, x.nodeid;
end $$;

-- Key information status (KeyInformationStatus) of the node's key disk.
create or replace function ncc.usp_getkeyinformationstatusfornode(nodeid integer)
returns setof integer language plpgsql as $$
begin
    return query select nn.keydiskstatusid from ncc.networknode nn where nn.id = nodeid;
end $$;

-- ============================================================================================================
-- Default names (EntityRepository.DefaultNamesDnsEntities.cs): the next serial number after DefaultName + NameSeparator
-- + n in the own network (1 when there is none).
-- ============================================================================================================

create or replace function ncc.usp_getdefaultnamefornetworknode(defaultname varchar, nameseparator varchar default '')
returns integer language plpgsql as $$
begin
    return coalesce((select max(substr(x.name, length(defaultname || coalesce(nameseparator, '')) + 1)::bigint)
                     from ncc.networknode x
                     join ncc.networkobject o on o.id = x.id join ncc.network n on n.id = o.networkid
                     where n.isownnetwork
                       and left(x.name, length(defaultname || coalesce(nameseparator, ''))) = defaultname || coalesce(nameseparator, '')
                       and substr(x.name, length(defaultname || coalesce(nameseparator, '')) + 1) ~ '^[0-9]{1,9}$'), 0)::integer + 1;
end $$;

create or replace function ncc.usp_getdefaultnameforuser(defaultname varchar, nameseparator varchar default '')
returns integer language plpgsql as $$
begin
    return coalesce((select max(substr(x.name, length(defaultname || coalesce(nameseparator, '')) + 1)::bigint)
                     from ncc."user" x
                     join ncc.networkobject o on o.id = x.id join ncc.network n on n.id = o.networkid
                     where n.isownnetwork
                       and left(x.name, length(defaultname || coalesce(nameseparator, ''))) = defaultname || coalesce(nameseparator, '')
                       and substr(x.name, length(defaultname || coalesce(nameseparator, '')) + 1) ~ '^[0-9]{1,9}$'), 0)::integer + 1;
end $$;

create or replace function ncc.usp_getdefaultnamefordivision(defaultname varchar, nameseparator varchar default '')
returns integer language plpgsql as $$
begin
    return coalesce((select max(substr(x.name, length(defaultname || coalesce(nameseparator, '')) + 1)::bigint)
                     from ncc.division x
                     join ncc.networkobject o on o.id = x.id join ncc.network n on n.id = o.networkid
                     where n.isownnetwork
                       and left(x.name, length(defaultname || coalesce(nameseparator, ''))) = defaultname || coalesce(nameseparator, '')
                       and substr(x.name, length(defaultname || coalesce(nameseparator, '')) + 1) ~ '^[0-9]{1,9}$'), 0)::integer + 1;
end $$;

create or replace function ncc.usp_getdefaultnamefornetworkgroup(defaultname varchar, nameseparator varchar default '')
returns integer language plpgsql as $$
begin
    return coalesce((select max(substr(x.name, length(defaultname || coalesce(nameseparator, '')) + 1)::bigint)
                     from ncc.networkgroup x
                     join ncc.networkobject o on o.id = x.id join ncc.network n on n.id = o.networkid
                     where n.isownnetwork
                       and left(x.name, length(defaultname || coalesce(nameseparator, ''))) = defaultname || coalesce(nameseparator, '')
                       and substr(x.name, length(defaultname || coalesce(nameseparator, '')) + 1) ~ '^[0-9]{1,9}$'), 0)::integer + 1;
end $$;

-- Templates belong to no network.
create or replace function ncc.usp_getdefaultnamefortemplatecontainer(defaultname varchar, nameseparator varchar default '')
returns integer language plpgsql as $$
begin
    return coalesce((select max(substr(x.name, length(defaultname || coalesce(nameseparator, '')) + 1)::bigint)
                     from ncc.templatecontainer x
                     where left(x.name, length(defaultname || coalesce(nameseparator, ''))) = defaultname || coalesce(nameseparator, '')
                       and substr(x.name, length(defaultname || coalesce(nameseparator, '')) + 1) ~ '^[0-9]{1,9}$'), 0)::integer + 1;
end $$;

-- ============================================================================================================
-- Numbers (EntityRepository.LinksExportsNetworkGroups.cs)
-- ============================================================================================================

-- Largest number n among node names Prefix + n + Postfix (0 when none). The caller escapes % as [%] (SQL Server's
-- LIKE); the lengths are those of the unescaped texts.
create or replace function ncc.usp_getmaxnumberfornetworknodenamemask(prefix varchar, postfix varchar,
                                                                       prefixlength integer, postfixlength integer)
returns integer language plpgsql as $$
declare
    p text := replace(coalesce(prefix, ''), '[%]', '%');
    s text := replace(coalesce(postfix, ''), '[%]', '%');
begin
    return coalesce((select max(substr(nn.name, prefixlength + 1, length(nn.name) - prefixlength - postfixlength)::bigint)
                     from ncc.networknode nn
                     where length(nn.name) > prefixlength + postfixlength
                       and left(nn.name, prefixlength) = p
                       and right(nn.name, postfixlength) = s
                       and substr(nn.name, prefixlength + 1, length(nn.name) - prefixlength - postfixlength) ~ '^[0-9]{1,9}$'),
                    0)::integer;
end $$;

-- Largest NumberOnCoordinator of the coordinator's workstations and endpoints (0 when none).
create or replace function ncc.usp_getmaxnumberoncoordinator(coordinatorid integer)
returns integer language plpgsql as $$
begin
    return coalesce((select max(x.numberoncoordinator)::integer
                     from (select w.numberoncoordinator from ncc.workstation w where w.coordinatorid = usp_getmaxnumberoncoordinator.coordinatorid
                           union all
                           select e.numberoncoordinator from ncc.endpoint e where e.coordinatorid = usp_getmaxnumberoncoordinator.coordinatorid) x),
                    0);
end $$;

-- ============================================================================================================
-- Import (EntityRepository.LinksExportsNetworkGroups.cs): links between own objects and objects of the trusted network,
-- whose link status is set after an import. Columns by position: ID, first id, second id, UpdateDateTime, status,
-- [Linkflags,] ChangeStamp.
-- ============================================================================================================

create or replace function import.usp_getuserslinktosetlinkstatuses(trustednetworkid integer)
returns table("ID" integer, "User1ID" integer, "User2ID" integer, "UpdateDateTime" timestamp, "LinkStatusID" integer,
              "ChangeStamp" bytea)
language plpgsql as $$
begin
    return query
    select l.id, l.user1id, l.user2id, l.updatedatetime::timestamp, l.linkstatusid, l.changestamp
    from ncc.user_user_link l
    join ncc.networkobject o1 on o1.id = l.user1id
    join ncc.networkobject o2 on o2.id = l.user2id
    join ncc.network n1 on n1.id = o1.networkid
    join ncc.network n2 on n2.id = o2.networkid
    where (o1.networkid = trustednetworkid and n2.isownnetwork) or (o2.networkid = trustednetworkid and n1.isownnetwork)
    order by l.id;
end $$;

create or replace function import.usp_getuserdivisionlinktosetlinkstatuses(trustednetworkid integer)
returns table("ID" integer, "UserID" integer, "DivisionID" integer, "UpdateDateTime" timestamp,
              "ObjectLinkStateId" integer, "ChangeStamp" bytea)
language plpgsql as $$
begin
    return query
    select l.id, l.userid, l.divisionid, l.updatedatetime::timestamp, l.objectlinkstateid, l.changestamp
    from ncc.user_division_link l
    join ncc.networkobject ou on ou.id = l.userid
    join ncc.networkobject od on od.id = l.divisionid
    join ncc.network nu on nu.id = ou.networkid
    join ncc.network nd on nd.id = od.networkid
    where (ou.networkid = trustednetworkid and nd.isownnetwork) or (od.networkid = trustednetworkid and nu.isownnetwork)
    order by l.id;
end $$;

create or replace function import.usp_getnetworknodslinktosetlinkstatuses(trustednetworkid integer)
returns table("ID" integer, "NetworkNode1ID" integer, "NetworkNode2ID" integer, "UpdateDateTime" timestamp,
              "LinkStatusId" integer, "Linkflags" integer, "ChangeStamp" bytea)
language plpgsql as $$
begin
    return query
    select l.id, l.networknode1id, l.networknode2id, l.updatedatetime::timestamp, l.linkstatusid, l.linkflags,
           l.changestamp
    from ncc.networknode_networknode l
    join ncc.networkobject o1 on o1.id = l.networknode1id
    join ncc.networkobject o2 on o2.id = l.networknode2id
    join ncc.network n1 on n1.id = o1.networkid
    join ncc.network n2 on n2.id = o2.networkid
    where (o1.networkid = trustednetworkid and n2.isownnetwork) or (o2.networkid = trustednetworkid and n1.isownnetwork)
    order by l.id;
end $$;

-- Nodes whose identifier (network number and inner identifier, 4 hex digits each, as IpLir files name them) is not
-- in NodeList ("id1;id2;...;").
create or replace function import.usp_getnetworknodeidsaintiniplir(nodelist varchar default '')
returns setof integer language plpgsql as $$
begin
    return query
    select nn.id
    from ncc.networknode nn
    join ncc.networkobject o on o.id = nn.id
    join ncc.network n on n.id = o.networkid
    where upper(lpad(to_hex(n.number), 4, '0') || lpad(to_hex(nn.innernetworkidentifier), 4, '0'))
          <> all (select upper(trim(x)) from unnest(string_to_array(coalesce(nodelist, ''), ';')) x where trim(x) <> '')
    order by nn.id;
end $$;

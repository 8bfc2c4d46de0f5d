-- Stored procedures, as PL/pgSQL functions:
--   1. the statements of the NHibernate maps (usp_*_Create/_Update/_Delete/_Delete2);
--   2. the procedures of UserRepository, NHibernate/Repositories/NetworkNodeRepository,
--      NetworkGroupRepository, DivisionRepository, TemplateRepository, EntityRepository.VersionsAndHelpers.cs and
--      JournalRepository (Edm).
-- Map statements: NHibernate passes the mapped properties in the order the entity class declares them
-- (checked in the statements NHibernate sends), then the key, then (update) the old ChangeStamp; each map
-- text reorders them (e.g. "@p2, @p0, @p1"), and the parameters below follow the text. Each returns
-- the rows it changed (1), which the stand-in hands to NHibernate as the row count.
-- A joined-subclass object is deleted level by level, subclass first (Coordinator/Workstation/Endpoint
-- -> NetworkNode -> LinkableNetworkObject -> NetworkObject, and User/Division/NetworkGroup): each level's
-- function deletes its own row only, so each reports 1 (the schema's key cascades go from parent to
-- child, so no level takes a row from the next one).

-- ==================== 1. NHibernate map statements ====================

-- GatewayMap: properties OwnGateCoordinator (p0), TrustedGateCoordinator (p1); key NetworkID (p2);
-- old ChangeStamp (p3, update).
create or replace function ncc.usp_gateway_create(networkid integer, owngatecoordinatorid integer, trustedgatecoordinatorid integer)
returns integer language plpgsql as $$
declare n integer;
begin
    insert into ncc.gateway (networkid, owngatecoordinatorid, trustedgatecoordinatorid)
    values (usp_gateway_create.networkid, usp_gateway_create.owngatecoordinatorid, usp_gateway_create.trustedgatecoordinatorid);
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_gateway_update(networkid integer, owngatecoordinatorid integer, trustedgatecoordinatorid integer, changestamp bytea)
returns integer language plpgsql as $$
declare n integer;
begin
    update ncc.gateway g
       set owngatecoordinatorid = usp_gateway_update.owngatecoordinatorid,
           trustedgatecoordinatorid = usp_gateway_update.trustedgatecoordinatorid
     where g.networkid = usp_gateway_update.networkid and g.changestamp = usp_gateway_update.changestamp;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_gateway_delete(networkid integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.gateway g where g.networkid = usp_gateway_delete.networkid;
    get diagnostics n = row_count;
    return n;
end $$;

-- NetworkNodesLinkMap: FirstNetworkNode (p0), LinkStatus (p1), SecondNetworkNode (p2),
-- TechnicalLinkReasons = Linkflags (p3); key (p4); old ChangeStamp (p5). EntityRepository.ChecksSavesQueryHelpers
-- also calls the create by name (@NetworkNode1ID, @NetworkNode2ID, @LinkStatusId, @LinkFlags, @Id).
create or replace function ncc.usp_networknode_networknode_create(networknode1id integer, networknode2id integer, linkstatusid integer, linkflags integer, id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    insert into ncc.networknode_networknode (id, networknode1id, networknode2id, linkstatusid, linkflags)
    values (usp_networknode_networknode_create.id, usp_networknode_networknode_create.networknode1id,
            usp_networknode_networknode_create.networknode2id, usp_networknode_networknode_create.linkstatusid,
            usp_networknode_networknode_create.linkflags);
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_networknode_networknode_update(id integer, linkstatusid integer, linkflags integer, changestamp bytea, networknode1id integer, networknode2id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    update ncc.networknode_networknode l
       set linkstatusid = usp_networknode_networknode_update.linkstatusid,
           linkflags = usp_networknode_networknode_update.linkflags,
           networknode1id = usp_networknode_networknode_update.networknode1id,
           networknode2id = usp_networknode_networknode_update.networknode2id
     where l.id = usp_networknode_networknode_update.id and l.changestamp = usp_networknode_networknode_update.changestamp;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_networknode_networknode_delete(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.networknode_networknode l where l.id = usp_networknode_networknode_delete.id;
    get diagnostics n = row_count;
    return n;
end $$;

-- UsersLinkMap: FirstLinkedUser = User1ID (p0), SecondLinkedUser = User2ID (p1), linkStatusId (p2);
-- key (p3); old ChangeStamp (p4). EntityRepository.ChecksSavesQueryHelpers calls the create by name (@user1ID,
-- @user2ID, @LinkStatusID, @id).
create or replace function ncc.usp_user_user_link_create(user1id integer, user2id integer, linkstatusid integer, id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    insert into ncc.user_user_link (id, user1id, user2id, linkstatusid)
    values (usp_user_user_link_create.id, usp_user_user_link_create.user1id, usp_user_user_link_create.user2id,
            usp_user_user_link_create.linkstatusid);
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_user_user_link_update(id integer, linkstatusid integer, changestamp bytea, user1id integer, user2id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    update ncc.user_user_link l
       set linkstatusid = usp_user_user_link_update.linkstatusid,
           user1id = usp_user_user_link_update.user1id,
           user2id = usp_user_user_link_update.user2id
     where l.id = usp_user_user_link_update.id and l.changestamp = usp_user_user_link_update.changestamp;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_user_user_link_delete(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.user_user_link l where l.id = usp_user_user_link_delete.id;
    get diagnostics n = row_count;
    return n;
end $$;

-- UserDivisionLinkMap: Division (p0), LinkStatus = ObjectLinkStateId (p1), User (p2); key (p3);
-- old ChangeStamp (p4).
create or replace function ncc.usp_user_division_link_create(userid integer, divisionid integer, objectlinkstateid integer, id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    insert into ncc.user_division_link (id, userid, divisionid, objectlinkstateid)
    values (usp_user_division_link_create.id, usp_user_division_link_create.userid,
            usp_user_division_link_create.divisionid, usp_user_division_link_create.objectlinkstateid);
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_user_division_link_update(id integer, objectlinkstateid integer, changestamp bytea, userid integer, divisionid integer)
returns integer language plpgsql as $$
declare n integer;
begin
    update ncc.user_division_link l
       set objectlinkstateid = usp_user_division_link_update.objectlinkstateid,
           userid = usp_user_division_link_update.userid,
           divisionid = usp_user_division_link_update.divisionid
     where l.id = usp_user_division_link_update.id and l.changestamp = usp_user_division_link_update.changestamp;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_user_division_link_delete(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.user_division_link l where l.id = usp_user_division_link_delete.id;
    get diagnostics n = row_count;
    return n;
end $$;

-- UserDivisionRegistrationMap: IsOpen (p0), Division (p1), User (p2); key (p3). Update and delete are
-- NHibernate's own SQL.
create or replace function ncc.usp_user_division_registration_create(userid integer, divisionid integer, isopen boolean, id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    insert into ncc.user_division_registration (id, userid, isopen, divisionid)
    values (usp_user_division_registration_create.id, usp_user_division_registration_create.userid,
            usp_user_division_registration_create.isopen, usp_user_division_registration_create.divisionid);
    get diagnostics n = row_count;
    return n;
end $$;

-- CollectiveMap: NetworkNode (p0), IsOn (p1), LinkableNetworkObject (p2); key (p3). The delete also
-- removes the collective's DOS NCC links (Collective_Collective, not mapped).
create or replace function ncc.usp_collective_create(id integer, networknodeid integer, linkablenetworkobjectid integer, ison boolean)
returns integer language plpgsql as $$
declare n integer;
begin
    insert into ncc.collective (id, ison, networknodeid, linkablenetworkobjectid)
    values (usp_collective_create.id, usp_collective_create.ison, usp_collective_create.networknodeid,
            usp_collective_create.linkablenetworkobjectid);
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_collective_delete(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.collective_collective cc
     where cc.collective1id = usp_collective_delete.id or cc.collective2id = usp_collective_delete.id;
    delete from ncc.collective c where c.id = usp_collective_delete.id;
    get diagnostics n = row_count;
    return n;
end $$;

-- AppliedTaskRegistrationMap: AppliedTask (p0), NetworkNode (p1), PermissionLevel (p2),
-- SpecialSymbol (p3); key (p4).
create or replace function ncc.usp_networknode_appliedtask_create(id integer, networknodeid integer, appliedtaskid integer, permissionlevel text, specialsymbol text)
returns integer language plpgsql as $$
declare n integer;
begin
    insert into ncc.networknode_appliedtask (id, networknodeid, appliedtaskid, permissionlevel, specialsymbol)
    values (usp_networknode_appliedtask_create.id, usp_networknode_appliedtask_create.networknodeid,
            usp_networknode_appliedtask_create.appliedtaskid, usp_networknode_appliedtask_create.permissionlevel,
            usp_networknode_appliedtask_create.specialsymbol);
    get diagnostics n = row_count;
    return n;
end $$;

-- CoordinatorMap, collection InterserverChannels1 (key Coordinator2ID, element Coordinator1ID):
-- NHibernate binds the key, then the element.
create or replace function ncc.usp_interserverchannel_create(coordinator2id integer, coordinator1id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    insert into ncc.interserverchannel (coordinator2id, coordinator1id)
    values (usp_interserverchannel_create.coordinator2id, usp_interserverchannel_create.coordinator1id);
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_interserverchannel_delete(coordinator2id integer, coordinator1id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.interserverchannel c
     where c.coordinator2id = usp_interserverchannel_delete.coordinator2id
       and c.coordinator1id = usp_interserverchannel_delete.coordinator1id;
    get diagnostics n = row_count;
    return n;
end $$;

-- The joined-subclass chain, one level each (the key is the only parameter).
create or replace function ncc.usp_coordinator_delete2(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.coordinator t where t.id = usp_coordinator_delete2.id;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_workstation_delete2(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.workstation t where t.id = usp_workstation_delete2.id;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_endpoint_delete(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.endpoint t where t.id = usp_endpoint_delete.id;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_networknode_delete2(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.networknode t where t.id = usp_networknode_delete2.id;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_user_delete2(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.user t where t.id = usp_user_delete2.id;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_division_delete2(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.division t where t.id = usp_division_delete2.id;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_linkablenetworkobject_delete2(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.linkablenetworkobject t where t.id = usp_linkablenetworkobject_delete2.id;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_networkgroup_delete2(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.networkgroup t where t.id = usp_networkgroup_delete2.id;
    get diagnostics n = row_count;
    return n;
end $$;

create or replace function ncc.usp_networkobject_delete2(id integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.networkobject t where t.id = usp_networkobject_delete2.id;
    get diagnostics n = row_count;
    return n;
end $$;

-- ==================== 2. Repositories ====================

-- UserRepository.GetUserDivisionLinksBetweenTwoNodes: the user-division links whose user is registered
-- on one node (in that node's network) and whose division on the other, either way round. Read by
-- position: link id, user id, division id, update time, status, change stamp.
create or replace function ncc.usp_getuserdivisionlinksbetweentwonodes(ownnodeid integer, trustednodeid integer, ownnetworkid integer, trustednetwrokid integer)
returns table (id integer, userid integer, divisionid integer, updatedatetime timestamp, objectlinkstateid integer, changestamp bytea)
language plpgsql as $$
begin
    return query
    select l.id, l.userid, l.divisionid, l.updatedatetime, l.objectlinkstateid, l.changestamp
      from ncc.user_division_link l
      join ncc.networkobject uo on uo.id = l.userid
      join ncc.networkobject d on d.id = l.divisionid
     where (exists (select 1 from ncc.collective c where c.linkablenetworkobjectid = l.userid and c.networknodeid = ownnodeid)
            and uo.networkid = ownnetworkid
            and exists (select 1 from ncc.collective c where c.linkablenetworkobjectid = l.divisionid and c.networknodeid = trustednodeid)
            and d.networkid = trustednetwrokid)
        or (exists (select 1 from ncc.collective c where c.linkablenetworkobjectid = l.userid and c.networknodeid = trustednodeid)
            and uo.networkid = trustednetwrokid
            and exists (select 1 from ncc.collective c where c.linkablenetworkobjectid = l.divisionid and c.networknodeid = ownnodeid)
            and d.networkid = ownnetworkid)
     order by l.id;
end $$;

-- UserRepository.GetUserLinksBetweenTwoNodes: the user links with one user registered on each node (each
-- in its node's network). Read by position: link id, user 1, user 2, update time, status, change stamp.
create or replace function ncc.usp_getuserlinksbetweentwonodes(ownnodeid integer, trustednodeid integer, ownnetworkid integer, trustednetwrokid integer)
returns table (id integer, user1id integer, user2id integer, updatedatetime timestamp, linkstatusid integer, changestamp bytea)
language plpgsql as $$
begin
    return query
    select l.id, l.user1id, l.user2id, l.updatedatetime, l.linkstatusid, l.changestamp
      from ncc.user_user_link l
      join ncc.networkobject u1 on u1.id = l.user1id
      join ncc.networkobject u2 on u2.id = l.user2id
     where (exists (select 1 from ncc.collective c where c.linkablenetworkobjectid = l.user1id and c.networknodeid = ownnodeid)
            and u1.networkid = ownnetworkid
            and exists (select 1 from ncc.collective c where c.linkablenetworkobjectid = l.user2id and c.networknodeid = trustednodeid)
            and u2.networkid = trustednetwrokid)
        or (exists (select 1 from ncc.collective c where c.linkablenetworkobjectid = l.user1id and c.networknodeid = trustednodeid)
            and u1.networkid = trustednetwrokid
            and exists (select 1 from ncc.collective c where c.linkablenetworkobjectid = l.user2id and c.networknodeid = ownnodeid)
            and u2.networkid = ownnetworkid)
     order by l.id;
end $$;

-- UserRepository.GetUsersFromOwnNetworkWithoutCollectiveTypeIdentifier: the own network's users whose
-- collective type identifier is not set (0). Read as a map by these names.
create or replace function ncc.usp_getusersfromownnetworkwithoutcollectivetypeidentifier()
returns table ("ID" integer, "ChangeStamp" bytea, "PasswordData" bytea, "PasswordDataVersion" integer,
               "IssueCertificate" boolean, "KeyDiskStatusID" integer, "InnerNetworkIdentifier" integer,
               "CollectiveTypeIdentifier" integer, "Description" varchar, "Name" varchar)
language plpgsql as $$
begin
    return query
    select o.id, o.changestamp, o.passworddata, o.passworddataversion, u.issuecertificate, u.keydiskstatusid,
           u.innernetworkidentifier, l.collectivetypeidentifier, o.description, u.name
      from ncc.user u
      join ncc.linkablenetworkobject l on l.id = u.id
      join ncc.networkobject o on o.id = u.id
      join ncc.network n on n.id = o.networkid
     where n.isownnetwork and l.collectivetypeidentifier = 0
     order by o.id;
end $$;

-- UserRepository.GetUsersWithOneNetworkNodeInExport: users exported to the trusted network that are
-- registered on the node and on no other node exported to that network. Read as a map by these names.
create or replace function ncc.usp_getuserswithonenetworknodeinexport(networknodeid integer, trustednetworkid integer)
returns table ("Id" integer, "ChangeStamp" bytea, "PasswordData" bytea, "PasswordDataVersion" integer,
               "IssueCertificate" boolean, "KeyDiskStatusID" integer, "AdministratorAuthority" boolean,
               "CollectiveTypeIdentifier" integer, "Description" varchar, "Name" varchar)
language plpgsql as $$
begin
    return query
    select o.id, o.changestamp, o.passworddata, o.passworddataversion, u.issuecertificate, u.keydiskstatusid,
           u.registrationpointadministratorauthority, l.collectivetypeidentifier, o.description, u.name
      from ncc.user u
      join ncc.linkablenetworkobject l on l.id = u.id
      join ncc.networkobject o on o.id = u.id
     where exists (select 1 from ncc.collective c
                    where c.linkablenetworkobjectid = u.id and c.networknodeid = usp_getuserswithonenetworknodeinexport.networknodeid)
       and exists (select 1 from ncc.exportedobject e
                    where e.networkobjectid = u.id and e.networkid = usp_getuserswithonenetworknodeinexport.trustednetworkid)
       and not exists (select 1 from ncc.collective c
                         join ncc.exportedobject e on e.networkobjectid = c.networknodeid
                        where c.linkablenetworkobjectid = u.id
                          and c.networknodeid <> usp_getuserswithonenetworknodeinexport.networknodeid
                          and e.networkid = usp_getuserswithonenetworknodeinexport.trustednetworkid)
     order by o.id;
end $$;

-- The objects linked with an object: users through user links (either end), divisions and users through
-- user-division links. Used by the three procedures below.
create or replace function ncc.fn_linkedobjects(objectid integer)
returns table (objectid2 integer, linkid integer, linkstatusid integer)
language plpgsql as $$
begin
    return query
    select case when l.user1id = fn_linkedobjects.objectid then l.user2id else l.user1id end, l.id, l.linkstatusid
      from ncc.user_user_link l
     where l.user1id = fn_linkedobjects.objectid or l.user2id = fn_linkedobjects.objectid
    union all
    select case when l.userid = fn_linkedobjects.objectid then l.divisionid else l.userid end, l.id, l.objectlinkstateid
      from ncc.user_division_link l
     where l.userid = fn_linkedobjects.objectid or l.divisionid = fn_linkedobjects.objectid;
end $$;

-- NetworkNodeRepository.GetNetworkNodesFromOwnNetworkOfCollectivesLinkedWithCollective: the own
-- network's nodes (other than the collective's) on which an object linked with the collective's object
-- is registered; -1 = any key set / dictionary status.
create or replace function ncc.usp_getnetworknodeidsfromownnetworkofcollectiveslinkedwithcollective(collectiveid integer, keysetstatusid integer default -1, dictionarystatusid integer default -1)
returns table ("ID" integer)
language plpgsql as $$
begin
    return query
    select distinct nn.id
      from ncc.collective c0
      cross join lateral ncc.fn_linkedobjects(c0.linkablenetworkobjectid) lo
      join ncc.collective c on c.linkablenetworkobjectid = lo.objectid2
      join ncc.networknode nn on nn.id = c.networknodeid
      join ncc.networkobject o on o.id = nn.id
      join ncc.network n on n.id = o.networkid
     where c0.id = usp_getnetworknodeidsfromownnetworkofcollectiveslinkedwithcollective.collectiveid
       and nn.id <> c0.networknodeid
       and n.isownnetwork
       and (keysetstatusid = -1 or nn.keysetstatus = keysetstatusid)
       and (dictionarystatusid = -1 or nn.dictionarystatus = dictionarystatusid)
     order by nn.id;
end $$;

-- NetworkNodeRepository.GetProposedNetworkNodeLinkStatusesForUserNodeRelation: when the user (or
-- division) is registered on the node, rows (node, other node, status) for each node on which an object
-- linked with it is registered, with the lowest status of those object links. When the registration is
-- removed (ShouldDelete), the status comes from the links that still join other objects on the two
-- nodes, and is 5 (NotSet: no link needed) when none is left. Read by position.
create or replace function ncc.usp_getproposednetworknodelinkstatusesforusernoderelation(userid integer, nodeid integer, shoulddelete boolean default false)
returns table (networknode1id integer, networknode2id integer, linkstatusid integer)
language plpgsql as $$
begin
    if not shoulddelete then
        return query
        select usp_getproposednetworknodelinkstatusesforusernoderelation.nodeid, c.networknodeid, coalesce(min(lo.linkstatusid), 5)
          from ncc.fn_linkedobjects(usp_getproposednetworknodelinkstatusesforusernoderelation.userid) lo
          join ncc.collective c on c.linkablenetworkobjectid = lo.objectid2
         where c.networknodeid <> usp_getproposednetworknodelinkstatusesforusernoderelation.nodeid
         group by c.networknodeid
         order by c.networknodeid;
    else
        return query
        select usp_getproposednetworknodelinkstatusesforusernoderelation.nodeid, c.networknodeid,
               coalesce((select min(lo2.linkstatusid)
                           from ncc.collective a
                           cross join lateral ncc.fn_linkedobjects(a.linkablenetworkobjectid) lo2
                           join ncc.collective b on b.linkablenetworkobjectid = lo2.objectid2
                          where a.networknodeid = usp_getproposednetworknodelinkstatusesforusernoderelation.nodeid
                            and a.linkablenetworkobjectid <> usp_getproposednetworknodelinkstatusesforusernoderelation.userid
                            and b.networknodeid = c.networknodeid), 5)
          from ncc.fn_linkedobjects(usp_getproposednetworknodelinkstatusesforusernoderelation.userid) lo
          join ncc.collective c on c.linkablenetworkobjectid = lo.objectid2
         where c.networknodeid <> usp_getproposednetworknodelinkstatusesforusernoderelation.nodeid
         group by c.networknodeid
         order by c.networknodeid;
    end if;
end $$;

-- NetworkNodeRepository.GetPossibleNetworkNodeLinksForProposedUsersLink: the node pairs (a node of the
-- first object, a node of the second) that a link between the two objects joins, with the status the
-- node link gets: the lowest of the proposed status and of the other object links (not @LinkId) that
-- join objects on the same two nodes; 5 (NotSet) when there is neither. Read as a map: Id1, Id2,
-- LinkStatusId.
create or replace function ncc.usp_getpossiblenetworknodelinkswithstatusesfornewuserslink(id1 integer, id2 integer, linkstatusid integer default null, linkid integer default 0)
returns table ("Id1" integer, "Id2" integer, "LinkStatusId" integer)
language plpgsql as $$
begin
    return query
    select p.n1, p.n2,
           coalesce(least(usp_getpossiblenetworknodelinkswithstatusesfornewuserslink.linkstatusid,
                          (select min(lo.linkstatusid)
                             from ncc.collective a
                             cross join lateral ncc.fn_linkedobjects(a.linkablenetworkobjectid) lo
                             join ncc.collective b on b.linkablenetworkobjectid = lo.objectid2
                            where a.networknodeid = p.n1 and b.networknodeid = p.n2
                              and lo.linkid <> usp_getpossiblenetworknodelinkswithstatusesfornewuserslink.linkid
                              and not (a.linkablenetworkobjectid in (id1, id2) and lo.objectid2 in (id1, id2)))), 5)
      from (select distinct c1.networknodeid as n1, c2.networknodeid as n2
              from ncc.collective c1, ncc.collective c2
             where c1.linkablenetworkobjectid = usp_getpossiblenetworknodelinkswithstatusesfornewuserslink.id1
               and c2.linkablenetworkobjectid = usp_getpossiblenetworknodelinkswithstatusesfornewuserslink.id2
               and c1.networknodeid <> c2.networknodeid) p
     order by p.n1, p.n2;
end $$;

-- NetworkGroupRepository.GetDefaultNetworkGroup: the network's "all network" group (inner identifier 0,
-- NetworkGroup.NetworkIdentifierOfGroupNamedAllNetwork). Read as object[] rows, the first column the id,
-- so a second column keeps NHibernate from returning bare scalars.
create or replace function ncc.usp_getdefaultnetworkgroup(networkid integer)
returns table ("ID" integer, "Name" varchar)
language plpgsql as $$
begin
    return query
    select g.id, g.name
      from ncc.networkgroup g
      join ncc.networkobject o on o.id = g.id
     where o.networkid = usp_getdefaultnetworkgroup.networkid and g.innernetworkidentifier = 0
     order by g.id;
end $$;

-- DivisionRepository.GetUserLinksWithDivisionsInTrustedNetwork: the divisions of the trusted network
-- linked with the user.
create or replace function ncc.usp_getuserlinkswithdivisionsintrustednetwork(userid integer, trustednetworkid integer)
returns table ("ID" integer, "Name" varchar)
language plpgsql as $$
begin
    return query
    select d.id, d.name
      from ncc.user_division_link l
      join ncc.division d on d.id = l.divisionid
      join ncc.networkobject o on o.id = d.id
     where l.userid = usp_getuserlinkswithdivisionsintrustednetwork.userid
       and o.networkid = usp_getuserlinkswithdivisionsintrustednetwork.trustednetworkid
     order by d.id;
end $$;

-- TemplateRepository.GetAmountOfTemplatesByNameProc (positional :Name, :Id): the other templates with
-- this name.
create or replace function ncc.usp_getamountoftemplatesbyname(name text, id integer)
returns integer language plpgsql as $$
begin
    return (select count(*)::integer from ncc.templatecontainer t
             where t.name = usp_getamountoftemplatesbyname.name and t.id <> usp_getamountoftemplatesbyname.id);
end $$;

-- JournalRepository.ClearEnvelopeJournal: the envelope journal's records older than the date (their
-- contents and events go with them).
create or replace function journal.usp_clearenveloperecords(date timestamp)
returns void language plpgsql as $$
begin
    delete from journal.enveloperecord r where r.recorddate < usp_clearenveloperecords.date;
end $$;

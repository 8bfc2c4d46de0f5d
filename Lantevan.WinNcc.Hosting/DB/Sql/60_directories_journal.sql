-- Procedures of the directory builders (Directories: DictionaryBuilderBase and its builders, DataFormation) and the
-- [Dictionary] schema, as PL/pgSQL functions with the names and parameter names the builders pass.
-- Every builder reads named columns; the four procedures read with NextResult (Api, Apn's auxiliary tables,
-- IpLir, Dns) return setof refcursor, one cursor per result set, in the order the builder reads them.
-- Conventions used throughout:
--   a node's network number = ncc.network.number of its ncc.networkobject.networkid;
--   the nodes linked with a node = ncc.networknode_networknode in either direction (node1 <> node2);
--   a node's coordinator: the coordinator itself, or workstation/endpoint.coordinatorid;
--   an id list (TVP [Ncc].[IntArray]) arrives as int[].

-- usp_GetNodesForNMatrix -> every network node with its network number and inner identifier (NMatrixBuilder's
-- lookup from node id to the matrix key).
create or replace function ncc.usp_getnodesfornmatrix()
returns table("NodeId" integer, "NetworkNumber" integer, "InnerNetworkIdentifier" integer)
language plpgsql as $$
begin
    return query
    select nn.id, n.number, nn.innernetworkidentifier
      from ncc.networknode nn
      join ncc.networkobject o on o.id = nn.id
      join ncc.network n on n.id = o.networkid
     order by n.number, nn.innernetworkidentifier;
end $$;

-- usp_FillNodeMatrix @networkId -> the links (pairs of node ids) with a node of that network on either side.
create or replace function ncc.usp_fillnodematrix(networkid integer)
returns table("NodeId1" integer, "NodeId2" integer)
language plpgsql as $$
begin
    return query
    select l.networknode1id, l.networknode2id
      from ncc.networknode_networknode l
     where l.networknode1id <> l.networknode2id
       and exists (select 1 from ncc.networkobject o
                    where o.id in (l.networknode1id, l.networknode2id) and o.networkid = usp_fillnodematrix.networkid)
     order by l.networknode1id, l.networknode2id;
end $$;

-- usp_FillNodeMatrixForNode @nodeId -> the links among the node and the nodes linked with it (the node's own
-- view of the matrix), as network number / inner identifier pairs.
create or replace function ncc.usp_fillnodematrixfornode(nodeid integer)
returns table("NetworkNumber1" integer, "InnerNetworkIdentifier1" integer,
              "NetworkNumber2" integer, "InnerNetworkIdentifier2" integer)
language plpgsql as $$
declare
    known integer[];
begin
    select array_agg(x.id) into known from (
        select usp_fillnodematrixfornode.nodeid as id
        union select l.networknode2id from ncc.networknode_networknode l where l.networknode1id = usp_fillnodematrixfornode.nodeid
        union select l.networknode1id from ncc.networknode_networknode l where l.networknode2id = usp_fillnodematrixfornode.nodeid) x;
    return query
    select n1.number, nn1.innernetworkidentifier, n2.number, nn2.innernetworkidentifier
      from ncc.networknode_networknode l
      join ncc.networknode nn1 on nn1.id = l.networknode1id
      join ncc.networkobject o1 on o1.id = nn1.id
      join ncc.network n1 on n1.id = o1.networkid
      join ncc.networknode nn2 on nn2.id = l.networknode2id
      join ncc.networkobject o2 on o2.id = nn2.id
      join ncc.network n2 on n2.id = o2.networkid
     where l.networknode1id <> l.networknode2id
       and l.networknode1id = any(known) and l.networknode2id = any(known)
     order by n1.number, nn1.innernetworkidentifier, n2.number, nn2.innernetworkidentifier;
end $$;

-- usp_FillNodeMatrixForAllNodes -> every node's key (network number, inner identifier), in matrix order.
create or replace function ncc.usp_fillnodematrixforallnodes()
returns table("NetworkNumber" integer, "InnerNetworkIdentifier" integer)
language plpgsql as $$
begin
    return query
    select n.number, nn.innernetworkidentifier
      from ncc.networknode nn
      join ncc.networkobject o on o.id = nn.id
      join ncc.network n on n.id = o.networkid
     order by n.number, nn.innernetworkidentifier;
end $$;

-- usp_FillNodeMap @nodeId -> the coordinator itself and every node linked with it (NodeMapFile counts the
-- records minus one as the linked nodes). StationType (smallint): 1 = coordinator, 0 = workstation or endpoint
-- (NodeMapRecord orders type 0 by NumberOnCoordinator). CoordinatorId/NumberInsideNetwork are those of the
-- node's coordinator (of the node itself for a coordinator, whose NumberOnCoordinator is 0).
create or replace function ncc.usp_fillnodemap(nodeid integer)
returns table("NodeId" integer, "InnerNetworkId" integer, "NetworkNumber" integer, "Name" varchar,
              "NumberOnCoordinator" integer, "CoordinatorId" integer, "NumberInsideNetwork" integer,
              "StationType" smallint)
language plpgsql as $$
begin
    return query
    select nn.id, nn.innernetworkidentifier, n.number, nn.name,
           coalesce(w.numberoncoordinator, e.numberoncoordinator, 0),
           coalesce(c.id, w.coordinatorid, e.coordinatorid, 0),
           coalesce(c.numberinsidenetwork, cw.numberinsidenetwork, ce.numberinsidenetwork, w.coordinatornumber, e.coordinatornumber, 0),
           (case when c.id is not null then 1 else 0 end)::smallint
      from ncc.networknode nn
      join ncc.networkobject o on o.id = nn.id
      join ncc.network n on n.id = o.networkid
      left join ncc.coordinator c on c.id = nn.id
      left join ncc.workstation w on w.id = nn.id
      left join ncc.coordinator cw on cw.id = w.coordinatorid
      left join ncc.endpoint e on e.id = nn.id
      left join ncc.coordinator ce on ce.id = e.coordinatorid
     where nn.id = usp_fillnodemap.nodeid
        or nn.id in (select l.networknode2id from ncc.networknode_networknode l where l.networknode1id = usp_fillnodemap.nodeid)
        or nn.id in (select l.networknode1id from ncc.networknode_networknode l where l.networknode2id = usp_fillnodemap.nodeid)
     order by nn.id;
end $$;

-- usp_GetAmountOfCoordinators @networkId -> the number of coordinators of that network (ExecuteScalar).
create or replace function ncc.usp_getamountofcoordinators(networkid integer)
returns integer
language plpgsql as $$
begin
    return (select count(*)::integer from ncc.coordinator c join ncc.networkobject o on o.id = c.id
             where o.networkid = usp_getamountofcoordinators.networkid);
end $$;

-- usp_FillNodeMapExt -> the interserver channels of the own network: coordinator pairs with their numbers.
create or replace function ncc.usp_fillnodemapext()
returns table("CoordinatorId1" integer, "CoordinatorId2" integer, "NumberInsideNetwork1" integer, "NumberInsideNetwork2" integer)
language plpgsql as $$
begin
    return query
    select ch.coordinator1id, ch.coordinator2id, coalesce(c1.numberinsidenetwork, 0), coalesce(c2.numberinsidenetwork, 0)
      from ncc.interserverchannel ch
      join ncc.coordinator c1 on c1.id = ch.coordinator1id
      join ncc.coordinator c2 on c2.id = ch.coordinator2id
      join ncc.networkobject o on o.id = c1.id
      join ncc.network n on n.id = o.networkid and n.isownnetwork
     order by ch.coordinator1id, ch.coordinator2id;
end $$;

-- usp_GetCoordinatorsForXnw -> IntegerPair (FirstValue, SecondValue): the numbers inside the network of two
-- own coordinators joined by an interserver channel, in both directions (NodeXnwBuilder's graph is directed;
-- its vertices are GetNumberInsideNetworksForOwnCoordinators).
create or replace function ncc.usp_getcoordinatorsforxnw()
returns table("FirstValue" integer, "SecondValue" integer)
language plpgsql as $$
begin
    return query
    select x.a, x.b from (
        select c1.numberinsidenetwork as a, c2.numberinsidenetwork as b
          from ncc.interserverchannel ch
          join ncc.coordinator c1 on c1.id = ch.coordinator1id
          join ncc.coordinator c2 on c2.id = ch.coordinator2id
          join ncc.networkobject o1 on o1.id = c1.id join ncc.network n1 on n1.id = o1.networkid and n1.isownnetwork
          join ncc.networkobject o2 on o2.id = c2.id join ncc.network n2 on n2.id = o2.networkid and n2.isownnetwork
        union
        select c2.numberinsidenetwork, c1.numberinsidenetwork
          from ncc.interserverchannel ch
          join ncc.coordinator c1 on c1.id = ch.coordinator1id
          join ncc.coordinator c2 on c2.id = ch.coordinator2id
          join ncc.networkobject o1 on o1.id = c1.id join ncc.network n1 on n1.id = o1.networkid and n1.isownnetwork
          join ncc.networkobject o2 on o2.id = c2.id join ncc.network n2 on n2.id = o2.networkid and n2.isownnetwork) x
     where x.a is not null and x.b is not null
     order by 1, 2;
end $$;

-- usp_FillNodeTun @nodeId -> the node and the nodes linked with it that have tunnels (coordinator or endpoint
-- TunnelsCount > 0), with their tunnel counts.
create or replace function ncc.usp_fillnodetun(nodeid integer)
returns table("NodeId" integer, "InnerNetworkId" integer, "NetworkNumber" integer, "TunnelsCount" integer)
language plpgsql as $$
begin
    return query
    select nn.id, nn.innernetworkidentifier, n.number, coalesce(c.tunnelscount, e.tunnelscount)
      from ncc.networknode nn
      join ncc.networkobject o on o.id = nn.id
      join ncc.network n on n.id = o.networkid
      left join ncc.coordinator c on c.id = nn.id
      left join ncc.endpoint e on e.id = nn.id
     where coalesce(c.tunnelscount, e.tunnelscount, 0) > 0
       and (nn.id = usp_fillnodetun.nodeid
        or nn.id in (select l.networknode2id from ncc.networknode_networknode l where l.networknode1id = usp_fillnodetun.nodeid)
        or nn.id in (select l.networknode1id from ncc.networknode_networknode l where l.networknode2id = usp_fillnodetun.nodeid))
     order by n.number, nn.innernetworkidentifier;
end $$;

-- usp_ExtNetNodes @NetworkNodeIds -> the target nodes that have external-network (mail transport) records:
-- a linked node that uses SMTP or MFTP.
create or replace function ncc.usp_extnetnodes(networknodeids integer[])
returns table("NodeId" integer)
language plpgsql as $$
begin
    return query
    select distinct t.id
      from unnest(networknodeids) t(id)
      join ncc.networknode_networknode l on t.id in (l.networknode1id, l.networknode2id) and l.networknode1id <> l.networknode2id
      join ncc.networknode nn on nn.id = case when l.networknode1id = t.id then l.networknode2id else l.networknode1id end
     where nn.usesmtp or nn.usemftp
     order by 1;
end $$;

-- usp_FillExtNet @nodeId -> the nodes linked with the node that use SMTP or MFTP: their addresses, network
-- number, number on coordinator and coordinator id (a coordinator: itself, number 0).
create or replace function ncc.usp_fillextnet(nodeid integer)
returns table("NodeId" integer, "NetworkNumber" integer, "MftpAddress" varchar, "SmtpAddress" varchar,
              "NumberOnCoordinator" integer, "CoordinatorId" integer)
language plpgsql as $$
begin
    return query
    select nn.id, n.number,
           case when nn.usemftp then coalesce(nn.mftpaddress, '') else '' end::varchar,
           case when nn.usesmtp then coalesce(nn.smtpaddress, '') else '' end::varchar,
           coalesce(w.numberoncoordinator, e.numberoncoordinator, 0),
           coalesce(c.id, w.coordinatorid, e.coordinatorid, 0)
      from ncc.networknode nn
      join ncc.networkobject o on o.id = nn.id
      join ncc.network n on n.id = o.networkid
      left join ncc.coordinator c on c.id = nn.id
      left join ncc.workstation w on w.id = nn.id
      left join ncc.endpoint e on e.id = nn.id
     where (nn.usesmtp or nn.usemftp) and nn.id <> usp_fillextnet.nodeid
       and (nn.id in (select l.networknode2id from ncc.networknode_networknode l where l.networknode1id = usp_fillextnet.nodeid)
         or nn.id in (select l.networknode1id from ncc.networknode_networknode l where l.networknode2id = usp_fillextnet.nodeid))
     order by n.number, nn.innernetworkidentifier;
end $$;

-- usp_FillApaForNetworkNode @NetworkNodeIds -> per target node, the users registered (ncc.collective) on the
-- node and on the nodes linked with it: the user's identifiers, the node's identifiers, IsMain (the user's main
-- collective, ncc.usermaincollective) and IsOn (the registration is open).
create or replace function ncc.usp_fillapafornetworknode(networknodeids integer[])
returns table("NodeId" integer, "UserInnerNetworkId" integer, "UserNetworkNumber" integer,
              "CollectiveTypeIdentifier" integer, "NodeInnerNetworkId" integer, "NodeNetworkNumber" integer,
              "UserName" varchar, "IsMain" boolean, "IsOn" boolean)
language plpgsql as $$
begin
    return query
    with targets as (
        select t.id as target, t.id as node from unnest(networknodeids) t(id)
        union select t.id, l.networknode2id from unnest(networknodeids) t(id) join ncc.networknode_networknode l on l.networknode1id = t.id
        union select t.id, l.networknode1id from unnest(networknodeids) t(id) join ncc.networknode_networknode l on l.networknode2id = t.id)
    select tg.target, u.innernetworkidentifier, un.number, lo.collectivetypeidentifier,
           nn.innernetworkidentifier, nnet.number, u.name,
           exists (select 1 from ncc.usermaincollective m where m.userid = u.id and m.collectiveid = col.id),
           col.ison
      from targets tg
      join ncc.collective col on col.networknodeid = tg.node
      join ncc.user u on u.id = col.linkablenetworkobjectid
      join ncc.linkablenetworkobject lo on lo.id = u.id
      join ncc.networkobject uo on uo.id = u.id
      join ncc.network un on un.id = uo.networkid
      join ncc.networknode nn on nn.id = col.networknodeid
      join ncc.networkobject nob on nob.id = nn.id
      join ncc.network nnet on nnet.id = nob.networkid
     order by tg.target, nnet.number, nn.innernetworkidentifier, un.number, u.innernetworkidentifier;
end $$;

-- usp_FillApcForNetworkNode @NetworkNodeIds -> per target node, the links between users (ncc.user_user_link,
-- both directions) of which one user is registered on the node: the collective type identifiers and network
-- numbers of the two users, the node's user on the left.
create or replace function ncc.usp_fillapcfornetworknode(networknodeids integer[])
returns table("NodeId" integer, "CollectiveTypeIdLeft" integer, "CollectiveTypeIdRight" integer,
              "NetworkNumberLeft" integer, "NetworkNumberRight" integer)
language plpgsql as $$
begin
    return query
    with pairs as (
        select uu.user1id as l, uu.user2id as r from ncc.user_user_link uu where uu.user1id <> uu.user2id
        union select uu.user2id, uu.user1id from ncc.user_user_link uu where uu.user1id <> uu.user2id)
    select distinct col.networknodeid, ll.collectivetypeidentifier, rl.collectivetypeidentifier, ln.number, rn.number
      from unnest(networknodeids) t(id)
      join ncc.collective col on col.networknodeid = t.id
      join pairs p on p.l = col.linkablenetworkobjectid
      join ncc.linkablenetworkobject ll on ll.id = p.l
      join ncc.networkobject lo on lo.id = p.l join ncc.network ln on ln.id = lo.networkid
      join ncc.linkablenetworkobject rl on rl.id = p.r
      join ncc.networkobject ro on ro.id = p.r join ncc.network rn on rn.id = ro.networkid
     order by 1, 4, 2, 5, 3;
end $$;

-- usp_FillApsForNetworkNode @NetworkNodeIds -> per target node, the aliases (ncc.useralias) of the users
-- registered on the node, with the user's inner identifier and network number.
create or replace function ncc.usp_fillapsfornetworknode(networknodeids integer[])
returns table("NodeId" integer, "Alias" varchar, "InnerNetworkIdentifier" integer, "NetworkNumber" integer)
language plpgsql as $$
begin
    return query
    select distinct col.networknodeid, a.name, u.innernetworkidentifier, n.number
      from unnest(networknodeids) t(id)
      join ncc.collective col on col.networknodeid = t.id
      join ncc.user u on u.id = col.linkablenetworkobjectid
      join ncc.useralias a on a.userid = u.id
      join ncc.networkobject o on o.id = u.id
      join ncc.network n on n.id = o.networkid
     order by 1, 4, 3, 2;
end $$;

-- usp_FillApuForNetworkNode @NetworkNodeIds -> per target node, the communication objects (users and divisions,
-- ncc.collective) registered on the node and on the nodes linked with it: Id = the object, NetworkNumber and
-- InnerNetworkIdentifier of the node it is registered on, the collective, its type identifier and name.
create or replace function ncc.usp_fillapufornetworknode(networknodeids integer[])
returns table("NodeId" integer, "Id" integer, "NetworkNumber" integer, "InnerNetworkIdentifier" integer,
              "CollectiveId" integer, "CollectiveTypeIdentifier" integer, "CollectiveName" varchar)
language plpgsql as $$
begin
    return query
    with targets as (
        select t.id as target, t.id as node from unnest(networknodeids) t(id)
        union select t.id, l.networknode2id from unnest(networknodeids) t(id) join ncc.networknode_networknode l on l.networknode1id = t.id
        union select t.id, l.networknode1id from unnest(networknodeids) t(id) join ncc.networknode_networknode l on l.networknode2id = t.id)
    select tg.target, lo.id, n.number, nn.innernetworkidentifier, col.id, lo.collectivetypeidentifier,
           coalesce(u.name, d.name)
      from targets tg
      join ncc.collective col on col.networknodeid = tg.node
      join ncc.linkablenetworkobject lo on lo.id = col.linkablenetworkobjectid
      left join ncc.user u on u.id = lo.id
      left join ncc.division d on d.id = lo.id
      join ncc.networknode nn on nn.id = col.networknodeid
      join ncc.networkobject o on o.id = nn.id
      join ncc.network n on n.id = o.networkid
     order by tg.target, n.number, nn.innernetworkidentifier, col.id;
end $$;

-- usp_FillDnsForNetworkNode @NetworkNodeIds -> two result sets (refcursors):
-- 1) per target node, its DNS servers (ncc.networknodednsserver, AppliedTaskCode 90 = ServerDNS) and WINS
--    servers (ncc.networknodewinsserver, 91 = ServerWINS): RecordId = the address id, the server node's network
--    number and inner identifier, its IP address, its DNS segment and the order number at the node;
-- 2) the zones (ncc.dnszone) of the DNS segments of those servers.
create or replace function ncc.usp_filldnsfornetworknode(networknodeids integer[])
returns setof refcursor
language plpgsql as $$
declare
    servers refcursor;
    zones refcursor;
begin
    open servers for
    select s.networknodeid as "NodeId", s.code as "AppliedTaskCode", a.id as "RecordId", n.number as "NetworkNumber",
           nn.innernetworkidentifier as "InnerNetworkIdentifier", coalesce(a.ipaddress, '')::varchar as "IPAddresses",
           a.dnssegmentid as "DnsSegmentId", s.ordernumber as "OrderNumber"
      from (select d.networknodeid, d.addressid, d.ordernumber, 90 as code from ncc.networknodednsserver d
             where d.networknodeid = any(networknodeids)
            union all
            select w.networknodeid, w.addressid, w.ordernumber, 91 from ncc.networknodewinsserver w
             where w.networknodeid = any(networknodeids)) s
      join ncc.dnswinsaddress a on a.id = s.addressid
      join ncc.networknode nn on nn.id = a.networknodeid
      join ncc.networkobject o on o.id = nn.id
      join ncc.network n on n.id = o.networkid
     order by s.networknodeid, s.code, s.ordernumber;
    return next servers;

    open zones for
    select z.dnssegmentid as "DnsSegmentId", z.name as "Name"
      from ncc.dnszone z
     where z.dnssegmentid in (select a.dnssegmentid from ncc.networknodednsserver d
                                join ncc.dnswinsaddress a on a.id = d.addressid
                               where d.networknodeid = any(networknodeids))
     order by z.dnssegmentid, z.name;
    return next zones;
end $$;

-- usp_FillNodeName -> the records of NODENAME.DOC: every network node; NodeType 'S' for a coordinator (server),
-- 'A' for a workstation or endpoint (abonent), as the DOS NODENAME table has them. CoordinatorNumber: the
-- coordinator's number inside the network (the node's own for a coordinator, whose NumberOnCoordinator is 0).
create or replace function ncc.usp_fillnodename()
returns table("Name" varchar, "NodeType" varchar, "NetworkNumber" integer, "CoordinatorNumber" integer,
              "NumberOnCoordinator" integer, "InnerNetworkIdentifier" integer)
language plpgsql as $$
begin
    return query
    select nn.name, (case when c.id is not null then 'S' else 'A' end)::varchar, n.number,
           coalesce(c.numberinsidenetwork, w.coordinatornumber, e.coordinatornumber, 0),
           coalesce(w.numberoncoordinator, e.numberoncoordinator, 0),
           nn.innernetworkidentifier
      from ncc.networknode nn
      join ncc.networkobject o on o.id = nn.id
      join ncc.network n on n.id = o.networkid
      left join ncc.coordinator c on c.id = nn.id
      left join ncc.workstation w on w.id = nn.id
      left join ncc.endpoint e on e.id = nn.id
     order by n.number, nn.innernetworkidentifier;
end $$;

-- usp_GetDataForApiTxt @NetworkNodeIds, @AppliedTasksForDictionary -> four result sets (refcursors):
-- 1) the target nodes' role registrations (ncc.networknode_appliedtask), one row per registration property
--    (or one with a null property): Code, AppliedTaskRegistrationPropertyNameId, Value, the role's ExpirationDate,
--    IsWinRegistartion (the code is in the applied-task group Win, 24);
-- 2) the targets' ViPNet Terminal settings (ncc.configsettings, type 1): NodeId, Settings;
-- 3) the roles of @AppliedTasksForDictionary: Code, Name, UsedCount (their registrations in the network);
-- 4) the targets' node types: ID, Nodetype (0 coordinator, 1 workstation, 2 endpoint).
create or replace function ncc.usp_getdataforapitxt(networknodeids integer[], appliedtasksfordictionary integer[] default '{}')
returns setof refcursor
language plpgsql as $$
declare
    registrations refcursor;
    settings refcursor;
    tasks refcursor;
    nodetypes refcursor;
begin
    open registrations for
    select r.networknodeid as "NodeId", t.code as "Code",
           p.appliedtaskregistrationpropertynameid as "AppliedTaskRegistrationPropertyNameId", p.value as "Value",
           t.expirationdate as "ExpirationDate",
           exists (select 1 from ncc.appliedtaskgroup_appliedtask g where g.appliedtaskgroupid = 24 and g.code = t.code)
               as "IsWinRegistartion"
      from ncc.networknode_appliedtask r
      join ncc.appliedtask t on t.id = r.appliedtaskid
      left join ncc.appliedtaskregistrationproperty p on p.appliedtaskregistrationid = r.id
     where r.networknodeid = any(networknodeids)
     order by r.networknodeid, t.code, p.appliedtaskregistrationpropertynameid;
    return next registrations;

    open settings for
    select cs.networknodeid as "NodeId", cs.settings as "Settings"
      from ncc.configsettings cs
     where cs.networknodeid = any(networknodeids) and cs.configsettingstypeid = 1
     order by cs.networknodeid, cs.id;
    return next settings;

    open tasks for
    select t.code as "Code", coalesce(t.name, t.code::varchar)::varchar as "Name",
           (select count(*)::integer from ncc.networknode_appliedtask r where r.appliedtaskid = t.id) as "UsedCount"
      from ncc.appliedtask t
     where t.code = any(appliedtasksfordictionary)
     order by array_position(appliedtasksfordictionary, t.code), t.id;
    return next tasks;

    open nodetypes for
    select nn.id as "ID", (case when c.id is not null then 0 when e.id is not null then 2 else 1 end) as "Nodetype"
      from ncc.networknode nn
      left join ncc.coordinator c on c.id = nn.id
      left join ncc.endpoint e on e.id = nn.id
     where nn.id = any(networknodeids)
     order by nn.id;
    return next nodetypes;
end $$;

-- usp_GetDrametecData @NodeList -> the target nodes' licensed roles (drametec.xml): per registration, the
-- role's code, licence attributes (ncc.appliedtask) and Value = the role's installations in use (its
-- registrations in the network).
create or replace function ncc.usp_getdrametecdata(nodelist integer[])
returns table("NodeId" integer, "AppliedTaskCode" integer, "Value" integer, "MaxVersion" varchar,
              "ActivationDate" timestamp, "ExpirationDate" timestamp, "LicenseObjectId" varchar)
language plpgsql as $$
begin
    return query
    select r.networknodeid, t.code,
           (select count(*)::integer from ncc.networknode_appliedtask x where x.appliedtaskid = t.id),
           t.maxversion, t.activationdate, t.expirationdate, t.licenseobjectid
      from ncc.networknode_appliedtask r
      join ncc.appliedtask t on t.id = r.appliedtaskid
     where r.networknodeid = any(nodelist)
     order by r.networknodeid, t.code;
end $$;

-- [Dictionary].[usp_GetLinkedNetworkNodesForApn] @NodeList -> for each target node (NodeID1), the nodes linked
-- with it (NodeID2), either direction of the link.
create or replace function dictionary.usp_getlinkednetworknodesforapn(nodelist integer[])
returns table("NodeID1" integer, "NodeID2" integer)
language plpgsql as $$
begin
    return query
    select x.a, x.b from (
        select l.networknode1id as a, l.networknode2id as b from ncc.networknode_networknode l
         where l.networknode1id = any(nodelist)
        union
        select l.networknode2id, l.networknode1id from ncc.networknode_networknode l
         where l.networknode2id = any(nodelist)) x
     where x.a <> x.b
     order by 1, 2;
end $$;

-- [Dictionary].[usp_FillAuxiliaryTablesForApnDictionary] -> four result sets (refcursors):
-- 1) every role registration of every node, one row per registration property (or one with a null property):
--    the node, its coordinator's number inside the network (NumberInsideNetwork) and its number on it, the task
--    code, permission level, special symbol, the property value (AdditionalProperty) and name id (PropertyId),
--    and whether the node is of the own network;
-- 2) the role codes of the group ServerVPN (2); 3) the codes of the roles in use that are not in the group
-- StandAloneApps (3); 4) the codes of AllVPN (1) that are not in ServerVPN (2).
create or replace function dictionary.usp_fillauxiliarytablesforapndictionary()
returns setof refcursor
language plpgsql as $$
declare
    records refcursor;
    servervpn refcursor;
    notstandalone refcursor;
    vpnexceptserver refcursor;
begin
    open records for
    select nn.id as "NodeId", nn.name as "NodeName", n.number as "NetworkNumber", nn.innernetworkidentifier as "InnerNetworkId",
           coalesce(c.numberinsidenetwork, cw.numberinsidenetwork, ce.numberinsidenetwork, w.coordinatornumber, e.coordinatornumber, 0)
               as "NumberInsideNetwork",
           coalesce(w.numberoncoordinator, e.numberoncoordinator, 0) as "NumberOnCoordinator",
           t.code as "TaskCode", nullif(r.permissionlevel, '') as "PermissionLevel", nullif(r.specialsymbol, '') as "SpecialSymbol",
           p.value as "AdditionalProperty", p.appliedtaskregistrationpropertynameid as "PropertyId",
           n.isownnetwork as "IsOwnNetwork"
      from ncc.networknode_appliedtask r
      join ncc.appliedtask t on t.id = r.appliedtaskid
      join ncc.networknode nn on nn.id = r.networknodeid
      join ncc.networkobject o on o.id = nn.id
      join ncc.network n on n.id = o.networkid
      left join ncc.coordinator c on c.id = nn.id
      left join ncc.workstation w on w.id = nn.id
      left join ncc.coordinator cw on cw.id = w.coordinatorid
      left join ncc.endpoint e on e.id = nn.id
      left join ncc.coordinator ce on ce.id = e.coordinatorid
      left join ncc.appliedtaskregistrationproperty p on p.appliedtaskregistrationid = r.id and p.value is not null
     order by nn.id, t.code, p.appliedtaskregistrationpropertynameid;
    return next records;

    open servervpn for
    select g.code from ncc.appliedtaskgroup_appliedtask g where g.appliedtaskgroupid = 2 order by g.code;
    return next servervpn;

    open notstandalone for
    select distinct t.code from ncc.appliedtask t
     where t.code is not null
       and not exists (select 1 from ncc.appliedtaskgroup_appliedtask g where g.appliedtaskgroupid = 3 and g.code = t.code)
     order by t.code;
    return next notstandalone;

    open vpnexceptserver for
    select g.code from ncc.appliedtaskgroup_appliedtask g
     where g.appliedtaskgroupid = 1
       and not exists (select 1 from ncc.appliedtaskgroup_appliedtask s where s.appliedtaskgroupid = 2 and s.code = g.code)
     order by g.code;
    return next vpnexceptserver;
end $$;

-- usp_GetNodeDataForIpLir @NodeList -> nine result sets (refcursors), over the listed nodes plus the
-- coordinators their workstations and endpoints name (CoordinatorID, ServerIPAddressID), which IpLirBuilder
-- looks up while reading: 1) role flags (IsRegisteredInAllVPN: a role of the group AllVPN, 1;
-- IsRegisteredInVipNetTerminalRole: role 73); 2) the nodes' firewall settings; 3) coordinators; 4) workstations;
-- 5) endpoints; 6) own IP addresses; 7) tunnel IP ranges; 8) DNS names; 9) config (terminal) settings.
create or replace function ncc.usp_getnodedataforiplir(nodelist integer[])
returns setof refcursor
language plpgsql as $$
declare
    ids integer[];
    roles refcursor; firewall refcursor; coordinators refcursor; workstations refcursor; endpoints refcursor;
    addresses refcursor; ranges refcursor; dnsnames refcursor; configs refcursor;
begin
    select array_agg(distinct x.id) into ids from (
        select unnest(nodelist) as id
        union select w.coordinatorid from ncc.workstation w where w.id = any(nodelist)
        union select w.serveripaddressid from ncc.workstation w where w.id = any(nodelist)
        union select e.coordinatorid from ncc.endpoint e where e.id = any(nodelist)
        union select e.serveripaddressid from ncc.endpoint e where e.id = any(nodelist)) x
     where x.id is not null and exists (select 1 from ncc.networknode nn where nn.id = x.id);
    ids := coalesce(ids, '{}');

    open roles for
    select nn.id as "ID",
           exists (select 1 from ncc.networknode_appliedtask r join ncc.appliedtask t on t.id = r.appliedtaskid
                     join ncc.appliedtaskgroup_appliedtask g on g.code = t.code and g.appliedtaskgroupid = 1
                    where r.networknodeid = nn.id) as "IsRegisteredInAllVPN",
           exists (select 1 from ncc.networknode_appliedtask r join ncc.appliedtask t on t.id = r.appliedtaskid
                    where r.networknodeid = nn.id and t.code = 73) as "IsRegisteredInVipNetTerminalRole"
      from ncc.networknode nn where nn.id = any(ids) order by nn.id;
    return next roles;

    open firewall for
    select nf.networknodeid as "ID", f.settings as "Settings"
      from ncc.networknode_firewallsettings nf join ncc.firewallsettings f on f.id = nf.firewallsettingsid
     where nf.networknodeid = any(ids)
     order by nf.networknodeid, f.id;
    return next firewall;

    open coordinators for
    select c.id as "ID", cf.settings as "CoordinatorFirewallSettings", wf.settings as "WorkstationFirewallSettings",
           true as "IsCoordinator", n.number as "NetworkNumber", nn.innernetworkidentifier as "InnerNetworkIdentifier",
           nn.usedns as "UseDns", coalesce(c.numberinsidenetwork, 0) as "NumberInsideNetwork"
      from ncc.coordinator c
      join ncc.networknode nn on nn.id = c.id
      join ncc.networkobject o on o.id = c.id
      join ncc.network n on n.id = o.networkid
      left join ncc.firewallsettings cf on cf.id = c.firewallsettingsid
      left join ncc.firewallsettings wf on wf.id = c.workstationfirewallsettingsid
     where c.id = any(ids) order by c.id;
    return next coordinators;

    open workstations for
    select w.id as "ID", false as "IsCoordinator", w.serveripaddressid as "ServerIPAddressID", nn.usedns as "UseDns",
           w.coordinatorid as "CoordinatorID", w.coordinatornumber as "CoordinatorNumber", n.number as "NetworkNumber",
           w.numberoncoordinator as "NumberOnCoordinator"
      from ncc.workstation w
      join ncc.networknode nn on nn.id = w.id
      join ncc.networkobject o on o.id = w.id
      join ncc.network n on n.id = o.networkid
     where w.id = any(ids) order by w.id;
    return next workstations;

    open endpoints for
    select e.id as "ID", false as "IsCoordinator", e.serveripaddressid as "ServerIPAddressID", nn.usedns as "UseDns",
           e.coordinatorid as "CoordinatorID", e.coordinatornumber as "CoordinatorNumber", n.number as "NetworkNumber",
           e.numberoncoordinator as "NumberOnCoordinator", f.settings as "CoordinatorFirewallSettings",
           nn.innernetworkidentifier as "InnerNetworkIdentifier"
      from ncc.endpoint e
      join ncc.networknode nn on nn.id = e.id
      join ncc.networkobject o on o.id = e.id
      join ncc.network n on n.id = o.networkid
      left join ncc.firewallsettings f on f.id = e.firewallsettingsid
     where e.id = any(ids) order by e.id;
    return next endpoints;

    open addresses for
    select a.networknodeid as "NetworkNodeId", a.value as "Value" from ncc.ownipaddress a
     where a.networknodeid = any(ids) order by a.networknodeid, a.id;
    return next addresses;

    open ranges for
    select r.networknodeid as "NetworkNodeId", r.ipleft as "IPLeft", r.ipright as "IPRight" from ncc.tunneliprange r
     where r.networknodeid = any(ids) order by r.networknodeid, r.id;
    return next ranges;

    open dnsnames for
    select d.networknodeid as "NetworkNodeId", d.value as "Value" from ncc.dnsname d
     where d.networknodeid = any(ids) order by d.networknodeid, d.id;
    return next dnsnames;

    open configs for
    select cs.networknodeid as "NetworkNodeID", cs.settings as "Settings", cs.configsettingstypeid as "ConfigSettingsTypeID"
      from ncc.configsettings cs where cs.networknodeid = any(ids) order by cs.networknodeid, cs.id;
    return next configs;
end $$;

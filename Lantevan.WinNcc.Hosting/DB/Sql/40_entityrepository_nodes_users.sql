-- Stored procedures of EntityRepository.NetworkNodes.cs, .NodesWithTasksNetworks.cs, .NotLinkedOwnSimpleDtos.cs,
-- .TemplatesUserLinks.cs, .UsersWorkstationsChecks.cs and .ChecksSavesQueryHelpers.cs (and
-- usp_GetWorkstationsInAppliedTaskList of EntityRepository.VersionsAndHelpers.cs, the sibling of the
-- coordinator/endpoint lists of .ChecksSavesQueryHelpers.cs), as PL/pgSQL functions for
-- PostgreSQL (SQL Server's replacement here). Names and parameter names are the callers'; result columns are quoted
-- in the case the callers read them. Bodies are worked out from the callers, their comments and the domain.
-- Conventions used below:
--   * "linked" nodes: a row of ncc.networknode_networknode in either direction; "linked" users: ncc.user_user_link.
--   * a user "registered" on a node: a row of ncc.collective (networknodeid, linkablenetworkobjectid = the user).
--   * the own network: ncc.network.isownnetwork.
--   * the paging procedures get one-based page numbers (the UI's data loaders send pageNumber + 1).

-- ==================== helpers ====================

-- Ids of the nodes linked with a node (either direction of ncc.networknode_networknode).
create or replace function ncc.fn_linkednodes(nodeid integer)
returns table (id integer) language plpgsql stable as $$
begin
    return query
    select l.networknode2id from ncc.networknode_networknode l where l.networknode1id = nodeid
    union
    select l.networknode1id from ncc.networknode_networknode l where l.networknode2id = nodeid;
end $$;

-- Are two nodes linked?
create or replace function ncc.fn_nodeslinked(node1 integer, node2 integer)
returns boolean language plpgsql stable as $$
begin
    return exists (select 1 from ncc.networknode_networknode l
                   where (l.networknode1id = node1 and l.networknode2id = node2)
                      or (l.networknode1id = node2 and l.networknode2id = node1));
end $$;

-- Codes of a ';'-separated list ("3;7;12"); an empty or null string gives no codes.
create or replace function ncc.fn_splitints(list text)
returns table (id integer) language plpgsql immutable as $$
begin
    return query
    select distinct s::integer from unnest(string_to_array(coalesce(list, ''), ';')) s where btrim(s) <> '';
end $$;

-- ==================== EntityRepository.NetworkNodes.cs ====================

-- Nodes of the trusted network linked with the given node (Network.RemoveTrustedNetworkNodeLinks).
create or replace function ncc.usp_getnetworknodelinkswithnetworknodesintrustednetwork(
    nodeid integer, trustednetworkid integer)
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select ln.id
    from ncc.fn_linkednodes(nodeid) ln
    join ncc.networkobject nobj on nobj.id = ln.id
    where nobj.networkid = trustednetworkid and ln.id <> nodeid;
end $$;

-- Pairs (node of the list, node linked with it) for the IpLir address records; self-links left out.
create or replace function ncc.usp_getnodesforipliraddrcreation(nodelist integer[])
returns table ("FirstNetworkNodeId" integer, "SecondNetworkNodeId" integer) language plpgsql stable as $$
begin
    return query
    select l.networknode1id, l.networknode2id
    from ncc.networknode_networknode l
    where l.networknode1id = any(nodelist) and l.networknode1id <> l.networknode2id
    union
    select l.networknode2id, l.networknode1id
    from ncc.networknode_networknode l
    where l.networknode2id = any(nodelist) and l.networknode1id <> l.networknode2id;
end $$;

-- A collective (user or division linkobjectid registered on node nodeid) is created: the nodes of the own
-- network whose key information changes are those where the users linked with that user (or with that
-- division) are registered; the node itself is left out (the caller marks it itself).
create or replace function ncc.usp_getnetworknodeidsforkeyinfostateupdatewhencollectiveiscreated(
    nodeid integer default null, linkobjectid integer default null)
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    with linked as (
        select uul.user2id as objid from ncc.user_user_link uul where uul.user1id = linkobjectid
        union select uul.user1id from ncc.user_user_link uul where uul.user2id = linkobjectid
        union select udl.divisionid from ncc.user_division_link udl where udl.userid = linkobjectid
        union select udl.userid from ncc.user_division_link udl where udl.divisionid = linkobjectid
    )
    select distinct c.networknodeid
    from linked
    join ncc.collective c on c.linkablenetworkobjectid = linked.objid
    join ncc.networkobject nobj on nobj.id = c.networknodeid
    join ncc.network n on n.id = nobj.networkid
    where n.isownnetwork and c.networknodeid is distinct from nodeid;
end $$;

-- Nodes of the own network that the Policy Manager may manage: every node of the own network that holds
-- no task of the group NotManaged (AppliedTaskGroup 7).
create or replace function ncc.usp_getpolicymanagermanagednetworknodeslist()
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select nn.id
    from ncc.networknode nn
    join ncc.networkobject nobj on nobj.id = nn.id
    join ncc.network n on n.id = nobj.networkid
    where n.isownnetwork
      and not exists (select 1 from ncc.networknode_appliedtask r
                      join ncc.appliedtask t on t.id = r.appliedtaskid
                      where r.networknodeid = nn.id
                        and t.code in (select * from ncc.usp_getappliedtaskcodesbygroupid(7)))
    order by nn.id;
end $$;

-- Nodes of the own network linked with the node, in the given dictionary status (-1: any status).
create or replace function ncc.usp_getnetworknodesidsfromownnetworklinkedwithnetworknode(
    networknodeid integer, dictionarystatusid integer default -1)
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select nn.id
    from ncc.fn_linkednodes(networknodeid) ln
    join ncc.networknode nn on nn.id = ln.id
    join ncc.networkobject nobj on nobj.id = nn.id
    join ncc.network n on n.id = nobj.networkid
    where n.isownnetwork and (dictionarystatusid = -1 or nn.dictionarystatus = dictionarystatusid);
end $$;

-- The node and the nodes of the own network linked with it whose key set status is not the given one
-- (NetworkNode.ResetKeyInfoStatusOfNetworkNodeAndLinkedNetworkNodesOfOwnNetwork).
create or replace function ncc.usp_getnetworknodesidsfromownnetworklinkedwithnetworknodeexceptkeystatus(
    networknodeid integer, keystatusid integer)
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select nn.id
    from (select ln.id from ncc.fn_linkednodes(networknodeid) ln union select networknodeid) ids
    join ncc.networknode nn on nn.id = ids.id
    join ncc.networkobject nobj on nobj.id = nn.id
    join ncc.network n on n.id = nobj.networkid
    where n.isownnetwork and nn.keysetstatus <> keystatusid;
end $$;

-- One page of the links of a node with the nodes of the given networks (all networks when the list is
-- empty) whose name contains the filter (any name when the filter is empty). Pages are one-based,
-- rows ordered by the linked node's name.
create or replace function ncc.usp_getnetworknodeslinksbyfilter(
    networklist integer[], networknodeid integer, namefilter text, pagenumber integer, pagesize integer)
returns table ("Id" integer, "NetworkNodeId" integer, "LinkedNetworkNodeId" integer, "LinkedNetworkNodeName" varchar,
               "LinkedNetworkNodeDescription" varchar, "LinkedInnerNetworkIdentifier" integer, "LinkedNetworkId" integer,
               "LinkedNodeType" integer, "LinkStatus" integer, "TechnicalLinkReasons" integer,
               "UpdateDateTime" timestamp, "ChangeStamp" bytea)
language plpgsql stable as $$
begin
    return query
    with links as (
        select l.*, case when l.networknode1id = usp_getnetworknodeslinksbyfilter.networknodeid
                         then l.networknode2id else l.networknode1id end as linkedid
        from ncc.networknode_networknode l
        where (l.networknode1id = usp_getnetworknodeslinksbyfilter.networknodeid
               or l.networknode2id = usp_getnetworknodeslinksbyfilter.networknodeid)
          and l.networknode1id <> l.networknode2id
    ), rows as (
        select row_number() over (order by nn.name, links.id) as rownum,
               links.id, links.linkedid, nn.name, nobj.description, nn.innernetworkidentifier, nobj.networkid,
               case when c.id is not null then 1 when e.id is not null then 4 else 2 end as nodetype,
               links.linkstatusid, links.linkflags, links.updatedatetime, links.changestamp
        from links
        join ncc.networknode nn on nn.id = links.linkedid
        join ncc.networkobject nobj on nobj.id = nn.id
        left join ncc.coordinator c on c.id = nn.id
        left join ncc.endpoint e on e.id = nn.id
        where (coalesce(cardinality(networklist), 0) = 0 or nobj.networkid = any(networklist))
          and (coalesce(namefilter, '') = '' or strpos(lower(nn.name), lower(namefilter)) > 0)
    )
    select r.id, usp_getnetworknodeslinksbyfilter.networknodeid, r.linkedid, r.name, r.description,
           r.innernetworkidentifier, r.networkid, r.nodetype, r.linkstatusid, r.linkflags, r.updatedatetime,
           r.changestamp
    from rows r
    where r.rownum between (pagenumber - 1) * pagesize + 1 and pagenumber * pagesize
    order by r.rownum;
end $$;

-- The nodes of the list on which none of the given users is registered.
create or replace function ncc.usp_getnetworknodeswhithoutcurrentusers(usersid integer[], networknodesid integer[])
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select distinct ids.id
    from unnest(networknodesid) ids(id)
    where not exists (select 1 from ncc.collective c
                      where c.networknodeid = ids.id and c.linkablenetworkobjectid = any(usersid));
end $$;

-- ==================== EntityRepository.NodesWithTasksNetworks.cs ====================

-- Nodes exported to the trusted network on which the user is registered and no other user registered on
-- the node is exported to that network (Network.RemoveExportedUser removes them from the export).
create or replace function ncc.usp_getnetworknodeswithoneuserinexport(userid integer, trustednetworkid integer)
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select distinct c.networknodeid
    from ncc.collective c
    join ncc.exportedobject eo on eo.networkobjectid = c.networknodeid and eo.networkid = trustednetworkid
    where c.linkablenetworkobjectid = userid
      and not exists (select 1 from ncc.collective c2
                      join ncc.user u2 on u2.id = c2.linkablenetworkobjectid
                      join ncc.exportedobject eo2 on eo2.networkobjectid = u2.id and eo2.networkid = trustednetworkid
                      where c2.networknodeid = c.networknodeid and u2.id <> userid);
end $$;

-- Nodes of the own network with at least one registered user.
create or replace function ncc.usp_getnetworknodeswithregisteredusers()
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select distinct c.networknodeid
    from ncc.collective c
    join ncc.user u on u.id = c.linkablenetworkobjectid
    join ncc.networkobject nobj on nobj.id = c.networknodeid
    join ncc.network n on n.id = nobj.networkid
    where n.isownnetwork;
end $$;

-- Counts of the network's objects by type (NetworkStatisticsDto, read through AliasToBean; TunnelsCount and
-- UsersOnNodesCount are filled by the builder).
create or replace function ncc.usp_getnetworkobjectscount(networkid integer)
returns table ("CoordinatorsCount" integer, "WorkstationsCount" integer, "EndpointCount" integer,
               "UsersCount" integer, "DivisionsCount" integer, "NetworkGroupsCount" integer)
language plpgsql stable as $$
#variable_conflict use_column
begin
    return query
    select
        (select count(*) from ncc.coordinator x join ncc.networkobject o on o.id = x.id where o.networkid = $1)::integer,
        (select count(*) from ncc.workstation x join ncc.networkobject o on o.id = x.id where o.networkid = $1)::integer,
        (select count(*) from ncc.endpoint x join ncc.networkobject o on o.id = x.id where o.networkid = $1)::integer,
        (select count(*) from ncc.user x join ncc.networkobject o on o.id = x.id where o.networkid = $1)::integer,
        (select count(*) from ncc.division x join ncc.networkobject o on o.id = x.id where o.networkid = $1)::integer,
        (select count(*) from ncc.networkgroup x join ncc.networkobject o on o.id = x.id where o.networkid = $1)::integer;
end $$;

-- The networks to which the changed object is exported (their export status changes with it).
create or replace function ncc.usp_getnetworksforchangestatusforcurrentobject(objectschangedid integer)
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select distinct eo.networkid from ncc.exportedobject eo where eo.networkobjectid = objectschangedid;
end $$;

-- The links of the node with nodes of the given network, read by position: ID, LinkFlags, LinkStatusID,
-- NetworkNode1ID, NetworkNode2ID, UpdateDateTime, ChangeStamp.
create or replace function ncc.usp_getnetwroknodeslinkswithtrustednetwork(networkid integer, networknodeid integer)
returns table ("ID" integer, "LinkFlags" integer, "LinkStatusID" integer, "NetworkNode1ID" integer,
               "NetworkNode2ID" integer, "UpdateDateTime" timestamp, "ChangeStamp" bytea)
language plpgsql stable as $$
begin
    return query
    select l.id, l.linkflags, l.linkstatusid, l.networknode1id, l.networknode2id, l.updatedatetime, l.changestamp
    from ncc.networknode_networknode l
    join ncc.networkobject other on other.id = case when l.networknode1id = $2 then l.networknode2id
                                                   else l.networknode1id end
    where (l.networknode1id = $2 or l.networknode2id = $2) and other.networkid = $1
    order by l.id;
end $$;

-- ==================== EntityRepository.NotLinkedOwnSimpleDtos.cs ====================

-- Links between the nodes of two network groups made for the groups' link (reason NetworkGroup, 256),
-- removed with it. (The caller passes the second group's id as targetNetworkNodeId.)
create or replace function ncc.usp_getnodelinksbeetweennetworggroupsforremoval(
    sourcenetworkgroupid integer, targetnetworknodeid integer)
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select distinct l.id
    from ncc.networknode_networknode l
    join ncc.networkgroup_networknode g1 on g1.networknodeid in (l.networknode1id, l.networknode2id)
    join ncc.networkgroup_networknode g2 on g2.networknodeid in (l.networknode1id, l.networknode2id)
    where g1.networkgroupid = sourcenetworkgroupid and g2.networkgroupid = targetnetworknodeid
      and g1.networknodeid <> g2.networknodeid
      and (l.linkflags & 256) <> 0
    order by l.id;
end $$;

-- The nodes of the list that firewall settings use (FirewallSettings.UsedNodes).
create or replace function ncc.usp_getnodesinfirewallsettings(nodelist integer[])
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select distinct nf.networknodeid
    from ncc.networknode_firewallsettings nf
    where nf.networknodeid = any(nodelist);
end $$;

-- Coordinators that should be linked: own coordinator linked with a workstation of a trusted network, and
-- not linked with the own gate coordinator of that network (conflict 27).
create or replace function ncc.usp_checkconflictsforlinkbetweenowncoordinatorandtrustedworkstation()
returns table ("Coordinator1ID" integer, "Coordinator2ID" integer) language plpgsql stable as $$
begin
    return query
    select distinct least(c.id, g.owngatecoordinatorid), greatest(c.id, g.owngatecoordinatorid)
    from ncc.coordinator c
    join ncc.networkobject co on co.id = c.id
    join ncc.network cn on cn.id = co.networkid and cn.isownnetwork
    join ncc.fn_linkednodes(c.id) ln on true
    join ncc.workstation w on w.id = ln.id
    join ncc.networkobject wo on wo.id = w.id
    join ncc.network wn on wn.id = wo.networkid and not wn.isownnetwork
    join ncc.gateway g on g.networkid = wn.id
    where g.owngatecoordinatorid is not null and g.owngatecoordinatorid <> c.id
      and not ncc.fn_nodeslinked(c.id, g.owngatecoordinatorid);
end $$;

-- Own workstation linked with a node of a trusted network whose coordinator is not linked with the own gate
-- coordinator of that network (conflict 26).
create or replace function ncc.usp_checkconflictsforlinkbetweenownworkstationandtrustednode()
returns table ("Coordinator1ID" integer, "Coordinator2ID" integer) language plpgsql stable as $$
begin
    return query
    select distinct least(w.coordinatorid, g.owngatecoordinatorid), greatest(w.coordinatorid, g.owngatecoordinatorid)
    from ncc.workstation w
    join ncc.networkobject wo on wo.id = w.id
    join ncc.network wn on wn.id = wo.networkid and wn.isownnetwork
    join ncc.fn_linkednodes(w.id) ln on true
    join ncc.networkobject tobj on tobj.id = ln.id
    join ncc.network tn on tn.id = tobj.networkid and not tn.isownnetwork
    join ncc.gateway g on g.networkid = tn.id
    where w.coordinatorid is not null and g.owngatecoordinatorid is not null
      and g.owngatecoordinatorid <> w.coordinatorid
      and not ncc.fn_nodeslinked(w.coordinatorid, g.owngatecoordinatorid);
end $$;

-- A workstation linked with a coordinator other than its own, its own coordinator not linked with that one
-- (conflict 25).
create or replace function ncc.usp_checkconflictfornotlinkedcoordinatorswhenworkstationlinkscoordinator()
returns table ("Coordinator1ID" integer, "Coordinator2ID" integer) language plpgsql stable as $$
begin
    return query
    select distinct least(w.coordinatorid, c.id), greatest(w.coordinatorid, c.id)
    from ncc.workstation w
    join ncc.fn_linkednodes(w.id) ln on true
    join ncc.coordinator c on c.id = ln.id
    where w.coordinatorid is not null and c.id <> w.coordinatorid
      and not ncc.fn_nodeslinked(w.coordinatorid, c.id);
end $$;

-- Two linked workstations on different coordinators that are not linked with each other (conflict 24).
create or replace function ncc.usp_checkconflictfornotlinkedcoordinatorswithlinkedworkstations()
returns table ("Coordinator1ID" integer, "Coordinator2ID" integer) language plpgsql stable as $$
begin
    return query
    select distinct least(w1.coordinatorid, w2.coordinatorid), greatest(w1.coordinatorid, w2.coordinatorid)
    from ncc.networknode_networknode l
    join ncc.workstation w1 on w1.id = l.networknode1id
    join ncc.workstation w2 on w2.id = l.networknode2id
    where w1.coordinatorid is not null and w2.coordinatorid is not null and w1.coordinatorid <> w2.coordinatorid
      and not ncc.fn_nodeslinked(w1.coordinatorid, w2.coordinatorid);
end $$;

-- One page of the users of the given networks (all when the list is empty) not linked with the user, the user
-- itself left out, whose name contains the filter. Pages are one-based; rows ordered by name.
create or replace function ncc.usp_getnotlinkedusersbyfilter(
    networklist integer[], userid integer, namefilter text, pagenumber integer, pagesize integer)
returns table ("ID" integer, "Name" varchar, "Description" varchar, "NetworkID" integer,
               "CollectiveTypeIdentifier" integer, "InnerNetworkIdentifier" integer)
language plpgsql stable as $$
begin
    return query
    select r.id, r.name, r.description, r.networkid, r.collectivetypeidentifier, r.innernetworkidentifier
    from (
        select row_number() over (order by u.name, u.id) as rownum,
               u.id, u.name, nobj.description, nobj.networkid, lo.collectivetypeidentifier, u.innernetworkidentifier
        from ncc.user u
        join ncc.linkablenetworkobject lo on lo.id = u.id
        join ncc.networkobject nobj on nobj.id = u.id
        where u.id <> usp_getnotlinkedusersbyfilter.userid
          and (coalesce(cardinality(networklist), 0) = 0 or nobj.networkid = any(networklist))
          and (coalesce(namefilter, '') = '' or strpos(lower(u.name), lower(namefilter)) > 0)
          and not exists (select 1 from ncc.user_user_link uul
                          where (uul.user1id = usp_getnotlinkedusersbyfilter.userid and uul.user2id = u.id)
                             or (uul.user2id = usp_getnotlinkedusersbyfilter.userid and uul.user1id = u.id))
    ) r
    where r.rownum between (pagenumber - 1) * pagesize + 1 and pagenumber * pagesize
    order by r.rownum;
end $$;

-- How many nodes still have the coordinator with this number as their previous coordinator
-- (ReceiptProcessor resends the coordinator's dictionaries when this is 1).
create or replace function ncc.usp_getnumberofpreviouscoordinatorsbyinnernetworidentifier(innernetworkidentifier integer)
returns integer language plpgsql stable as $$
begin
    return (select count(*) from ncc.previouscoordinator pc
            where pc.previouscoordinatornumber = innernetworkidentifier)::integer;
end $$;

-- The nodes now on the coordinator that have a previous-coordinator record (the caller loads the records).
create or replace function ncc.usp_getpreviouslistfornewcoordinator(coordinatorid integer)
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select pc.networknodeid
    from ncc.previouscoordinator pc
    left join ncc.workstation w on w.id = pc.networknodeid
    left join ncc.endpoint e on e.id = pc.networknodeid
    where coalesce(w.coordinatorid, e.coordinatorid) = usp_getpreviouslistfornewcoordinator.coordinatorid
    order by pc.networknodeid;
end $$;

-- Node DTOs by id list (ids not of that kind are left out).
create or replace function ncc.usp_getcoordinatordtobyidlist(nodelist integer[])
returns table ("Id" integer, "Name" varchar, "Description" varchar, "NetworkId" integer,
               "CollectiveTypeIdentifier" integer, "InnerNetworkIdentifier" integer, "IsOn" boolean,
               "LastStateChange" timestamp, "SummaryKeyInfoState" integer, "DnsResolving" integer,
               "UseDnsNames" boolean, "SMTPAddress" varchar, "UseSMTPAddress" boolean, "MftpAddress" varchar,
               "UseMftpAddress" boolean, "SoftwareUpdateVersion" varchar, "SoftwareUpdateStatus" integer,
               "SoftwareUpdateType" integer, "SoftwareStatusDateUpdated" timestamp, "ChangeStamp" bytea,
               "NumberInsideNetwork" integer, "IsGateway" boolean, "TunnelsCount" integer)
language plpgsql stable as $$
begin
    return query
    select nn.id, nn.name, nobj.description, nobj.networkid, lo.collectivetypeidentifier, nn.innernetworkidentifier,
           nn.ison, nn.laststatechange, nn.summarykeyinfostateid, nn.dnsresolvingid, nn.usedns, nn.smtpaddress,
           nn.usesmtp, nn.mftpaddress, nn.usemftp, nn.softwareupdateversion, nn.softwareupdatestatusid,
           nn.softwareupdatetypeid, nn.softwarestatusdateupdated, nobj.changestamp,
           c.numberinsidenetwork, coalesce(c.isgateway, false), coalesce(c.tunnelscount, 0)
    from ncc.coordinator c
    join ncc.networknode nn on nn.id = c.id
    join ncc.linkablenetworkobject lo on lo.id = c.id
    join ncc.networkobject nobj on nobj.id = c.id
    where c.id = any(nodelist)
    order by nn.id;
end $$;

create or replace function ncc.usp_getendpointdtobyidlist(nodelist integer[])
returns table ("Id" integer, "Name" varchar, "Description" varchar, "NetworkId" integer,
               "CollectiveTypeIdentifier" integer, "InnerNetworkIdentifier" integer, "IsOn" boolean,
               "LastStateChange" timestamp, "SummaryKeyInfoState" integer, "DnsResolving" integer,
               "UseDnsNames" boolean, "SMTPAddress" varchar, "UseSMTPAddress" boolean, "MftpAddress" varchar,
               "UseMftpAddress" boolean, "SoftwareUpdateVersion" varchar, "SoftwareUpdateStatus" integer,
               "SoftwareUpdateType" integer, "SoftwareStatusDateUpdated" timestamp, "ChangeStamp" bytea,
               "CoordinatorId" integer, "CoordinatorNumber" integer, "NumberOnCoordinator" integer,
               "IPAddressServerId" integer, "IPAddressServerName" varchar, "TunnelsCount" integer)
language plpgsql stable as $$
begin
    return query
    select nn.id, nn.name, nobj.description, nobj.networkid, lo.collectivetypeidentifier, nn.innernetworkidentifier,
           nn.ison, nn.laststatechange, nn.summarykeyinfostateid, nn.dnsresolvingid, nn.usedns, nn.smtpaddress,
           nn.usesmtp, nn.mftpaddress, nn.usemftp, nn.softwareupdateversion, nn.softwareupdatestatusid,
           nn.softwareupdatetypeid, nn.softwarestatusdateupdated, nobj.changestamp,
           e.coordinatorid, e.coordinatornumber, e.numberoncoordinator, e.serveripaddressid, srv.name,
           coalesce(e.tunnelscount, 0)
    from ncc.endpoint e
    join ncc.networknode nn on nn.id = e.id
    join ncc.linkablenetworkobject lo on lo.id = e.id
    join ncc.networkobject nobj on nobj.id = e.id
    left join ncc.networknode srv on srv.id = e.serveripaddressid
    where e.id = any(nodelist)
    order by nn.id;
end $$;

create or replace function ncc.usp_getworkstationdtobyidlist(nodelist integer[])
returns table ("Id" integer, "Name" varchar, "Description" varchar, "NetworkId" integer,
               "CollectiveTypeIdentifier" integer, "InnerNetworkIdentifier" integer, "IsOn" boolean,
               "LastStateChange" timestamp, "SummaryKeyInfoState" integer, "DnsResolving" integer,
               "UseDnsNames" boolean, "SMTPAddress" varchar, "UseSMTPAddress" boolean, "MftpAddress" varchar,
               "UseMftpAddress" boolean, "SoftwareUpdateVersion" varchar, "SoftwareUpdateStatus" integer,
               "SoftwareUpdateType" integer, "SoftwareStatusDateUpdated" timestamp, "ChangeStamp" bytea,
               "CoordinatorId" integer, "CoordinatorNumber" integer, "NumberOnCoordinator" integer,
               "IPAddressServerId" integer, "IPAddressServerName" varchar)
language plpgsql stable as $$
begin
    return query
    select nn.id, nn.name, nobj.description, nobj.networkid, lo.collectivetypeidentifier, nn.innernetworkidentifier,
           nn.ison, nn.laststatechange, nn.summarykeyinfostateid, nn.dnsresolvingid, nn.usedns, nn.smtpaddress,
           nn.usesmtp, nn.mftpaddress, nn.usemftp, nn.softwareupdateversion, nn.softwareupdatestatusid,
           nn.softwareupdatetypeid, nn.softwarestatusdateupdated, nobj.changestamp,
           w.coordinatorid, w.coordinatornumber, w.numberoncoordinator, w.serveripaddressid, srv.name
    from ncc.workstation w
    join ncc.networknode nn on nn.id = w.id
    join ncc.linkablenetworkobject lo on lo.id = w.id
    join ncc.networkobject nobj on nobj.id = w.id
    left join ncc.networknode srv on srv.id = w.serveripaddressid
    where w.id = any(nodelist)
    order by nn.id;
end $$;

create or replace function ncc.usp_getuserdtobyidlist(userlist integer[])
returns table ("Id" integer, "Name" varchar, "Description" varchar, "NetworkId" integer,
               "CollectiveTypeIdentifier" integer, "InnerNetworkIdentifier" integer, "ChangeStamp" bytea)
language plpgsql stable as $$
begin
    return query
    select u.id, u.name, nobj.description, nobj.networkid, lo.collectivetypeidentifier, u.innernetworkidentifier,
           nobj.changestamp
    from ncc.user u
    join ncc.linkablenetworkobject lo on lo.id = u.id
    join ncc.networkobject nobj on nobj.id = u.id
    where u.id = any(userlist)
    order by u.id;
end $$;

-- ==================== EntityRepository.TemplatesUserLinks.cs ====================

-- Users linked with the template user (either direction) that the user is to be linked with as well: not the
-- user itself, not yet linked with the user, and the template link neither NotSet (5) nor DisabledInOwnNetwork
-- (2), as for the template's divisions. Read by position: UserId, LinkStatusId, NetworkId, OwnUserNetworkId.
create or replace function ncc.usp_gettemplateduserstolink(userid integer, usertemplateid integer)
returns table ("UserId" integer, "LinkStatusId" integer, "NetworkId" integer, "OwnUserNetworkId" integer)
language plpgsql stable as $$
begin
    return query
    select t.otherid, t.linkstatusid, o.networkid, own.networkid
    from (
        select uul.user2id as otherid, uul.linkstatusid from ncc.user_user_link uul where uul.user1id = usertemplateid
        union
        select uul.user1id, uul.linkstatusid from ncc.user_user_link uul where uul.user2id = usertemplateid
    ) t
    join ncc.networkobject o on o.id = t.otherid
    join ncc.networkobject own on own.id = usp_gettemplateduserstolink.userid
    where t.otherid <> usp_gettemplateduserstolink.userid
      and t.otherid <> usertemplateid
      and coalesce(t.linkstatusid, 0) not in (2, 5)
      and not exists (select 1 from ncc.user_user_link x
                      where (x.user1id = usp_gettemplateduserstolink.userid and x.user2id = t.otherid)
                         or (x.user2id = usp_gettemplateduserstolink.userid and x.user1id = t.otherid))
    order by t.otherid;
end $$;

-- Users registered on the nodes of a ';'-separated id list ("3;7;12"), each once.
create or replace function ncc.usp_getusersregistredonnetworknodes(networknodesid text)
returns table ("Id" integer, "Name" varchar, "Description" varchar, "NetworkId" integer,
               "CollectiveTypeIdentifier" integer, "InnerNetworkIdentifier" integer, "ChangeStamp" bytea)
language plpgsql stable as $$
begin
    return query
    select u.id, u.name, nobj.description, nobj.networkid, lo.collectivetypeidentifier, u.innernetworkidentifier,
           nobj.changestamp
    from ncc.user u
    join ncc.linkablenetworkobject lo on lo.id = u.id
    join ncc.networkobject nobj on nobj.id = u.id
    where exists (select 1 from ncc.collective c
                  where c.linkablenetworkobjectid = u.id
                    and c.networknodeid in (select s.id from ncc.fn_splitints(networknodesid) s))
    order by u.id;
end $$;

-- One page of the user's links with users of the given networks (all when empty) whose name contains the
-- filter. Pages are one-based; rows ordered by the other user's name.
create or replace function ncc.usp_getuserlinksbyfilter(
    networklist integer[], userid integer, namefilter text, pagenumber integer, pagesize integer)
returns table ("Id" integer, "FirstLinkedUser" integer, "SecondLinkedUser" integer, "LinkStatus" integer,
               "UpdateDateTime" timestamp, "ChangeStamp" bytea)
language plpgsql stable as $$
begin
    return query
    select r.id, r.user1id, r.user2id, r.linkstatusid, r.updatedatetime, r.changestamp
    from (
        select row_number() over (order by u.name, uul.id) as rownum, uul.*
        from ncc.user_user_link uul
        join ncc.user u on u.id = case when uul.user1id = usp_getuserlinksbyfilter.userid then uul.user2id
                                       else uul.user1id end
        join ncc.networkobject nobj on nobj.id = u.id
        where (uul.user1id = usp_getuserlinksbyfilter.userid or uul.user2id = usp_getuserlinksbyfilter.userid)
          and uul.user1id <> uul.user2id
          and (coalesce(cardinality(networklist), 0) = 0 or nobj.networkid = any(networklist))
          and (coalesce(namefilter, '') = '' or strpos(lower(u.name), lower(namefilter)) > 0)
    ) r
    where r.rownum between (pagenumber - 1) * pagesize + 1 and pagenumber * pagesize
    order by r.rownum;
end $$;

-- Users of the first network linked with divisions of the second network.
create or replace function ncc.usp_getuserslinkedwithdivisionsinothernetwork(firstnetworkid integer, secondnetworkid integer)
returns table ("Id" integer, "Name" varchar, "Description" varchar, "NetworkId" integer,
               "CollectiveTypeIdentifier" integer, "InnerNetworkIdentifier" integer, "ChangeStamp" bytea)
language plpgsql stable as $$
begin
    return query
    select u.id, u.name, nobj.description, nobj.networkid, lo.collectivetypeidentifier, u.innernetworkidentifier,
           nobj.changestamp
    from ncc.user u
    join ncc.linkablenetworkobject lo on lo.id = u.id
    join ncc.networkobject nobj on nobj.id = u.id
    where nobj.networkid = firstnetworkid
      and exists (select 1 from ncc.user_division_link udl
                  join ncc.networkobject dobj on dobj.id = udl.divisionid
                  where udl.userid = u.id and dobj.networkid = secondnetworkid)
    order by u.id;
end $$;

-- ==================== EntityRepository.UsersWorkstationsChecks.cs ====================

-- The user's links with users of the trusted network, read by position: User1ID, User2ID, LinkStatusID,
-- UpdateDateTime, ID, ChangeStamp.
create or replace function ncc.usp_getuserslinkedwithuserinothernetwork(userid integer, trustednetworkid integer)
returns table ("User1ID" integer, "User2ID" integer, "LinkStatusID" integer, "UpdateDateTime" timestamp,
               "ID" integer, "ChangeStamp" bytea)
language plpgsql stable as $$
begin
    return query
    select uul.user1id, uul.user2id, uul.linkstatusid, uul.updatedatetime, uul.id, uul.changestamp
    from ncc.user_user_link uul
    join ncc.networkobject other on other.id = case when uul.user1id = $1 then uul.user2id else uul.user1id end
    where (uul.user1id = $1 or uul.user2id = $1) and other.networkid = $2
    order by uul.id;
end $$;

-- Registrations of users on the nodes of a network (NetworkStatisticsDto.UsersOnNodesCount).
create or replace function ncc.usp_getuserscollectivescount(networkid integer)
returns integer language plpgsql stable as $$
begin
    return (select count(*) from ncc.collective c
            join ncc.user u on u.id = c.linkablenetworkobjectid
            join ncc.networkobject nobj on nobj.id = c.networknodeid
            where nobj.networkid = $1)::integer;
end $$;

-- Users registered on the nodes of a ';'-separated id list that have that one registration only.
create or replace function ncc.usp_getusersregistredonnodesonce(networknodesid text)
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select c.linkablenetworkobjectid
    from ncc.collective c
    join ncc.user u on u.id = c.linkablenetworkobjectid
    group by c.linkablenetworkobjectid
    having count(*) = 1
       and bool_and(c.networknodeid in (select s.id from ncc.fn_splitints(networknodesid) s))
    order by 1;
end $$;

-- Workstations on which the user is the only registered user (deleted with the user by RPL-DELETE).
create or replace function ncc.usp_getworkstationidsbyuserforrpldelete(userid integer)
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select w.id
    from ncc.workstation w
    join ncc.collective c on c.networknodeid = w.id and c.linkablenetworkobjectid = $1
    where not exists (select 1 from ncc.collective c2
                      join ncc.user u2 on u2.id = c2.linkablenetworkobjectid
                      where c2.networknodeid = w.id and u2.id <> $1)
    order by w.id;
end $$;

-- Workstations of the first network linked with nodes of the second network.
create or replace function ncc.usp_getworkstationslinkedwithnodesinothernetwork(firstnetworkid integer, secondnetworkid integer)
returns table ("Id" integer, "Name" varchar, "Description" varchar, "NetworkId" integer,
               "CollectiveTypeIdentifier" integer, "InnerNetworkIdentifier" integer, "IsOn" boolean,
               "LastStateChange" timestamp, "SummaryKeyInfoState" integer, "ChangeStamp" bytea,
               "CoordinatorId" integer, "CoordinatorNumber" integer, "NumberOnCoordinator" integer,
               "IPAddressServerId" integer)
language plpgsql stable as $$
begin
    return query
    select nn.id, nn.name, nobj.description, nobj.networkid, lo.collectivetypeidentifier, nn.innernetworkidentifier,
           nn.ison, nn.laststatechange, nn.summarykeyinfostateid, nobj.changestamp,
           w.coordinatorid, w.coordinatornumber, w.numberoncoordinator, w.serveripaddressid
    from ncc.workstation w
    join ncc.networknode nn on nn.id = w.id
    join ncc.linkablenetworkobject lo on lo.id = w.id
    join ncc.networkobject nobj on nobj.id = w.id
    where nobj.networkid = firstnetworkid
      and exists (select 1 from ncc.fn_linkednodes(w.id) ln
                  join ncc.networkobject o on o.id = ln.id
                  where o.networkid = secondnetworkid)
    order by nn.id;
end $$;

-- 1 when the network with this number has a processed import on record (ncc.import, one row per network),
-- else 0.
create or replace function ncc.usp_haslastprocessimport(networknumber integer)
returns integer language plpgsql stable as $$
begin
    return case when exists (select 1 from ncc.import i
                             join ncc.network n on n.id = i.id
                             where n.number = networknumber and i.lastprocessedimportcontentid is not null)
                then 1 else 0 end;
end $$;

-- Is a user registered on the node?
create or replace function ncc.usp_hasnoderegistereduser(networknodeid integer)
returns boolean language plpgsql stable as $$
begin
    return exists (select 1 from ncc.collective c
                   join ncc.user u on u.id = c.linkablenetworkobjectid
                   where c.networknodeid = $1);
end $$;

-- Is the coordinator some node's previous coordinator (a previous-coordinator record of its network carries
-- the coordinator's number)?
create or replace function ncc.usp_iscoordinatorinpreviouslist(coordinatorid integer)
returns boolean language plpgsql stable as $$
begin
    return exists (select 1
                   from ncc.coordinator c
                   join ncc.networkobject co on co.id = c.id
                   join ncc.previouscoordinator pc on pc.previouscoordinatornumber = c.numberinsidenetwork
                   join ncc.networkobject po on po.id = pc.networknodeid and po.networkid = co.networkid
                   where c.id = $1);
end $$;

-- Does the node hold a task of the group (codes of the group: usp_GetAppliedTaskCodesByGroupId)?
create or replace function ncc.usp_isnetworknoderegisteredinappliedtaskgroup(networknodeid integer, appliedtaskgroupid integer)
returns boolean language plpgsql stable as $$
begin
    return exists (select 1 from ncc.networknode_appliedtask r
                   join ncc.appliedtask t on t.id = r.appliedtaskid
                   where r.networknodeid = $1
                     and t.code in (select * from ncc.usp_getappliedtaskcodesbygroupid($2)));
end $$;

-- ==================== EntityRepository.ChecksSavesQueryHelpers.cs ====================

-- Coordinators on which the user is the last (only) registered user.
create or replace function ncc.usp_isuserlastoncoordinator(userid integer)
returns table ("ID" integer) language plpgsql stable as $$
begin
    return query
    select c.id
    from ncc.coordinator c
    join ncc.collective col on col.networknodeid = c.id and col.linkablenetworkobjectid = $1
    where not exists (select 1 from ncc.collective c2
                      join ncc.user u2 on u2.id = c2.linkablenetworkobjectid
                      where c2.networknodeid = c.id and u2.id <> $1)
    order by c.id;
end $$;

-- Removes the node's dictionaries; returns the rows removed.
create or replace function ncc.usp_removealldictionariesfornode(nodeid integer)
returns integer language plpgsql as $$
declare n integer;
begin
    delete from ncc.dictionary d where d.networknodeid = $1;
    get diagnostics n = row_count;
    return n;
end $$;

-- Resets the dictionaries of the nodes: their dictionaries are removed and their summary key information
-- state goes back to NotFormed (0), so GetNetworkNodeIdsForResetDictionaries no longer picks them.
-- Run for its effect through NHibernate's UniqueResult: no rows (a void result would be one row of a null).
create or replace function ncc.usp_resetdictionaries(ids integer[])
returns setof integer language plpgsql as $$
begin
    delete from ncc.dictionary d where d.networknodeid = any(ids);
    update ncc.networknode nn set summarykeyinfostateid = 0 where nn.id = any(ids);
    return;
end $$;

-- -1 when the node can't be managed by the Policy Manager (not in usp_GetPolicyManagerManagedNetworkNodesList),
-- else the node's id.
create or replace function ncc.usp_validatepolicymanagenetworknode(networknodeid integer)
returns integer language plpgsql stable as $$
begin
    if exists (select 1 from ncc.usp_getpolicymanagermanagednetworknodeslist() l where l."ID" = $1) then
        return $1;
    end if;
    return -1;
end $$;

-- Network nodes and network groups of the network with this name, the object `id` left out.
create or replace function ncc.usp_getamountofnetworknodesandgroupsbyname(name text, networkid integer, id integer)
returns integer language plpgsql stable as $$
begin
    return ((select count(*) from ncc.networknode nn join ncc.networkobject o on o.id = nn.id
             where nn.name = $1 and o.networkid = $2 and nn.id <> $3)
          + (select count(*) from ncc.networkgroup g join ncc.networkobject o on o.id = g.id
             where g.name = $1 and o.networkid = $2 and g.id <> $3))::integer;
end $$;

-- Users and divisions of the network with this name, the object `id` left out.
create or replace function ncc.usp_getamountofusersanddivisionsbyname(name text, networkid integer, id integer)
returns integer language plpgsql stable as $$
begin
    return ((select count(*) from ncc.user u join ncc.networkobject o on o.id = u.id
             where u.name = $1 and o.networkid = $2 and u.id <> $3)
          + (select count(*) from ncc.division d join ncc.networkobject o on o.id = d.id
             where d.name = $1 and o.networkid = $2 and d.id <> $3))::integer;
end $$;

-- Nodes of the own network for a software update, by the tasks they hold (EntityRepository.VersionsAndHelpers
-- GetNetworkNodesForSoftwareUpdateByStoredProcedure). taskCodeString: ';'-separated task codes, empty for no
-- task filter (every node of the kind). isRegistered: the node holds a listed task (consideralltasks: all of
-- them); not isRegistered: it holds none of them (consideralltasks: not all of them).
create or replace function ncc.fn_nodesinappliedtasklist(taskcodestring text, isregistered boolean, consideralltasks boolean)
returns table (id integer) language plpgsql stable as $$
declare
    codes integer[] := array(select s.id from ncc.fn_splitints(taskcodestring) s);
begin
    return query
    select nn.id
    from ncc.networknode nn
    join ncc.networkobject nobj on nobj.id = nn.id
    join ncc.network n on n.id = nobj.networkid
    cross join lateral (
        select count(distinct t.code) as held
        from ncc.networknode_appliedtask r
        join ncc.appliedtask t on t.id = r.appliedtaskid
        where r.networknodeid = nn.id and t.code = any(codes)) h
    where n.isownnetwork
      and (cardinality(codes) = 0
           or (isregistered and not consideralltasks and h.held > 0)
           or (isregistered and consideralltasks and h.held = cardinality(codes))
           or (not isregistered and not consideralltasks and h.held = 0)
           or (not isregistered and consideralltasks and h.held < cardinality(codes)));
end $$;

create or replace function ncc.usp_getcoordinatorsinappliedtasklist(
    taskcodestring text, isregistered boolean, consideralltasks boolean default false)
returns table ("Id" integer, "Name" varchar, "Description" varchar, "NetworkId" integer,
               "CollectiveTypeIdentifier" integer, "InnerNetworkIdentifier" integer, "IsOn" boolean,
               "LastStateChange" timestamp, "SummaryKeyInfoState" integer, "DnsResolving" integer,
               "UseDnsNames" boolean, "SMTPAddress" varchar, "UseSMTPAddress" boolean, "MftpAddress" varchar,
               "UseMftpAddress" boolean, "SoftwareUpdateVersion" varchar, "SoftwareUpdateStatus" integer,
               "SoftwareUpdateType" integer, "SoftwareStatusDateUpdated" timestamp, "ChangeStamp" bytea,
               "NumberInsideNetwork" integer, "IsGateway" boolean, "TunnelsCount" integer)
language plpgsql stable as $$
begin
    return query
    select * from ncc.usp_getcoordinatordtobyidlist(
        array(select l.id from ncc.fn_nodesinappliedtasklist(taskcodestring, isregistered, consideralltasks) l));
end $$;

create or replace function ncc.usp_getendpointsinappliedtasklist(
    taskcodestring text, isregistered boolean, consideralltasks boolean default false)
returns table ("Id" integer, "Name" varchar, "Description" varchar, "NetworkId" integer,
               "CollectiveTypeIdentifier" integer, "InnerNetworkIdentifier" integer, "IsOn" boolean,
               "LastStateChange" timestamp, "SummaryKeyInfoState" integer, "DnsResolving" integer,
               "UseDnsNames" boolean, "SMTPAddress" varchar, "UseSMTPAddress" boolean, "MftpAddress" varchar,
               "UseMftpAddress" boolean, "SoftwareUpdateVersion" varchar, "SoftwareUpdateStatus" integer,
               "SoftwareUpdateType" integer, "SoftwareStatusDateUpdated" timestamp, "ChangeStamp" bytea,
               "CoordinatorId" integer, "CoordinatorNumber" integer, "NumberOnCoordinator" integer,
               "IPAddressServerId" integer, "IPAddressServerName" varchar, "TunnelsCount" integer)
language plpgsql stable as $$
begin
    return query
    select * from ncc.usp_getendpointdtobyidlist(
        array(select l.id from ncc.fn_nodesinappliedtasklist(taskcodestring, isregistered, consideralltasks) l));
end $$;

create or replace function ncc.usp_getworkstationsinappliedtasklist(
    taskcodestring text, isregistered boolean, consideralltasks boolean default false)
returns table ("Id" integer, "Name" varchar, "Description" varchar, "NetworkId" integer,
               "CollectiveTypeIdentifier" integer, "InnerNetworkIdentifier" integer, "IsOn" boolean,
               "LastStateChange" timestamp, "SummaryKeyInfoState" integer, "DnsResolving" integer,
               "UseDnsNames" boolean, "SMTPAddress" varchar, "UseSMTPAddress" boolean, "MftpAddress" varchar,
               "UseMftpAddress" boolean, "SoftwareUpdateVersion" varchar, "SoftwareUpdateStatus" integer,
               "SoftwareUpdateType" integer, "SoftwareStatusDateUpdated" timestamp, "ChangeStamp" bytea,
               "CoordinatorId" integer, "CoordinatorNumber" integer, "NumberOnCoordinator" integer,
               "IPAddressServerId" integer, "IPAddressServerName" varchar)
language plpgsql stable as $$
begin
    return query
    select * from ncc.usp_getworkstationdtobyidlist(
        array(select l.id from ncc.fn_nodesinappliedtasklist(taskcodestring, isregistered, consideralltasks) l));
end $$;

-- Procedures (PL/pgSQL functions) of the export to trusted networks ([Export]), the network import
-- ([Import]), the conflicts loader, the DOS NCC converter (DosNccConverter) and the database maintenance of
-- Communication.Server DatabaseManager. Bodies are worked out from their callers:
--   Communication.Server NetworkExport/TrustedNetworkExportCreator.cs (the NetworkExport attributes: one row per line,
--     columns by position into the attribute's StringFormat), VariantCreator.cs, IPLIRCreator.cs,
--     NetworkExportBuilder.cs;
--   Communication.Server NetworkImportManager/ImportDataLoader.cs (reader columns by name);
--   Communication.Server Pipelines/ConflictsLoader.cs (Dapper ConflictData);
--   DosNccConverter BaseDbConverter, CrlDistributionListConverter, InitialStepConverter, LinksConverterBase,
--     AllowedLinksConverter, DeniedLinksConverter, AppTaskRegistrationConverter; Workflow BaseInitialNetworkDeployStep;
--   Communication.Server DatabaseManager.cs (usp_RebuildAllIndexes).
-- Objects exported to a trusted network are the own network's objects listed in ncc.exportedobject
-- for that network (Network.AddToExport). Numbers written with {n:X4} are returned as integer.

------------------------------------------------------------------------------------------------
-- [Export]
------------------------------------------------------------------------------------------------

-- Network nodes of the own network exported to the trusted network, with their DOS address parts:
-- a coordinator is number NumberInsideNetwork with 0 on it; a workstation or endpoint has the
-- number of its coordinator and its number on it.
create or replace function export.exported_nodes(ownnetworkid integer, trustednetworkid integer)
returns table(id integer, name varchar, ison boolean, nodetype varchar, networknumber integer,
              innernetworkidentifier integer, coordinatornumber integer, numberoncoordinator integer,
              tunnelscount integer, mftpaddress varchar, usemftp boolean, smtpaddress varchar, usesmtp boolean)
language plpgsql
as $$
begin
    return query
    select nn.id::integer, nn.name::varchar, nn.ison::boolean,
           (case when c.id is not null then 'S' else 'A' end)::varchar,
           n.number::integer, nn.innernetworkidentifier::integer,
           coalesce(c.numberinsidenetwork, w.coordinatornumber, e.coordinatornumber, 0)::integer,
           coalesce(w.numberoncoordinator, e.numberoncoordinator, 0)::integer,
           coalesce(c.tunnelscount, e.tunnelscount, 0)::integer,
           nn.mftpaddress::varchar, nn.usemftp::boolean, nn.smtpaddress::varchar, nn.usesmtp::boolean
    from ncc.networknode nn
    join ncc.networkobject o on o.id = nn.id
    join ncc.network n on n.id = o.networkid
    join ncc.exportedobject eo on eo.networkobjectid = nn.id and eo.networkid = exported_nodes.trustednetworkid
    left join ncc.coordinator c on c.id = nn.id
    left join ncc.workstation w on w.id = nn.id
    left join ncc.endpoint e on e.id = nn.id
    where o.networkid = exported_nodes.ownnetworkid;
end
$$;

-- Users and divisions of the own network exported to the trusted network.
create or replace function export.exported_linkables(ownnetworkid integer, trustednetworkid integer)
returns table(id integer, name varchar, networknumber integer, innernetworkidentifier integer,
              collectivetypeidentifier integer, isuser boolean)
language plpgsql
as $$
begin
    return query
    select lo.id::integer, coalesce(u.name, d.name)::varchar, n.number::integer,
           coalesce(u.innernetworkidentifier, 0)::integer, coalesce(lo.collectivetypeidentifier, 0)::integer,
           (u.id is not null)::boolean
    from ncc.linkablenetworkobject lo
    join ncc.networkobject o on o.id = lo.id
    join ncc.network n on n.id = o.networkid
    join ncc.exportedobject eo on eo.networkobjectid = lo.id and eo.networkid = exported_linkables.trustednetworkid
    left join ncc.user u on u.id = lo.id
    left join ncc.division d on d.id = lo.id
    where o.networkid = exported_linkables.ownnetworkid
      and (u.id is not null or d.id is not null);
end
$$;

-- Links of the exported users and divisions with users and divisions of the trusted network:
-- own side first (network number, collective type), then the trusted side, with the link status.
create or replace function export.exported_links(ownnetworkid integer, trustednetworkid integer)
returns table(ownnetworknumber integer, owncollectivetype integer, trustednetworknumber integer,
              trustedcollectivetype integer, linkstatus integer)
language plpgsql
as $$
begin
    return query
    with own as (select * from export.exported_linkables(exported_links.ownnetworkid, exported_links.trustednetworkid)),
    trusted as (
        select lo.id, n.number as networknumber, lo.collectivetypeidentifier
        from ncc.linkablenetworkobject lo
        join ncc.networkobject o on o.id = lo.id
        join ncc.network n on n.id = o.networkid
        where o.networkid = exported_links.trustednetworkid
    ),
    links as (
        select l.user1id as a, l.user2id as b, l.linkstatusid as status from ncc.user_user_link l
        union all
        select l.userid, l.divisionid, l.objectlinkstateid from ncc.user_division_link l
    )
    select distinct own.networknumber::integer, own.collectivetypeidentifier::integer,
           t.networknumber::integer, coalesce(t.collectivetypeidentifier, 0)::integer, l.status::integer
    from links l
    join own on own.id in (l.a, l.b)
    join trusted t on t.id = case when own.id = l.a then l.b else l.a end;
end
$$;

-- DC file: links denied in the own network. "{0:X4}{1:X4} {2:X4}{3:X4}"
create or replace function export.usp_getexportdatafordcfile(ownnetworkid integer, trustednetworkid integer)
returns table("OwnNetworkNumber" integer, "OwnCollectiveType" integer, "TrustedNetworkNumber" integer, "TrustedCollectiveType" integer)
language plpgsql
as $$
begin
    return query
    select distinct l.ownnetworknumber, l.owncollectivetype, l.trustednetworknumber, l.trustedcollectivetype
    from export.exported_links(usp_getexportdatafordcfile.ownnetworkid, usp_getexportdatafordcfile.trustednetworkid) l
    where l.linkstatus = 2 -- LinkStatus.DisabledInOwnNetwork
    order by 1, 2, 3, 4;
end
$$;

-- UC file: links allowed by the own network (Enabled, DisabledInTrustedNetwork, EnabledInOwnNetwork).
-- "{0:X4}{1:X4} {2:X4}{3:X4}"
create or replace function export.usp_getexportdataforucfile(ownnetworkid integer, trustednetworkid integer)
returns table("OwnNetworkNumber" integer, "OwnCollectiveType" integer, "TrustedNetworkNumber" integer, "TrustedCollectiveType" integer)
language plpgsql
as $$
begin
    return query
    select distinct l.ownnetworknumber, l.owncollectivetype, l.trustednetworknumber, l.trustedcollectivetype
    from export.exported_links(usp_getexportdataforucfile.ownnetworkid, usp_getexportdataforucfile.trustednetworkid) l
    where l.linkstatus in (0, 1, 4)
    order by 1, 2, 3, 4;
end
$$;

-- GT file: the own gateway coordinator towards the trusted network.
-- "N {0}\r\nS {1}\r\nL {2}\r\nE {3}": own network number, the coordinator's number in the network,
-- its inner identifier, its name.
create or replace function export.usp_getexportdataforgtfile(ownnetworkid integer, trustednetworkid integer)
returns table("NetworkNumber" integer, "CoordinatorNumber" integer, "CoordinatorId" integer, "CoordinatorName" varchar)
language plpgsql
as $$
begin
    return query
    select n.number::integer, c.numberinsidenetwork::integer, nn.innernetworkidentifier::integer, nn.name::varchar
    from ncc.gateway g
    join ncc.coordinator c on c.id = g.owngatecoordinatorid
    join ncc.networknode nn on nn.id = c.id
    join ncc.networkobject o on o.id = c.id
    join ncc.network n on n.id = o.networkid
    where g.networkid = usp_getexportdataforgtfile.trustednetworkid
      and o.networkid = usp_getexportdataforgtfile.ownnetworkid;
end
$$;

-- AL file: aliases of the exported users. "{0:X4}{1:X4} {2}"
create or replace function export.usp_getuseraliasesforexport(ownnetworkid integer, trustednetworkid integer)
returns table("NetworkNumber" integer, "InnerNetworkIdentifier" integer, "Alias" varchar)
language plpgsql
as $$
begin
    return query
    select u.networknumber, u.innernetworkidentifier, a.name::varchar
    from export.exported_linkables(usp_getuseraliasesforexport.ownnetworkid, usp_getuseraliasesforexport.trustednetworkid) u
    join ncc.useralias a on a.userid = u.id
    where u.isuser
    order by 1, 2, 3;
end
$$;

-- AN file: names of the exported users. "{0:X4}{1:X4} {2}"
create or replace function export.usp_getusernamesforexport(ownnetworkid integer, trustednetworkid integer)
returns table("NetworkNumber" integer, "InnerNetworkIdentifier" integer, "Name" varchar)
language plpgsql
as $$
begin
    return query
    select u.networknumber, u.innernetworkidentifier, u.name
    from export.exported_linkables(usp_getusernamesforexport.ownnetworkid, usp_getusernamesforexport.trustednetworkid) u
    where u.isuser
    order by 1, 2;
end
$$;

-- BC file: applied-task registrations of the exported nodes. "{1:X4} {2:X4}{3:X4} {0}":
-- bank type (the registration's permission level, '0' when unset), task code, network number,
-- node inner identifier.
create or replace function export.usp_getexportdataforbcfile(ownnetworkid integer, trustednetworkid integer)
returns table("BankType" varchar, "Code" integer, "NetworkNumber" integer, "InnerNetworkIdentifier" integer)
language plpgsql
as $$
begin
    return query
    select coalesce(nullif(trim(r.permissionlevel::varchar), ''), '0')::varchar, t.code::integer,
           nn.networknumber, nn.innernetworkidentifier
    from export.exported_nodes(usp_getexportdataforbcfile.ownnetworkid, usp_getexportdataforbcfile.trustednetworkid) nn
    join ncc.networknode_appliedtask r on r.networknodeid = nn.id
    join ncc.appliedtask t on t.id = r.appliedtaskid
    order by 3, 4, 2;
end
$$;

-- TU file: tunnel counts of the exported coordinators and endpoints. "{0:X4}{1:X4}{2} {3}":
-- network number, inner identifier, the record type 0, the count.
create or replace function export.usp_getexportdatafortufile(ownnetworkid integer, trustednetworkid integer)
returns table("NetworkNumber" integer, "InnerNetworkIdentifier" integer, "Type" integer, "Count" integer)
language plpgsql
as $$
begin
    return query
    select nn.networknumber, nn.innernetworkidentifier, 0, nn.tunnelscount
    from export.exported_nodes(usp_getexportdatafortufile.ownnetworkid, usp_getexportdatafortufile.trustednetworkid) nn
    where nn.tunnelscount > 0
    order by 1, 2;
end
$$;

-- EN file: external (MFTP = 6, SMTP = 7) addresses of the exported nodes.
-- "{0:X4}{1:X4}{2:X4}  {3} {4,-15}": network number, coordinator number, number on it, type, value.
create or replace function export.usp_fillextnetfortrustednetworks(ownnetworkid integer, trustednetworkid integer)
returns table("NetworkNumber" integer, "CoordinatorNumber" integer, "NumberOnCoordinator" integer, "Type" integer, "Value" varchar)
language plpgsql
as $$
begin
    return query
    select x.networknumber, x.coordinatornumber, x.numberoncoordinator, x.type, x.value
    from (
        select nn.networknumber, nn.coordinatornumber, nn.numberoncoordinator, 6 as type, nn.mftpaddress as value
        from export.exported_nodes(usp_fillextnetfortrustednetworks.ownnetworkid, usp_fillextnetfortrustednetworks.trustednetworkid) nn
        where nn.usemftp and coalesce(nn.mftpaddress, '') <> ''
        union all
        select nn.networknumber, nn.coordinatornumber, nn.numberoncoordinator, 7, nn.smtpaddress
        from export.exported_nodes(usp_fillextnetfortrustednetworks.ownnetworkid, usp_fillextnetfortrustednetworks.trustednetworkid) nn
        where nn.usesmtp and coalesce(nn.smtpaddress, '') <> ''
    ) x
    order by 1, 2, 3, 4;
end
$$;

-- UN file: collectives (registrations of exported users and divisions on nodes).
-- "{1,-50} {0:X4}{2:X4} {0:X4}{3:X4} {4}": network number, name, collective type, node inner
-- identifier, node type (S coordinator, A other).
create or replace function export.usp_getexportdataforunfile(ownnetworkid integer, trustednetworkid integer)
returns table("NetworkNumber" integer, "Name" varchar, "CollectiveTypeIdentifier" integer, "NodeInnerNetworkIdentifier" integer, "NodeType" varchar)
language plpgsql
as $$
begin
    return query
    select distinct lo.networknumber, lo.name, lo.collectivetypeidentifier, nn.innernetworkidentifier::integer,
           (case when c.id is not null then 'S' else 'A' end)::varchar
    from export.exported_linkables(usp_getexportdataforunfile.ownnetworkid, usp_getexportdataforunfile.trustednetworkid) lo
    join ncc.collective col on col.linkablenetworkobjectid = lo.id
    join ncc.networknode nn on nn.id = col.networknodeid
    left join ncc.coordinator c on c.id = nn.id
    order by 3, 4;
end
$$;

-- UL file: users on the collectives. "{0:X4}{1:X4} {0:X4}{2:X4} {0:X4}{3:X4} {4} {5}":
-- network number, user inner identifier, collective type, node inner identifier, main (0/1), open (0/1).
-- A user's own collective is main when it is among the user's main collectives; a division's
-- collective lists the users registered in the division.
create or replace function export.usp_getexportdataforulfile(ownnetworkid integer, trustednetworkid integer)
returns table("NetworkNumber" integer, "UserInnerNetworkIdentifier" integer, "CollectiveTypeIdentifier" integer,
              "NodeInnerNetworkIdentifier" integer, "Main" integer, "Open" integer)
language plpgsql
as $$
begin
    return query
    select x.networknumber, x.userid, x.ctype, x.nodeid, max(x.main), max(x.open)
    from (
        select lo.networknumber, lo.innernetworkidentifier as userid, lo.collectivetypeidentifier as ctype,
               nn.innernetworkidentifier::integer as nodeid,
               (case when exists (select 1 from ncc.usermaincollective m where m.userid = lo.id and m.collectiveid = col.id) then 1 else 0 end) as main,
               (case when col.ison then 1 else 0 end) as open
        from export.exported_linkables(usp_getexportdataforulfile.ownnetworkid, usp_getexportdataforulfile.trustednetworkid) lo
        join ncc.collective col on col.linkablenetworkobjectid = lo.id
        join ncc.networknode nn on nn.id = col.networknodeid
        where lo.isuser
        union all
        select lo.networknumber, u.innernetworkidentifier::integer, lo.collectivetypeidentifier,
               nn.innernetworkidentifier::integer, 0, (case when r.isopen then 1 else 0 end)
        from export.exported_linkables(usp_getexportdataforulfile.ownnetworkid, usp_getexportdataforulfile.trustednetworkid) lo
        join ncc.collective col on col.linkablenetworkobjectid = lo.id
        join ncc.networknode nn on nn.id = col.networknodeid
        join ncc.user_division_registration r on r.divisionid = lo.id
        join ncc.user u on u.id = r.userid
        where not lo.isuser
    ) x
    group by x.networknumber, x.userid, x.ctype, x.nodeid
    order by 2, 3, 4;
end
$$;

-- NN file: the exported nodes. "{0,-50} {1} {2} {3:X4}{4:X4}{5:X4}{6:X4} {4:X4}{7:X4}":
-- name, on (1/0), type (S/A), 0, network number, coordinator number, number on it, inner identifier.
create or replace function export.usp_getnetworknodesforexport(ownnetworkid integer, trustednetworkid integer)
returns table("Name" varchar, "On" integer, "Type" varchar, "Reserved" integer, "NetworkNumber" integer,
              "CoordinatorNumber" integer, "NumberOnCoordinator" integer, "InnerNetworkIdentifier" integer)
language plpgsql
as $$
begin
    return query
    select nn.name, (case when nn.ison then 1 else 0 end), nn.nodetype, 0, nn.networknumber,
           nn.coordinatornumber, nn.numberoncoordinator, nn.innernetworkidentifier
    from export.exported_nodes(usp_getnetworknodesforexport.ownnetworkid, usp_getnetworknodesforexport.trustednetworkid) nn
    order by 6, 7;
end
$$;

-- DNS file: parameters of the applied-task registrations of the exported nodes.
-- "{0:X4} {1:X4}{2:X4} {3}": task code, network number, node inner identifier, value.
create or replace function export.usp_getexportdatafordnsfile(ownnetworkid integer, trustednetworkid integer)
returns table("Code" integer, "NetworkNumber" integer, "InnerNetworkIdentifier" integer, "Value" varchar)
language plpgsql
as $$
begin
    return query
    select t.code::integer, nn.networknumber, nn.innernetworkidentifier, p.value::varchar
    from export.exported_nodes(usp_getexportdatafordnsfile.ownnetworkid, usp_getexportdatafordnsfile.trustednetworkid) nn
    join ncc.networknode_appliedtask r on r.networknodeid = nn.id
    join ncc.appliedtask t on t.id = r.appliedtaskid
    join ncc.appliedtaskregistrationproperty p on p.appliedtaskregistrationid = r.id
    where coalesce(p.value, '') <> ''
    order by 2, 3, 1;
end
$$;

-- NG file: the exported nodes in network groups of the own network.
-- "{0:X4}{1:X4} {0:X4}{2:X4} {3}": network number, group inner identifier, node inner identifier, A.
create or replace function export.usp_getexportdataforngfile(ownnetworkid integer, trustednetworkid integer)
returns table("NetworkNumber" integer, "GroupInnerNetworkIdentifier" integer, "NodeInnerNetworkIdentifier" integer, "ElementType" varchar)
language plpgsql
as $$
begin
    return query
    select nn.networknumber, g.innernetworkidentifier::integer, nn.innernetworkidentifier, 'A'::varchar
    from export.exported_nodes(usp_getexportdataforngfile.ownnetworkid, usp_getexportdataforngfile.trustednetworkid) nn
    join ncc.networkgroup_networknode gn on gn.networknodeid = nn.id
    join ncc.networkgroup g on g.id = gn.networkgroupid
    join ncc.networkobject go on go.id = g.id
    where go.networkid = usp_getexportdataforngfile.ownnetworkid
    order by 2, 3;
end
$$;

-- VAR file: key variants of the exported nodes (VariantCreator reads these names; a null Variant
-- is written as 0).
create or replace function export.usp_getexportdataforvarfile(ownnetworkid integer, trustednetworkid integer)
returns table("NetworkNumber" integer, "InnerNetworkIdentifier" integer, "Variant" integer)
language plpgsql
as $$
begin
    return query
    select nn.networknumber, nn.innernetworkidentifier, k.variant::integer
    from export.exported_nodes(usp_getexportdataforvarfile.ownnetworkid, usp_getexportdataforvarfile.trustednetworkid) nn
    left join kca.networknodekeyinfo k on k.networknodeid = nn.id
    order by 1, 2;
end
$$;

-- IP file (IpLirCreator): the exported nodes that are linked with a node of the trusted network
-- on which a collective is registered; the first column is the node id.
create or replace function export.usp_getnodeslinkedwithnodesatnotnullcollective(trustednetworkid integer)
returns table("ID" integer)
language plpgsql
as $$
begin
    return query
    select distinct nn.id::integer
    from ncc.networknode nn
    join ncc.networkobject o on o.id = nn.id
    join ncc.network own on own.id = o.networkid and own.isownnetwork = true
    join ncc.exportedobject eo on eo.networkobjectid = nn.id and eo.networkid = usp_getnodeslinkedwithnodesatnotnullcollective.trustednetworkid
    join ncc.networknode_networknode l on nn.id in (l.networknode1id, l.networknode2id)
    join ncc.networkobject t on t.id = case when l.networknode1id = nn.id then l.networknode2id else l.networknode1id end
    where t.networkid = usp_getnodeslinkedwithnodesatnotnullcollective.trustednetworkid
      and exists (select 1 from ncc.collective c where c.networknodeid = t.id)
    order by 1;
end
$$;

-- Before an export is built (NetworkExportBuilder.FillVirtualNetworkGroup): the network groups of
-- the trusted network (its virtual route) are filled with every node of the trusted network that
-- they do not hold yet.
create or replace function export.usp_fillvirtualnetworkgroup_networknode(trustednetworkid integer)
returns integer
language plpgsql
as $$
declare
    added integer;
begin
    insert into ncc.networkgroup_networknode (networkgroupid, networknodeid)
    select g.id, nn.id
    from ncc.networkgroup g
    join ncc.networkobject go on go.id = g.id
    join ncc.networkobject no on no.networkid = go.networkid
    join ncc.networknode nn on nn.id = no.id
    where go.networkid = usp_fillvirtualnetworkgroup_networknode.trustednetworkid
      and not exists (select 1 from ncc.networkgroup_networknode x
                      where x.networkgroupid = g.id and x.networknodeid = nn.id);
    get diagnostics added = row_count;
    return added;
end
$$;

------------------------------------------------------------------------------------------------
-- [Import]: the state of the database read before an import from a trusted network
-- (ImportDataLoader -> CurrentDbStateCache). The import names objects of the trusted network and
-- of the own network; objects of the trusted network that it does not name are deleted.
------------------------------------------------------------------------------------------------

create or replace function import.import_networks(trustednetworkid integer)
returns table(id integer, number integer)
language plpgsql
as $$
begin
    return query
    select n.id::integer, n.number::integer
    from ncc.network n
    where n.id = import_networks.trustednetworkid or n.isownnetwork = true;
end
$$;

-- Id, Name, NetworkNumber, InnerNetworkIdentifier, NumberInsideNetwork, NumberOnCoordinator,
-- KeyVariant (null read as 0), DomainModelType (bigint: Coordinator 2, Workstation 4, Endpoint 1<<48),
-- TunnelCount (null for workstations).
create or replace function import.usp_getnetworknodesforimport(trustednetworkid integer)
returns table("Id" integer, "Name" varchar, "NetworkNumber" integer, "InnerNetworkIdentifier" integer,
              "NumberInsideNetwork" integer, "NumberOnCoordinator" integer, "KeyVariant" integer,
              "DomainModelType" bigint, "TunnelCount" integer)
language plpgsql
as $$
begin
    return query
    select nn.id::integer, nn.name::varchar, n.number, nn.innernetworkidentifier::integer,
           coalesce(c.numberinsidenetwork, w.coordinatornumber, e.coordinatornumber, 0)::integer,
           coalesce(w.numberoncoordinator, e.numberoncoordinator, 0)::integer,
           k.variant::integer,
           (case when c.id is not null then 2 when e.id is not null then 281474976710656 else 4 end)::bigint,
           coalesce(c.tunnelscount, e.tunnelscount)::integer
    from ncc.networknode nn
    join ncc.networkobject o on o.id = nn.id
    join import.import_networks(usp_getnetworknodesforimport.trustednetworkid) n on n.id = o.networkid
    left join ncc.coordinator c on c.id = nn.id
    left join ncc.workstation w on w.id = nn.id
    left join ncc.endpoint e on e.id = nn.id
    left join kca.networknodekeyinfo k on k.networknodeid = nn.id;
end
$$;

-- Users (inner identifier not 0) and divisions (0): Id, Name, NetworkNumber, InnerNetworkIdentifier,
-- CollectiveTypeIdentifier.
create or replace function import.usp_getlinkablenetworkobjectsforimport(trustednetworkid integer)
returns table("Id" integer, "Name" varchar, "NetworkNumber" integer, "InnerNetworkIdentifier" integer, "CollectiveTypeIdentifier" integer)
language plpgsql
as $$
begin
    return query
    select lo.id::integer, coalesce(u.name, d.name, '')::varchar, n.number,
           coalesce(u.innernetworkidentifier, 0)::integer, coalesce(lo.collectivetypeidentifier, 0)::integer
    from ncc.linkablenetworkobject lo
    join ncc.networkobject o on o.id = lo.id
    join import.import_networks(usp_getlinkablenetworkobjectsforimport.trustednetworkid) n on n.id = o.networkid
    left join ncc.user u on u.id = lo.id
    left join ncc.division d on d.id = lo.id
    where u.id is not null or d.id is not null;
end
$$;

-- Collectives touching the trusted network: FirstValue user or division, SecondValue node (distinct).
create or replace function import.usp_getcollectivesforimport(trustednetworkid integer)
returns table("FirstValue" integer, "SecondValue" integer)
language plpgsql
as $$
begin
    return query
    select distinct c.linkablenetworkobjectid::integer, c.networknodeid::integer
    from ncc.collective c
    join ncc.networkobject lo on lo.id = c.linkablenetworkobjectid
    join ncc.networkobject no on no.id = c.networknodeid
    where c.linkablenetworkobjectid <> c.networknodeid
      and usp_getcollectivesforimport.trustednetworkid in (lo.networkid, no.networkid);
end
$$;

-- Registrations of users in divisions touching the trusted network: FirstValue division, SecondValue user.
create or replace function import.usp_getuserdivisionregistrationsforimport(trustednetworkid integer)
returns table("FirstValue" integer, "SecondValue" integer)
language plpgsql
as $$
begin
    return query
    select distinct r.divisionid::integer, r.userid::integer
    from ncc.user_division_registration r
    join ncc.networkobject d on d.id = r.divisionid
    join ncc.networkobject u on u.id = r.userid
    where usp_getuserdivisionregistrationsforimport.trustednetworkid in (d.networkid, u.networkid);
end
$$;

-- User-user and node-node links touching the trusted network, smaller id first (the cache's key
-- order), one row a pair: FirstObjectId, SecondObjectId, LinkStatusID.
create or replace function import.usp_getlinksforimport(trustednetworkid integer)
returns table("FirstObjectId" integer, "SecondObjectId" integer, "LinkStatusID" integer)
language plpgsql
as $$
begin
    return query
    select distinct on (least(l.a, l.b), greatest(l.a, l.b))
           least(l.a, l.b)::integer, greatest(l.a, l.b)::integer, l.status::integer
    from (
        select x.user1id as a, x.user2id as b, x.linkstatusid as status from ncc.user_user_link x
        union all
        select x.networknode1id, x.networknode2id, x.linkstatusid from ncc.networknode_networknode x
    ) l
    join ncc.networkobject o1 on o1.id = l.a
    join ncc.networkobject o2 on o2.id = l.b
    where l.a <> l.b
      and usp_getlinksforimport.trustednetworkid in (o1.networkid, o2.networkid)
    order by least(l.a, l.b), greatest(l.a, l.b), l.status;
end
$$;

-- Applied-task registrations of the trusted network's nodes: FirstValue node, SecondValue applied task.
create or replace function import.usp_getapplicationtaskregistrationforimport(trustednetworkid integer)
returns table("FirstValue" integer, "SecondValue" integer)
language plpgsql
as $$
begin
    return query
    select distinct r.networknodeid::integer, r.appliedtaskid::integer
    from ncc.networknode_appliedtask r
    join ncc.networkobject o on o.id = r.networknodeid
    where o.networkid = usp_getapplicationtaskregistrationforimport.trustednetworkid;
end
$$;

-- Legacy collectives: the collectives of objects of other networks that a legacy collective link
-- (ncc.collective_collective) joins with a collective of the own network; for each, the collective
-- type and network number of its object, and its id.
create or replace function import.usp_getlegacycollectivesfornetwork()
returns table("CollectiveTypeIdentifier" integer, "CollectiveIdentifier" integer, "NetworkNumber" integer)
language plpgsql
as $$
begin
    return query
    select distinct coalesce(lo.collectivetypeidentifier, 0)::integer, c.id::integer, n.number::integer
    from ncc.collective_collective cc
    join ncc.collective c on c.id in (cc.collective1id, cc.collective2id)
    join ncc.linkablenetworkobject lo on lo.id = c.linkablenetworkobjectid
    join ncc.networkobject o on o.id = lo.id
    join ncc.network n on n.id = o.networkid
    where n.isownnetwork = false;
end
$$;

------------------------------------------------------------------------------------------------
-- Conflicts (ConflictsLoader): one row per conflict and participant; a conflict without
-- participants gives one row with null participant ids.
------------------------------------------------------------------------------------------------
create or replace function ncc.usp_getconflicts()
returns table("Id" integer, "ConflictTypeId" integer, "IsForAllNetwork" boolean, "ConflictSeverityId" integer,
              "Properties" text, "Name" varchar, "InnerNetworkIdentifier" integer, "NetworkNumber" integer,
              "WorkstationId" integer, "EndpointId" integer, "CoordinatorId" integer, "UserId" integer)
language plpgsql
as $$
begin
    return query
    select c.id::integer, t.id::integer, t.isforallnetwork::boolean, t.conflictseverityid::integer,
           c.properties::text, coalesce(nn.name, u.name)::varchar,
           coalesce(nn.innernetworkidentifier, u.innernetworkidentifier)::integer, n.number::integer,
           w.id::integer, e.id::integer, co.id::integer, u.id::integer
    from ncc.conflict c
    join ncc.conflicttype t on t.id = c.conflicttypeid
    left join ncc.conflictparticipant p on p.conflictid = c.id
    left join ncc.networkobject o on o.id = p.networkobjectid
    left join ncc.network n on n.id = o.networkid
    left join ncc.networknode nn on nn.id = p.networkobjectid
    left join ncc.workstation w on w.id = p.networkobjectid
    left join ncc.endpoint e on e.id = p.networkobjectid
    left join ncc.coordinator co on co.id = p.networkobjectid
    left join ncc.user u on u.id = p.networkobjectid
    order by c.id, p.networkobjectid;
end
$$;

------------------------------------------------------------------------------------------------
-- The DOS NCC converter (DosNccConverter)
------------------------------------------------------------------------------------------------

-- Empties every staging table of the import schema before a conversion.
create or replace function import.cleanimporttables()
returns void
language plpgsql
as $$
declare
    t record;
begin
    for t in select tablename from pg_tables where schemaname = 'import' loop
        execute format('truncate table import.%I', t.tablename);
    end loop;
end
$$;

-- A DOS address "NNNNIIII" (hex network number, hex identifier) as its two numbers.
create or replace function import.hex_part(address varchar, part integer)
returns integer
language plpgsql
immutable
as $$
begin
    if address is null or length(trim(address)) < part * 4 then
        return null;
    end if;
    return ('x' || lpad(substr(trim(address), (part - 1) * 4 + 1, 4), 8, '0'))::bit(32)::integer;
exception when others then
    return null;
end
$$;

-- Allowed links between collective types ([Import].UserCros: from the DOS database and the uc
-- files): ID_UG_1, ID_UG_2, the user on each collective type when it has exactly one (ID_ABN_*),
-- a node it is registered on (ID_NO_*, main first), and the DOS status (IsTrustedLink).
create or replace function import.collective_type_links(fromdenied boolean)
returns table("ID_UG_1" varchar, "ID_UG_2" varchar, "ID_ABN_1" varchar, "ID_ABN_2" varchar,
              "ID_NO_1" varchar, "ID_NO_2" varchar, "LinkStatus" integer)
language plpgsql
as $$
begin
    return query
    with links as (
        select upper(trim(x.id_ug_1)) as ug1, upper(trim(x.id_ug_2)) as ug2, x.istrustedlink
        from import.usercros x where not collective_type_links.fromdenied
        union all
        select upper(trim(x.id_ug_1)), upper(trim(x.id_ug_2)), x.istrustedlink
        from import.delusercros x where collective_type_links.fromdenied
    ),
    single_user as (
        select upper(trim(ul.id_ug)) as ug, min(upper(trim(ul.id_abn))) as abn
        from import.userlist ul
        group by upper(trim(ul.id_ug))
        having count(distinct upper(trim(ul.id_abn))) = 1
    ),
    node as (
        select distinct on (upper(trim(ul.id_ug))) upper(trim(ul.id_ug)) as ug, upper(trim(ul.id_no)) as nodeid
        from import.userlist ul
        order by upper(trim(ul.id_ug)), ul.main desc, upper(trim(ul.id_no))
    )
    select l.ug1::varchar, l.ug2::varchar, s1.abn::varchar, s2.abn::varchar, n1.nodeid::varchar, n2.nodeid::varchar,
           max(coalesce(nullif(trim(l.istrustedlink::varchar), ''), '0')::integer)
    from links l
    left join single_user s1 on s1.ug = l.ug1
    left join single_user s2 on s2.ug = l.ug2
    left join node n1 on n1.ug = l.ug1
    left join node n2 on n2.ug = l.ug2
    group by l.ug1, l.ug2, s1.abn, s2.abn, n1.nodeid, n2.nodeid;
end
$$;

create or replace function import.usp_getcollectivetypelinks()
returns table("ID_UG_1" varchar, "ID_UG_2" varchar, "ID_ABN_1" varchar, "ID_ABN_2" varchar,
              "ID_NO_1" varchar, "ID_NO_2" varchar, "LinkStatus" integer)
language plpgsql
as $$
begin
    return query select * from import.collective_type_links(false);
end
$$;

-- Denied links ([Import].DelUserCros: the dc files), in the same shape.
create or replace function import.usp_getdeniedcollectivetypelinks()
returns table("ID_UG_1" varchar, "ID_UG_2" varchar, "ID_ABN_1" varchar, "ID_ABN_2" varchar,
              "ID_NO_1" varchar, "ID_NO_2" varchar, "LinkStatus" integer)
language plpgsql
as $$
begin
    return query select * from import.collective_type_links(true);
end
$$;

-- Applied-task registrations of the DOS database ([Import].BanClir) with the task parameters
-- ([Import].AppParam) of the same task and node: app_id, node_id, BankType, Param1, Param2.
create or replace function import.usp_getappliedtasksfromimport()
returns table(app_id varchar, node_id varchar, "BankType" varchar, "Param1" varchar, "Param2" varchar)
language plpgsql
as $$
begin
    return query
    select trim(b.id_app)::varchar, trim(b.id_no)::varchar, nullif(trim(b.banktype::varchar), '')::varchar,
           nullif(trim(p.param1::varchar), '')::varchar, nullif(trim(p.param2::varchar), '')::varchar
    from import.banclir b
    left join import.appparam p on upper(trim(p.app_id)) = upper(trim(b.id_app)) and upper(trim(p.node_id)) = upper(trim(b.id_no))
    order by 1, 2;
end
$$;

-- The CRL distribution list: the own network's nodes that the DOS database registers in the CRL
-- delivery task (code 33 = 0x0021).
create or replace function import.convertdistributionlist()
returns integer
language plpgsql
as $$
declare
    added integer;
begin
    insert into kca.crldistributionlist (networknodeid)
    select distinct nn.id
    from import.banclir b
    join ncc.network n on n.isownnetwork = true and n.number = import.hex_part(b.id_no, 1)
    join ncc.networkobject o on o.networkid = n.id
    join ncc.networknode nn on nn.id = o.id and nn.innernetworkidentifier = import.hex_part(b.id_no, 2)
    where import.hex_part(b.id_app, 1) = 33
      and not exists (select 1 from kca.crldistributionlist x where x.networknodeid = nn.id);
    get diagnostics added = row_count;
    return added;
end
$$;

-- Legacy collective links (LinksConverterBase.CreateLegacyCollectives, called for an allowed link
-- in which one side is a division of the own network): every collective of the first object is
-- linked with every collective of the second on another node, unless the pair is linked already.
create or replace function ncc.usp_collective_legacycollective_create(firstlinkablenetworkobjectid integer,
                                                                      secondlinkablenetworkobjectid integer)
returns integer
language plpgsql
as $$
declare
    added integer;
begin
    insert into ncc.collective_collective (collective1id, collective2id)
    select c1.id, c2.id
    from ncc.collective c1
    join ncc.collective c2 on c2.linkablenetworkobjectid = usp_collective_legacycollective_create.secondlinkablenetworkobjectid
    where c1.linkablenetworkobjectid = usp_collective_legacycollective_create.firstlinkablenetworkobjectid
      and c1.networknodeid <> c2.networknodeid
      and not exists (select 1 from ncc.collective_collective x
                      where (x.collective1id = c1.id and x.collective2id = c2.id)
                         or (x.collective1id = c2.id and x.collective2id = c1.id));
    get diagnostics added = row_count;
    return added;
end
$$;

-- Clears the network data of the database before a network is converted or deployed anew: the
-- tables of the mapped network entities, their links, dictionaries, envelopes, imports, exports,
-- licences and conflicts, the key centre's data and the import staging tables. The fixed
-- dictionaries (types, states, groups), the applied tasks, Aux and the journal stay. Returns 1
-- (InitialStepConverter counts only a positive value as success).
create or replace function ncc.usp_ut_cleardatabase()
returns integer
language plpgsql
as $$
declare
    names text;
begin
    select string_agg(format('%I.%I', s.schemaname, s.tablename), ', ') into names
    from pg_tables s
    where s.schemaname = 'import'
       or (s.schemaname = 'ncc' and s.tablename in (
            'network', 'networkobject', 'linkablenetworkobject', 'networknode', 'coordinator', 'workstation',
            'endpoint', 'user', 'division', 'networkgroup', 'networkgroup_networknode',
            'networkgroup_networkgroup_link', 'networkgroup_networknode_link', 'interserverchannel',
            'collective', 'collective_collective', 'usermaincollective', 'user_user_link', 'user_division_link',
            'user_division_registration', 'networknode_networknode', 'networknode_appliedtask',
            'appliedtaskregistrationproperty', 'policymanagermanagednetworknodes', 'exportedobject', 'useralias',
            'dnsname', 'ownipaddress', 'tunneliprange', 'dnswinsaddress', 'networknodednsserver',
            'networknodewinsserver', 'dnssegment', 'dnszone', 'configsettings', 'firewallsettings',
            'networknode_firewallsettings', 'workstation_firewallsettings', 'dictionary', 'commondictionary',
            'envelope', 'networknode_envelope', 'import', 'importcontent', 'importfile', 'networkexport',
            'gateway', 'license', 'conflict', 'conflictparticipant', 'previouscoordinator', 'rplrequest',
            'rplrequest_networkobject', 'rcrequest', 'freecollectivetype', 'freenodeidentifier',
            'freeuseridentifier', 'forbiddencollective'))
       or (s.schemaname = 'kca' and s.tablename in (
            'networknodekeyinfo', 'userkeyinfo', 'rcresponse', 'certificatefile', 'certificaterequest',
            'crldistributionlist'))
       or (s.schemaname = 'exc' and s.tablename in ('certificatefile', 'rplforkca', 'kcatoncc'));
    if names is not null then
        execute 'truncate table ' || names || ' cascade';
    end if;
    return 1;
end
$$;

------------------------------------------------------------------------------------------------
-- Maintenance (DatabaseManager.ExecuteDbRebuildAllIndexes): rebuilds the indexes of the tables
-- whose share of dead rows, the nearest PostgreSQL measure of fragmentation, reaches the given
-- percent.
------------------------------------------------------------------------------------------------
create or replace function ncc.usp_rebuildallindexes(fragmentationpercent double precision default 30)
returns integer
language plpgsql
as $$
declare
    t record;
    rebuilt integer := 0;
begin
    for t in
        select s.schemaname, s.relname
        from pg_stat_user_tables s
        where s.schemaname in ('ncc', 'aux', 'kca', 'exc', 'import', 'journal')
          and s.n_live_tup + s.n_dead_tup > 0
          and 100.0 * s.n_dead_tup / (s.n_live_tup + s.n_dead_tup) >= fragmentationpercent
    loop
        execute format('reindex table %I.%I', t.schemaname, t.relname);
        rebuilt := rebuilt + 1;
    end loop;
    return rebuilt;
end
$$;

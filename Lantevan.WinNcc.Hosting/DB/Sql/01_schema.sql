-- WinNcc schema on PostgreSQL (SQL Server's replacement here). Names as the NHibernate maps and the SQL
-- name them, unquoted, so PostgreSQL folds them to lower case: [Ncc].[NetworkNode] -> ncc.networknode.
-- The journal schema is 05_journal.sql's.
-- Mapped tables: generated from the NHibernate mapping (SessionFactory's ModelMapper, schema export),
-- then checked against the *Map.cs files; varchar without a length where the map gives none.

create schema ncc;
create schema aux;
create schema kca;
create schema exc;
create schema import;
create schema export;
create schema dictionary;

-- ChangeStamp: the rowversion NHibernate reads back after every insert and update (DomainObjectMap).
-- Random 8 bytes, not from a sequence, so lastval() keeps meaning the identity just inserted.
create function aux.set_changestamp() returns trigger language plpgsql as $$
begin
    new.changestamp := substr(uuid_send(gen_random_uuid()), 1, 8);
    return new;
end $$;

-- UpdateDateTime of the link tables: maintained by the database (the maps neither insert nor update it).
create function aux.set_updatedatetime() returns trigger language plpgsql as $$
begin
    new.updatedatetime := now();
    return new;
end $$;

-- ==================== NHibernate-mapped tables ====================
create table ncc.networkobject (
    id integer not null,
    changestamp bytea not null,
    description varchar,
    guid uuid,
    networkid integer not null,
    passworddata bytea,
    passworddataversion integer,
    primary key (id)
);

-- collection table
create table ncc.exportedobject (
    networkobjectid integer not null,
    networkid integer not null,
    primary key (networkobjectid, networkid)
);

create table ncc.networkexport (
    networkid integer not null,
    changestamp bytea not null,
    exportstatusid integer,
    changestatusdate timestamp not null,
    content bytea,
    filename varchar,
    envelopename varchar,
    primary key (networkid)
);

create table ncc.freenodeidentifier (
    id integer not null,
    changestamp bytea not null,
    innernetworkidentifier integer not null,
    variant integer not null,
    markfordelete boolean not null,
    primary key (id)
);

create table ncc.gateway (
    networkid integer not null,
    changestamp bytea not null,
    owngatecoordinatorid integer,
    trustedgatecoordinatorid integer,
    primary key (networkid)
);

create table ncc.importcontent (
    id integer not null,
    changestamp bytea not null,
    comment varchar(1024),
    content bytea,
    creationdate timestamp,
    envelopename varchar,
    gatewayidentifier integer,
    gatewayname varchar,
    gatewaynumber integer,
    loadtypeid integer,
    networknumber integer not null,
    software varchar,
    version integer,
    operationsbinary bytea,
    primary key (id)
);

create table ncc.importfile (
    id integer not null,
    changestamp bytea not null,
    content bytea not null,
    importfiletypeid integer,
    iscopiedfrompreviousimport boolean not null,
    name varchar not null,
    importcontentid integer not null,
    primary key (id)
);

create table ncc.import (
    id integer not null,
    changestamp bytea not null,
    changestatusdate timestamp,
    envelopename varchar,
    importcontentid integer,
    importstatusid integer,
    lastacceptedimportcreationdate timestamp,
    lastprocessedimportcontentid integer,
    protocolversion integer,
    primary key (id)
);

create table ncc.networkgroup_networkgroup_link (
    id integer not null,
    changestamp bytea not null,
    networkgroup1id integer not null,
    networkgroup2id integer not null,
    primary key (id)
);

create table ncc.network (
    id integer not null,
    changestamp bytea not null,
    collectivetypeidentifier integer,
    description varchar,
    isownnetwork boolean not null,
    exportversion integer not null,
    name varchar not null,
    networkgroupidentifier integer,
    networkobjectidentifier integer,
    number integer not null unique,
    parentid integer,
    softwaretype varchar not null,
    useridentifier integer,
    primary key (id)
);

create table ncc.previouscoordinator (
    networknodeid integer not null,
    networknodedictionaryenvelopename varchar,
    networknodeupdated boolean,
    newcoordinatordictionaryenvelopename varchar,
    newcoordinatorenvelopesendtime timestamp,
    newcoordinatorupdated boolean,
    previouscoordinatornumber integer not null,
    previousnumberoncoordinator integer not null,
    primary key (networknodeid)
);

create table ncc.templatecontainer (
    id integer not null,
    changestamp bytea not null,
    name varchar not null unique,
    description varchar,
    nodetype integer not null,
    templatecontent text not null,
    primary key (id)
);

-- collection table
create table ncc.templatednsserver (
    templateid integer not null,
    addressid integer not null,
    ordernumber integer not null,
    primary key (templateid, ordernumber)
);

-- collection table
create table ncc.templatewinsserver (
    templateid integer not null,
    addressid integer not null,
    ordernumber integer not null,
    primary key (templateid, ordernumber)
);

create table ncc.useralias (
    id integer not null,
    changestamp bytea not null,
    name varchar not null,
    userid integer not null,
    primary key (id)
);

create table ncc.user_division_registration (
    id integer not null,
    changestamp bytea not null,
    isopen boolean not null,
    divisionid integer not null,
    userid integer not null,
    primary key (id)
);

create table ncc.user_division_link (
    id integer not null,
    changestamp bytea not null,
    divisionid integer not null,
    objectlinkstateid integer,
    updatedatetime timestamp not null default now(),
    userid integer not null,
    primary key (id)
);

create table ncc.appliedtask (
    id integer generated by default as identity,
    changestamp bytea not null,
    name varchar, -- not mapped (AppliedTask.Name comes from the code); read by NetworkStatisticsRepository
    activationdate timestamp,
    code integer,
    expirationdate timestamp,
    licenseobjectid varchar,
    maxversion varchar,
    priority integer,
    primary key (id)
);

create table ncc.networknode_appliedtask (
    id integer not null,
    changestamp bytea not null,
    appliedtaskid integer not null,
    networknodeid integer not null,
    permissionlevel varchar,
    specialsymbol varchar,
    primary key (id)
);

-- collection table
create table ncc.policymanagermanagednetworknodes (
    appliedtaskregistrationid integer not null,
    networknodeid integer not null,
    primary key (appliedtaskregistrationid, networknodeid)
);

create table ncc.appliedtaskregistrationproperty (
    id integer not null,
    changestamp bytea not null,
    appliedtaskregistrationid integer not null,
    appliedtaskregistrationpropertynameid integer,
    value varchar,
    primary key (id)
);

create table exc.certificatefile (
    id integer not null,
    networkid integer not null,
    content bytea,
    filename varchar unique,
    certificatefiletypeid integer,
    primary key (id)
);

create table ncc.collective (
    id integer not null,
    changestamp bytea not null,
    networknodeid integer not null,
    ison boolean not null,
    linkablenetworkobjectid integer not null,
    primary key (id)
);

create table ncc.commondictionary (
    id integer not null,
    changestamp bytea not null,
    content bytea,
    typeid integer,
    time timestamp,
    imito integer,
    primary key (id)
);

create table ncc.configsettings (
    id integer not null,
    changestamp bytea not null,
    networknodeid integer not null,
    configsettingstypeid integer not null,
    settings text not null,
    additionalsettings text,
    primary key (id)
);

create table ncc.conflict (
    id integer generated by default as identity,
    conflicttypeid integer not null,
    properties text,
    primary key (id)
);

-- collection table
create table ncc.conflictparticipant (
    conflictid integer not null,
    networkobjectid integer not null,
    primary key (conflictid, networkobjectid)
);

create table ncc.conflicttype (
    id integer generated by default as identity,
    conflictseverityid integer,
    isforallnetwork boolean not null,
    name varchar not null,
    primary key (id)
);

create table ncc.dnsname (
    id integer not null,
    changestamp bytea not null,
    networknodeid integer,
    value varchar not null,
    primary key (id)
);

create table ncc.dnssegment (
    id integer not null,
    changestamp bytea not null,
    description varchar,
    name varchar,
    useresolving boolean,
    primary key (id)
);

create table ncc.dnswinsaddress (
    id integer not null,
    type varchar not null,
    changestamp bytea not null,
    ipaddress varchar,
    networknodeid integer not null,
    dnssegmentid integer,
    primary key (id)
);

create table ncc.dnszone (
    id integer not null,
    changestamp bytea not null,
    dnssegmentid integer not null,
    name varchar not null,
    primary key (id)
);

create table ncc.envelope (
    id integer not null,
    changestamp bytea not null,
    name varchar not null unique,
    sentdate timestamp not null,
    contenttypeid integer,
    primary key (id)
);

create table ncc.firewallsettings (
    id integer not null,
    changestamp bytea not null,
    settings text not null,
    primary key (id)
);

-- collection table
create table ncc.networknode_firewallsettings (
    firewallsettingsid integer not null,
    networknodeid integer not null,
    primary key (firewallsettingsid, networknodeid)
);

create table ncc.forbiddencollective (
    id integer not null,
    changestamp bytea not null,
    enabled boolean not null,
    innernetworkidentifier integer not null,
    collectivetypeidentifier integer not null,
    primary key (id)
);

create table ncc.freecollectivetype (
    id integer not null,
    collectivetypeidentifier integer not null,
    primary key (id)
);

create table ncc.freeuseridentifier (
    id integer not null,
    changestamp bytea not null,
    innernetworkidentifier integer not null,
    variant integer not null,
    markfordelete boolean not null,
    primary key (id)
);

create table aux.installationdate (
    id integer generated by default as identity,
    date timestamp not null,
    mac bytea not null,
    salt uuid not null,
    primary key (id)
);

create table aux.internals (
    id integer generated by default as identity,
    comment varchar not null,
    databaseversion varchar not null,
    updatedatetime timestamp not null,
    primary key (id)
);

create table kca.certificatefile (
    id integer generated by default as identity,
    content bytea,
    filename varchar,
    certificatefiletypeid integer not null,
    primary key (id)
);

create table exc.kcatoncc (
    id integer generated by default as identity,
    informationtypeid integer not null,
    objectid integer,
    updatedatetime timestamp not null,
    primary key (id)
);

create table ncc.license (
    id integer generated by default as identity,
    changestamp bytea not null,
    content text not null,
    formatversion integer not null,
    typeid integer not null,
    version integer not null,
    networkid integer,
    mac bytea,
    primary key (id)
);

create table ncc.dictionary (
    id integer not null,
    changestamp bytea not null,
    content bytea,
    typeid integer,
    networknodeid integer not null,
    time timestamp not null,
    primary key (id)
);

create table ncc.networkgroup_networknode_link (
    id integer not null,
    changestamp bytea not null,
    networknodeid integer,
    networkgroupid integer,
    primary key (id)
);

create table ncc.networknode_envelope (
    id integer not null,
    changestamp bytea not null,
    networknodeid integer not null,
    envelopeid integer not null,
    transportenvelopename varchar,
    primary key (id)
);

create table kca.networknodekeyinfo (
    networknodeid integer not null,
    changestamp bytea not null,
    dateformdistrib timestamp,
    dateformkeyinfo timestamp,
    dateformupdatecainfo timestamp,
    keysstatusid integer not null,
    variant integer,
    updatecastatusid integer not null,
    primary key (networknodeid)
);

create table ncc.networknode_networknode (
    id integer not null,
    changestamp bytea not null,
    networknode1id integer not null,
    linkstatusid integer,
    networknode2id integer not null,
    linkflags integer not null,
    updatedatetime timestamp not null default now(),
    primary key (id)
);

create table ncc.ownipaddress (
    id integer not null,
    changestamp bytea not null,
    networknodeid integer not null,
    value varchar not null,
    primary key (id)
);

create table ncc.rcrequest (
    id integer generated by default as identity,
    changestamp bytea not null,
    content bytea not null,
    envelopename varchar,
    filename varchar,
    networknodeid integer not null,
    primary key (id)
);

create table kca.rcresponse (
    id integer generated by default as identity,
    changestamp bytea not null,
    content bytea not null,
    requestid integer not null,
    primary key (id)
);

create table exc.rplforkca (
    id integer not null,
    changestamp bytea not null,
    actiontypeid integer not null,
    collectiveid integer not null,
    receiptdate timestamp,
    rplkcastatusid integer not null,
    content bytea,
    createcertificate boolean not null,
    primary key (id)
);

create table ncc.rplrequest (
    id integer not null,
    changestamp bytea not null,
    envelopename varchar not null,
    filename varchar not null,
    laststatuschangedate timestamp,
    networknodeid integer not null,
    parseddata text not null,
    requesttype integer not null,
    status integer not null,
    primary key (id)
);

create table ncc.rplrequest_networkobject (
    networkobjectid integer not null,
    rplrequestid integer not null,
    primary key (networkobjectid)
);

create table aux.serversettings (
    id integer not null,
    changestamp bytea not null,
    settings text not null, -- XDoc; text so both text and xml parameters are accepted
    primary key (id)
);

create table ncc.softwareupdate (
    id integer not null,
    changestamp bytea not null,
    dateupdated timestamp,
    name varchar not null,
    softwareupdatetypeid integer not null,
    version varchar not null,
    primary key (id)
);

create table aux.systemuser (
    id integer not null,
    changestamp bytea not null,
    login varchar not null unique,
    password bytea not null,
    lastchangepassworddate timestamp not null,
    shouldchangepasswordafterauthorisation boolean not null,
    salt uuid not null,
    imito bytea not null,
    description varchar,
    primary key (id)
);

create table ncc.tunneliprange (
    id integer not null,
    changestamp bytea not null,
    ipleft varchar not null,
    ipright varchar,
    networknodeid integer not null,
    primary key (id)
);

create table kca.userkeyinfo (
    userid integer generated by default as identity,
    changestamp bytea not null,
    currentpersonalkeyvariant integer,
    dateformkeyinfo timestamp,
    firstpersonalkeynumberinreserveset integer,
    keyinfo bytea,
    primary key (userid)
);

create table ncc.user_user_link (
    id integer not null,
    changestamp bytea not null,
    user1id integer not null,
    user2id integer not null,
    updatedatetime timestamp not null default now(),
    linkstatusid integer,
    primary key (id)
);

-- joined subclass
create table ncc.linkablenetworkobject (
    id integer not null,
    collectivetypeidentifier integer not null,
    disabledat timestamp,
    isembedded boolean,
    primary key (id)
);

-- joined subclass
create table ncc.networknode (
    id integer not null,
    innernetworkidentifier integer not null,
    dictionarystatus integer not null,
    distributivestatus integer not null,
    ison boolean not null,
    keydiskstatusid integer,
    keysetstatus integer not null,
    laststatechange timestamp not null,
    mftpaddress varchar,
    name varchar not null,
    allowsavepassword boolean,
    smtpaddress varchar,
    softwarestatusdateupdated timestamp,
    softwareupdatestatusid integer,
    softwareupdatetypeid integer,
    softwareupdateversion varchar,
    summarykeyinfostateid integer not null,
    dnsresolvingid integer not null,
    imito integer,
    previousdictionarystatus integer not null,
    usedns boolean not null,
    usemftp boolean not null,
    usesmtp boolean not null,
    caupdatestatus integer not null,
    primary key (id)
);

-- collection table
create table ncc.networkgroup_networknode (
    networknodeid integer not null,
    networkgroupid integer not null,
    primary key (networkgroupid, networknodeid)
);

-- collection table
create table ncc.networknodednsserver (
    id integer generated by default as identity unique,
    networknodeid integer not null,
    addressid integer not null,
    ordernumber integer not null,
    primary key (networknodeid, ordernumber)
);

-- collection table
create table ncc.networknodewinsserver (
    id integer generated by default as identity unique,
    networknodeid integer not null,
    addressid integer not null,
    ordernumber integer not null,
    primary key (networknodeid, ordernumber)
);

-- joined subclass
create table ncc.division (
    id integer not null,
    name varchar not null,
    primary key (id)
);

-- joined subclass
create table ncc.networkgroup (
    id integer not null,
    innernetworkidentifier integer not null,
    name varchar not null,
    primary key (id)
);

-- joined subclass
create table ncc.user (
    id integer not null,
    registrationpointadministratorauthority boolean not null,
    innernetworkidentifier integer not null,
    issuecertificate boolean not null,
    keydiskstatusid integer not null,
    name varchar not null,
    primary key (id)
);

-- collection table
create table ncc.usermaincollective (
    userid integer not null,
    collectiveid integer not null,
    primary key (userid, collectiveid)
);

-- joined subclass
create table ncc.coordinator (
    id integer not null,
    firewallsettingsid integer,
    isgateway boolean,
    numberinsidenetwork integer,
    tunnelscount integer,
    workstationfirewallsettingsid integer,
    primary key (id)
);

-- collection table
create table ncc.interserverchannel (
    coordinator2id integer not null,
    coordinator1id integer not null,
    primary key (coordinator1id, coordinator2id)
);

-- joined subclass
create table ncc.endpoint (
    id integer not null,
    coordinatorid integer,
    coordinatornumber integer not null,
    firewallsettingsid integer,
    serveripaddressid integer,
    numberoncoordinator integer not null,
    tunnelscount integer,
    primary key (id)
);

-- joined subclass
create table ncc.workstation (
    id integer not null,
    coordinatorid integer,
    coordinatornumber integer not null,
    serveripaddressid integer,
    numberoncoordinator integer not null,
    primary key (id)
);

-- collection table
create table ncc.workstation_firewallsettings (
    workstationid integer not null,
    firewallsettingsid integer not null,
    primary key (workstationid, firewallsettingsid)
);

-- Keys of the joined subclasses and the collection tables; deleting the owner row deletes them too.
alter table ncc.exportedobject add foreign key (networkid) references ncc.network on delete cascade;
alter table ncc.exportedobject add foreign key (networkobjectid) references ncc.networkobject on delete cascade;
alter table ncc.templatednsserver add foreign key (addressid) references ncc.dnswinsaddress on delete cascade;
alter table ncc.templatednsserver add foreign key (templateid) references ncc.templatecontainer on delete cascade;
alter table ncc.templatewinsserver add foreign key (addressid) references ncc.dnswinsaddress on delete cascade;
alter table ncc.templatewinsserver add foreign key (templateid) references ncc.templatecontainer on delete cascade;
alter table ncc.policymanagermanagednetworknodes add foreign key (networknodeid) references ncc.networknode on delete cascade;
alter table ncc.policymanagermanagednetworknodes add foreign key (appliedtaskregistrationid) references ncc.networknode_appliedtask on delete cascade;
alter table ncc.conflictparticipant add foreign key (networkobjectid) references ncc.networkobject on delete cascade;
alter table ncc.conflictparticipant add foreign key (conflictid) references ncc.conflict on delete cascade;
alter table ncc.networknode_firewallsettings add foreign key (networknodeid) references ncc.networknode on delete cascade;
alter table ncc.networknode_firewallsettings add foreign key (firewallsettingsid) references ncc.firewallsettings on delete cascade;
alter table ncc.linkablenetworkobject add foreign key (id) references ncc.networkobject on delete cascade;
alter table ncc.networknode add foreign key (id) references ncc.linkablenetworkobject on delete cascade;
alter table ncc.networkgroup_networknode add foreign key (networkgroupid) references ncc.networkgroup on delete cascade;
alter table ncc.networkgroup_networknode add foreign key (networknodeid) references ncc.networknode on delete cascade;
alter table ncc.networknodednsserver add foreign key (addressid) references ncc.dnswinsaddress on delete cascade;
alter table ncc.networknodednsserver add foreign key (networknodeid) references ncc.networknode on delete cascade;
alter table ncc.networknodewinsserver add foreign key (addressid) references ncc.dnswinsaddress on delete cascade;
alter table ncc.networknodewinsserver add foreign key (networknodeid) references ncc.networknode on delete cascade;
alter table ncc.division add foreign key (id) references ncc.linkablenetworkobject on delete cascade;
alter table ncc.networkgroup add foreign key (id) references ncc.networkobject on delete cascade;
alter table ncc.user add foreign key (id) references ncc.linkablenetworkobject on delete cascade;
alter table ncc.usermaincollective add foreign key (collectiveid) references ncc.collective on delete cascade;
alter table ncc.usermaincollective add foreign key (userid) references ncc.user on delete cascade;
alter table ncc.coordinator add foreign key (id) references ncc.networknode on delete cascade;
alter table ncc.interserverchannel add foreign key (coordinator1id) references ncc.coordinator on delete cascade;
alter table ncc.interserverchannel add foreign key (coordinator2id) references ncc.coordinator on delete cascade;
alter table ncc.endpoint add foreign key (id) references ncc.networknode on delete cascade;
alter table ncc.workstation add foreign key (id) references ncc.networknode on delete cascade;
alter table ncc.workstation_firewallsettings add foreign key (firewallsettingsid) references ncc.firewallsettings on delete cascade;
alter table ncc.workstation_firewallsettings add foreign key (workstationid) references ncc.workstation on delete cascade;

-- Many-to-one references that the maps show, left unenforced so no delete order of the code or its
-- procedures is blocked (indexed instead):
--   ncc.networkobject.networkid -> ncc.network
--   ncc.networkexport.networkid -> ncc.network
--   ncc.gateway.owngatecoordinatorid -> ncc.coordinator
--   ncc.gateway.trustedgatecoordinatorid -> ncc.coordinator
--   ncc.gateway.networkid -> ncc.network
--   ncc.importfile.importcontentid -> ncc.importcontent
--   ncc.import.importcontentid -> ncc.importcontent
--   ncc.import.lastprocessedimportcontentid -> ncc.importcontent
--   ncc.import.id -> ncc.network
--   ncc.networkgroup_networkgroup_link.networkgroup1id -> ncc.networkgroup
--   ncc.networkgroup_networkgroup_link.networkgroup2id -> ncc.networkgroup
--   ncc.network.parentid -> ncc.network
--   ncc.previouscoordinator.networknodeid -> ncc.networknode
--   ncc.useralias.userid -> ncc.user
--   ncc.user_division_registration.divisionid -> ncc.division
--   ncc.user_division_registration.userid -> ncc.user
--   ncc.user_division_link.divisionid -> ncc.division
--   ncc.user_division_link.userid -> ncc.user
--   ncc.networknode_appliedtask.appliedtaskid -> ncc.appliedtask
--   ncc.networknode_appliedtask.networknodeid -> ncc.networknode
--   ncc.appliedtaskregistrationproperty.appliedtaskregistrationid -> ncc.networknode_appliedtask
--   exc.certificatefile.networkid -> ncc.network
--   ncc.collective.networknodeid -> ncc.networknode
--   ncc.collective.linkablenetworkobjectid -> ncc.linkablenetworkobject
--   ncc.configsettings.networknodeid -> ncc.networknode
--   ncc.conflict.conflicttypeid -> ncc.conflicttype
--   ncc.dnsname.networknodeid -> ncc.networknode
--   ncc.dnswinsaddress.networknodeid -> ncc.networknode
--   ncc.dnswinsaddress.dnssegmentid -> ncc.dnssegment
--   ncc.dnszone.dnssegmentid -> ncc.dnssegment
--   ncc.license.networkid -> ncc.network
--   ncc.dictionary.networknodeid -> ncc.networknode
--   ncc.networkgroup_networknode_link.networkgroupid -> ncc.networkgroup
--   ncc.networkgroup_networknode_link.networknodeid -> ncc.networknode
--   ncc.networknode_envelope.networknodeid -> ncc.networknode
--   ncc.networknode_envelope.envelopeid -> ncc.envelope
--   ncc.networknode_networknode.networknode1id -> ncc.networknode
--   ncc.networknode_networknode.networknode2id -> ncc.networknode
--   ncc.ownipaddress.networknodeid -> ncc.networknode
--   ncc.rcrequest.networknodeid -> ncc.networknode
--   kca.rcresponse.requestid -> ncc.rcrequest
--   exc.rplforkca.collectiveid -> ncc.collective
--   exc.rplforkca.id -> ncc.rplrequest
--   ncc.rplrequest.networknodeid -> ncc.networknode
--   ncc.rplrequest_networkobject.networkobjectid -> ncc.networkobject
--   ncc.rplrequest_networkobject.rplrequestid -> ncc.rplrequest
--   ncc.tunneliprange.networknodeid -> ncc.networknode
--   ncc.user_user_link.user1id -> ncc.user
--   ncc.user_user_link.user2id -> ncc.user
--   ncc.coordinator.firewallsettingsid -> ncc.firewallsettings
--   ncc.coordinator.workstationfirewallsettingsid -> ncc.firewallsettings
--   ncc.endpoint.coordinatorid -> ncc.coordinator
--   ncc.endpoint.firewallsettingsid -> ncc.firewallsettings
--   ncc.endpoint.serveripaddressid -> ncc.coordinator
--   ncc.workstation.coordinatorid -> ncc.coordinator
--   ncc.workstation.serveripaddressid -> ncc.coordinator
create index on ncc.networkobject (networkid);
create index on ncc.networkexport (networkid);
create index on ncc.gateway (owngatecoordinatorid);
create index on ncc.gateway (trustedgatecoordinatorid);
create index on ncc.gateway (networkid);
create index on ncc.importfile (importcontentid);
create index on ncc.import (importcontentid);
create index on ncc.import (lastprocessedimportcontentid);
create index on ncc.import (id);
create index on ncc.networkgroup_networkgroup_link (networkgroup1id);
create index on ncc.networkgroup_networkgroup_link (networkgroup2id);
create index on ncc.network (parentid);
create index on ncc.previouscoordinator (networknodeid);
create index on ncc.useralias (userid);
create index on ncc.user_division_registration (divisionid);
create index on ncc.user_division_registration (userid);
create index on ncc.user_division_link (divisionid);
create index on ncc.user_division_link (userid);
create index on ncc.networknode_appliedtask (appliedtaskid);
create index on ncc.networknode_appliedtask (networknodeid);
create index on ncc.appliedtaskregistrationproperty (appliedtaskregistrationid);
create index on exc.certificatefile (networkid);
create index on ncc.collective (networknodeid);
create index on ncc.collective (linkablenetworkobjectid);
create index on ncc.configsettings (networknodeid);
create index on ncc.conflict (conflicttypeid);
create index on ncc.dnsname (networknodeid);
create index on ncc.dnswinsaddress (networknodeid);
create index on ncc.dnswinsaddress (dnssegmentid);
create index on ncc.dnszone (dnssegmentid);
create index on ncc.license (networkid);
create index on ncc.dictionary (networknodeid);
create index on ncc.networkgroup_networknode_link (networkgroupid);
create index on ncc.networkgroup_networknode_link (networknodeid);
create index on ncc.networknode_envelope (networknodeid);
create index on ncc.networknode_envelope (envelopeid);
create index on ncc.networknode_networknode (networknode1id);
create index on ncc.networknode_networknode (networknode2id);
create index on ncc.ownipaddress (networknodeid);
create index on ncc.rcrequest (networknodeid);
create index on kca.rcresponse (requestid);
create index on exc.rplforkca (collectiveid);
create index on exc.rplforkca (id);
create index on ncc.rplrequest (networknodeid);
create index on ncc.rplrequest_networkobject (networkobjectid);
create index on ncc.rplrequest_networkobject (rplrequestid);
create index on ncc.tunneliprange (networknodeid);
create index on ncc.user_user_link (user1id);
create index on ncc.user_user_link (user2id);
create index on ncc.coordinator (firewallsettingsid);
create index on ncc.coordinator (workstationfirewallsettingsid);
create index on ncc.endpoint (coordinatorid);
create index on ncc.endpoint (firewallsettingsid);
create index on ncc.endpoint (serveripaddressid);
create index on ncc.workstation (coordinatorid);
create index on ncc.workstation (serveripaddressid);

-- ==================== tables named only in raw SQL ====================
-- Links between collectives kept for old (DOS NCC) networks: usp_Collective_LegacyCollective_Create
-- (@firstLinkableNetworkObjectId, @secondLinkableNetworkObjectId) / _Delete (@CollectiveID); counted by
-- DirectoriesPipeline.InitializeBatchSize.
create table ncc.collective_collective (
    id integer generated by default as identity primary key,
    collective1id integer not null,
    collective2id integer not null,
    updatedatetime timestamp not null default now(),
    unique (collective1id, collective2id)
);

-- Key/value settings: JournalRepository.GetCurrentCultureLCID reads Value where Type = 'Culture'.
create table aux.settings (
    type varchar(50) primary key,
    value varchar
);

-- The database-wide lock (ServerLockWrapper: SELECT TOP 1 LockTypeId, LockDate; ncc.usp_SetLock). One row.
create table aux.criticalsection (
    id integer primary key default 1 check (id = 1),
    locktypeid integer not null default 0,
    lockdate timestamp
);

-- KCA (certification authority) side: dictionaries by type, certificate requests and their statuses
-- (RplKcaStatus: 0 Created, 1 Processed, 2 Rejected), the nodes that receive the CRL.
create table kca.dictionary (
    id integer generated by default as identity primary key,
    typeid integer not null,
    content bytea,
    time timestamp not null default now()
);

create table kca.certificaterequeststatus (
    id integer primary key,
    name varchar not null
);

create table kca.certificaterequest (
    id integer primary key,
    status integer not null default 0 references kca.certificaterequeststatus (id),
    networknodeid integer,
    userid integer,
    content bytea,
    requestdate timestamp not null default now()
);

create table kca.crldistributionlist (
    networknodeid integer primary key
);

-- Messages for the KCA about changed objects (the EF model KcaInteraction of KcaIntegration, OutcomingMessage: written by
-- Edm MessageWriter, read by the KCA). EntityTypeId: DomainModel; ActionTypeId: KcaDomainEventType.
create table kca.outcomingmessage (
    id integer generated by default as identity primary key,
    entitytypeid bigint not null,
    objectid integer not null,
    actiontypeid integer not null,
    message text,
    processingstateid integer,
    actiondatetime timestamp not null
);

-- Applied-task (role) groups (enum AppliedTaskGroup) and the role codes (AppliedTaskNumber) in each group,
-- read by usp_GetAppliedTaskCodesByGroupId / usp_IsNetworkNodeRegisteredInAppliedTaskGroup.
create table ncc.appliedtaskgroup (
    id integer primary key,
    name varchar not null
);

create table ncc.appliedtaskgroup_appliedtask (
    appliedtaskgroupid integer not null references ncc.appliedtaskgroup (id),
    code integer not null,
    primary key (appliedtaskgroupid, code)
);

-- ==================== Import staging tables (SqlBulkCopy targets, read with SELECT *) ====================
-- Columns: the regex groups of DosNccConverter DataLoaderFromFiles / Communication.Server DataLoaderFromImportFiles and the columns the
-- DosNccConverter converters read from the DOS NCC Paradox tables (DataLoaderFromParadox copies every Paradox column).
-- All text: the loaders write strings and the readers call GetString.
create table import.useralias (id_abn varchar, alias varchar);
create table import.aboname (id_abn varchar, name_abn varchar, sign varchar);
create table import.tunnel (id_no varchar, count varchar);
create table import.nodegrp (idgroup varchar, idelement varchar, typelement varchar);
-- "on" is reserved in PostgreSQL: the column is quoted ([On] must reach the server as "on").
create table import.nodename (name varchar, "on" varchar, type varchar, n_address_8 varchar, ident_2 varchar);
create table import.banclir (id_app varchar, id_no varchar, banktype varchar);
create table import.userlist (id_abn varchar, id_ug varchar, id_no varchar, main varchar, open varchar);
create table import.username (name_ug varchar, id_ug varchar, id_no varchar, type_no varchar);
create table import.usercros (id_ug_1 varchar, id_ug_2 varchar, istrustedlink varchar);
create table import.delusercros (id_ug_1 varchar, id_ug_2 varchar, istrustedlink varchar);
-- INSERT INTO [Import].[LicenseFiles] VALUES (@name, @binaryValue); read: SELECT Content.
create table import.licensefiles (name varchar, content bytea);
create table import.channels (firstnetworknumber varchar, firstcoordinatorknumber varchar,
    secondnetworknumber varchar, secondcoordinatornumber varchar);
create table import.exnets (netnumber varchar, netname varchar,
    explastaction varchar, expfilename varchar, expreceivedate varchar, expprocessdate varchar, expsenddate varchar,
    implastaction varchar, impfilename varchar, impreceivedate varchar, impprocessdate varchar);
create table import.appparam (app_id varchar, node_id varchar, param1 varchar, param2 varchar);
create table import.serverclient (id_srv varchar, id_clnt varchar, app_id varchar);

-- ==================== table types ====================
-- [Ncc].[IntArray] is a plain int[] parameter. [Ncc].[RoleLicenseInfo] (EntityRepository.ChecksSavesQueryHelpers.cs):
create type ncc.roleLicenseInfo as (
    code integer,
    maxinstallations integer,
    maxversion varchar,
    activationdate timestamp,
    expirationdate timestamp,
    licenseobjectid varchar
);

-- ==================== views ====================
-- Nodes whose firewall settings use a coordinator (EntityRepository.LinksExportsNetworkGroups.cs
-- GetIdOfNetworkNodesWichUseNodeInFirewallSettings). The used coordinators are the settings' UsedNodes
-- (ncc.networknode_firewallsettings); the input-connection coordinator of a client is its CoordinatorID.
create view ncc.vw_nodefirewallsettings as
select s.nodeid, nf.networknodeid as firewallcoordinatorid, s.inputconnectioncoordinatorid
from (
    select c.id as nodeid, c.firewallsettingsid as firewallsettingsid, null::integer as inputconnectioncoordinatorid
      from ncc.coordinator c where c.firewallsettingsid is not null
    union all
    select w.id, c.workstationfirewallsettingsid, w.coordinatorid
      from ncc.workstation w join ncc.coordinator c on c.id = w.coordinatorid
     where c.workstationfirewallsettingsid is not null
    union all
    select wf.workstationid, wf.firewallsettingsid, w.coordinatorid
      from ncc.workstation_firewallsettings wf join ncc.workstation w on w.id = wf.workstationid
    union all
    select e.id, e.firewallsettingsid, e.coordinatorid
      from ncc.endpoint e where e.firewallsettingsid is not null
) s
left join ncc.networknode_firewallsettings nf on nf.firewallsettingsid = s.firewallsettingsid;

-- Users of a network registered on at least one node (EntityRepository.DefaultNamesDnsEntities.cs reads UsersCount as
-- a long).
create view ncc.vw_countofregistredusersfornetwork as
select nobj.networkid, count(distinct u.id) as userscount
from ncc.user u
join ncc.networkobject nobj on nobj.id = u.id
join ncc.collective c on c.linkablenetworkobjectid = u.id
group by nobj.networkid;

-- Network objects taking part in a conflict of severity Error (ConflictSeverity 2).
create view ncc.vw_networkobjectswithblockingconflic as
select distinct cp.networkobjectid, c.id as conflictid, c.conflicttypeid
from ncc.conflictparticipant cp
join ncc.conflict c on c.id = cp.conflictid
join ncc.conflicttype ct on ct.id = c.conflicttypeid
where ct.conflictseverityid = 2;

-- Certificates issued by the KCA (counted by NetworkStatisticsBuilder): internal = processed requests of
-- own-network objects, external = certificate files (p7s) received from trusted networks.
create view kca.vw_internalcertificate as
select cr.id, cr.networknodeid, cr.userid, cr.requestdate
from kca.certificaterequest cr
where cr.status = 1;

create view kca.vw_externalcertificate as
select cf.id, cf.networkid, cf.filename
from exc.certificatefile cf
where cf.certificatefiletypeid = 3;

-- ==================== triggers ====================
do $$
declare r record;
begin
    for r in select c.table_schema, c.table_name from information_schema.columns c
             where c.column_name = 'changestamp' and c.table_schema in ('ncc', 'aux', 'kca', 'exc')
    loop
        execute format('create trigger tr_changestamp before insert or update on %I.%I '
                       'for each row execute function aux.set_changestamp()', r.table_schema, r.table_name);
    end loop;
end $$;

create trigger tr_updatedatetime before update on ncc.networknode_networknode
    for each row execute function aux.set_updatedatetime();
create trigger tr_updatedatetime before update on ncc.user_user_link
    for each row execute function aux.set_updatedatetime();
create trigger tr_updatedatetime before update on ncc.user_division_link
    for each row execute function aux.set_updatedatetime();

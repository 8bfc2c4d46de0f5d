-- Rows the code requires at start (no licence rows: the database starts without a licence).

-- EDM version that EntityRepository.CheckDataBaseVersion compares (major and minor must equal
-- EntityRepository.MajorEdmVersion/MinorEdmVersion = 218.27; the row with the highest ID counts).
insert into aux.internals (databaseversion, comment, updatedatetime)
values ('218.27', 'PostgreSQL schema (Lantevan.WinNcc.Hosting/DB/Sql)', now());

-- ServerLockWrapper reads the first row of the critical section; 0 = InternalLockState.None.
insert into aux.criticalsection (id, locktypeid, lockdate) values (1, 0, null);

-- JournalRepository.GetCurrentCultureLCID: First() and Int32.Parse, no fallback. 1033 = en-US.
insert into aux.settings (type, value) values ('Culture', '1033');

-- RplKcaStatus.
insert into kca.certificaterequeststatus (id, name) values (0, 'Created'), (1, 'Processed'), (2, 'Rejected');

-- Conflict types the checks create (ConflictTypeNumber 1..30, those with a ConflictTypeDescription;
-- 31 and above are the client's own and have no row). Severity: ConflictSeverity (1 Warning, 2 Error);
-- IsForAllNetwork: the conflict concerns the whole network and has no participants.
insert into ncc.conflicttype (id, name, isforallnetwork, conflictseverityid) values
    (1, 'WorkstationNotRegInAppliedTask', false, 2),
    (2, 'NoUsersOnWorkstation', false, 2),
    (3, 'UnlinkedSegments', true, 1),
    (4, 'NetworkNodesCountLicenseLimit', true, 2),
    (6, 'RolesCountLicenseLimit', true, 2),
    (7, 'TunelsCountLicenseLimit', true, 2),
    (8, 'NoUsersOnCoordinator', false, 2),
    (9, 'NoUserOnNcc', true, 2),
    (10, 'CoordinatorNotRegInAppliedTask', false, 2),
    (11, 'UserWithNoNode', false, 1),
    (12, 'LicenseExpireIsComming', true, 1),
    (13, 'LicenseExpired', true, 2),
    (14, 'ObsoleteLicenseVersion', true, 2),
    (15, 'MaximumPolicyManagerNodes', true, 2),
    (16, 'LicenseDistributionIncorrect', true, 2),
    (17, 'MaximumIPSecClientToSite', true, 2),
    (18, 'MaximumIPSecGatewayConnection', true, 2),
    (19, 'BasicRoleExpired', true, 2),
    (20, 'AdditionalRoleExpired', true, 2),
    (21, 'MaximumStateWatcherManagedNodesNumber', true, 2),
    (22, 'MaximumStateWatcherDerivedNodesNumber', true, 2),
    (23, 'ExportedNodesWithoutAppliedTask', false, 1),
    (24, 'LinkCoordinatorsForLinkedClients', false, 1),
    (25, 'LinkCoordinatorsForLinkedWorkstationAndCoordinator', false, 1),
    (26, 'LinkCoordinatorToGatewayForLinkBetweenOwnWorkstationAndTrustedNode', false, 1),
    (27, 'LinkCoordinatorToGatewayForLinkBetweenOwnCoordinatorAndTrustedWorkstation', false, 1),
    (28, 'SetDnsSegmentsForDnsServers', false, 1),
    (29, 'CoordinatorAccessAddresses', false, 1),
    (30, 'ConnectionServerRequired', false, 1);
select setval(pg_get_serial_sequence('ncc.conflicttype', 'id'), 100);

-- Applied-task groups (enum AppliedTaskGroup). Which role codes belong to which group came with the
-- original database and is not in the code: ncc.appliedtaskgroup_appliedtask starts empty.
insert into ncc.appliedtaskgroup (id, name) values
    (1, 'AllVPN'),
    (2, 'ServerVPN'),
    (3, 'StandAloneApps'),
    (4, 'Terminals'),
    (5, 'HW100'),
    (6, 'HW1000'),
    (7, 'NotManaged'),
    (8, 'Skip'),
    (9, 'TerminalsWin'),
    (10, 'UnmanagedTerminals'),
    (11, 'VPN_Server'),
    (12, 'OnlySM'),
    (13, 'APandSM'),
    (14, 'ReservedTerminals'),
    (15, 'AllSufficient'),
    (16, 'NotExp'),
    (17, 'OpenInternetСompatible'),
    (18, 'FailoverСompatible'),
    (19, 'MSAСompatible'),
    (20, 'FixedTunnelsCount'),
    (21, 'HW2000'),
    (22, 'HWVA'),
    (23, 'Basic'),
    (24, 'Win'),
    (0, 'None'),
    (25, 'CommunicationCheck'),
    (26, 'HW'),
    (27, 'VipnetFailover'),
    (28, 'VipnetFailoverFtp'),
    (29, 'VipnetFailoverGroup'),
    (30, 'VipnetFailovers_2_5_2000'),
    (31, 'VipnetIPSec'),
    (32, 'NodeOuterProtectionRoles'),
    (33, 'NodeSkzProtectionRoles'),
    (34, 'NetworkUnprotectedRoles'),
    (35, 'BeslRoles'),
    (36, 'JamingProtectionRoles');

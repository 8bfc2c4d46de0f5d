-- SQL Server compatibility for the T-SQL that the code sends unchanged (PostgreSQL stands in for SQL Server).
-- Only what the sent SQL uses:
--   * a bit column compared with an integer (`IsOn = 1`, `IsOwnNetwork = 1`, `[On] = '1'` is text): operators = and <>
--     between boolean and integer, both orders;
--   * string concatenation with + (`'%' + @x + '%'`, `'%.' + z.[Name]`).
-- No ISNULL, GETDATE, LEN, DATEADD, DATEDIFF or CONVERT reaches the database (grep of the C# SQL strings).

create or replace function public.bool_eq_int(boolean, integer) returns boolean
    language sql immutable strict as $$ select $1 = ($2 <> 0) $$;
create or replace function public.int_eq_bool(integer, boolean) returns boolean
    language sql immutable strict as $$ select ($1 <> 0) = $2 $$;
create or replace function public.bool_ne_int(boolean, integer) returns boolean
    language sql immutable strict as $$ select $1 <> ($2 <> 0) $$;
create or replace function public.int_ne_bool(integer, boolean) returns boolean
    language sql immutable strict as $$ select ($1 <> 0) <> $2 $$;

create operator public.= (leftarg = boolean, rightarg = integer, function = public.bool_eq_int,
    commutator = operator(public.=), negator = operator(public.<>));
create operator public.= (leftarg = integer, rightarg = boolean, function = public.int_eq_bool,
    commutator = operator(public.=), negator = operator(public.<>));
create operator public.<> (leftarg = boolean, rightarg = integer, function = public.bool_ne_int,
    commutator = operator(public.<>), negator = operator(public.=));
create operator public.<> (leftarg = integer, rightarg = boolean, function = public.int_ne_bool,
    commutator = operator(public.<>), negator = operator(public.=));

-- T-SQL's string +.
create operator public.+ (leftarg = text, rightarg = text, function = pg_catalog.textcat);

-- DirectoriesPipeline.InitializeBatchSize sizes its batches from SQL Server's partition statistics:
-- `select sum (row_count) from sys.dm_db_partition_stats where object_id in (object_id('[Ncc].[...]'), ...)
--  and index_id=0 or index_id=1`. Here every table is one partition with index_id 1; row_count is an
-- integer so that sum() gives a bigint, as the caller reads a long.
create schema if not exists sys;

create or replace function public.object_id(name text) returns oid
    language sql stable as $$ select to_regclass(lower(replace(replace(name, '[', ''), ']', '')))::oid $$;

create view sys.dm_db_partition_stats as
select c.oid as object_id, 1 as index_id, greatest(c.reltuples, 0)::integer as row_count
from pg_catalog.pg_class c
join pg_catalog.pg_namespace n on n.oid = c.relnamespace
where c.relkind in ('r', 'p') and n.nspname not in ('pg_catalog', 'information_schema');

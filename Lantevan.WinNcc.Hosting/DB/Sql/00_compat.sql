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

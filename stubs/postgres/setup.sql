-- Stand-in for the SQL Server database that DataStore (src/DataStore.cs) is written for: a
-- PostgreSQL database reached through the "System.Data.Odbc" provider, with DataStore's SQL
-- unchanged. Applied by setup.sh to the database as its owner.
--
-- DataStore declares date columns (creation_date of the master table, date attributes of the
-- instance tables) as DATETIME, and writes dates as yyyyMMdd text. Other date text is read
-- month first, as under SQL Server's default language.

DO $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_type WHERE typname = 'datetime') THEN
        CREATE DOMAIN datetime AS timestamp;
    END IF;
    EXECUTE format('ALTER DATABASE %I SET datestyle = %L', current_database(), 'ISO, MDY');
END
$$;

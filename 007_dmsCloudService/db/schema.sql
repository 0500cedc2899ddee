-- Schema of the dms database that the cloud service reads and writes through DbLayer.DmsDatabase.
-- Times are UTC, stored without a zone. Safe to apply again: nothing is dropped.
CREATE TABLE IF NOT EXISTS units (
    id serial PRIMARY KEY,
    name text NOT NULL,
    connection text NOT NULL UNIQUE,
    is_base boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS jobs (
    id serial PRIMARY KEY,
    identifier text NOT NULL UNIQUE,
    standard_identifier text NOT NULL,
    name text NOT NULL,
    job_type integer NOT NULL DEFAULT 0,
    start_date_time timestamp NOT NULL,
    stop_date_time timestamp,
    is_live boolean NOT NULL DEFAULT false
);

-- exported_until is the channel's export status: the time of the last value the cloud has taken.
CREATE TABLE IF NOT EXISTS channels (
    id serial PRIMARY KEY,
    job_id integer NOT NULL REFERENCES jobs (id) ON DELETE CASCADE,
    unit_connection text NOT NULL,
    name text NOT NULL,
    measure_unit text NOT NULL DEFAULT '',
    exported_until timestamp,
    UNIQUE (job_id, unit_connection, name)
);

CREATE TABLE IF NOT EXISTS channel_values (
    channel_id integer NOT NULL REFERENCES channels (id) ON DELETE CASCADE,
    time timestamp NOT NULL,
    value double precision NOT NULL,
    PRIMARY KEY (channel_id, time)
);

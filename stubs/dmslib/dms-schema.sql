-- Schema of the DMS database that the dmslib stand-in works against (PostgreSQL).
-- Per job and unit, DB creates a channel table ch_<job>_<unit> and a data table dt_<job>_<unit>
-- (id, datetime, one real column per channel and <channel>_1 for its modified value).
CREATE TABLE IF NOT EXISTS joblist (
  identifier text PRIMARY KEY,
  name text NOT NULL,
  startjob timestamp NOT NULL,
  stopjob timestamp NULL
);

CREATE TABLE IF NOT EXISTS unitlist (
  identifier text NOT NULL REFERENCES joblist (identifier) ON DELETE CASCADE,
  id text NOT NULL,
  name text NOT NULL,
  nameuser text NOT NULL DEFAULT '',
  channellistfilename text NOT NULL DEFAULT '',
  manufacturer text NOT NULL DEFAULT '',
  PRIMARY KEY (identifier, id)
);

CREATE TABLE IF NOT EXISTS wellparameters (
  identifier text PRIMARY KEY REFERENCES joblist (identifier) ON DELETE CASCADE,
  surfacevolume double precision NOT NULL,
  surfacevolumeunit text NOT NULL,
  wellborevolume double precision NOT NULL,
  wellborevolumeunit text NOT NULL
);

CREATE TABLE IF NOT EXISTS unitconverter (
  name text PRIMARY KEY,
  nameuser text NOT NULL DEFAULT '',
  factor double precision NOT NULL,
  "offset" double precision NOT NULL DEFAULT 0,
  physicalsize text NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS events (
  id serial PRIMARY KEY,
  identifier text NOT NULL REFERENCES joblist (identifier) ON DELETE CASCADE,
  datetime timestamp NOT NULL,
  typeofevent integer NOT NULL,
  eventstate integer NOT NULL,
  text text NOT NULL DEFAULT '',
  sendername text NOT NULL DEFAULT '',
  modificationdatetimeutc timestamp NOT NULL,
  isreadonly boolean NOT NULL DEFAULT false,
  deleted boolean NOT NULL DEFAULT false
);

-- Volume units: the base unit is the cubic metre.
INSERT INTO unitconverter (name, nameuser, factor, "offset", physicalsize) VALUES
  ('m³', 'en-US:m³,', 1, 0, 'volume'),
  ('l', 'en-US:l,', 0.001, 0, 'volume'),
  ('bbl', 'en-US:bbl,', 0.158987294928, 0, 'volume'),
  ('gal', 'en-US:gal,', 0.003785411784, 0, 'volume')
ON CONFLICT (name) DO NOTHING;

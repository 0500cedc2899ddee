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

-- A sample job as the recorder leaves it (the recorder is not in the repo): job SAMPLE-1, unit COM1
-- with four channels and 60 records one minute apart. -selectedjob=127.0.0.1;SAMPLE-1 opens it.
-- BottomHole reads its first two channels as pumped volume (m³) and concentration.
INSERT INTO joblist (identifier, name, startjob, stopjob) VALUES
  ('SAMPLE-1', 'Sample job', '2024-05-06 08:00:00', '2024-05-06 09:00:00')
ON CONFLICT (identifier) DO NOTHING;

INSERT INTO unitlist (identifier, id, name, nameuser) VALUES
  ('SAMPLE-1', 'COM1', 'Recorder', 'en-US:Recorder,')
ON CONFLICT (identifier, id) DO NOTHING;

CREATE TABLE IF NOT EXISTS ch_sample_1_com1 (position serial, name text PRIMARY KEY, nameuser text NOT NULL DEFAULT '', unit text NOT NULL DEFAULT '');
INSERT INTO ch_sample_1_com1 (name, nameuser, unit) VALUES
  ('Volume', 'en-US:Pumped volume,', 'm³'),
  ('Concentration', 'en-US:Concentration,', 'kg/m³'),
  ('Pressure', 'en-US:Bottom-hole pressure,', 'bar'),
  ('Temperature', 'en-US:Bottom-hole temperature,', '°C')
ON CONFLICT (name) DO NOTHING;

CREATE TABLE IF NOT EXISTS dt_sample_1_com1 (id serial PRIMARY KEY, datetime timestamp NOT NULL,
  "Volume" real, "Volume_1" real, "Concentration" real, "Concentration_1" real,
  "Pressure" real, "Pressure_1" real, "Temperature" real, "Temperature_1" real);
INSERT INTO dt_sample_1_com1 (id, datetime, "Volume", "Concentration", "Pressure", "Temperature")
SELECT i, timestamp '2024-05-06 08:00:00' + (i - 1) * interval '1 minute', (i - 1) * 0.5,
  CASE WHEN i <= 20 THEN 0 ELSE 120 END, 250 + i, 60 + i * 0.25
FROM generate_series(1, 60) AS i
ON CONFLICT (id) DO NOTHING;

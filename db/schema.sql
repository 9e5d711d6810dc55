-- The program's tables (MariaDB). Later parts add the tables their files use.

-- audit rows written for records that declare a history type, and by the dictionary editor
CREATE TABLE IF NOT EXISTS history (
  id       int unsigned auto_increment primary key,
  objectId int unsigned NULL,
  type     int unsigned NULL,
  text     text NULL,
  userId   int unsigned NULL,
  refValue int NULL,
  date     datetime NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS cancel_reasons (
  id    int unsigned auto_increment primary key,
  code  varchar(255) NULL,
  name  varchar(255) NULL,
  mcode int NULL
);

-- weekly notes: a null employee marks the note shared by all
CREATE TABLE IF NOT EXISTS employee_notes (
  id       int unsigned auto_increment primary key,
  weekdate date NULL,
  employee int unsigned NULL,
  text     text NULL
);

-- no id column: every row reads with id 0 (MemberVersion.Load derives a CP row from an F5588 one)
CREATE TABLE IF NOT EXISTS member_versions (
  client int unsigned NULL,
  code   varchar(255) NULL,
  date   date NULL,
  year   int unsigned NULL,
  text   text NULL
);

CREATE TABLE IF NOT EXISTS client_filters (
  id      int unsigned auto_increment primary key,
  userId  int unsigned NULL,
  name    varchar(255) NULL,
  program varchar(255) NULL
);

CREATE TABLE IF NOT EXISTS cultures (
  id   int unsigned auto_increment primary key,
  name varchar(255) NULL
);

CREATE TABLE IF NOT EXISTS comments (
  id   int unsigned auto_increment primary key,
  type int NULL,
  text text NULL,
  gr   int NULL
);

CREATE TABLE IF NOT EXISTS eligibility (
  id            int unsigned auto_increment primary key,
  member        varchar(255) NULL,
  dob           date NULL,
  lastname      varchar(255) NULL,
  firstname     varchar(255) NULL,
  middle        varchar(255) NULL,
  address1      varchar(255) NULL,
  address2      varchar(255) NULL,
  city          varchar(255) NULL,
  state         varchar(255) NULL,
  zip           varchar(255) NULL,
  eligible      int unsigned NULL,
  provider_name varchar(255) NULL,
  date          datetime NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- claim results (ICN)
CREATE TABLE IF NOT EXISTS vicnclaims (
  id          int unsigned auto_increment primary key,
  icn         bigint unsigned NULL,
  provider    varchar(255) NULL,
  tcn         bigint unsigned NULL,
  member      varchar(255) NULL,
  startDate   datetime NULL,
  throughDate datetime NULL,
  status      varchar(255) NULL,
  amount      float NULL,
  daterecord  datetime NULL
);

-- visits: start keeps the time of day on 0001-01-01, step is Common.StepType.Type, len the units,
-- status 0 None 1 Planned 2 Visited 3 Billable 4 Cancelled (5 Volonteer for PCS)
CREATE TABLE IF NOT EXISTS rn_visits (
  id             int unsigned auto_increment primary key,
  client         int unsigned NULL,
  employee       int unsigned NULL,
  cosignemployee int unsigned NULL,
  date           date NULL,
  start          datetime NULL,
  step           int unsigned NULL,
  len            int unsigned NULL,
  status         int unsigned NULL,
  adm            int unsigned NULL,
  warning        int unsigned NULL,
  creason        int unsigned NULL,
  letter         int unsigned NULL
);

CREATE TABLE IF NOT EXISTS selrabex_visits (
  id          int unsigned auto_increment primary key,
  client      int unsigned NULL,
  employee    int unsigned NULL,
  date        date NULL,
  start       datetime NULL,
  step        int unsigned NULL,
  len         int unsigned NULL,
  status      int unsigned NULL,
  warning     int unsigned NULL,
  billingrate float NULL,
  code        varchar(255) NULL,
  subType     int NULL,
  letter      int unsigned NULL,
  creason     int unsigned NULL
);

-- days of a client a user changed by hand: the schedule copy leaves them alone
CREATE TABLE IF NOT EXISTS visits_custom (
  id     int unsigned auto_increment primary key,
  client int unsigned NULL,
  date   date NULL,
  userId int unsigned NULL
);

-- office work of employees
CREATE TABLE IF NOT EXISTS emp_visits (
  id       int unsigned auto_increment primary key,
  employee int unsigned NULL,
  date     date NULL,
  start    datetime NULL,
  step     int unsigned NULL,
  len      int unsigned NULL,
  status   int unsigned NULL
);

-- documents attached to RN visits
CREATE TABLE IF NOT EXISTS secured_docs (
  id      int unsigned auto_increment primary key,
  rnvisit int unsigned NOT NULL,
  name    varchar(255) NULL
);

-- adult day health attendance by remote client id
CREATE TABLE IF NOT EXISTS pcs_adh_info (
  id            int unsigned auto_increment primary key,
  remote_client int NOT NULL,
  date          date NOT NULL
);

-- the billing unit (KDC.DomainModel.Cloud.Common.PCSUnitType) of a Medicaid number under a provider
-- type, from date on
CREATE TABLE IF NOT EXISTS client_billing_info (
  id            int unsigned auto_increment primary key,
  medicaid      varchar(255) NOT NULL,
  provider_type int unsigned NOT NULL,
  date          date NOT NULL,
  unit_type     int unsigned NOT NULL
);

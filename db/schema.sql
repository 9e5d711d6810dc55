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

-- Clients, employees, programs and users (Client, Employee, Billing.MedicaidProvider, CommonUserService)
CREATE TABLE IF NOT EXISTS clients (
  id           int unsigned auto_increment primary key,
  LastName     varchar(255) NULL,
  FirstName    varchar(255) NULL,
  MidName      varchar(255) NULL,
  Medicaid     varchar(255) NULL,
  SSN          varchar(11) NULL,
  DBirth       date NULL,
  RealBirthday date NULL,
  DReferral    date NULL,
  DContact     date NULL,
  Doctor       int unsigned NULL,
  Race         varchar(255) NULL,
  Marital      varchar(255) NULL,
  RemoteId     int NULL,
  CaseManager  int unsigned NULL,
  phone1       varchar(255) NULL,
  phone2       varchar(255) NULL
);

-- a client is active from enrolled up to the day before discharged
CREATE TABLE IF NOT EXISTS client_enrollments (
  id         int unsigned auto_increment primary key,
  client     int unsigned NOT NULL,
  enrolled   date NOT NULL,
  discharged date NULL
);

-- the program (medicaid_providers.id) from date on, with the authorised units a week and their step
CREATE TABLE IF NOT EXISTS client_programs (
  id      int unsigned auto_increment primary key,
  client  int unsigned NOT NULL,
  date    date NOT NULL,
  program int unsigned NOT NULL,
  units   int unsigned NULL,
  unit    int unsigned NULL
);

CREATE TABLE IF NOT EXISTS client_addresses (
  id      int unsigned auto_increment primary key,
  client  int unsigned NOT NULL,
  kind    varchar(10) NOT NULL,
  address varchar(255) NULL,
  room    varchar(255) NULL,
  city    varchar(255) NULL,
  state   varchar(255) NULL,
  zip     varchar(255) NULL,
  county  varchar(255) NULL
);

CREATE TABLE IF NOT EXISTS case_managers (
  id        int unsigned auto_increment primary key,
  name      varchar(255) NULL,
  phone     varchar(255) NULL,
  phone_ext varchar(255) NULL,
  fax       varchar(255) NULL
);

CREATE TABLE IF NOT EXISTS employees (
  id          int unsigned auto_increment primary key,
  personal_id int unsigned NULL,
  LastName    varchar(255) NULL,
  FirstName   varchar(255) NULL,
  SSN         varchar(11) NULL,
  application date NULL,
  phone1      varchar(255) NULL,
  phone2      varchar(255) NULL,
  address     varchar(255) NULL,
  room        varchar(255) NULL,
  city        varchar(255) NULL,
  state       varchar(255) NULL,
  zip         varchar(255) NULL
);

CREATE TABLE IF NOT EXISTS employee_enrollments (
  id         int unsigned auto_increment primary key,
  employee   int unsigned NOT NULL,
  enrolled   date NOT NULL,
  discharged date NULL
);

CREATE TABLE IF NOT EXISTS medicaid_providers (
  id          int unsigned auto_increment primary key,
  type        int unsigned NOT NULL DEFAULT 0,
  name        varchar(255) NULL,
  alias       varchar(255) NULL,
  provider_id varchar(255) NULL,
  city        varchar(255) NULL,
  address     varchar(255) NULL,
  phones      varchar(255) NULL,
  faxes       varchar(255) NULL,
  hidden      tinyint NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS userlist (
  id       int unsigned auto_increment primary key,
  name     varchar(255) NULL,
  roles    varchar(255) NULL,
  password varchar(255) NULL  -- Base64 of the SHA-256, set from the Users dictionary
);

-- the user named by the setting CurrentUser
INSERT IGNORE INTO userlist (id, name, roles) VALUES (1, 'admin', 'screening');

-- the doctor (clients.Doctor) and location lists the report filter offers
CREATE TABLE IF NOT EXISTS doctors (
  id    int unsigned auto_increment primary key,
  name  varchar(255) NULL,
  phone varchar(255) NULL
);

CREATE TABLE IF NOT EXISTS locations (
  id   int unsigned auto_increment primary key,
  name varchar(255) NULL
);

-- the employee form: lookup lists (LookupFacade), photos (EmpPicture), expiring credentials (Employee.ExpiredValue)
CREATE TABLE IF NOT EXISTS lookup_values (
  id    int unsigned auto_increment primary key,
  type  int unsigned NOT NULL,
  value varchar(255) NULL,
  sort  int NULL
);

CREATE TABLE IF NOT EXISTS employee_pictures (
  employee int unsigned primary key,
  picture  mediumblob NULL
);

CREATE TABLE IF NOT EXISTS expired_kinds (
  id   int unsigned auto_increment primary key,
  name varchar(255) NULL
);

CREATE TABLE IF NOT EXISTS expired_values (
  id       int unsigned auto_increment primary key,
  kind     int unsigned NOT NULL,
  employee int unsigned NOT NULL,
  date     date NULL,
  note     varchar(255) NULL
);

-- the second database `personal` (db/setup.sh makes it): applications, enrolments, the employees' charts
CREATE TABLE IF NOT EXISTS personal.employees (
  id          int unsigned auto_increment primary key,
  app_changed datetime NULL
);

CREATE TABLE IF NOT EXISTS personal.dep_application (
  id         int unsigned auto_increment primary key,
  department int unsigned NULL,
  employee   int unsigned NULL
);

CREATE TABLE IF NOT EXISTS personal.dep_enroll (
  id         int unsigned auto_increment primary key,
  date       date NULL,
  employee   int unsigned NULL,
  department int unsigned NULL
);

CREATE TABLE IF NOT EXISTS personal.chart_types (
  id   int unsigned auto_increment primary key,
  name varchar(255) NULL
);

CREATE TABLE IF NOT EXISTS personal.chart_items (
  id       int unsigned auto_increment primary key,
  employee int unsigned NOT NULL,
  type     int unsigned NOT NULL,
  user     int unsigned NULL,
  created  datetime NULL
);

-- the employee form's members of the employee row, and the employees' enrollments (personal.dep_enroll) by employee id
ALTER TABLE employees ADD COLUMN IF NOT EXISTS sex int unsigned NULL, ADD COLUMN IF NOT EXISTS county int unsigned NULL,
  ADD COLUMN IF NOT EXISTS cultures varchar(255) NULL, ADD COLUMN IF NOT EXISTS sv_visit tinyint NULL,
  ADD COLUMN IF NOT EXISTS selrabex_visit tinyint NULL, ADD COLUMN IF NOT EXISTS admin_visit tinyint NULL;

CREATE OR REPLACE VIEW employee_enroll AS
  SELECT d.id, d.date, d.department, e.id AS employee FROM personal.dep_enroll d JOIN employees e ON e.personal_id = d.employee
  WHERE d.department = 3;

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

CREATE TABLE IF NOT EXISTS billing__refferals (
  id   int unsigned auto_increment primary key,
  name varchar(255) NULL
);

-- one screening per SSN (written 123-45-6789)
CREATE TABLE IF NOT EXISTS billing__screeningforms (
  id        int unsigned auto_increment primary key,
  lastname  varchar(255) NULL,
  firstname varchar(255) NULL,
  ssn       varchar(11) NULL,
  refferal  int unsigned NULL,
  username  varchar(255) NULL
);


-- emergency contacts 1 and 2 of a client
CREATE TABLE IF NOT EXISTS client_contacts (
  id         int unsigned auto_increment primary key,
  client     int unsigned NOT NULL,
  number     int NOT NULL,
  name       varchar(255) NULL,
  relation   varchar(255) NULL,
  home_phone varchar(255) NULL,
  work_phone varchar(255) NULL,
  address    varchar(255) NULL
);

-- nurses by their remote id (sv_visits.nurseId, rnId), and the supervising RNs 1 and 2 of a client
CREATE TABLE IF NOT EXISTS nurses (
  id   int unsigned primary key,
  name varchar(255) NULL
);

CREATE TABLE IF NOT EXISTS client_nurses (
  id     int unsigned auto_increment primary key,
  client int unsigned NOT NULL,
  number int NOT NULL,
  nurse  int unsigned NOT NULL
);

CREATE TABLE IF NOT EXISTS client_allergies (
  id      int unsigned auto_increment primary key,
  client  int unsigned NOT NULL,
  allergy varchar(255) NOT NULL
);

-- a client's ICD records: the codes written on one date make one record
CREATE TABLE IF NOT EXISTS client_icd_codes (
  id          int unsigned auto_increment primary key,
  client      int unsigned NOT NULL,
  date        date NOT NULL,
  code        varchar(20) NULL,
  description varchar(255) NULL
);

-- a client's medication lists: the lines written on one date make one list
CREATE TABLE IF NOT EXISTS client_medications (
  id     int unsigned auto_increment primary key,
  client int unsigned NOT NULL,
  date   date NOT NULL,
  name   varchar(255) NULL,
  dose   varchar(255) NULL
);

-- emergency-room visits, by the client's RemoteId
CREATE TABLE IF NOT EXISTS client_emergency_rooms (
  id            int unsigned auto_increment primary key,
  remote_client int NOT NULL,
  date          date NOT NULL,
  hospital      varchar(255) NULL,
  note          varchar(255) NULL
);

-- the care plans of a client: the form version from date on; the plan's field values are the
-- rows of client_ccp_records whose owner is the plan
CREATE TABLE IF NOT EXISTS client_ccp (
  id      int unsigned auto_increment primary key,
  client  int unsigned NOT NULL,
  date    date NOT NULL,
  version int NOT NULL DEFAULT 2
);

CREATE TABLE IF NOT EXISTS client_ccp_records (
  id    int unsigned auto_increment primary key,
  owner int unsigned NOT NULL,
  code  varchar(50) NOT NULL,
  text  text NULL
);

-- a client's insurance; parts and payors ticked with 1, directives 1 yes 2 no
CREATE TABLE IF NOT EXISTS client_insurance (
  id                 int unsigned auto_increment primary key,
  client             int unsigned NOT NULL,
  medicare           varchar(255) NULL,
  medicare_a         tinyint NULL,
  medicare_b         tinyint NULL,
  medicare_c         tinyint NULL,
  medicare_d         tinyint NULL,
  private_pay        tinyint NULL,
  indigent           tinyint NULL,
  private_insurance  varchar(255) NULL,
  advance_directives int NULL,
  living_will        int NULL
);

CREATE TABLE IF NOT EXISTS pharmacies (
  id        int unsigned auto_increment primary key,
  name      varchar(255) NULL,
  phone     varchar(255) NULL,
  phone_ext varchar(255) NULL,
  fax       varchar(255) NULL,
  fax_ext   varchar(255) NULL
);

-- the preferred hospitals 1 and 2 of a client
CREATE TABLE IF NOT EXISTS client_hospitals (
  id     int unsigned auto_increment primary key,
  client int unsigned NOT NULL,
  number int NOT NULL,
  name   varchar(255) NULL
);

-- a client's sex (M/F) and pharmacy; a doctor's phones, UPIN and address
ALTER TABLE clients ADD COLUMN IF NOT EXISTS Sex varchar(1) NULL, ADD COLUMN IF NOT EXISTS Pharmacy int unsigned NULL;
ALTER TABLE doctors ADD COLUMN IF NOT EXISTS phone varchar(255) NULL, ADD COLUMN IF NOT EXISTS phone_ext varchar(255) NULL,
  ADD COLUMN IF NOT EXISTS fax varchar(255) NULL, ADD COLUMN IF NOT EXISTS fax_ext varchar(255) NULL,
  ADD COLUMN IF NOT EXISTS upin varchar(255) NULL, ADD COLUMN IF NOT EXISTS address varchar(255) NULL;

-- supervisory visits (SELRABEX.SVVisit) with their check/number fields (sv_visits_d) and text fields (sv_visits_s)
CREATE TABLE IF NOT EXISTS sv_visits (
  id               int unsigned auto_increment primary key,
  client           int unsigned NULL,
  date             date NULL,
  userrecord       int unsigned NULL,
  daterecord       datetime NULL,
  nurseId          int NULL,
  rnId             int NULL,
  publishId        varchar(255) NULL,
  general          int unsigned NULL,
  activityLevel    int unsigned NULL,
  assistanceNeeded int unsigned NULL,
  vital1           varchar(10) NULL,
  vital2           varchar(10) NULL,
  vital3           varchar(10) NULL,
  vital4           varchar(10) NULL,
  vital5           varchar(10) NULL,
  vital6           varchar(10) NULL,
  vital7           varchar(10) NULL,
  comments         text NULL,
  signature        mediumtext NULL,
  signDate         varchar(255) NULL,
  datePCP          date NULL,
  dateSV           date NULL
);

CREATE TABLE IF NOT EXISTS sv_visits_d (
  id     int unsigned auto_increment primary key,
  visit  int unsigned NULL,
  member varchar(50) NULL,
  value  int unsigned NULL
);

CREATE TABLE IF NOT EXISTS sv_visits_s (
  id     int unsigned auto_increment primary key,
  visit  int unsigned NULL,
  member varchar(50) NULL,
  value  text NULL
);



-- letters to the case managers (Letter), each with one content row in mif or ccnf; print_records notes who printed what
CREATE TABLE IF NOT EXISTS letters (
  id     int unsigned auto_increment primary key,
  date   date NULL,
  type   int unsigned NULL,
  client int unsigned NULL
);

CREATE TABLE IF NOT EXISTS mif (
  id          int unsigned auto_increment primary key,
  letter      int unsigned NULL,
  date        date NULL,
  client      int unsigned NULL,
  member      varchar(255) NULL,
  medicaid    varchar(255) NULL,
  cmname      varchar(255) NULL,
  type        int unsigned NULL,
  serviceType int unsigned NULL,
  direction   int unsigned NULL,
  resp        int unsigned NULL,
  c_checks    varchar(255) NULL,
  provider    varchar(255) NULL,
  c_date      date NULL,
  d_date      date NULL,
  c_text      text NULL,
  d_text      text NULL,
  comment     text NULL
);

CREATE TABLE IF NOT EXISTS ccnf (
  id      int unsigned auto_increment primary key,
  letter  int unsigned NULL,
  date    date NULL,
  client  int unsigned NULL,
  type    int unsigned NULL,
  version int NULL,
  c_date  date NULL,
  d_date  date NULL,
  comment text NULL,
  d_text  text NULL
);

CREATE TABLE IF NOT EXISTS print_records (
  id        int unsigned auto_increment primary key,
  type      varchar(255) NULL,
  printId   int unsigned NULL,
  printCode varchar(255) NULL,
  userId    int unsigned NULL,
  date      datetime NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- notes on a client and a date: printed on the attendance reports (report_notes), the clients' feedback (client_notes)
CREATE TABLE IF NOT EXISTS report_notes (
  id     int unsigned auto_increment primary key,
  client int unsigned NOT NULL,
  date   date NOT NULL,
  text   text NULL
);

CREATE TABLE IF NOT EXISTS client_notes (
  id     int unsigned auto_increment primary key,
  client int unsigned NOT NULL,
  date   date NOT NULL,
  text   text NULL
);

-- a client's weekly service plans, in force from date to dateto (open when null), and their lines:
-- a service code, its units a day, and the plan of seven characters, Sunday first, 'H' on a service day
CREATE TABLE IF NOT EXISTS client_schedules (
  id     int unsigned auto_increment primary key,
  client int unsigned NOT NULL,
  date   date NOT NULL,
  dateto date NULL
);

CREATE TABLE IF NOT EXISTS client_schedule_lines (
  id       int unsigned auto_increment primary key,
  schedule int unsigned NOT NULL,
  code     varchar(32) NULL,
  len      int unsigned NULL,
  plan     char(7) NULL
);

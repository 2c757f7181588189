-- Stand-in for SQL Server: the tables behind the stored procedures, and a small made-up seed.
-- Dates are stored as text 'yyyy-MM-dd HH:mm:ss'; statuses as enMusterStatus numbers
-- (0 pending, 1 approved, 2 rejected).
PRAGMA foreign_keys = ON;

CREATE TABLE Employee (
    Emp_Id INTEGER PRIMARY KEY, EmpName TEXT NOT NULL, UserName TEXT NOT NULL UNIQUE,
    Password TEXT NOT NULL, OrgCode TEXT NOT NULL, Manager_Id INTEGER REFERENCES Employee,
    Identification TEXT, FireBaseId TEXT);

-- Sign-ins, and tracked points (IsTrackRecord 1) with their remark.
CREATE TABLE Signin (
    Signin_Id INTEGER PRIMARY KEY, Emp_Id INTEGER NOT NULL REFERENCES Employee,
    Latitude REAL NOT NULL, Longitude REAL NOT NULL, Entry_Date DATETIME NOT NULL,
    Identification TEXT, Remark TEXT, IsTrackRecord INTEGER NOT NULL DEFAULT 0);

-- Each day's first and last sign-in.
CREATE VIEW DailyAttendance AS
    SELECT Emp_Id, date(Entry_Date) AS Day, min(Entry_Date) AS InTime, max(Entry_Date) AS OutTime
    FROM Signin WHERE IsTrackRecord = 0 GROUP BY Emp_Id, date(Entry_Date);

CREATE TABLE AttendanceLocation (
    Location_Id INTEGER PRIMARY KEY, Org_Id INTEGER NOT NULL, Description TEXT NOT NULL,
    Remark TEXT, Address TEXT, Longitude REAL NOT NULL, Latitude REAL NOT NULL, Status INTEGER NOT NULL);

CREATE TABLE MusterType (MusterApp_Type INTEGER PRIMARY KEY, MusterApp_Desc TEXT NOT NULL);

CREATE TABLE LeaveType (LeaveType_Id INTEGER PRIMARY KEY, LeaveType_Desc TEXT NOT NULL);

CREATE TABLE MusterApplication (
    MusterApp_Id INTEGER PRIMARY KEY, Emp_Id INTEGER NOT NULL REFERENCES Employee,
    Muster_Date DATETIME NOT NULL, Application_Type INTEGER NOT NULL REFERENCES MusterType,
    Reason TEXT, SIOT TEXT, LogType TEXT, SubmitTo INTEGER NOT NULL REFERENCES Employee,
    Status INTEGER NOT NULL DEFAULT 0, ApproveBy INTEGER REFERENCES Employee, Remark TEXT);

CREATE TABLE LeaveApplication (
    LeaveApp_Id INTEGER PRIMARY KEY, Emp_Id INTEGER NOT NULL REFERENCES Employee,
    Leave_Type INTEGER NOT NULL REFERENCES LeaveType, From_Date DATETIME NOT NULL,
    To_Date DATETIME NOT NULL CHECK (To_Date >= From_Date), Reason TEXT,
    SubmitTo INTEGER NOT NULL REFERENCES Employee, Appl_Type INTEGER NOT NULL,
    Status INTEGER NOT NULL DEFAULT 0, ApproveBy INTEGER REFERENCES Employee, Remark TEXT);

CREATE TABLE ModuleVersion (Module_Id INTEGER PRIMARY KEY, Module_Name TEXT NOT NULL, Version TEXT NOT NULL);

INSERT INTO Employee (Emp_Id, EmpName, UserName, Password, OrgCode, Manager_Id, FireBaseId) VALUES
    (1, 'Asha Rao', 'asha', 'asha@123', 'HR01', NULL, 'fb-asha'),
    (2, 'Ravi Kumar', 'ravi', 'ravi@123', 'HR01', 1, 'fb-ravi'),
    (3, 'Meera Shah', 'meera', 'meera@123', 'HR01', 1, 'fb-meera');
INSERT INTO AttendanceLocation VALUES
    (1, 1, 'Head office', 'Main gate', '12 Park Street', 72.8777, 19.076, 1),
    (2, 1, 'Warehouse', 'Loading bay', '4 Dock Road', 72.95, 19.2, 1);
INSERT INTO MusterType VALUES (1, 'Forgot to sign in'), (2, 'Out on duty'), (3, 'Device problem');
INSERT INTO LeaveType VALUES (1, 'Casual leave'), (2, 'Sick leave'), (3, 'Earned leave');
INSERT INTO ModuleVersion VALUES (1, 'Attendance app', '2.3.1');

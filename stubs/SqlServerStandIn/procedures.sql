-- Stand-in for SQL Server: the stored procedures, each the SQLite text under "-- PROCEDURE name".
-- @names are the caller's parameters (NULL when left out); a SELECT whose columns are all named
-- "@..." sets those output parameters.

-- PROCEDURE SP_APK_GetLoginDetails
UPDATE Employee SET Identification = @Identification, FireBaseId = @FireBaseId
WHERE UserName = @UserName AND Password = @Password AND OrgCode = @OrgCode;
SELECT Emp_Id, EmpName, OrgCode, Manager_Id, Identification, FireBaseId FROM Employee
WHERE UserName = @UserName AND Password = @Password AND OrgCode = @OrgCode;

-- PROCEDURE SP_Web_UpdatePassword
-- @MessageCode: 1 changed, 0 the old password did not match.
SELECT CAST(count(*) AS TEXT) AS [@MessageCode] FROM Employee WHERE UserName = @UserName AND Password = @OldPassword;
UPDATE Employee SET Password = @NewPassword WHERE UserName = @UserName AND Password = @OldPassword;

-- PROCEDURE SP_APK_Signin
INSERT INTO Signin (Emp_Id, Latitude, Longitude, Entry_Date, Identification, Remark, IsTrackRecord)
VALUES (@Emp_Id, @Latitude, @Longitude, @Entry_Date, @Identification, @Remark, coalesce(@IsTrackRecord, 0));
SELECT * FROM Signin WHERE Signin_Id = last_insert_rowid();

-- PROCEDURE SP_APK_GetSigninStatus
SELECT * FROM Signin WHERE Emp_Id = @Emp_Id AND IsTrackRecord = 0 AND date(Entry_Date) = date(@Entry_Date) ORDER BY Entry_Date;
SELECT * FROM Signin WHERE Emp_Id = @Emp_Id AND IsTrackRecord = 1 AND date(Entry_Date) = date(@Entry_Date) ORDER BY Entry_Date;

-- PROCEDURE SP_APK_InsertLocations
-- Each parameter holds one "•"-terminated field per location, in the same order.
WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < length(@Emp_Id) - length(replace(@Emp_Id, '•', '')))
INSERT INTO Signin (Emp_Id, Latitude, Longitude, Entry_Date, Identification, Remark, IsTrackRecord)
SELECT split_part(@Emp_Id, '•', i), split_part(@Latitude, '•', i), split_part(@Longitude, '•', i),
       to_datetime(split_part(@Entry_Date, '•', i)), split_part(@Identification, '•', i), trim(split_part(@Remark, '•', i)), 1
FROM n WHERE i <= length(@Emp_Id) - length(replace(@Emp_Id, '•', ''));
SELECT * FROM Signin WHERE Signin_Id > last_insert_rowid() - changes() ORDER BY Signin_Id;

-- PROCEDURE SP_GetLocationDetailsByEmp
-- Only the employee and the employee's manager may view.
SELECT Emp_Id, EmpName FROM Employee WHERE Emp_Id = @EmpId AND @Emp_Id_Viewer IN (Emp_Id, Manager_Id);
SELECT s.* FROM Signin s JOIN Employee e ON e.Emp_Id = s.Emp_Id AND @Emp_Id_Viewer IN (e.Emp_Id, e.Manager_Id)
WHERE s.Emp_Id = @EmpId AND s.IsTrackRecord = 0 AND date(s.Entry_Date) = date(@Date) ORDER BY s.Entry_Date;
SELECT s.* FROM Signin s JOIN Employee e ON e.Emp_Id = s.Emp_Id AND @Emp_Id_Viewer IN (e.Emp_Id, e.Manager_Id)
WHERE s.Emp_Id = @EmpId AND s.IsTrackRecord = 1 AND date(s.Entry_Date) = date(@Date) ORDER BY s.Entry_Date;

-- PROCEDURE SP_Apk_GetAllLocationDetailsByEmp
SELECT * FROM Signin WHERE Emp_Id = @EmpId AND IsTrackRecord = 0 AND date(Entry_Date) = date(@Date) ORDER BY Entry_Date;
SELECT * FROM Signin WHERE Emp_Id = @EmpId AND IsTrackRecord = 1 AND date(Entry_Date) = date(@Date) ORDER BY Entry_Date;

-- PROCEDURE SP_Web_GetLocationList
SELECT Location_Id, Description, Remark, Address, Longitude, Latitude, Status FROM AttendanceLocation
WHERE Org_Id = @GUID ORDER BY Location_Id;

-- PROCEDURE SP_Web_GetSubmittToEmployees
SELECT m.Emp_Id, m.EmpName FROM Employee e JOIN Employee m ON m.Emp_Id = e.Manager_Id WHERE e.Emp_Id = @EmpId;

-- PROCEDURE SP_GetEmployeesByEmpId
SELECT Emp_Id, EmpName, OrgCode, Manager_Id FROM Employee WHERE Emp_Id = @Emp_Id;

-- PROCEDURE SP_GetAttendanceDetailByMonth
-- One row for each day attended in @Date's month.
SELECT Emp_Id, Day, InTime, OutTime FROM DailyAttendance
WHERE Emp_Id = @Emp_Id AND strftime('%Y-%m', Day) = strftime('%Y-%m', @Date) ORDER BY Day;

-- PROCEDURE SP_Web_GetLeaveTypes
SELECT LeaveType_Id AS Status_Id, LeaveType_Desc AS Status_Desc FROM LeaveType ORDER BY LeaveType_Id;

-- PROCEDURE SP_APK_GetEmployeesFireBaseIdList
SELECT Emp_Id, EmpName, FireBaseId FROM Employee
WHERE (@EmpId IS NULL OR Emp_Id = @EmpId)
  AND (@QuamaSepIds IS NULL
       OR (@ExecuteType = 'EmployeeIds' AND ',' || @QuamaSepIds || ',' LIKE '%,' || Emp_Id || ',%')
       OR (@ExecuteType = 'LeaveApplicationIds' AND Emp_Id IN
           (SELECT Emp_Id FROM LeaveApplication WHERE ',' || @QuamaSepIds || ',' LIKE '%,' || LeaveApp_Id || ',%')))
ORDER BY Emp_Id;

-- PROCEDURE SP_Web_GetMusterType
SELECT MusterApp_Type, MusterApp_Desc FROM MusterType ORDER BY MusterApp_Type;

-- PROCEDURE SP_Web_GetMusterInOutTimeForCurrentMonth
SELECT Day, InTime, OutTime FROM DailyAttendance
WHERE Emp_Id = @EmpId AND Day >= date(@SelectedDate, 'start of month', printf('-%d months', @prevNumberOfMonths))
  AND Day <= date(@SelectedDate)
ORDER BY Day;

-- PROCEDURE SP_MusterApp_InsertUpdate
-- @MusterApp_Id 0 stores a new pending application; another id replaces that application.
INSERT OR REPLACE INTO MusterApplication (MusterApp_Id, Emp_Id, Muster_Date, Application_Type, Reason, SIOT, LogType, SubmitTo)
VALUES (nullif(@MusterApp_Id, 0), @Emp_Id, @Muster_date, @Application_Type, @Reason, @SIOT, @LogType, @SubmitTo);

-- PROCEDURE SP_Web_LeaveApp_InsertUpdate
-- @LeaveApp_Id 0 stores a new pending application; another id replaces that application.
INSERT OR REPLACE INTO LeaveApplication (LeaveApp_Id, Emp_Id, Leave_Type, From_Date, To_Date, Reason, SubmitTo, Appl_Type)
VALUES (nullif(@LeaveApp_Id, 0), @Emp_Id, @Leave_Type, @From_Date, @To_Date, @Reason, @SubmitTo, @Appl_Type);

-- PROCEDURE SP_Web_GetLeaveStatus
-- Per leave type, the days of this year's approved and pending leave.
SELECT t.LeaveType_Id, t.LeaveType_Desc,
       CAST(total(CASE a.Status WHEN 1 THEN julianday(date(a.To_Date)) - julianday(date(a.From_Date)) + 1 END) AS INTEGER) AS ApprovedDays,
       CAST(total(CASE a.Status WHEN 0 THEN julianday(date(a.To_Date)) - julianday(date(a.From_Date)) + 1 END) AS INTEGER) AS PendingDays
FROM LeaveType t LEFT JOIN LeaveApplication a ON a.Leave_Type = t.LeaveType_Id AND a.Emp_Id = @EmpId
     AND strftime('%Y', a.From_Date) = strftime('%Y', 'now', 'localtime')
GROUP BY t.LeaveType_Id ORDER BY t.LeaveType_Id;

-- PROCEDURE sp_Web_GetMusterApplications
-- @DispalyMode 0: the employee's own applications; 1: those submitted to the employee.
SELECT a.*, e.EmpName, t.MusterApp_Desc FROM MusterApplication a
JOIN Employee e ON e.Emp_Id = a.Emp_Id JOIN MusterType t ON t.MusterApp_Type = a.Application_Type
WHERE a.Status = @Status AND CASE @DispalyMode WHEN 0 THEN a.Emp_Id WHEN 1 THEN a.SubmitTo END = @Emp_Id
ORDER BY a.MusterApp_Id;

-- PROCEDURE sp_Web_GetLeavesApplications
-- @Dmode 0: the employee's own applications; 1: those submitted to the employee.
SELECT a.*, e.EmpName, t.LeaveType_Desc FROM LeaveApplication a
JOIN Employee e ON e.Emp_Id = a.Emp_Id JOIN LeaveType t ON t.LeaveType_Id = a.Leave_Type
WHERE a.Status = @Status AND a.Appl_Type = @Appl_Type AND CASE @Dmode WHEN 0 THEN a.Emp_Id WHEN 1 THEN a.SubmitTo END = @Emp_Id
ORDER BY a.LeaveApp_Id;

-- PROCEDURE sp_web_MusterApproval
UPDATE MusterApplication SET Status = @Status, ApproveBy = @Appby, Remark = @Remark
WHERE MusterApp_Id = @Must_App_Id AND Emp_Id = @Emp_Id AND date(Muster_Date) = date(@AppForDate);

-- PROCEDURE SP_LeaveApproval
UPDATE LeaveApplication SET Status = @Status, ApproveBy = @Appby, Remark = @Remark WHERE LeaveApp_Id = @LID;

-- PROCEDURE Admintool..Sp_CheckVersion
SELECT Module_Id, Module_Name, Version FROM ModuleVersion WHERE Module_Id = @Module_Id;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using HighriseHRDataAccessLayer;
using HighriseHREntity;
using SqlServerStandIn;
using Xunit;

// SqlHelper.strConnectionString is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HighriseHR.Tests
{
    /// <summary>
    /// Each test gets a fresh stand-in database (seed: employee 1 Asha manages 2 Ravi and 3 Meera)
    /// and calls the DL classes as a caller would.
    /// </summary>
    public class DataAccessTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port, which Port reads back for the
        /// connection string.
        /// </summary>
        readonly StandInServer server = new StandInServer(0);

        public DataAccessTests()
        {
            SqlHelper.strConnectionString = $"Data Source=127.0.0.1,{server.Port};User ID=hr;Password=hr;Encrypt=False";
        }

        public void Dispose() => server.Dispose();

        /// <summary>
        /// Always submits leave type 1 to manager 1. The dates pass through unchanged, so the last
        /// test can send a range that ends before it starts.
        /// </summary>
        static int ApplyLeave(int empId, DateTime from, DateTime to) =>
            new ApplicationDL().SaveLeaveApplication(new LeaveApplication
            { EmpId = empId, LeaveTypeId = 1, Fromdate = from, Todate = to, ReasonRemarkDesc = "Family function", ManagerId = 1 });

        /// <summary>
        /// Always today's date, sign-in time 09:30 and reason 1, submitted to manager 1; returns
        /// the stored row count the DL reports.
        /// </summary>
        static int ApplyMuster(int empId) =>
            new ApplicationDL().SaveMusterApplication(new MusterApplication
            { EmpId = empId, date = DateTime.Today, ReasonId = 1, ReasonRemarkDesc = "Phone was off", time = "09:30", ApplicationFor = "In", ManagerId = 1 });

        // Login

        [Fact]
        public void ValidateLogin_ReturnsTheEmployeeWithItsNewDevice()
        {
            DataTable user = new LoginDL().ValidateLogin("ravi", "ravi@123", "HR01", "device-7", "fb-7");

            Assert.Equal(2L, user.Rows[0]["Emp_Id"]);
            // The row carries the Firebase id passed to this call, not Ravi's seeded fb-ravi.
            Assert.Equal("fb-7", user.Rows[0]["FireBaseId"]);
        }

        [Fact]
        public void ChangePassword_TheNewPasswordLogsIn()
        {
            LoginDL login = new LoginDL();

            // A matching old password gives 1; logging in with the new one then proves it was
            // stored.
            Assert.Equal(1, login.ChangePassword("ravi", "ravi@123", "s3cret"));
            Assert.Single(login.ValidateLogin("ravi", "s3cret", "HR01", "device-7", "fb-7").Rows);
        }

        [Fact]
        public void WrongPassword_LogsNobodyInAndChangesNoPassword()
        {
            LoginDL login = new LoginDL();

            // A wrong password yields an empty table rather than an exception, and ChangePassword
            // reports 0. The last line checks that the old password still works.
            Assert.Empty(login.ValidateLogin("ravi", "wrong", "HR01", "device-7", "fb-7").Rows);
            Assert.Equal(0, login.ChangePassword("ravi", "wrong", "s3cret"));
            Assert.Single(login.ValidateLogin("ravi", "ravi@123", "HR01", "device-7", "fb-7").Rows);
        }

        // Sign-in and locations

        [Fact]
        public void Signin_StoresTheSignin()
        {
            DataTable signin = new SigninDL().Signin(2, 19.07, 72.87, "device-7");

            Assert.Equal(19.07, signin.Rows[0]["Latitude"]);
            // A sign-in without a track time is stored with IsTrackRecord 0; the overload with a
            // time and remark stores 1.
            Assert.Equal(0L, signin.Rows[0]["IsTrackRecord"]);
        }

        [Fact]
        public void Signin_WithTrackTime_StoresATrackedPoint()
        {
            DateTime at = new DateTime(2026, 3, 4, 10, 30, 0);

            DataTable point = new SigninDL().Signin(2, 19.1, 72.9, "device-7", at, "Client visit");

            // The exact time passed comes back as Entry_Date, so the given track time is stored,
            // not the moment of the call.
            Assert.Equal(at, point.Rows[0]["Entry_Date"]);
            Assert.Equal("Client visit", point.Rows[0]["Remark"]);
            Assert.Equal(1L, point.Rows[0]["IsTrackRecord"]);
        }

        [Fact]
        public void GetSigninStatus_ReturnsTodaysSigninsAndPoints()
        {
            SigninDL signin = new SigninDL();
            signin.Signin(2, 19.07, 72.87, "device-7");
            // DateTime.Now keeps the point on today. Table 0 holds the plain sign-in and table 1
            // the tracked point.
            signin.Signin(2, 19.1, 72.9, "device-7", DateTime.Now, "Client visit");

            DataSet status = signin.GetSigninStatus(2);

            Assert.Single(status.Tables[0].Rows);
            Assert.Equal("Client visit", status.Tables[1].Rows[0]["Remark"]);
        }

        [Fact]
        public void SaveLocations_StoresEachPointInOrder()
        {
            // The first point is at 11:00 today and the second 30 minutes later with no remark;
            // both must come back in list order.
            DateTime at = DateTime.Today.AddHours(11);
            EmpLocations batch = new EmpLocations
            {
                EmpId = 2, Identification = "device-7", lstLocations = new List<TrackLocation>
                {
                    new TrackLocation { Latitude = 19.1, Longitude = 72.9, TrackDateTime = at, Remark = "Client visit" },
                    new TrackLocation { Latitude = 19.2, Longitude = 73.0, TrackDateTime = at.AddMinutes(30) }
                }
            };

            DataTable stored = new SigninDL().SaveLocations(batch);

            Assert.Equal(2, stored.Rows.Count);
            Assert.Equal("Client visit", stored.Rows[0]["Remark"]);
            Assert.Equal(19.2, stored.Rows[1]["Latitude"]);
            Assert.Equal(at.AddMinutes(30), stored.Rows[1]["Entry_Date"]);
        }

        [Fact]
        public void GetLocationDetailsByEmp_TheManagerSeesTheDay()
        {
            new SigninDL().Signin(2, 19.07, 72.87, "device-7");

            DataSet day = new LocationDL().GetLocationDetailsByEmp(2, 1, DateTime.Today);

            Assert.Equal("Ravi Kumar", day.Tables[0].Rows[0]["EmpName"]);
            // Table 0 names the employee and table 1 holds the day's one sign-in.
            Assert.Single(day.Tables[1].Rows);
        }

        [Fact]
        public void GetAllLocationDetailsByEmp_ReturnsTheDaysPoints()
        {
            new SigninDL().Signin(2, 19.1, 72.9, "device-7", DateTime.Now, "Client visit");

            DataSet day = new LocationDL().GetAllLocationDetailsByEmp(2, DateTime.Today);

            // A tracked point alone leaves table 0 empty and appears only in table 1.
            Assert.Empty(day.Tables[0].Rows);
            Assert.Equal("Client visit", day.Tables[1].Rows[0]["Remark"]);
        }

        [Fact]
        public void GetLocationList_ReturnsTheOrganisationsLocations()
        {
            List<LocationAttendance> locations = new LocationDL().GetLocationList(1);

            // Compares the whole sequence, so an extra location or a changed order fails the test.
            Assert.Equal(new[] { "Head office", "Warehouse" }, locations.Select(l => l.Description));
            Assert.Equal(19.076, locations[0].Latitude);
        }

        // Employees and attendance

        [Fact]
        public void GetReportingManagers_ReturnsTheManager()
        {
            // Assert.Single fails if Meera has more than one reporting manager; the seed gives her
            // only Asha.
            Employee manager = Assert.Single(new EmployeeDL().GetReportingManagers(3));

            Assert.Equal(1, manager.EmpId);
            Assert.Equal("Asha Rao", manager.EmpName);
        }

        [Fact]
        public void GetEmployeesByEmpId_ReturnsTheEmployee()
        {
            Assert.Equal("Meera Shah", new EmployeeDL().GetEmployeesByEmpId(3).Rows[0]["EmpName"]);
        }

        [Fact]
        public void GetAttendanceDetailByMonth_ReturnsTheDaysAttended()
        {
            new SigninDL().Signin(2, 19.07, 72.87, "device-7");

            DataTable month = new AttendanceDL().GetAttendanceDetailByMonth(2, DateTime.Today);

            // Day comes back as yyyy-MM-dd text, not a DateTime, so it is compared with a
            // formatted string.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), month.Rows[0]["Day"]);
        }

        [Fact]
        public void GetLeaveResons_BothFormsListTheLeaveTypes()
        {
            List<Reason> types = new ApplicationDL().GetLeaveResons(2);

            Assert.Contains(types, t => t.ResonID == 2 && t.ResonDescription == "Sick leave");
            // The ApplicationDL form with an employee and the EmployeeDL form without one must
            // list the same descriptions in the same order.
            Assert.Equal(types.Select(t => t.ResonDescription), new EmployeeDL().GetLeaveResons().Select(t => t.ResonDescription));
        }

        [Fact]
        public void GetEmployeeFireBaseId_AllOneAndByEachKindOfList()
        {
            EmployeeDL employees = new EmployeeDL();
            // Meera's leave becomes application 1 on the fresh database, which the
            // LeaveApplicationIds lookup below resolves to her Firebase id.
            ApplyLeave(3, DateTime.Today, DateTime.Today);

            // With no argument, all three seeded employees are returned.
            Assert.Equal(3, employees.GetEmployeeFireBaseId().Tables[0].Rows.Count);
            Assert.Equal("fb-meera", employees.GetEmployeeFireBaseId(3).FireBaseId);
            // The list "1,2" is read as employee ids, and the Firebase ids come back in that
            // order.
            Assert.Equal(new object[] { "fb-asha", "fb-ravi" }, employees
                .GetEmployeeFireBaseId(EmployeeFirebaseIdExecuteType.EmployeeIds, "1,2").AsEnumerable().Select(r => r["FireBaseId"]));
            Assert.Equal("fb-meera", employees
                .GetEmployeeFireBaseId(EmployeeFirebaseIdExecuteType.LeaveApplicationIds, "1").Rows[0]["FireBaseId"]);
        }

        [Fact]
        public void GetEmployeeFireBaseId_UnknownEmployeeIsEmpty()
        {
            // An unknown id gives an Employee with null fields rather than null or an exception.
            Employee nobody = new EmployeeDL().GetEmployeeFireBaseId(99);

            Assert.Null(nobody.EmpName);
            Assert.Null(nobody.FireBaseId);
        }

        // Muster and leave applications

        [Fact]
        public void GetMusterResons_ListsTheMusterTypes()
        {
            Assert.Contains(new ApplicationDL().GetMusterResons(), r => r.ResonID == 2 && r.ResonDescription == "Out on duty");
        }

        [Fact]
        public void GetMusterOfMonth_ReturnsEachDaysInAndOut()
        {
            SigninDL signin = new SigninDL();
            signin.Signin(2, 19.07, 72.87, "device-7");
            // Two sign-ins on the same day must still give a single row for that day.
            signin.Signin(2, 19.07, 72.87, "device-7");

            DataTable days = new ApplicationDL().GetMusterOfMonth(2, DateTime.Now, 1);

            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Assert.Single(days.AsEnumerable())["Day"]);
        }

        [Fact]
        public void SaveMusterApplication_StoresAPendingApplication()
        {
            Assert.Equal(1, ApplyMuster(2));

            DataTable mine = new ApplicationDL().GetMusterApplications(2, enMusterDisplayMode.MyApplications, enMusterStatus.Pending);
            // The free-text remark given when applying comes back in the Reason column.
            Assert.Equal("Phone was off", mine.Rows[0]["Reason"]);
        }

        [Fact]
        public void SaveLeaveApplication_StoresAPendingApplication()
        {
            Assert.Equal(1, ApplyLeave(2, DateTime.Today, DateTime.Today.AddDays(1)));

            DataTable mine = new ApplicationDL().GetLeaveApplications(2, enLeaveDisplayMode.MyApplications, enLeaveStatus.Pending, 1);
            // To_Date returns as a DateTime, unlike the Day columns of the monthly views.
            Assert.Equal(DateTime.Today.AddDays(1), mine.Rows[0]["To_Date"]);
        }

        [Fact]
        public void GetYearlyLeaveDetails_CountsPendingDays()
        {
            ApplyLeave(2, DateTime.Today, DateTime.Today.AddDays(1));

            DataTable year = new ApplicationDL().GetYearlyLeaveDetails(2);

            // Today and tomorrow, both counted, give 2 pending days; nothing is approved yet, so
            // approved days are 0.
            Assert.Equal(2L, year.Rows[0]["PendingDays"]);
            Assert.Equal(0L, year.Rows[0]["ApprovedDays"]);
        }

        [Fact]
        public void GetMusterApplications_TheManagerSeesWhatWasSubmitted()
        {
            ApplyMuster(3);

            DataTable submitted = new ApplicationDL().GetMusterApplications(1, enMusterDisplayMode.ForApproval, enMusterStatus.Pending);

            // Meera applied to manager 1, so only manager 1's ForApproval list shows it, with the
            // applicant's name.
            Assert.Equal("Meera Shah", Assert.Single(submitted.AsEnumerable())["EmpName"]);
        }

        [Fact]
        public void GetLeaveApplications_TheManagerSeesWhatWasSubmitted()
        {
            ApplyLeave(3, DateTime.Today, DateTime.Today);

            DataTable submitted = new ApplicationDL().GetLeaveApplications(1, enLeaveDisplayMode.ForApproval, enLeaveStatus.Pending, 1);

            Assert.Equal("Meera Shah", Assert.Single(submitted.AsEnumerable())["EmpName"]);
        }

        [Fact]
        public void ActionOnMuster_SplitsApprovedFromRejectedAndStoresEach()
        {
            ApplyMuster(2);
            ApplyMuster(3);
            // Application ids 1 and 2 assume the two muster applications above were given those
            // ids in order.
            List<MusterDetailsForAction> actions = new List<MusterDetailsForAction>
            {
                new MusterDetailsForAction { ApplicationId = 1, EmpId = 2, ApproveBy = 1, Status = enMusterStatus.Approved, ApplicationForDate = DateTime.Today, Remark = "Ok" },
                new MusterDetailsForAction { ApplicationId = 2, EmpId = 3, ApproveBy = 1, Status = enMusterStatus.Rejected, ApplicationForDate = DateTime.Today, Remark = "No proof" }
            };
            ApplicationDL applications = new ApplicationDL();

            applications.ActionOnMuster(ref actions, out string approved, out string rejected);

            // For muster the out lists hold employee ids, 2 approved and 3 rejected, while for
            // leave they hold application ids.
            Assert.Equal(("2", "3"), (approved, rejected));
            // Each action in the ref list must come back with IsSuccess set.
            Assert.All(actions, a => Assert.True(a.IsSuccess));
            Assert.Equal("Ok", applications.GetMusterApplications(2, enMusterDisplayMode.MyApplications, enMusterStatus.Approved).Rows[0]["Remark"]);
            Assert.Single(applications.GetMusterApplications(3, enMusterDisplayMode.MyApplications, enMusterStatus.Rejected).Rows);
        }

        [Fact]
        public void ActionOnLeave_SplitsApprovedFromRejectedAndStoresEach()
        {
            ApplyLeave(2, DateTime.Today, DateTime.Today);
            ApplyLeave(3, DateTime.Today, DateTime.Today);
            List<LeaveDetailsForAction> actions = new List<LeaveDetailsForAction>
            {
                new LeaveDetailsForAction { ApplicationId = 1, ApproveBy = 1, Status = enMusterStatus.Approved, Remark = "Enjoy" },
                new LeaveDetailsForAction { ApplicationId = 2, ApproveBy = 1, Status = enMusterStatus.Rejected, Remark = "Audit week" }
            };
            ApplicationDL applications = new ApplicationDL();

            string approved = applications.ActionOnLeave(ref actions, out string rejected);

            // The approved application ids are the return value and the rejected ones the out
            // parameter: 1 and 2 here.
            Assert.Equal(("1", "2"), (approved, rejected));
            Assert.All(actions, a => Assert.True(a.IsSuccess));
            Assert.Equal("Enjoy", applications.GetLeaveApplications(2, enLeaveDisplayMode.MyApplications, enLeaveStatus.Approved, 1).Rows[0]["Remark"]);
            Assert.Single(applications.GetLeaveApplications(3, enLeaveDisplayMode.MyApplications, enLeaveStatus.Rejected, 1).Rows);
        }

        [Fact]
        public void CheckVersion_ReturnsTheModulesVersion()
        {
            Assert.Equal("2.3.1", new ApplicationDL().CheckVersion(1).Rows[0]["Version"]);
        }

        // SqlHelper

        [Fact]
        public void GetQueryResults_ReturnsTheQuerysRows()
        {
            // Plain SQL goes as a batch rather than a procedure call; Emp_Id 3 is Meera in the
            // seed.
            Assert.Equal("Meera Shah", new SqlHelper().GetQueryResults("SELECT EmpName FROM Employee WHERE Emp_Id = 3").Rows[0]["EmpName"]);
        }

        [Fact]
        public void ProcedureError_ReachesTheCallerAsSqlException()
        {
            SqlException error = Assert.Throws<SqlException>(() => ApplyLeave(2, DateTime.Today, DateTime.Today.AddDays(-1)));

            Assert.Contains("CHECK constraint failed", error.Message);
        }
    }
}

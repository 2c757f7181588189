/*
 * Runs one employee's day through the data layer, each step feeding the next. The login row
 * supplies the employee id for the sign-in, the manager lookup and the leave. The manager's id
 * both addresses the leave and lists the pending applications. The approved id list returned by
 * the action picks whom to notify.
 */
using System;
using System.Collections.Generic;
using System.Data;
using HighriseHRDataAccessLayer;
using HighriseHREntity;

namespace HighriseHRExample
{
    /// <summary>
    /// One day of an employee: log in, sign in, apply for leave; the manager lists it and
    /// approves it; then the Firebase ids to notify. Usage: HighriseHRExample CONNECTION-STRING
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // The connection string is a static field, so it must be set before the first data
            // call; started with no argument, args[0] throws IndexOutOfRangeException.
            SqlHelper.strConnectionString = args[0];

            DataTable user = new LoginDL().ValidateLogin("ravi", "ravi@123", "HR01", "device-7", "fb-ravi-phone");
            // Rows[0] assumes the login matched; a wrong password gives an empty table, and this
            // line then throws.
            int empId = Convert.ToInt32(user.Rows[0]["Emp_Id"]);
            Console.WriteLine("Logged in: {0} (employee {1})", user.Rows[0]["EmpName"], empId);

            DataTable signin = new SigninDL().Signin(empId, 19.0760, 72.8777, "device-7");
            Console.WriteLine("Signed in at {0}", signin.Rows[0]["Entry_Date"]);

            // Takes the first manager returned; an employee with no reporting manager makes the
            // [0] index throw.
            Employee manager = new EmployeeDL().GetReportingManagers(empId)[0];
            ApplicationDL applications = new ApplicationDL();
            LeaveApplication leave = new LeaveApplication
            {
                EmpId = empId, LeaveTypeId = 1, Fromdate = DateTime.Today.AddDays(1), Todate = DateTime.Today.AddDays(2),
                ReasonRemarkDesc = "Family function", ManagerId = manager.EmpId
            };
            Console.WriteLine("Applied for leave to {0}: {1} row(s) stored", manager.EmpName, applications.SaveLeaveApplication(leave));

            DataTable pending = applications.GetLeaveApplications(manager.EmpId, enLeaveDisplayMode.ForApproval, enLeaveStatus.Pending, 1);
            List<LeaveDetailsForAction> actions = new List<LeaveDetailsForAction>();
            foreach (DataRow row in pending.Rows)
            {
                Console.WriteLine("{0} sees application {1} from {2}, {3:d} to {4:d}", manager.EmpName, row["LeaveApp_Id"], row["EmpName"], row["From_Date"], row["To_Date"]);
                // Every application pending for this manager is approved, not only the one applied
                // for above.
                actions.Add(new LeaveDetailsForAction { ApplicationId = Convert.ToInt32(row["LeaveApp_Id"]), ApproveBy = manager.EmpId, Status = enMusterStatus.Approved, Remark = "Approved" });
            }

            // approvedIds holds leave application ids, comma separated, which is why the Firebase
            // lookup below reads them as LeaveApplicationIds.
            string approvedIds = applications.ActionOnLeave(ref actions, out string rejectedIds);
            Console.WriteLine("Approved: [{0}], rejected: [{1}]", approvedIds, rejectedIds);

            DataTable notify = new EmployeeDL().GetEmployeeFireBaseId(EmployeeFirebaseIdExecuteType.LeaveApplicationIds, approvedIds);
            foreach (DataRow row in notify.Rows)
            {
                Console.WriteLine("Notify {0} at Firebase id {1}", row["EmpName"], row["FireBaseId"]);
            }
        }
    }
}

/*
 * Serializable grid of reportees' timesheets: column headers plus one row per employee. Each row
 * holds leave cells and other cells, and each cell points back to the Header that describes its
 * column. That reference lets one cell carry its column's flags.
 */
using System;
using System.Collections.Generic;

namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    [Serializable]
    public class ReporteeTimesheet
    {
        public IList<Header> Headers { get; set; }
        public IList<Row> Rows { get; set; }
    }

    /// <summary>
    /// Describes one column: its name, its type and flags for hiding, blank handling and whether it
    /// counts as ordinary hours.
    /// </summary>
    public class Header
    {
        public bool ExcludeAsDaysPaidForEssDailyTimesheet { get; set; }
        public bool InactiveOrDeleted { get; set; }
        public bool IsHidden { get; set; }
        public bool IsOnlineDefault { get; set; }
        public bool IsOrdinaryHours { get; set; }
        public bool IsTimesheetBlankable { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public bool ZeroOnBlank { get; set; }
    }

    /// <summary>
    /// One employee's line, with status, standard hours, cost box and the cells grouped by kind.
    /// </summary>
    public class Row
    {
        public Row()
        {
        }
        public string Comments { get; set; }
        public string CompanyCode { get; set; }
        public string CostBox { get; set; }
        /// <summary>
        /// Set alongside CostBox when that cost box is no longer available.
        /// </summary>
        public bool InactiveCostBox { get; set; }
        public string EmployeeCode { get; set; }
        public int EmployeeId { get; set; }
        public Leaveinfo LeaveInfo { get; set; }
        public string Name { get; set; }
        public string PaySetup { get; set; }
        public Pgcpinfo PgcpInfo { get; set; }
        public int Status { get; set; }
        public float StandardHours { get; set; }
        public bool DeniedTimesheetAccess { get; set; }
        /// <summary>
        /// Values not yet submitted, kept apart from the cells.
        /// </summary>
        public IList<DailyTimesheetInfo> UnsubmittedTimesheetValues { get; set; }

        /// <summary>
        /// Typed as object, so any value the data source supplies is kept without conversion.
        /// </summary>
        public object ManagerName { get; set; }
        public object ProxyName { get; set; }
    }

    public class Costboxinfo
    {
        public object[] CostBoxCells { get; set; }
        public object DisplayCosting { get; set; }
    }

    public class Leaveinfo
    {
        public IList<Leavecell> LeaveCells { get; set; }
    }

    /// <summary>
    /// One cell: its value and date as text, plus the header of its column; the same shape serves
    /// leave cells and Pgcpinfo cells.
    /// </summary>
    public class Leavecell
    {
        public string Data { get; set; }
        public string Date { get; set; }
        public Header Header { get; set; }
    }

    public class Pgcpinfo
    {
        public IList<Leavecell> PGCPCells { get; set; }
    }
}

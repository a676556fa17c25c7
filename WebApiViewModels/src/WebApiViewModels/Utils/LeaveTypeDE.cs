namespace WebApiViewModels.Utils
{
    /// <summary>
    /// The payroll's leave type ids (iLeaveType), the same as Enums.LeaveApplicationType.
    /// </summary>
    public enum LeaveTypeDE
    {
        Sick = 0,
        Annual = 1,
        LongService = 2,
        UserDefined = 6,
    }
}

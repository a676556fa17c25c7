namespace WebApiViewModels
{
    public static class Enums
    {
        /// <summary>
        /// The payroll's leave type ids; Unknown (-1) for a name it does not know.
        /// </summary>
        public enum LeaveApplicationType
        {
            Unknown = -1,
            Sick = 0,
            Annual = 1,
            LongService = 2,
            Other = 3,
            PublicHoliday = 4,
            ExtraSick = 5,
            UserDefined = 6,
        }
    }
}

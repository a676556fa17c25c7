using System.Collections.Generic;

namespace WebApiViewModels.ViewModels
{
    /// <summary>
    /// The Web API's answer to posted employees: each employee code with the errors found for it.
    /// </summary>
    public class EmployeeResponseView
    {
        public List<EmployeeResponseEmployeeView> Employees { get; set; }
    }

    public class EmployeeResponseEmployeeView
    {
        public string EmpCode { get; set; }
        public List<string> Errors { get; set; }
    }
}

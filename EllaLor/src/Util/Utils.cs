namespace EllaLor.Util {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using WebApiViewModels.FenteVikViewModels;
    using WebApiViewModels.Utils;
    using WebApiViewModels.ViewModels;

    /// <summary>
    /// Enum text by its Description attribute (see Constants), and the status conversions the
    /// standalone FenteVik calls post back to the Web API.
    /// </summary>
    public static class Utils {

        /// <summary>
        /// The member whose Description, else whose name, is the text; any other text throws.
        /// </summary>
        public static T GetValueFromDescription<T>(string description) {
            foreach (var field in typeof(T).GetFields().Where(f => f.IsLiteral)) {
                var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if ((attribute != null && attribute.Description == description) || field.Name == description) {
                    return (T)field.GetValue(null);
                }
            }
            throw new ArgumentException("'" + description + "' is not a value of " + typeof(T).Name + ".", nameof(description));
        }

        /// <summary>
        /// The value's Description, else its name.
        /// </summary>
        public static string GetEnumDescription(Enum value) {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute != null ? attribute.Description : value.ToString();
        }

        /// <summary>
        /// The number of the member of enumType whose Description is the text, or -1.
        /// </summary>
        public static int GetEnumValueFromDescription(string description, Type enumType) {
            foreach (Enum value in Enum.GetValues(enumType)) {
                if (GetEnumDescription(value) == description) {
                    return Convert.ToInt32(value);
                }
            }
            return -1;
        }

        /// <summary>
        /// The Web API's error text of a failed post, a line each, those that name one of the
        /// posted employees led by that employee's number.
        /// </summary>
        public static IEnumerable<string> ProcessMessageLog(List<string> employeeCodes, string errorMessages, Constants.WeEssOptions option) {
            foreach (var line in (errorMessages ?? "").Split(new[] { '\r', '\n', ';' }, StringSplitOptions.RemoveEmptyEntries)) {
                var empCode = employeeCodes.FirstOrDefault(e => !string.IsNullOrEmpty(e) && line.Contains(e));
                yield return empCode == null ? line.Trim() : "EmployeeNo " + empCode + " (" + GetEnumDescription(option) + "): " + line.Trim();
            }
        }

        /// <summary>
        /// The status of a FenteVik change request as the Web API's change employee status.
        /// </summary>
        public static ChangeEmployeeStatusUpdateView ConvertWeStatusToStatus(WeChangeEmployeeStatusUpdateView weStatus) {
            return new ChangeEmployeeStatusUpdateView {
                ChangeEmployeeId = weStatus.ChangeEmployeeId,
                EmpCode = weStatus.EmployeeNo,
                ChangeStatus = weStatus.ChangeStatus,
                ChangeStatusDate = weStatus.ChangeStatusDate,
                ChangeStatusDateTime = weStatus.ChangeStatusDateTime,
                ErrorMessage = weStatus.ErrorMessage
            };
        }

        /// <summary>
        /// A change request that failed mapping: its mapping errors, with status Error.
        /// </summary>
        public static WeChangeEmployeeStatusUpdateView UpdateMapErrorStatus(this WeChangeEmployeeView changeEmployee) {
            return new WeChangeEmployeeStatusUpdateView {
                ChangeEmployeeId = changeEmployee.ChangeEmployeeId.GetValueOrDefault(),
                EmployeeNo = changeEmployee.EmployeeNo,
                ChangeStatus = EmployeeEnums.EChangeStatus.Error.ToString(),
                ChangeStatusDate = DateTime.Now,
                ChangeStatusDateTime = DateTime.Now,
                ErrorMessage = changeEmployee.ErrorMessage
            };
        }
    }
}

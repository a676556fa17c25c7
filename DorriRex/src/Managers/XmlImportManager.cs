/*
 * Imports employee and leave application data from XML files. ProcessXmlFiles takes a path
 * containing ".xml", reads the root element name to pick the import type, and hands the file to
 * ImportEmployeeFile or ImportLeaveApplicationFile. These deserialize the file into lists of view
 * models and pass them on to StagedEmployeeController or LeaveApplicationController, returning the
 * status views those controllers produce. ProcessXmlFiles itself discards those results.
 */
using DorriRex.Controllers;
using DorriRex.Utils;
using NHibernate;
using NHibernate.Linq;
using NHibernate.Type;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using WebApiViewModels.Utils;
using WebApiViewModels.ViewModels;


namespace DorriRex.Managers
{
    public class XmlImportManager
    {
        public readonly ValbedorDbContext ValbedorDbContext;

        private readonly ISession _session;
        private readonly int _importSource;
        /// <summary>
        /// The token query uses Single(), so construction throws unless _rtblSystem holds exactly
        /// one 'payroll Link Token' row.
        /// </summary>
        public XmlImportManager(ISession session, ISession payrollSession, ValbedorDbContext valbedorDbContext, int importSource)
        {
            ValbedorDbContext = valbedorDbContext;
            _session = session;
            _importSource = importSource;

            string payrollLinkToken = _session.CreateSQLQuery(
                "SELECT cValue " +
                "FROM _rtblSystem " +
                "WHERE cIdentity = 'payroll Link Token'")
                .AddScalar("cValue", NHibernateUtil.String)
                .List<string>().Single();
        }
        public IList<ChangeEmployeeStatusUpdateView> ImportEmployeeFile(string fileName)
        {
            var listImports = new List<ChangeEmployeeStatusUpdateView>();

            using (FileStream fstream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {

                // The root element must be named Employees, and each child is read as a
                // ChangeEmployeeView.
                XmlRootAttribute xRoot = new XmlRootAttribute("Employees");
                var xSerialize = new XmlSerializer(typeof(List<ChangeEmployeeView>), xRoot);
                var xDeserielized = xSerialize.Deserialize(fstream) as List<ChangeEmployeeView>;

                foreach (ChangeEmployeeView employeeView in xDeserielized)
                {
                    var validationContext = new ValidationContext(employeeView, serviceProvider: null, items: null);
                    var validationResults = new List<ValidationResult>();

                    // Every property is checked with DataAnnotations validation. An invalid
                    // employee is not sent on but reported as Invalid, with its error messages
                    // joined and each followed by a newline.
                    if (!Validator.TryValidateObject(employeeView, validationContext, validationResults, validateAllProperties: true))
                    {
                        string validationMessage = "";
                        foreach (var validationResult in validationResults)
                        {
                            validationMessage += validationResult.ErrorMessage + "\n";
                        }
                        listImports.Add(new ChangeEmployeeStatusUpdateView
                        {
                            EmpCode = employeeView.EmpCode,
                            ChangeStatus = EmployeeEnums.EChangeStatus.Invalid.ToString(),
                            ErrorMessage = validationMessage
                        });
                    }
                    else
                    {
                        // Valid employees are posted one at a time, each through its own
                        // controller instance that is disposed afterwards, so no two employees'
                        // requests share a controller.
                        using (var staffEmployeeController = new StagedEmployeeController(ValbedorDbContext, _importSource))
                        {
                            var employeeRequests = new List<ChangeEmployeeView>() { employeeView };
                            var responses = staffEmployeeController.PostChangeEmployeeRequests(employeeRequests);
                            // Reuses the responses as a list when they already are one; otherwise
                            // enumerates them once.
                            var responsesList = responses as IList<ChangeEmployeeStatusUpdateView> ?? responses.ToList();

                            listImports.AddRange(responsesList);
                        }
                    }
                }

                return listImports;
            }
        }

        /// <summary>
        /// Imports the leave application file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>IList&lt;LeaveApplicationStatusUpdateView&gt;.</returns>
        public IList<LeaveApplicationStatusUpdateView> ImportLeaveApplicationFile(string fileName)
        {
            using (var fstream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                // Unlike employees, leave applications are not validated here, and the whole list
                // is posted in one call.
                var staffEmployeeLeaveController = new LeaveApplicationController(ValbedorDbContext, _importSource, true);

                XmlRootAttribute xRoot = new XmlRootAttribute("EmployeeLeaveApplications");
                var xSerialize = new XmlSerializer(typeof(List<LeaveApplicationView>), xRoot);
                var xDeserielized = xSerialize.Deserialize(fstream) as List<LeaveApplicationView>;

                var responses = staffEmployeeLeaveController.PostLeaveApplicationRequests(xDeserielized);
                return responses as IList<LeaveApplicationStatusUpdateView> ?? responses.ToList();
            }
        }
        public string GetXmlImportType(string fileName)
        {
            using (XmlReader reader = XmlReader.Create(fileName))
            {
                // MoveToContent skips the XML declaration, comments and whitespace so the reader
                // lands on the root element, whose name selects the import type.
                reader.MoveToContent();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    return ImportType.GetValidImportType(reader.Name);
                }

                // Returned when MoveToContent finds no element, such as at the end of input.
                return "Unknown";
            }
        }

        /// <summary>
        /// Processes the XML file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void ProcessXmlFiles(string filePath)
        {
            // The check is case-insensitive and matches anywhere in the path, so both data.XML and
            // data.xml.bak pass.
            if (filePath.ToLower().Contains(".xml"))
            {
                var xmlImportType = GetXmlImportType(filePath);
                // Only the two names below trigger an import; any other value, Unknown included,
                // is silently skipped.
                switch (xmlImportType)
                {
                    case "Employees":
                        ImportEmployeeFile(filePath);
                        break;
                    case "EmployeeLeaveApplications":
                        ImportLeaveApplicationFile(filePath);
                        break;
                }
            }
        }
    }
}

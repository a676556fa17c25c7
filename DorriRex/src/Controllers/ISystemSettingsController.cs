/*
 * Declares, without implementing it, a way to read the last processed PDF id, set a named
 * setting's value, and dispose.
 */
using AutoMapper;
using DorriRex.Entities;
using DorriRex.Managers;
using NHibernate;
using DorriRex.Utils;
using NHibernate.Linq;

namespace DorriRex.Controllers
{
    public interface ISystemSettingsController
    {
        int GetLastProcessPdfId();
        void updatePayrollSystemSettingValue(string identityName, string identityValue);
        void Dispose();
    }
}

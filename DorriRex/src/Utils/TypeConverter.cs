/*
 * Translates basis-of-employment names to their two-digit codes and back, using the same three
 * pairs in both directions.
 */
using System;

namespace DorriRex.Utils
{
    public static class TypeConverter
    {
        /// <summary>
        /// Matching is exact and case-sensitive, so any other name, such as "employee" or null,
        /// returns null.
        /// </summary>
        public static String GetBasisOfEmployeementCodeByName(String basisOfEmploymentName)
        {
            String basisOfEmploymentCode = null;
            switch (basisOfEmploymentName)
            {
                case "Employee":
                    basisOfEmploymentCode = "01";
                    break;
                case "Labour Hire":
                    basisOfEmploymentCode = "02";
                    break;
                case "Contractor":
                    basisOfEmploymentCode = "03";
                    break;
            }
            return basisOfEmploymentCode;
        }

        /// <summary>
        /// Codes need the leading zero: "1" returns null, as does any code outside the three
        /// listed.
        /// </summary>
        public static String GetBasisOfEmployeementNameByCode(String basisOfEmploymentCode)
        {
            String basisOfEmploymentName = null;
            switch (basisOfEmploymentCode)
            {
                case "01":
                    basisOfEmploymentName = "Employee";
                    break;
                case "02":
                    basisOfEmploymentName = "Labour Hire";
                    break;
                case "03":
                    basisOfEmploymentName = "Contractor";
                    break;
            }
            return basisOfEmploymentName;
        }
    }
}

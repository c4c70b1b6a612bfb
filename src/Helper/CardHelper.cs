using System;
using System.Globalization;
using System.Linq;

namespace DALVANIX.Helper
{
    /// <summary>
    /// 身份证号码校验
    /// </summary>
    public static class CardHelper
    {
        private static readonly int[] Weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
        private const string CheckCodes = "10X98765432";

        /// <summary>
        /// An 18-digit number needs a real birth date at 7-14 and the check code (0-9 or X) that
        /// the first 17 digits give; a 15-digit number needs a real birth date at 7-12 (19yyMMdd).
        /// </summary>
        public static bool CheckIDCard(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            id = id.ToUpperInvariant();
            if (id.Length == 18)
            {
                if (!id.Take(17).All(char.IsDigit) || !IsDate(id.Substring(6, 8)))
                {
                    return false;
                }
                int sum = 0;
                for (int i = 0; i < 17; i++)
                {
                    sum += (id[i] - '0') * Weights[i];
                }
                return CheckCodes[sum % 11] == id[17];
            }
            if (id.Length == 15)
            {
                return id.All(char.IsDigit) && IsDate("19" + id.Substring(6, 6));
            }
            return false;
        }

        private static bool IsDate(string yyyyMMdd)
        {
            return DateTime.TryParseExact(yyyyMMdd, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                && date.Year >= 1900 && date <= DateTime.Today;
        }
    }
}

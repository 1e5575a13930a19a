/*
 * Returns whether a string contains 09 followed by nine digits, with optional hyphens as in
 * 09xx-xxx-xxxx.
 */
using System;
using System.Text.RegularExpressions;

namespace DalraVan.Modules.Core.Classes
{
    public class Validation
    {
        public static bool isValidPhone(string phone)
        {
            try
            {
                if (string.IsNullOrEmpty(phone))
                {
                    return false;
                }
                // The pattern is unanchored, so "tel 09123456789 ext" also passes.
                Regex r = new Regex("09[0-9]{2}-?[0-9]{3}-?[0-9]{4}");
                return r.IsMatch(phone);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

/*
 * Collects validation messages per field through chained calls, then either reports them as a
 * dictionary or throws a 422 ApiException built from them. For example, `new
 * Validator().RequireString("name", n).MaxLength("name", n, 50).ThrowIfInvalid()` throws only if
 * one of the checks has recorded a message.
 */
using System.Collections.Generic;

namespace DalraVan.Modules.RestApi.Core
{
    /// <summary>A validator.</summary>
    public class Validator
    {
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public Validator Add(string field, string message)
        {
            // The list is created on first use, so several failed checks on one field pile up
            // under one key.
            if (!_errors.ContainsKey(field)) _errors[field] = new List<string>();
            _errors[field].Add(message);
            return this;
        }

        public Validator RequireString(string field, string value, string label = null)
        {
            if (string.IsNullOrWhiteSpace(value))
                Add(field, (label ?? field) + " الزامی است");
            return this;
        }

        public Validator RequirePositive(string field, int value, string label = null)
        {
            // Zero and negative values both fail, with the same "required" wording as a missing
            // string.
            if (value <= 0)
                Add(field, (label ?? field) + " الزامی است");
            return this;
        }

        public Validator MaxLength(string field, string value, int max, string label = null)
        {
            // Null or empty values pass, so length is checked separately from presence.
            if (!string.IsNullOrEmpty(value) && value.Length > max)
                Add(field, $"{label ?? field} نباید بیشتر از {max} کاراکتر باشد");
            return this;
        }

        public bool HasErrors => _errors.Count > 0;

        public IDictionary<string, string[]> ToDictionary()
        {
            var d = new Dictionary<string, string[]>();
            // Each list is copied to a new array, so later Add calls don't change a dictionary
            // already returned.
            foreach (var kv in _errors) d[kv.Key] = kv.Value.ToArray();
            return d;
        }

        public void ThrowIfInvalid()
        {
            if (HasErrors)
                throw ApiException.Validation(ToDictionary());
        }
    }
}

/*
 * Collects the error and warning messages produced while validating, tagging each error with an
 * ExceptionType and each warning with ExceptionType.None. Callers add entries and then query them.
 * IsSuccess and HasErrors differ: warnings alone make IsSuccess false but leave HasErrors false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts
{
    public class ValidationResult
    { 
        public ValidationResult(string message, ValidationMessageType type) : this(message, type, ExceptionType.None)
        {
           
        }

        public ValidationResult(string message, ValidationMessageType type, ExceptionType exceptionType)
        {
            Message = message;
            Type = type;
            ErrorType = exceptionType;
        }

        public ExceptionType ErrorType { get; set; }

        public string Message { get; set; }

        public ValidationMessageType Type { get; set; }
    }

    public class ValidationResults
    {
        private readonly Collection<ValidationResult> results = new Collection<ValidationResult>();

        public static ValidationResults Success
        {
            get
            {
                // Returns a new empty instance on every read, so adding to one never affects
                // another caller's result.
                return new ValidationResults();
            }
        }

        public void AddError(string message, ExceptionType exceptionType)
        {
            var item = new ValidationResult(message, ValidationMessageType.Error, exceptionType);
            results.Add(item);
        }

        public void AddWarning(string message)
        {
            var item = new ValidationResult(message, ValidationMessageType.Warning);
            results.Add(item);
        }

        public IEnumerable<ValidationResult> GetErrors()
        {
            // The filter is lazy, so entries added after this call still appear when the result is
            // enumerated.
            return results.Where(item => item.Type == ValidationMessageType.Error);
        }

        public IEnumerable<ValidationResult> GetWarnings()
        {
            return results.Where(item => item.Type == ValidationMessageType.Warning);
        }

        public bool HasErrors()
        {
            return results.Any(item => item.Type == ValidationMessageType.Error);
        }

        public bool IsSuccess()
        {
            return !results.Any();
        }
    }
}

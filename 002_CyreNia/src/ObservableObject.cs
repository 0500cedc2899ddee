using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using CyreNia.Localization;

namespace CyreNia
{
    /// <summary>
    /// Base of the models and item view models: raises PropertyChanged for a property and the
    /// properties derived from it, and checks each value set against the property's validation
    /// attributes, reporting the failures through INotifyDataErrorInfo. It is a data contract with no
    /// members, so the models derived from it serialise.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ObservableObject : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private Dictionary<string, List<string>> errors;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// The serializer skips constructors, so the error table is made on first use.
        /// </summary>
        private Dictionary<string, List<string>> Errors => errors ?? (errors = new Dictionary<string, List<string>>());

        public bool HasErrors => Errors.Any(e => e.Value.Count > 0);

        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return Errors.Values.SelectMany(e => e).ToList();
            }
            return Errors.TryGetValue(propertyName, out var list) ? list : new List<string>();
        }

        public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(GetPropertyName(propertyExpression));
        }

        protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            return Set(propertyName, ref field, newValue, null);
        }

        protected bool Set<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue)
        {
            return Set(GetPropertyName(propertyExpression), ref field, newValue, null);
        }

        /// <summary>
        /// Sets the field and also announces the properties that are derived from it.
        /// </summary>
        protected bool Set<T>(ref T field, T newValue, string[] dependents, [CallerMemberName] string propertyName = null)
        {
            return Set(propertyName, ref field, newValue, dependents);
        }

        /// <summary>
        /// Sets the field under the given property name. An equal value changes nothing and raises
        /// nothing; otherwise the value is validated, and the property and its dependents are announced.
        /// </summary>
        protected bool Set<T>(string propertyName, ref T field, T newValue, string[] dependents = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }

            field = newValue;
            SetErrors(propertyName, AttributeErrors(newValue, propertyName));
            RaisePropertyChanged(propertyName);
            if (dependents != null)
            {
                foreach (string dependent in dependents)
                {
                    RaisePropertyChanged(dependent);
                }
            }
            return true;
        }

        /// <summary>
        /// Checks a value for a property that may not have been stored: its validation attributes and
        /// the position range rule. The errors found replace the property's earlier ones.
        /// </summary>
        protected void Validate(object value, string propertyName)
        {
            List<string> found = AttributeErrors(value, propertyName);
            string rangeError = PositionRangeError(value, false);
            if (rangeError != null)
            {
                found.Add(rangeError);
            }
            SetErrors(propertyName, found);
        }

        /// <summary>
        /// The rule for a position range: a number may not be negative unless it is signed. Anything
        /// that is not a number passes.
        /// </summary>
        protected virtual string PositionRangeError(object o, bool signed)
        {
            if (signed || !(o is double || o is int))
            {
                return null;
            }
            return Convert.ToDouble(o) < 0 ? ErrorStrings.ValueNegative : null;
        }

        private List<string> AttributeErrors(object value, string propertyName)
        {
            var found = new List<string>();
            PropertyInfo property = propertyName == null ? null : GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
            {
                return found;
            }

            var context = new ValidationContext(this) { MemberName = propertyName };
            foreach (ValidationAttribute attribute in property.GetCustomAttributes(typeof(ValidationAttribute), true))
            {
                ValidationResult result = attribute.GetValidationResult(value, context);
                if (result != ValidationResult.Success && result != null)
                {
                    found.Add(result.ErrorMessage);
                }
            }
            return found;
        }

        private void SetErrors(string propertyName, List<string> found)
        {
            if (propertyName == null)
            {
                return;
            }

            bool had = Errors.TryGetValue(propertyName, out var old) && old.Count > 0;
            if (found.Count == 0)
            {
                Errors.Remove(propertyName);
            }
            else
            {
                Errors[propertyName] = found;
            }
            if (had || found.Count > 0)
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        internal static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            var member = propertyExpression.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must name a property.", nameof(propertyExpression));
            }
            return member.Member.Name;
        }
    }
}

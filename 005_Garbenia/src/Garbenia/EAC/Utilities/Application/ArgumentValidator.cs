using System;
using System.Globalization;

namespace Garbenia.EAC.Utilities.Application
{
    /// <summary>
    ///     Defines a number of helper methods for validating function arguments.
    /// </summary>
    public static class ArgumentValidator
    {
        /// <summary>
        ///     Gets the parameter can not be null or empty message.
        /// </summary>
        /// <value>The parameter can not be null or empty message.</value>
        public static readonly string ParameterCanNotBeNullOrEmptyMessage = "Parameter can not be null or empty.";

        /// <summary>
        /// Throws ArgumentException about "name" instead of ArgumentNullException when the caller
        /// also gave no parameter name.
        /// </summary>
        public static void IsNotNull<T>(T arg, string name)
            where T : class
        {
            if (arg == null)
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException(ParameterCanNotBeNullOrEmptyMessage, "name");
                }
                throw new ArgumentNullException(name);
            }
        }

        public static void IsNotNullOrEmpty(string arg, string name)
        {
            if (arg == null)
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException(ParameterCanNotBeNullOrEmptyMessage, "name");
                }

                throw new ArgumentNullException(name,
                    string.Format(CultureInfo.CurrentCulture, "The '{0}' cannot be null.", name));
            }

            // Only the exact empty string is rejected. Whitespace such as " " passes.
            if (arg == string.Empty)
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException(ParameterCanNotBeNullOrEmptyMessage, "name");
                }
                throw new ArgumentException("Parameter can not be an empty string.", name);
            }
        }

        /// <summary>
        /// Non-throwing variant. errorMessage is null on success and holds the exception's message
        /// on failure. ArgumentNullException is caught as well, because it derives from
        /// ArgumentException.
        /// </summary>
        public static bool IsNotNullOrEmpty(string arg, string name, out string errorMessage)
        {
            try
            {
                errorMessage = null;
                IsNotNullOrEmpty(arg, name);
                return true;
            }
            catch (ArgumentException e)
            {
                errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        ///     Determines whether the specified value is not of the expected type.
        /// </summary>
        /// <typeparam name="TExpectedType">The expected type of the value.</typeparam>
        /// <param name="value">The value that need to be type-checked.</param>
        /// <exception cref="ArgumentException">If the value is not of the expected type.</exception>
        public static void IsOfType<TExpectedType>(object value)
        {
            // A null value fails here with ArgumentNullException before the type test, since "is"
            // would be false for null anyway.
            IsNotNull(value, "value");

            if ((value is TExpectedType) == false)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.CurrentCulture,
                    "The type of value '{0}' is not of the expected type '{1}'.",
                    value.GetType(),
                    typeof(TExpectedType)));
            }
        }

        /// <summary>
        ///     Determines whether the implementationType object implements the desired interface type.
        /// </summary>
        /// <param name="interfaceType">The implemented interface type.</param>
        /// <param name="implementationType">The implementation type.</param>
        public static void ImplementsInterface(Type interfaceType, Type implementationType)
        {
            IsNotNull(interfaceType, "interfaceType");
            IsNotNull(implementationType, "implementationType");

            // Both checks must pass. GetInterface matches by simple name only, so IsAssignableFrom
            // is needed to confirm it is the same interface type. When interfaceType is not an
            // interface, GetInterface returns null and the check fails.
            if (implementationType.GetInterface(interfaceType.Name) == null ||
                interfaceType.IsAssignableFrom(implementationType) == false)
            {
                throw new ArgumentException(string.Format(
                    CultureInfo.CurrentCulture,
                    "The type '{0}' does not implement the interface type '{1}'.",
                    implementationType,
                    interfaceType));
            }
        }
    }
}

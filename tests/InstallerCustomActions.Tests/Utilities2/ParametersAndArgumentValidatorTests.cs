/*
 * Checks how Parameters expands and filters query values, and how ArgumentValidator reports
 * failures, both through exception type and parameter name and through its out-message form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garbenia.EAC.Utilities.Application;
using Garbenia.EAC.Utilities.Http;
using Xunit;

namespace InstallerCustomActions.Tests.Utilities2
{
    public class ParametersAndArgumentValidatorTests
    {
        [Fact]
        public void Parameters_repeat_list_keys_in_order_and_skip_absent_values_only_in_AddIfValueExists()
        {
            // A list value becomes one entry per element under the same key, in list order.
            var parameters = new Parameters("ids", new List<int> { 1, 2 });
            // AddIfValueExists drops DateTime.MinValue, null and an empty list. Add keeps an empty
            // list or a null as one entry with an empty value, and writes a bool as True.
            parameters.AddIfValueExists("from", (DateTime?)DateTime.MinValue);
            parameters.AddIfValueExists("name", (string)null);
            parameters.AddIfValueExists("flag", (bool?)null);
            parameters.AddIfValueExists("tags", new List<string>());
            parameters.Add("tags", new List<string>());
            parameters.Add("count", (int?)null);
            parameters.Add("open", true);

            Assert.Equal(new[] { "ids=1", "ids=2", "tags=", "count=", "open=True" },
                parameters.Select(p => p.Key + "=" + p.Value));
            Assert.Equal("application/json", ContentType.ApplicationJson);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void Parameters_refuse_a_missing_key(string key)
        {
            // Assert.Throws checks the exact type, so even a null key raises ArgumentException
            // itself rather than ArgumentNullException.
            Assert.Throws<ArgumentException>(() => new Parameters(key, "value"));
        }

        [Fact]
        public void ArgumentValidator_lets_whitespace_and_matching_types_pass()
        {
            // A string of only whitespace counts as not empty.
            ArgumentValidator.IsNotNullOrEmpty(" ", "arg");
            ArgumentValidator.IsOfType<Stream>(new MemoryStream());
            ArgumentValidator.ImplementsInterface(typeof(IDisposable), typeof(MemoryStream));
        }

        public static IEnumerable<object[]> Failures()
        {
            yield return Case(() => ArgumentValidator.IsNotNull<string>(null, "arg"), typeof(ArgumentNullException), "arg");
            // When the name argument itself is missing, the validator reports its own parameter,
            // name, instead of the value's.
            yield return Case(() => ArgumentValidator.IsNotNull<string>(null, null), typeof(ArgumentException), "name");
            yield return Case(() => ArgumentValidator.IsNotNullOrEmpty(null, "arg"), typeof(ArgumentNullException), "arg");
            yield return Case(() => ArgumentValidator.IsNotNullOrEmpty("", "arg"), typeof(ArgumentException), "arg");
            yield return Case(() => ArgumentValidator.IsNotNullOrEmpty("", ""), typeof(ArgumentException), "name");
            // A type mismatch, or a type that is not an interface, reports no parameter name,
            // while a null value reports value.
            yield return Case(() => ArgumentValidator.IsOfType<string>(5), typeof(ArgumentException), null);
            yield return Case(() => ArgumentValidator.IsOfType<string>(null), typeof(ArgumentNullException), "value");
            yield return Case(() => ArgumentValidator.ImplementsInterface(typeof(IDisposable), typeof(string)), typeof(ArgumentException), null);
            yield return Case(() => ArgumentValidator.ImplementsInterface(typeof(Stream), typeof(MemoryStream)), typeof(ArgumentException), null);
        }

        private static object[] Case(Action action, Type error, string paramName)
        {
            return new object[] { action, error, paramName };
        }

        [Theory]
        [MemberData(nameof(Failures))]
        public void ArgumentValidator_failures_name_the_parameter(Action action, Type error, string paramName)
        {
            // Record.Exception returns null if nothing is thrown, which makes IsType fail the
            // case.
            var exception = Record.Exception(action);

            Assert.IsType(error, exception);
            Assert.Equal(paramName, ((ArgumentException)exception).ParamName);
        }

        [Fact]
        public void ArgumentValidator_out_form_returns_the_message_instead_of_throwing()
        {
            string message;

            // On success the message stays null. On failure it is set and names the argument, and
            // nothing is thrown.
            Assert.True(ArgumentValidator.IsNotNullOrEmpty("x", "arg", out message));
            Assert.Null(message);
            Assert.False(ArgumentValidator.IsNotNullOrEmpty(null, "arg", out message));
            Assert.Contains("arg", message);
        }
    }
}

using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Garbenia.EAC.Utilities.Application
{
    /// <summary>
    ///     Represents a command line argument.
    /// </summary>
    internal class CommandLineArgument
    {
        /// <summary>
        ///     Regular expression matching valid short forms.
        /// </summary>
        public static readonly Regex ShortFormValidator = new Regex("[!#-&0-9?-Za-z~]",
            RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        ///     Regular expresson matching named arguments.
        /// </summary>
        public static readonly Regex NamedArgumentMatcher =
            new Regex(
                @"((/(?'value'-)(?'key'[!#-&0-9?-Za-z~]+))|(/(?'key'[!#-&0-9?-Za-z~]+)(?'value'[+-]))|(/(?'key'[!#-&0-9?-Za-z~]+)(?=/|( /)|$))|(/(?'key'[!#-&0-9?-Za-z~]+?)[ :=](?'value'.*?(?=/|$))))",
                RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);


        /// <summary>
        ///     Regular expression matching unnamed arguments.
        /// </summary>
        public static readonly Regex UnnamedArgumentMatcher =
            new Regex(@"(?'value'('.*')|("".*"")|(\S*(?=[/-]|\s|$)))",
                RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        ///     Initializes a new instance of the <see cref="CommandLineArgument" /> class.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <param name="attribute">The attribute.</param>
        /// <exception cref="System.ArgumentNullException">
        ///     A command line argument attribute must be applied to a valid member.;member or
        ///     A command line argument attribute must have an attribute.; attribute
        /// </exception>
        /// <exception cref="System.ArgumentException">
        ///     A command line argument attribute must be of type CommandLineArgumentAttribute or
        ///     UnnamedCommandLineArgumentAttribute.;attribute
        /// </exception>
        public CommandLineArgument(MemberInfo member, Attribute attribute)
        {
            // Validates the attribute once, when the argument is described, so a bad declaration
            // fails at startup rather than while parsing.
            if (member == null) // The member must not be null
            {
                throw new ArgumentNullException("member",
                    "A command line argument attribute must be applied to a valid member.");
            }

            if (attribute == null) // The attribute must not be null
            {
                throw new ArgumentNullException("attribute",
                    "A command line argument attribute must have an attribute.");
            }

            // Exact type comparison, so subclasses of either attribute are rejected.
            if ((attribute.GetType() != typeof(CommandLineArgumentAttribute)) &&
                (attribute.GetType() != typeof(UnnamedCommandLineArgumentAttribute)))
            {
                throw new ArgumentException(
                    "A command line argument attribute must be of type CommandLineArgumentAttribute or UnnamedCommandLineArgumentAttribute.",
                    "attribute");
            }

            Member = member;

            // Member has already been assigned at this point. The Type property relies on this
            // check, since it returns null for anything other than a property or field.
            if (!(Member is PropertyInfo) && (!(Member is FieldInfo)))
            {
                throw new ArgumentException(
                    string.Format("Speficied MemberInfo ({0}) is not a property or a field", member.Name), "member");
            }

            if (attribute is CommandLineArgumentAttribute)
            {
                var cla = attribute as CommandLineArgumentAttribute;
                Name = cla.Name;
                ShortForm = cla.ShortForm;
                IsFlag = cla.IsFlag;
                // A ShortForm of zero means no short form was given, so only a non-zero character
                // is validated.
                if (ShortForm != 0)
                {
                    // The character must be in the short-form set, the same set used in the
                    // named-argument pattern.
                    if (ShortFormValidator.IsMatch(ShortForm.ToString()) == false)
                    {
                        throw new ArgumentException(
                            string.Format(
                                "{0} has an invalid command line argument attribute. '{1}' is not valid for ShortForm",
                                Member.Name,
                                ShortForm), Member.Name);
                    }
                }

                // At least one of Name and ShortForm is needed so the argument can be referred to
                // on the command line.
                if ((string.IsNullOrEmpty(Name) == true) && (ShortForm == 0))
                {
                    throw new ArgumentException(
                        string.Format(
                            "{0} has an invalid command line argument attribute. A parameter without a name must have a ShortForm",
                            Member.Name, Member.Name, ShortForm));
                }

                // Type unwraps Nullable, so a bool? member also counts as bool here.
                if ((IsFlag == true) && (Type != typeof(bool)))
                {
                    throw new ArgumentException(
                        string.Format(
                            "{0} has an invalid command line argument attribute. Member type must be bool when IsFlag is true",
                            Member.Name, Member.Name));
                }

                Description = cla.Description;
                IsRequired = cla.IsRequired;
                MaxOccurances = cla.MaxOccurances;
                // Valid values are -1 for unlimited, 0 when unset, and positive counts. Anything
                // below -1 is rejected.
                if (MaxOccurances < -1)
                {
                    throw new ArgumentException(
                        string.Format(
                            "{0} has an invalid command line argument attribute. MaxOccurances must be greater than or equal to 1 or -1 for unlimited",
                            Member.Name, Member.Name));
                }

                // More than one occurrence needs an array member to hold the values. Both 0 and 1
                // are allowed on scalar members.
                if ((MaxOccurances == -1) || (MaxOccurances > 1))
                {
                    if (Type.IsArray == false)
                    {
                        throw new ArgumentException(
                            string.Format(
                                "{0} has an invalid command line argument attribute. For MaxOccurances > 2 the property/field must be an Array type",
                                Member.Name, Member.Name));
                    }
                }

                // For flags, an unset MaxOccurances of 0 becomes 1. Any other value besides 1,
                // including -1, is an error. This runs after the array check, so a flag with -1
                // has already failed there.
                if ((IsFlag == true) && (MaxOccurances != 1))
                {
                    if (MaxOccurances == 0)
                    {
                        MaxOccurances = 1;
                    }
                    else
                    {
                        throw new ArgumentException(
                            string.Format(
                                "{0} has an invalid command line argument attribute. MaxOccurances must be 1 when IsFlag is specified.",
                                Member.Name, Member.Name));
                    }
                }

                DefaultValue = cla.DefaultValue;
                if (string.IsNullOrEmpty(cla.ValidRegex) == false)
                {
                    try
                    {
                        // The pattern is compiled now, so a malformed ValidRegex fails at
                        // declaration. Matching ignores case.
                        ValidRegex = new Regex(cla.ValidRegex,
                            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline |
                            RegexOptions.CultureInvariant);
                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentException(
                            string.Format("{0} has an invalid command line argument attribute. ValidRegex is invalid.",
                                Member.Name, Member.Name), ex);
                    }
                }
            }
            else if (attribute is UnnamedCommandLineArgumentAttribute)
            {
                var cla = attribute as UnnamedCommandLineArgumentAttribute;
                // Only unnamed arguments are ordered. For named ones, Order stays 0 and IsOrdered
                // stays false.
                Order = cla.Order;
                IsOrdered = true;
                if (Order < 0)
                {
                    throw new ArgumentException(
                        string.Format(
                            "{0} has an invalid command line argument attribute. Order must be greater than or equal to 0",
                            Member.Name, Member.Name));
                }

                Description = cla.Description;
                IsRequired = cla.IsRequired;
                DefaultValue = cla.DefaultValue;
                if (string.IsNullOrEmpty(cla.ValidRegex) == false)
                {
                    try
                    {
                        ValidRegex = new Regex(cla.ValidRegex,
                            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline |
                            RegexOptions.CultureInvariant);
                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentException(
                            string.Format("{0} has an invalid command line argument attribute. ValidRegex is invalid.",
                                Member.Name, Member.Name), ex);
                    }
                }
            }

            // The comparison is exact against the Nullable-unwrapped member type. An int default
            // on a long member fails, while an int default on an int? member passes.
            if ((DefaultValue != null) && (DefaultValue.GetType() != Type))
            {
                throw new ArgumentException(
                    string.Format(
                        "{0} has an invalid command line argument attribute. DefaultValue is not of the same type as Member",
                        Member.Name, Member.Name));
            }


            return;
        }

        /// <summary>
        ///     Gets the member that the command line argument is applied to.
        /// </summary>
        /// <value>The member that the command line argument is applied to.</value>
        public MemberInfo Member { get; private set; }

        /// <summary>
        ///     Gets the type of the member.
        /// </summary>
        /// <value>The type of the member. If the member type is nullable type then the underlying type is returned.</value>
        public Type Type
        {
            // A Nullable member reports its underlying type. For example, int? yields int.
            get
            {
                Type type = null;
                if (Member.MemberType == MemberTypes.Property)
                {
                    type = (Member as PropertyInfo).PropertyType;
                }
                else if (Member.MemberType == MemberTypes.Field)
                {
                    type = (Member as FieldInfo).FieldType;
                }

                if ((type != null) && (type.IsGenericType == true) &&
                    (type.GetGenericTypeDefinition() == typeof(Nullable<>)))
                {
                    type = type.GetGenericArguments()[0];
                }

                return type;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is ordered.
        /// </summary>
        /// <value><c>true</c> if this instance is ordered; otherwise, <c>false</c>.</value>
        public bool IsOrdered { get; private set; }

        /// <summary>
        ///     Gets the name of the argument.
        /// </summary>
        /// <value>The name of the argument.</value>
        public string Name { get; private set; }

        /// <summary>
        ///     Gets the order.
        /// </summary>
        /// <value>The order.</value>
        public int Order { get; private set; }

        /// <summary>
        ///     Gets a value indicating whether this instance is required.
        /// </summary>
        /// <value><c>true</c> if this instance is required; otherwise, <c>false</c>.</value>
        public bool IsRequired { get; private set; }

        /// <summary>
        ///     Gets a value indicating whether command line switch is a flag.
        /// </summary>
        /// <value><c>true</c> if this instance is a flag; otherwise, <c>false</c>.</value>
        public bool IsFlag { get; private set; }


        /// <summary>
        ///     Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; private set; }

        /// <summary>
        ///     Gets the short form.
        /// </summary>
        /// <value>The short form.</value>
        public char ShortForm { get; private set; }

        /// <summary>
        ///     Gets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public object DefaultValue { get; private set; }

        public int MaxOccurances { get; private set; }

        public Regex ValidRegex { get; private set; }

        /// <summary>
        ///     Sets the value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="value">The value.</param>
        public void SetValue(object instance, object value)
        {
            // Any other member type is silently ignored. The constructor only admits properties
            // and fields.
            if (Member.MemberType == MemberTypes.Property)
            {
                (Member as PropertyInfo).SetValue(instance, value, null);
            }
            else if (Member.MemberType == MemberTypes.Field)
            {
                (Member as FieldInfo).SetValue(instance, value);
            }
        }

        /// <summary>
        ///     Gets the value.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>The value on a member for a specified instance.</returns>
        public object GetValue(object instance)
        {
            // The other member types return null. The constructor only admits properties and
            // fields, so this does not happen in practice.
            if (Member.MemberType == MemberTypes.Property)
            {
                return (Member as PropertyInfo).GetValue(instance);
            }
            return Member.MemberType == MemberTypes.Field
                ? (Member as FieldInfo).GetValue(instance)
                : null;
        }
    }

    /// <summary>
    ///     Represents an attribute that defines a command line argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class CommandLineArgumentAttribute : Attribute
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="CommandLineArgumentAttribute" /> class.
        /// </summary>
        /// <param name="name">The name of the argument.</param>
        public CommandLineArgumentAttribute(string name)
        {
            // The name may be null or empty, but only when a ShortForm is also set. This is
            // enforced when the CommandLineArgument is built.
            Name = name;
        }

        /// <summary>
        ///     Gets the name of the argument.
        /// </summary>
        /// <value>The name of the argument.</value>
        public string Name { get; private set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the argument must be specified.
        /// </summary>
        /// <value><c>true</c> if required; otherwise, <c>false</c>.</value>
        public bool IsRequired { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether command line switch is a flag.
        /// </summary>
        /// <value><c>true</c> if this instance is a flag; otherwise, <c>false</c>.</value>
        public bool IsFlag { get; set; }

        /// <summary>
        ///     Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        ///     Gets or sets the short form.
        /// </summary>
        /// <value>The short form.</value>
        public char ShortForm { get; set; }

        /// <summary>
        ///     Gets or sets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public object DefaultValue { get; set; }

        /// <summary>
        ///     Gets or sets the maximum number of times the argument can occur.
        /// </summary>
        /// <value>The maximum number of times the argument can occur.</value>
        public int MaxOccurances { get; set; }

        public string ValidRegex { get; set; }
    }
}

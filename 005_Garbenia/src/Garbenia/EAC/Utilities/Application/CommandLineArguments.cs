/*
 * Maps a command line onto the public properties and fields of a derived class that carry
 * CommandLineArgument or UnnamedCommandLineArgument attributes. The constructor reflects over the
 * runtime type, rejects clashing names, short forms and positional orders, and resets every member
 * to its default. ParseCommandLine joins the raw strings and splits them with the regex matchers
 * into a key-to-values dictionary, with positional values collected under a reserved key. It then
 * assigns each entry to its member after validation and conversion. A required member still null
 * at the end raises an exception unless Help was set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Garbenia.EAC.Utilities.Application
{
    /// <summary>
    /// Derive from this class and mark members with the attributes. The base constructor reflects
    /// on GetType(), so the derived type's attributed members are found even though the constructor
    /// runs in the base class.
    /// </summary>
    public abstract class CommandLineArguments
    {
        /// <summary>
        /// Argument descriptors built once per instance. Parsing reads and sets member values
        /// through them, and their order is the order of the ConsoleUsage lines.
        /// </summary>
        private readonly IList<CommandLineArgument> _arguments;

        /// <summary>
        /// Reserved dictionary key under which ParseCommandLineCore gathers positional values for
        /// AssignCommandLineArgumentValues to hand out by order.
        /// </summary>
        protected const string KEY_UnnamedArguments = "(UNNAMED_ARGUMENTS)";

        #region Constructor

        protected CommandLineArguments()
        {
            // Throws from the constructor if the attributes on the derived type conflict, so a bad
            // declaration fails on first construction rather than at parse time.
            _arguments = GenerateCommandLineArguments(GetType());
            // Members start at their attribute defaults, or null, even if ParseCommandLine is
            // never called.
            AssignDefaultValues();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Found by reflection on every derived type like any other flag; when set, it suppresses
        /// the required-argument check after a non-empty parse.
        /// </summary>
        [CommandLineArgument("help", ShortForm = '?', Description = "Display help and usage information about {0}", IsFlag = true)]
        public bool Help { get; set; }

        /// <summary>
        /// The raw strings passed to the last ParseCommandLine call, stored unchanged, including
        /// null.
        /// </summary>
        public string[] Arguments { get; private set; }
        /// <summary>
        /// The raw strings joined with single spaces; null when the arguments array was null.
        /// </summary>
        public string CommandLine { get; private set; }


        /// <summary>
        /// Unknown names with their values joined by spaces; filled only when
        /// IsUnknownArgumentError is false, and recreated empty on each parse.
        /// </summary>
        public IDictionary<string, string> ExtraArguments { get; private set; }
        /// <summary>
        /// All positional values from the last parse, including ones beyond the number of ordered
        /// members.
        /// </summary>
        public string[] UnnamedArguments { get; protected set; }

        /// <summary>
        /// Null by default; derived classes override it to supply text.
        /// </summary>
        public virtual string ConsoleBanner
        {
            get
            {
                return null;
            }
        }
        public virtual string ConsoleUsage
        {

            get
            {
                // Each descriptor becomes one line preceded by a newline, so the text starts with
                // a line break; e.g. name "out", short form 'o', required, default "a.txt" gives
                // "\n/o Required: True, \tout, Default: a.txt".
                return _arguments.Aggregate("", (current, arg) => current + "\n" + ArgString(arg));
            }
        }

        private string ArgString(CommandLineArgument arg)
        {
            string defaultAttribute = "";
            if (arg.DefaultValue != null)
            {
                defaultAttribute = string.Format(", Default: {0}", arg.DefaultValue);
            }
            // The format indexes reorder the array so the short form comes first and the name
            // follows the tab.
            return string.Format("/{1} Required: {2}, \t{0}{3}", new object[] { arg.Name, arg.ShortForm, arg.IsRequired, defaultAttribute });
        }

        public virtual string ConsoleAbout
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Override to return false to collect unknown names in ExtraArguments instead of throwing.
        /// </summary>
        public virtual bool IsUnknownArgumentError
        {
            get { return true; }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Safe to call more than once: results and member values are reset to defaults first, so
        /// nothing carries over from an earlier parse. Null or blank input skips parsing entirely.
        /// </summary>
        public void ParseCommandLine(params string[] args)
        {
            this.Arguments = args;
            this.CommandLine = null;
            this.ExtraArguments = new Dictionary<string, string>();
            this.UnnamedArguments = new string[0];
            if (args != null)
            {
                this.CommandLine = string.Join(" ", args);
            }
            this.AssignDefaultValues();
            // Lazy query, evaluated separately in each branch below.
            IEnumerable<CommandLineArgument> requiredArguments = this._arguments.Where(a => a.IsRequired);
            if (string.IsNullOrEmpty(this.CommandLine))
            {
                // With no input, any required argument fails even if it has a default, and Help
                // cannot be set here, so it is not consulted.
                if (requiredArguments.Any())
                {
                    throw new Exception("Required argument(s) not specified");
                }
            }
            else
            {
                IDictionary<string, string[]> parsedArguments = this.ParseCommandLineCore(args);
                this.AssignCommandLineArgumentValues(parsedArguments);
                // A required member counts as supplied when its value is non-null, so one with a
                // default passes without being given. Help skips the check so /? works alone.
                if (requiredArguments.Any(a => a.GetValue(this) == null) && !this.Help)
                {
                    throw new Exception("Required argument(s) not specified");
                }
            }
        }
        #endregion Public Methods
      
        #region Private Methods

        /// <summary>
        /// Repeatedly takes the first named-argument match from the remaining text, removes it and
        /// records it; when no named match exists, takes a positional value instead. The loop stops
        /// once the text is used up. Returns key to values, with positional values under
        /// KEY_UnnamedArguments.
        /// </summary>
        protected virtual IDictionary<string, string[]> ParseCommandLineCore(string[] args)
        {
            var parsedArguments = new Dictionary<string, string[]>();
            // Parsing works on one joined string, so the boundaries between the original array
            // elements are not kept.
            string remainingInput = string.Join(" ", args);
            Group matchGroup = null;
            while (!string.IsNullOrEmpty(remainingInput))
            {
                string key = null;
                string value = null;
                var match = CommandLineArgument.NamedArgumentMatcher.Match(remainingInput);
                Group overallMatchGroup = null;
                Group valueMatchGroup = null;
                if (match.Success)
                {
                    overallMatchGroup = match.Groups[0];
                    matchGroup = match.Groups["key"];
                    valueMatchGroup = match.Groups["value"];
                    key = matchGroup.Value;
                    value = valueMatchGroup.Value;
                    // Quote characters at either end are stripped, then trailing whitespace.
                    value = value.Trim(new[] { '\'', '"' });
                    value = value.TrimEnd();
                    // Removing the matched span wherever it lies lets later named arguments be
                    // found after earlier text is consumed; Trim keeps the loop's emptiness test
                    // meaningful.
                    remainingInput = remainingInput.Remove(overallMatchGroup.Index, overallMatchGroup.Length).Trim();
                }
                else
                {
                    // Leftover text containing a slash is treated as a malformed named argument
                    // rather than taken as a positional value.
                    if (remainingInput.Contains("/"))
                    {
                        throw new ArgumentException(string.Format("The remaining input string ({0}) cannot be parsed, it is not in the proper format.", remainingInput));
                    }
                    match = CommandLineArgument.UnnamedArgumentMatcher.Match(remainingInput);
                    if (match.Success)
                    {
                        overallMatchGroup = match.Groups[0];
                        valueMatchGroup = match.Groups["value"];
                        if (overallMatchGroup != null)
                        {
                            key = KEY_UnnamedArguments;
                            value = valueMatchGroup.Value;
                            value = value.Trim(new[] { '\'', '"' });
                            value = value.TrimEnd();
                            remainingInput = remainingInput.Remove(overallMatchGroup.Index, overallMatchGroup.Length).Trim();
                        }
                    }
                }
                // A key with no value records an empty array, marking a bare flag, unless the key
                // already has values. Repeated keys accumulate; e.g. two matches with key x and
                // values a and b give x → [a, b].
                if (!String.IsNullOrEmpty(key) || !String.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(key))
                    {
                        key = KEY_UnnamedArguments;
                    }
                    if (string.IsNullOrEmpty(value))
                    {
                        if (!parsedArguments.ContainsKey(key))
                        {
                            parsedArguments.Add(key, new string[0]);
                        }
                    }
                    else if (parsedArguments.ContainsKey(key))
                    {
                        parsedArguments[key] = parsedArguments[key].Append(value);
                    }
                    else
                    {
                        parsedArguments.Add(key, new[] { value });
                    }
                }
            }
            return parsedArguments;
        }

        /// <summary>
        /// Every descriptor is removed from the working list once assigned, so positional handling
        /// only fills ordered members not yet set. Named keys are resolved through
        /// MatchCommandLineArguments, and their value count selects the branch below.
        /// </summary>
        protected virtual void AssignCommandLineArgumentValues(IDictionary<string, string[]> parameters)
        {
            var remainingArgumentsToProcess = new List<CommandLineArgument>(_arguments);

            foreach (var parameter in parameters)
            {
                if (parameter.Key == KEY_UnnamedArguments)
                {
                    // Positional values fill ordered members by ascending Order; e.g. members at
                    // Order 1 and 2 with values "a b c" get a and b, while c stays only in
                    // UnnamedArguments.
                    CommandLineArgument[] unnamedArgs = (from a in remainingArgumentsToProcess
                                                         where a.IsOrdered
                                                         orderby a.Order
                                                         select a).ToArray();
                    int count = Math.Min(unnamedArgs.Length, parameter.Value.Length);
                    for (int i = 0; i < count; i++)
                    {
                        var argument = unnamedArgs[i];
                        // Each positional value is converted on its own as a one-element array, so
                        // an array-typed ordered member gets that value split into pieces.
                        object value = ValidateAndConvert(argument.Name, new[] { parameter.Value[i] }, argument.ValidRegex, argument.Type);
                        argument.SetValue(this, value);
                        remainingArgumentsToProcess.Remove(argument);
                    }
                    this.UnnamedArguments = parameter.Value;
                }
                else
                {
                    CommandLineArgument argument = MatchCommandLineArguments(remainingArgumentsToProcess, parameter.Key);
                    // An unknown name is an error when IsUnknownArgumentError is set; otherwise it
                    // is kept in ExtraArguments.
                    if (argument == null)
                    {
                        if (IsUnknownArgumentError)
                        {
                            throw new ArgumentException(string.Format("Argument {0} is not a known argument.", parameter.Key), parameter.Key);
                        }
                        ExtraArguments[parameter.Key] = string.Join(" ", parameter.Value);
                    }
                    else
                    {
                        var arguments = parameter.Value;
                        // Zero values means the name appeared bare: only a flag accepts that, and
                        // it becomes true.
                        if (arguments.Length == 0)
                        {
                            if (!argument.IsFlag)
                            {
                                throw new ArgumentException(string.Format("Argument {0} must have a valid value if specified.", argument.Name), argument.Name);
                            }
                            argument.SetValue(this, true);
                        }
                        else if (arguments.Length == 1)
                        {
                            // A flag given one empty value is also set true; any other single
                            // value goes through conversion.
                            if (argument.IsFlag && string.IsNullOrEmpty(arguments[0]))
                            {
                                argument.SetValue(this, true);
                            }
                            else
                            {
                                object value = ValidateAndConvert(argument.Name, parameter.Value, argument.ValidRegex, argument.Type);
                                argument.SetValue(this, value);
                            }
                        }
                        else if (arguments.Length > 1)
                        {
                            // More values than MaxOccurances throws here; a non-array member given
                            // several values also throws inside ValidateAndConvert.
                            if (arguments.Length > argument.MaxOccurances)
                            {
                                throw new ArgumentException(string.Format("Argument {0} can be specified at most {1} times, but is specified {2} times.", argument.Name, argument.MaxOccurances, arguments.Length), argument.Name);
                            }
                            object value = ValidateAndConvert(argument.Name, parameter.Value, argument.ValidRegex, argument.Type);
                            argument.SetValue(this, value);
                        }
                        remainingArgumentsToProcess.Remove(argument);
                    }
                }
            }
        }

        /// <summary>
        /// Assigning null explicitly clears values left by an earlier parse, not only unset
        /// members.
        /// </summary>
        private void AssignDefaultValues()
        {
            foreach (CommandLineArgument argument in this._arguments)
            {
                if (argument.DefaultValue != null)
                {
                    argument.SetValue(this, argument.DefaultValue);
                }
                else
                {
                    argument.SetValue(this, null);
                }
            }
        }

        /// <summary>
        /// Leading '/' and '-' are stripped. A one-character key is first tried as a short form,
        /// then falls back to a case-insensitive name match; e.g. "-o" tries short form 'o', then
        /// name "o". Ordered members never match. Ambiguity throws, and no match returns null.
        /// </summary>
        private static CommandLineArgument MatchCommandLineArguments(IEnumerable<CommandLineArgument> arguments, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            value = value.TrimStart(new[] { '/', '-' });
            CommandLineArgument[] namedArgs = null;
            if (value.Length == 1)
            {
                namedArgs = arguments.Where(a => !a.IsOrdered && a.ShortForm == value[0]).ToArray();
                if (namedArgs.Length > 1)
                {
                    throw new ArgumentException(string.Format("Arugment {0} matches multiple command line arguments.", value), value);
                }
            }
            if (namedArgs == null || namedArgs.Length == 0)
            {
                namedArgs = arguments.Where(a => !a.IsOrdered && !String.IsNullOrEmpty(a.Name) && String.Compare(a.Name, value, true) == 0).ToArray();
                if (namedArgs.Length > 1)
                {
                    throw new ArgumentException(string.Format("Arugment {0} matches multiple command line arguments.", value), value);
                }
            }
            if (namedArgs != null && namedArgs.Length == 1)
            {
                return namedArgs[0];
            }
            return null;
        }

        /// <summary>
        /// Collects public instance properties, then fields, with one descriptor per attribute. It
        /// then rejects members with more than one attribute, names that clash ignoring case,
        /// repeated short forms, and repeated positional orders. Only the first conflict found is
        /// reported.
        /// </summary>
        private static IList<CommandLineArgument> GenerateCommandLineArguments(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type", "Cannot reflect command line arguments from a null type");
            }
            var list = new List<CommandLineArgument>();
            CommandLineArgument item = null;
            var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            foreach (var properyInfo in properties)
            {
                foreach (CommandLineArgumentAttribute attribute in properyInfo.GetCustomAttributes(typeof(CommandLineArgumentAttribute), true))
                {
                    item = new CommandLineArgument(properyInfo, attribute);
                    list.Add(item);
                }
                foreach (UnnamedCommandLineArgumentAttribute attribute in properyInfo.GetCustomAttributes(typeof(UnnamedCommandLineArgumentAttribute), true))
                {
                    item = new CommandLineArgument(properyInfo, attribute);
                    list.Add(item);
                }
            }
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            foreach (var fieldInfo in fields)
            {
                foreach (CommandLineArgumentAttribute attribute in fieldInfo.GetCustomAttributes(typeof(CommandLineArgumentAttribute), true))
                {
                    item = new CommandLineArgument(fieldInfo, attribute);
                    list.Add(item);
                }
                foreach (UnnamedCommandLineArgumentAttribute attribute in fieldInfo.GetCustomAttributes(typeof(UnnamedCommandLineArgumentAttribute), true))
                {
                    item = new CommandLineArgument(fieldInfo, attribute);
                    list.Add(item);
                }
            }
            #region Validation

            #region Enforce one CommandLineArgument per PropertyInfo max
            // Two attributes on one member would give two descriptors writing the same member.
            var duplicateMembers = from i in (from a in list
                                              group a by a.Member into args
                                              select new { Member = args.Key, Arguments = args })
                                   where i.Arguments.Count() > 1
                                   select i.Member;
            if (duplicateMembers.Any())
            {
                var duplicateMember = duplicateMembers.First();
                throw new ArgumentException(string.Format("The member {0} has multiple CommandLineArgument attributes. A property/field can only have one.", duplicateMember.Name), duplicateMember.Name);
            }
            #endregion

            #region Enforce multiple defined arguments
            // Names are compared upper-cased to match the case-insensitive lookup in
            // MatchCommandLineArguments; positional members are excluded because they are never
            // looked up by name.
            var conflictingArgumentsPerName = from i in (from a in list
                                                         where !a.IsOrdered && !string.IsNullOrEmpty(a.Name)
                                                         group a.Member by a.Name.ToUpperInvariant() into args
                                                         select new { Name = args.Key, Members = args })
                                              where i.Members.Count() > 1
                                              select i;
            if (conflictingArgumentsPerName.Any())
            {
                var conflict = conflictingArgumentsPerName.First();
                throw new ArgumentException(string.Format("A CommandLineArgument with name '{0}' is defined for multiple members", conflict.Name), conflict.Name);
            }
            // char.MinValue marks "no short form". Unlike the name check, short forms are compared
            // across positional members too.
            var conflictingArgumentsPerShortname = from i in (from a in list
                                                              where a.ShortForm != char.MinValue
                                                              group a.Member by a.ShortForm into args
                                                              select new { ShortForm = args.Key, Members = args })
                                                   where i.Members.Count() > 1
                                                   select i;
            if (conflictingArgumentsPerShortname.Any())
            {
                var conflict = conflictingArgumentsPerShortname.First();
                throw new ArgumentException(string.Format("A CommandLineArgument with name '{0}' is defined for multiple members", conflict.ShortForm), conflict.ShortForm.ToString());
            }
            var conflictingUnnamedArgumentsPerOrder = from i in (from a in list
                                                                 where a.IsOrdered
                                                                 group a.Member by a.Order into args
                                                                 select new { Order = args.Key, Members = args })
                                                      where i.Members.Count() > 1
                                                      select i;
            if (conflictingUnnamedArgumentsPerOrder.Any())
            {
                var conflict = conflictingUnnamedArgumentsPerOrder.First();
                throw new ArgumentException(string.Format("A UnnamedCommandLineArgument with order '{0}' is defined for multiple members", conflict.Order), conflict.Order.ToString());
            }
            #endregion
            #endregion
            return list;
        }

        /// <summary>
        /// For an array member, a single value is split on space, comma and semicolon, keeping
        /// empty pieces; e.g. "a,,b" gives ["a", "", "b"]. Every piece must match the validator,
        /// and each is converted to the element type. For a non-array member, more than one value
        /// throws and the single value is converted and returned.
        /// </summary>
        private static object ValidateAndConvert(string key, string[] values, Regex validtor, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (values == null)
            {
                return null;
            }

            // Only a single value is split; several values are already separate elements.
            if (type.IsArray && values.Length == 1)
            {
                values = values[0].Split(new[] { ' ', ',', ';' });
            }
            if (validtor != null)
            {
                foreach (var value in values)
                {
                    if (!validtor.IsMatch(value))
                    {
                        throw new ArgumentException(string.Format("Argument {0} has an invalid value ({1}) speficied.", key, value), key);
                    }
                }
            }
            Array tempObject = null;
            if (type.IsArray)
            {
                type = type.GetElementType();
                tempObject = Array.CreateInstance(type, values.Length);
            }
            else if (values.Length > 1)
            {
                throw new ArgumentException(string.Format("Argument {0} is cannot be specified more than 1 time, but is specified {1} times.", key, values.Length), key);
            }
            // With no array, the first pass returns the converted value directly; with an array,
            // each converted value fills its slot. Zero values return null.
            for (int i = 0; i < values.Length; i++)
            {
                var temp = values[i].TryCast(type);
                if (tempObject == null)
                {
                    return temp;
                }
                else
                {
                    tempObject.SetValue(temp, i);
                }
            }
            return tempObject;
        }

        #endregion Private Methods
    }
}

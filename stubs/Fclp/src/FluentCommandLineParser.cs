// Stand-in for FluentCommandLineParser (Fclp; not served by any registry): options set up on the
// properties of T, parsed from "/name value", "-c value" or "--name value" into a new T. An option
// given no value, a value that doesn't convert, or a required option not given is an error; a name
// that no option has is passed over.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Fclp
{
    public interface ICommandLineParserResult
    {
        /// <summary>
        /// The result tells only whether any error was found, unlike Fclp's result, which also
        /// lists the errors and the options that matched no setup.
        /// </summary>
        bool HasErrors { get; }
    }

    public interface ICommandLineOptionBuilderFluent<TProperty>
    {
        ICommandLineOptionFluent<TProperty> As(char shortOption, string longOption);
        ICommandLineOptionFluent<TProperty> As(string longOption);
    }

    public interface ICommandLineOptionFluent<TProperty>
    {
        ICommandLineOptionFluent<TProperty> Required();
        ICommandLineOptionFluent<TProperty> SetDefault(TProperty value);
    }

    public class FluentCommandLineParser<T> where T : new()
    {
        private static readonly Regex OptionName = new Regex(@"^(--|-|/)([A-Za-z][A-Za-z0-9]*)$");
        private readonly List<CommandLineOption> options = new List<CommandLineOption>();

        public T Object { get; private set; } = new T();

        public ICommandLineOptionBuilderFluent<TProperty> Setup<TProperty>(Expression<Func<T, TProperty>> propertyPicker)
        {
            var property = (PropertyInfo)((MemberExpression)propertyPicker.Body).Member;
            var option = new CommandLineOption<TProperty>(property);
            options.Add(option);
            return option;
        }

        public ICommandLineParserResult Parse(string[] args)
        {
            var result = new CommandLineParserResult();
            Object = new T();
            var given = new Dictionary<CommandLineOption, string>();
            CommandLineOption current = null;
            var value = new List<string>();
            // an argument may hold several words ("--name value --other value" kept as one)
            foreach (var word in args.SelectMany(a => a.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Concat(new[] { "/" }))
            {
                var name = OptionName.Match(word);
                if (!name.Success && word != "/")
                {
                    value.Add(word);
                    continue;
                }
                if (current != null)
                {
                    given[current] = string.Join(" ", value);
                }
                value.Clear();
                current = name.Success ? options.FirstOrDefault(o => o.Names(name.Groups[2].Value)) : null;
            }

            foreach (var option in options)
            {
                string text;
                if (!given.TryGetValue(option, out text))
                {
                    if (option.IsRequired)
                    {
                        result.Errors.Add("Option '" + option.LongName + "' is required.");
                    }
                    else if (option.HasDefault)
                    {
                        option.Property.SetValue(Object, option.Default);
                    }
                    continue;
                }
                try
                {
                    // An option named with no value is an error here even for a bool property,
                    // unlike Fclp, where a bool option given alone is set to true.
                    if (text.Length == 0)
                    {
                        throw new FormatException("no value");
                    }
                    option.Property.SetValue(Object, Convert(text, option.Property.PropertyType));
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
                {
                    result.Errors.Add("Option '" + option.LongName + "': bad value '" + text + "' (" + e.Message + ").");
                }
            }
            return result;
        }

        private static object Convert(string text, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
            {
                if (!Enum.GetNames(target).Any(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new ArgumentException("not one of " + string.Join(", ", Enum.GetNames(target)));
                }
                return Enum.Parse(target, text, true);
            }
            return System.Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }

        private abstract class CommandLineOption
        {
            protected CommandLineOption(PropertyInfo property) { Property = property; }

            public PropertyInfo Property { get; }
            public char? ShortName { get; protected set; }
            public string LongName { get; protected set; }
            public bool IsRequired { get; protected set; }
            public bool HasDefault { get; protected set; }
            public object Default { get; protected set; }

            public bool Names(string name)
            {
                return name == LongName || (name.Length == 1 && name[0] == ShortName);
            }
        }

        private class CommandLineOption<TProperty> : CommandLineOption, ICommandLineOptionBuilderFluent<TProperty>, ICommandLineOptionFluent<TProperty>
        {
            public CommandLineOption(PropertyInfo property) : base(property) { }

            public ICommandLineOptionFluent<TProperty> As(char shortOption, string longOption)
            {
                ShortName = shortOption;
                return As(longOption);
            }

            public ICommandLineOptionFluent<TProperty> As(string longOption)
            {
                LongName = longOption;
                return this;
            }

            public ICommandLineOptionFluent<TProperty> Required()
            {
                IsRequired = true;
                return this;
            }

            public ICommandLineOptionFluent<TProperty> SetDefault(TProperty value)
            {
                HasDefault = true;
                Default = value;
                return this;
            }
        }

        private class CommandLineParserResult : ICommandLineParserResult
        {
            public List<string> Errors { get; } = new List<string>();
            public bool HasErrors => Errors.Count > 0;
        }
    }
}

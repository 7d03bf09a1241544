// Stand-in for the part of the CommandLineParser 1.9 API that InstallSupport calls: option
// attributes on fields, the parser and its settings. NuGet serves only the 2.x API, which differs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace CommandLine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class OptionAttribute : Attribute
    {
        public OptionAttribute(string shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public string ShortName { get; private set; }
        public string LongName { get; private set; }
        public bool Required { get; set; }
        public string HelpText { get; set; }

        /// <summary>
        /// The fields of the options object that carry an OptionAttribute, in declaration order.
        /// </summary>
        internal static List<KeyValuePair<FieldInfo, OptionAttribute>> Of(object options)
        {
            var found = new List<KeyValuePair<FieldInfo, OptionAttribute>>();
            foreach (var field in options.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var attribute = (OptionAttribute)GetCustomAttribute(field, typeof(OptionAttribute));
                if (attribute != null)
                {
                    found.Add(new KeyValuePair<FieldInfo, OptionAttribute>(field, attribute));
                }
            }

            return found;
        }
    }

    public interface ICommandLineParser
    {
        bool ParseArguments(string[] args, object options);
    }

    public class CommandLineParserSettings
    {
        public CommandLineParserSettings(TextWriter helpWriter)
        {
            HelpWriter = helpWriter;
        }

        public TextWriter HelpWriter { get; private set; }
    }

    /// <summary>
    /// Sets a string field from "--name value" or "--name=value" and a bool field from "--name".
    /// An unknown option, a missing value or a missing required option is written to the help
    /// writer and makes ParseArguments return false.
    /// </summary>
    public class CommandLineParser : ICommandLineParser
    {
        private readonly CommandLineParserSettings _settings;

        public CommandLineParser(CommandLineParserSettings settings)
        {
            _settings = settings;
        }

        public bool ParseArguments(string[] args, object options)
        {
            var fields = OptionAttribute.Of(options);
            var given = new HashSet<FieldInfo>();
            for (var i = 0; i < args.Length; i++)
            {
                var name = args[i];
                string value = null;
                var equals = name.IndexOf('=');
                if (name.StartsWith("--") && equals > 0)
                {
                    value = name.Substring(equals + 1);
                    name = name.Substring(0, equals);
                }

                // A short option matches only standing alone, such as "-v"; the library also
                // parses grouped short switches such as "-vq" and values joined to a short name,
                // which this stub reports as unknown.
                var match = fields.Find(f => "--" + f.Value.LongName == name || (f.Value.ShortName != null && "-" + f.Value.ShortName == name));
                if (match.Key == null)
                {
                    return Fail(string.Format("Unknown option: {0}", args[i]));
                }

                if (match.Key.FieldType == typeof(bool))
                {
                    if (value != null)
                    {
                        return Fail(string.Format("Option {0} takes no value", name));
                    }

                    match.Key.SetValue(options, true);
                }
                else
                {
                    if (value == null)
                    {
                        if (i + 1 >= args.Length || args[i + 1].StartsWith("--"))
                        {
                            return Fail(string.Format("Option {0} needs a value", name));
                        }

                        value = args[++i];
                    }

                    match.Key.SetValue(options, value);
                }

                given.Add(match.Key);
            }

            foreach (var field in fields)
            {
                if (field.Value.Required && !given.Contains(field.Key))
                {
                    return Fail(string.Format("Required option --{0} is missing", field.Value.LongName));
                }
            }

            return true;
        }

        private bool Fail(string complaint)
        {
            if (_settings.HelpWriter != null)
            {
                _settings.HelpWriter.WriteLine(complaint);
            }

            return false;
        }
    }
}

namespace CommandLine.Text
{
    public class HeadingInfo
    {
        private readonly string _programName;

        public HeadingInfo(string programName)
        {
            _programName = programName;
        }

        public override string ToString()
        {
            return _programName;
        }
    }

    /// <summary>
    /// The heading, then each option's --name and help text.
    /// </summary>
    public class HelpText
    {
        private readonly System.Text.StringBuilder _text = new System.Text.StringBuilder();

        public HelpText(HeadingInfo heading)
        {
            _text.AppendLine(heading.ToString());
        }

        public bool AdditionalNewLineAfterOption { get; set; }

        public void AddOptions(object options)
        {
            foreach (var field in OptionAttribute.Of(options))
            {
                _text.AppendLine();
                // Only the long name is printed; the library's help text also shows the short
                // name, as in "-v, --verbose".
                _text.AppendFormat("  --{0,-26} {1}", field.Value.LongName, field.Value.HelpText);
                if (AdditionalNewLineAfterOption)
                {
                    _text.AppendLine();
                }
            }
        }

        public static implicit operator string(HelpText help)
        {
            return help._text.ToString();
        }

        public override string ToString()
        {
            return this;
        }
    }
}

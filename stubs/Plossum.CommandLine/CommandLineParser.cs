// Stand-in for Plossum.CommandLine (command-line parser): not the real library; written from the project's calls
// (003 SchuleHost: new CommandLineParser(options).Parse(Environment.CommandLine, parseEmptyLine: false);
// 007 UserCommandLineOptions: [CommandLineManager] class, [CommandLineOption] properties).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Plossum.CommandLine
{
	/// <summary>Marks the class whose [CommandLineOption] members a <see cref="CommandLineParser"/> fills.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CommandLineManagerAttribute : Attribute
	{
	}

	/// <summary>Makes a property or field an option: a bool is a switch, any other type takes a value.</summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class CommandLineOptionAttribute : Attribute
	{
		/// <summary>The option's name; the member's name when not set. Names are not case-sensitive.</summary>
		public string Name { get; set; }

		/// <summary>Further names of the option, separated by commas or spaces.</summary>
		public string Aliases { get; set; }

		public string Description { get; set; }
	}

	/// <summary>
	/// Parses <c>--Name value</c>, <c>--Name=value</c>, <c>-Name value</c>, <c>/Name:value</c> and switches
	/// (<c>--Debug</c>, <c>/Debug+</c>, <c>/Debug-</c>, <c>/Debug:false</c>) into the option object's members.
	/// </summary>
	public class CommandLineParser
	{
		private readonly object options;
		private readonly Dictionary<string, MemberInfo> members = new Dictionary<string, MemberInfo>(StringComparer.OrdinalIgnoreCase);

		public CommandLineParser(object applicationOptions)
		{
			options = applicationOptions ?? throw new ArgumentNullException(nameof(applicationOptions));
			var type = options.GetType();
			if (!type.IsDefined(typeof(CommandLineManagerAttribute), true))
				throw new ArgumentException(type + " has no [CommandLineManager] attribute", nameof(applicationOptions));

			foreach (var member in type.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				var attribute = member.GetCustomAttribute<CommandLineOptionAttribute>(true);
				if (attribute == null || !(member is PropertyInfo || member is FieldInfo))
					continue;
				members.Add(attribute.Name ?? member.Name, member);
				foreach (var alias in (attribute.Aliases ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
					members.Add(alias, member);
			}
		}

		/// <summary>What went wrong in the last parse (unknown option, missing or invalid value).</summary>
		public IList<string> Errors { get; } = new List<string>();

		public bool HasErrors => Errors.Count > 0;

		/// <summary>Arguments that are no option.</summary>
		public IList<string> RemainingArguments { get; } = new List<string>();

		/// <summary>
		/// Parses a whole command line such as <see cref="Environment.CommandLine"/>: its first word, the program, is skipped.
		/// A line without arguments leaves the options as they are unless <paramref name="parseEmptyLine"/> is set.
		/// </summary>
		public void Parse(string commandLine, bool parseEmptyLine)
		{
			var args = Split(commandLine).Skip(1).ToList();
			if (args.Count == 0 && !parseEmptyLine)
				return;

			Errors.Clear();
			RemainingArguments.Clear();
			for (int i = 0; i < args.Count; i++)
			{
				var arg = args[i];
				int prefix = arg.StartsWith("--") ? 2 : arg.StartsWith("-") || arg.StartsWith("/") ? 1 : 0;
				if (prefix == 0 || arg.Length == prefix)
				{
					RemainingArguments.Add(arg);
					continue;
				}

				string name = arg.Substring(prefix), value = null;
				int separator = name.IndexOfAny(new[] { '=', ':' });
				if (separator >= 0)
				{
					value = name.Substring(separator + 1);
					name = name.Substring(0, separator);
				}

				var type = members.TryGetValue(name, out var member) ? MemberType(member) : null;
				if (type == null && value == null && (name.EndsWith("+") || name.EndsWith("-")) &&
					members.TryGetValue(name.Substring(0, name.Length - 1), out member) && IsBool(MemberType(member)))
				{
					value = name.EndsWith("+") ? "true" : "false";
					name = name.Substring(0, name.Length - 1);
					type = MemberType(member);
				}
				if (type == null)
				{
					Errors.Add("Unknown option: " + name);
					continue;
				}

				if (value == null && IsBool(type))
					value = "true";
				else if (value == null && i + 1 < args.Count)
					value = args[++i];
				else if (value == null)
				{
					Errors.Add("Option " + name + " needs a value");
					continue;
				}

				object converted;
				try
				{
					converted = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
				}
				catch (Exception)
				{
					Errors.Add("Option " + name + ": invalid value '" + value + "'");
					continue;
				}
				if (member is PropertyInfo property)
					property.SetValue(options, converted);
				else
					((FieldInfo)member).SetValue(options, converted);
			}
		}

		private static Type MemberType(MemberInfo member) => (member as PropertyInfo)?.PropertyType ?? ((FieldInfo)member).FieldType;

		private static bool IsBool(Type type) => type == typeof(bool) || type == typeof(bool?);

		/// <summary>Splits a command line as Windows does: blanks separate, double quotes group, \" is a quote.</summary>
		private static IEnumerable<string> Split(string commandLine)
		{
			var word = new StringBuilder();
			bool inWord = false, quoted = false;
			for (int i = 0; i < (commandLine ?? "").Length; i++)
			{
				char c = commandLine[i];
				if (c == '\\' && i + 1 < commandLine.Length && commandLine[i + 1] == '"')
				{
					word.Append('"');
					i++;
					inWord = true;
				}
				else if (c == '"')
				{
					quoted = !quoted;
					inWord = true;
				}
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (inWord)
						yield return word.ToString();
					word.Clear();
					inWord = false;
				}
				else
				{
					word.Append(c);
					inWord = true;
				}
			}
			if (inWord)
				yield return word.ToString();
		}
	}
}

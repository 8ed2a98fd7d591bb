/*
 * Turns the //@ comment lines of one NanoJ source into NanoJVariable objects grouped under
 * NanoJVariableArray entries. Each line is checked in order: keyword, object address, then value.
 * The first failing check adds an error with the 1-based line number and skips that line. A group
 * line opens a new group, and every later variable joins the group added last. The caller owns
 * both lists and Parse only appends to them, so parsing several files in turn collects everything
 * in one place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TelleVel.Models.Enums;

namespace TelleVel.Models.NanoJ
{
    /// <summary>
    /// Reads the variables a NanoJ program declares for the user in comment lines of its sources:
    /// <code>
    /// //@group Motion "Motion settings"
    /// //@NG_TextBox Speed 0x2400:01 "Target speed" value=100
    /// //@NG_CombBox Mode 0x2400:02 "Mode" value=1 values=0:Off|1:On
    /// //@NG_8Din Inputs 0x2400:03 "Digital inputs" value=0000 hidden readonly
    /// </code>
    /// Variables before the first group go into a group named "Variables".
    /// </summary>
    public static class NanoJVariablesParser
    {
        /// <summary>
        /// Group 1 is the keyword, group 2 the name and group 3 the rest; only whitespace may come
        /// before //@.
        /// </summary>
        private static readonly Regex Declaration = new Regex("^\\s*//@(\\w+)\\s+(\\w+)\\s*(.*)$");
        private static readonly Regex Quoted = new Regex("\"([^\"]*)\"");

        /// <summary>Adds the groups of one source file to <paramref name="groups"/>; errors are added as "file(line): text".</summary>
        public static void Parse(string fileName, string source, List<NanoJVariableArray> groups, List<string> errors)
        {
            string[] lines = (source ?? string.Empty).Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                Match declaration = Declaration.Match(lines[i].TrimEnd('\r'));
                if (!declaration.Success)
                {
                    continue;
                }
                string keyword = declaration.Groups[1].Value;
                string rest = declaration.Groups[3].Value;
                // Only the first quoted text becomes the description, but all quoted text is
                // removed before splitting, so a word such as hidden inside quotes is never read
                // as an option.
                string description = Quoted.Match(rest).Groups[1].Value;
                string[] words = Quoted.Replace(rest, string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (keyword == "group")
                {
                    groups.Add(new NanoJVariableArray { Name = declaration.Groups[2].Value, Description = description });
                    continue;
                }
                // Enum.TryParse also accepts a number such as 7 as keyword, and IsDefined rejects
                // numbers that name no member; the match is case-sensitive.
                if (!Enum.TryParse(keyword, out NanoJVisualComponents controlType) || !Enum.IsDefined(typeof(NanoJVisualComponents), controlType))
                {
                    errors.Add($"{fileName}({i + 1}): unknown control '{keyword}'");
                    continue;
                }
                // The first word must be index:sub in hex, so 0x2400:01 gives Index 0x2400 and
                // SubIndex 1; with no words, address is null and fails the length test.
                string[] address = words.FirstOrDefault()?.Split(':');
                if (address?.Length != 2 || !TryParseHex(address[0], out ushort index) || !byte.TryParse(address[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte subIndex))
                {
                    errors.Add($"{fileName}({i + 1}): '{declaration.Groups[2].Value}' needs an object address such as 0x2400:01");
                    continue;
                }
                var variable = new NanoJVariable
                {
                    Name = declaration.Groups[2].Value,
                    Description = description,
                    ControlType = controlType,
                    Index = index,
                    SubIndex = subIndex,
                    Value = "0",
                    Visible = words.Contains("hidden") ? 0 : 1,
                    Enabled = words.Contains("readonly") ? 0 : 1
                };
                // When value= appears more than once, the last one wins; without it the value
                // stays "0".
                foreach (string word in words.Where(w => w.StartsWith("value=", StringComparison.Ordinal)))
                {
                    variable.Value = word.Substring(6);
                }
                foreach (string word in words.Where(w => w.StartsWith("values=", StringComparison.Ordinal)))
                {
                    variable.AllowedValues = word.Substring(7).Split('|').Select(v => v.Split(':'))
                        .Select(v => new NanoJEnumValue { Value = v[0], Name = v.Length > 1 ? v[1] : v[0] }).ToList();
                }
                try
                {
                    // Rejects the variable when its text is no number for its control type, such
                    // as zz, or 1F for a decimal control; the result is not kept.
                    variable.GetValueAsInt();
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    errors.Add($"{fileName}({i + 1}): '{variable.Value}' is no value for '{variable.Name}'");
                    continue;
                }
                // Since groups may already hold groups from earlier calls, a variable before this
                // file's first group line joins the last of those.
                if (groups.Count == 0)
                {
                    groups.Add(new NanoJVariableArray { Name = "Variables" });
                }
                groups.Last().Variables.Add(variable);
            }
        }

        private static bool TryParseHex(string text, out ushort value)
        {
            // HexNumber parsing does not accept a 0x prefix, so it is cut off first, in either
            // case; 0X2400 and 2400 give the same index.
            text = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? text.Substring(2) : text;
            return ushort.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
        }
    }
}

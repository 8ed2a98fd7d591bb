// Stand-in for the NanoJ compiler (the cross compiler that turns a NanoJ program into the image a
// drive runs), which is not to be had here. It checks the sources as far as a compiler's front end
// must (comments and literals closed, brackets matched, project includes found, the entry point
// "void user()" defined) and packs the checked program into an image: "NJB1", the length and
// CRC-32 of the body, then the body (the sources without comments, in the order given).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NanoJCompiler
{
    /// <summary>
    /// Compile passes each source through Strip and collects every error in one shared
    /// CompilationResult list. Strip drops comments but keeps their line breaks, so the reported
    /// lines stay correct. Include names are matched, ignoring case, only against the file names
    /// given, and the entry point may sit in any file. Files are appended in the order given. The
    /// image is built only when no file left an error, so Image stays null otherwise.
    /// </summary>
    public class CompilerMessage
    {
        public string File { get; set; }

        public int Line { get; set; }

        public string Text { get; set; }

        public override string ToString() => $"{File}({Line}): error: {Text}";
    }

    public class CompilationResult
    {
        /// <summary>The image, or null when the program has errors.</summary>
        public byte[] Image { get; set; }

        public List<CompilerMessage> Errors { get; } = new List<CompilerMessage>();
    }

    public static class Compiler
    {
        private static readonly Regex Include = new Regex("^\\s*#\\s*include\\s*\"([^\"]+)\"", RegexOptions.Multiline);
        private static readonly Regex EntryPoint = new Regex("\\bvoid\\s+user\\s*\\(\\s*(void)?\\s*\\)\\s*\\{");

        /// <summary>Compiles the sources, given by file name.</summary>
        public static CompilationResult Compile(IEnumerable<KeyValuePair<string, string>> sources)
        {
            var result = new CompilationResult();
            var files = sources.ToList();
            var body = new StringBuilder();
            bool hasEntryPoint = false;
            foreach (var file in files)
            {
                string code = Strip(file.Key, file.Value ?? string.Empty, result.Errors);
                foreach (Match include in Include.Matches(code))
                {
                    if (!files.Any(f => string.Equals(f.Key, include.Groups[1].Value, StringComparison.OrdinalIgnoreCase)))
                    {
                        result.Errors.Add(new CompilerMessage { File = file.Key, Line = LineOf(code, include.Index), Text = $"cannot open include file '{include.Groups[1].Value}'" });
                    }
                }
                hasEntryPoint |= EntryPoint.IsMatch(code);
                body.Append(code).Append('\n');
            }
            if (!hasEntryPoint)
            {
                result.Errors.Add(new CompilerMessage { File = files.FirstOrDefault().Key ?? string.Empty, Line = 1, Text = "entry point 'void user()' is not defined" });
            }
            if (result.Errors.Count == 0)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
                var image = new List<byte>(Encoding.ASCII.GetBytes("NJB1"));
                image.AddRange(BitConverter.GetBytes(bytes.Length));
                image.AddRange(BitConverter.GetBytes(Crc32(bytes)));
                image.AddRange(bytes);
                result.Image = image.ToArray();
            }
            return result;
        }

        /// <summary>Removes the comments, keeping the line breaks, and checks literals and brackets.</summary>
        private static string Strip(string file, string code, List<CompilerMessage> errors)
        {
            var output = new StringBuilder();
            var open = new Stack<(char, int)>();
            int line = 1;
            for (int i = 0; i < code.Length; i++)
            {
                char c = code[i];
                if (c == '/' && i + 1 < code.Length && code[i + 1] == '/')
                {
                    while (i + 1 < code.Length && code[i + 1] != '\n') i++;
                    continue;
                }
                if (c == '/' && i + 1 < code.Length && code[i + 1] == '*')
                {
                    int end = code.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    if (end < 0)
                    {
                        errors.Add(new CompilerMessage { File = file, Line = line, Text = "unterminated comment" });
                        break;
                    }
                    foreach (char skipped in code.Substring(i, end + 2 - i).Where(ch => ch == '\n'))
                    {
                        output.Append('\n');
                        line++;
                    }
                    i = end + 1;
                    continue;
                }
                if (c == '"' || c == '\'')
                {
                    int start = i;
                    for (i++; i < code.Length && code[i] != c && code[i] != '\n'; i++)
                    {
                        if (code[i] == '\\') i++;
                    }
                    if (i >= code.Length || code[i] != c)
                    {
                        errors.Add(new CompilerMessage { File = file, Line = line, Text = "missing terminating " + c + " character" });
                        i--;
                        continue;
                    }
                    output.Append(code, start, i + 1 - start);
                    continue;
                }
                if (c == '\n') line++;
                if (c == '(' || c == '[' || c == '{') open.Push((c, line));
                if (c == ')' || c == ']' || c == '}')
                {
                    char expected = c == ')' ? '(' : c == ']' ? '[' : '{';
                    if (open.Count == 0 || open.Peek().Item1 != expected)
                    {
                        errors.Add(new CompilerMessage { File = file, Line = line, Text = $"unexpected '{c}'" });
                    }
                    else
                    {
                        open.Pop();
                    }
                }
                output.Append(c);
            }
            foreach (var (bracket, at) in open)
            {
                errors.Add(new CompilerMessage { File = file, Line = at, Text = $"'{bracket}' is not closed" });
            }
            return output.ToString();
        }

        private static int LineOf(string code, int index) => code.Take(index).Count(c => c == '\n') + 1;

        private static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}

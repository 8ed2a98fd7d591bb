using System.Collections.Generic;
using System.Linq;
using LanbeniaCodeEditor.Models;
using LanbeniaCodeEditor.ViewModel;
using NanoJCompiler;
using TelleVel.Models.NanoJ;

namespace TelleVel.NanoJ
{
    /// <summary>What a build gives: the program image (null when the build failed) and the variables the program declares.</summary>
    public class NanoJBuildResult
    {
        public byte[] Binary { get; set; }

        public List<NanoJVariableArray> Variables { get; set; }
    }

    /// <summary>
    /// Builds a NanoJ project: compiles its files into the image that is uploaded to the device,
    /// reads the variables it declares, and writes the compiler's messages to the message console.
    /// </summary>
    public class NanoJBuilder
    {
        private readonly MessageConsoleViewModel console;

        public NanoJBuilder(MessageConsoleViewModel console)
        {
            this.console = console;
        }

        public NanoJBuildResult Build(ProjectModel project)
        {
            console.Clear();
            console.AddMessage($"Building {project.Name} {project.Version}");
            var sources = project.ProjectFiles.Select(f => new KeyValuePair<string, string>(f.RelativeName ?? f.Name, f.Content)).ToList();
            CompilationResult compiled = Compiler.Compile(sources);
            var errors = compiled.Errors.Select(e => e.ToString()).ToList();
            var variables = new List<NanoJVariableArray>();
            foreach (var source in sources)
            {
                NanoJVariablesParser.Parse(source.Key, source.Value, variables, errors);
            }
            errors.ForEach(console.AddMessage);
            if (errors.Count > 0)
            {
                console.AddMessage($"Build failed: {errors.Count} error(s)");
                return new NanoJBuildResult { Variables = variables };
            }
            console.AddMessage($"Build succeeded: {compiled.Image.Length} bytes, {variables.Sum(g => g.Variables.Count)} variable(s)");
            return new NanoJBuildResult { Binary = compiled.Image, Variables = variables };
        }
    }
}

// Stand-in for the phone SDK's XAML build step: from each XAML file's x:Class and x:Names, the
// generated part of the partial class (a field per named element, and InitializeComponent, which
// loads the XAML through Application.LoadComponent and then finds each field by name).
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace XamlGen
{
    [Generator]
    public class XamlGenerator : IIncrementalGenerator
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] presentation = { "System.Windows.Controls", "System.Windows.Shapes", "System.Windows", "System.Windows.Media" };

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(f => f.Path.EndsWith(".xaml")).Collect();
            var input = files.Combine(context.AnalyzerConfigOptionsProvider).Combine(context.CompilationProvider);
            context.RegisterSourceOutput(input, (output, all) =>
            {
                string projectDir;
                all.Left.Right.GlobalOptions.TryGetValue("build_property.projectdir", out projectDir);
                foreach (var file in all.Left.Left)
                {
                    string path = file.Path.Substring(projectDir.Length).Replace('\\', '/');
                    string source = Generate(XDocument.Parse(file.GetText().ToString()), path, all.Right);
                    if (source != null) output.AddSource(path.Replace('/', '_') + ".g.cs", source);
                }
            });
        }

        static string Generate(XDocument xaml, string path, Compilation compilation)
        {
            string className = (string)xaml.Root.Attribute(X + "Class");
            var type = className == null ? null : compilation.GetTypeByMetadataName(className);
            // Only for classes that src/ declares partial; the others hold their own InitializeComponent.
            if (type == null || !type.DeclaringSyntaxReferences.Any(r => ((TypeDeclarationSyntax)r.GetSyntax()).Modifiers.Any(m => m.Text == "partial")))
                return null;
            var named = xaml.Root.Descendants()
                .Where(e => e.Attribute(X + "Name") != null && !e.Ancestors().Any(a => a.Name.LocalName.EndsWith("Template")))
                .Select(e => new { Name = (string)e.Attribute(X + "Name"), Type = Resolve(e.Name, compilation) })
                .Where(e => e.Type != null).ToList();
            string uri = "/" + compilation.AssemblyName.Replace(" ", "%20") + ";component/" + path;
            var code = new StringBuilder();
            code.AppendLine("namespace " + type.ContainingNamespace.ToDisplayString() + " {");
            code.AppendLine("    public partial class " + type.Name + " {");
            foreach (var e in named) code.AppendLine("        internal global::" + e.Type + " " + e.Name + ";");
            code.AppendLine("        private bool _contentLoaded;");
            code.AppendLine("        [global::System.Diagnostics.DebuggerNonUserCode]");
            code.AppendLine("        public void InitializeComponent() {");
            code.AppendLine("            if (_contentLoaded) return;");
            code.AppendLine("            _contentLoaded = true;");
            code.AppendLine("            global::System.Windows.Application.LoadComponent(this, new global::System.Uri(\"" + uri + "\", global::System.UriKind.Relative));");
            foreach (var e in named) code.AppendLine("            this." + e.Name + " = (global::" + e.Type + ")this.FindName(\"" + e.Name + "\");");
            code.AppendLine("        }");
            code.AppendLine("    }");
            code.AppendLine("}");
            return code.ToString();
        }

        static string Resolve(XName name, Compilation compilation)
        {
            string ns = name.NamespaceName;
            var candidates = ns.StartsWith("clr-namespace:")
                ? new[] { ns.Substring(14).Split(';')[0] + "." + name.LocalName }
                : presentation.Select(p => p + "." + name.LocalName).ToArray();
            return candidates.FirstOrDefault(c => compilation.GetTypeByMetadataName(c) != null);
        }
    }
}

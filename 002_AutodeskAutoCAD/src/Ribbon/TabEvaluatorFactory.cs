/*
 * Builds the tab evaluator by compiling contextual tab selector rules from XAML files into an
 * assembly on disk and creating an instance of it. Load collects the rule files with GetRuleFiles
 * and compares their write times with the compiled DLL. Only when a file is newer, or the DLL is
 * missing, does it read each XAML into TabSelectorRules and call Compile. Compile merges rules
 * through Consolidate, emits C# source in which each rule becomes a boolean method plus matching
 * GenerateRule and GenerateInitializer fragments, compiles it, and throws on any compiler error.
 * Load then loads the DLL and creates its TabEvaluator type.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Reflection;
using System.Windows.Markup;
using System.CodeDom.Compiler;
using System.IO;
using Autodesk.AutoCAD.Runtime;
using Microsoft.CSharp;
using System.Text;
using Microsoft.Win32;
using Autodesk.AutoCAD.DatabaseServices;
namespace Autodesk.AutoCAD.Ribbon
{
    internal class TabEvaluatorFactory
    {
        static public ITabEvaluator Load()
        {
            var files = GetRuleFiles();

            string tabSelectorRulesAssemblyPath = Path.Combine((string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ROAMABLEROOTPREFIX"), "ContextualTabSelectorRules.dll");

            DateTime assemblyDate = default(DateTime);
            // assemblyDate starts at DateTime.MinValue and xamlLastMod one minute later, so a
            // missing DLL always forces a compile. When the DLL exists but no rule files were
            // found, xamlLastMod stays at that early value and no compile happens.
            DateTime xamlLastMod = assemblyDate.AddMinutes(1.0);
            
            // get the data for the last modified of the compiled rule file
            if (File.Exists(tabSelectorRulesAssemblyPath))
            {
                try
                {
                    assemblyDate = File.GetLastWriteTimeUtc(tabSelectorRulesAssemblyPath);
                    for (int i = 0; i < files.Count; ++i)
                    {
                        var lastMod = File.GetLastWriteTimeUtc(files[i]);
                        if (xamlLastMod < lastMod)
                        {
                            xamlLastMod = lastMod;
                        }
                    }
                }
                catch { }
            }

            if (assemblyDate < xamlLastMod)
            {
                var selectors = new List<TabSelectorRules>(files.Count);
                for (int i = 0; i < files.Count; ++i)
                {
                    using (var fs = File.Open(files[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // The root of each XAML file must be TabSelectorRules, or the cast throws.
                        // FileShare.ReadWrite lets the file be read while others have it open for
                        // writing.
                        selectors.Add((TabSelectorRules)XamlReader.Load(fs));
                    }
                }
                Compile(selectors, tabSelectorRulesAssemblyPath);
            }
            // The class name is the fixed one written by Compile; if CreateInstance finds no such
            // type, the result is null.
            var assembly = Assembly.Load(File.ReadAllBytes(tabSelectorRulesAssemblyPath));
            return  (ITabEvaluator)assembly.CreateInstance("Autodesk.AutoCAD.Ribbon.TabEvaluator");
        }

        private static List<string> GetRuleFiles()
        {
            // Files for the installed UI language:
            var productKey = Registry.LocalMachine.OpenSubKey(HostApplicationServices.Current.MachineRegistryProductRootKey + "\\" + "InstalledUILanguages");
            // The key's default value is the UI culture code. It is appended straight to
            // BaseDirectory with no separator added.
            var prodCultCode = (String)productKey.GetValue("");
            productKey.Close();
            var installedFiles = Directory.GetFiles(String.Concat(new Object[] { AppDomain.CurrentDomain.BaseDirectory + prodCultCode }), "*ContextualTabSelectorRules.xaml", SearchOption.TopDirectoryOnly);

            // Building a list of installed UI language files that we want to evaluate.
            List<String> xamlFilePaths = new List<String>(installedFiles);

            // Vertical languages
            // Get from machine registry \\VerticalEnvPath
            RegistryKey verticalLanguageInfo = Registry.LocalMachine.OpenSubKey(HostApplicationServices.Current.MachineRegistryProductRootKey + "\\VerticalEnvPath");
            if (verticalLanguageInfo != null)
            {
                var value = (String)verticalLanguageInfo.GetValue("");
                verticalLanguageInfo.Close();
                if (value != null)
                {
                    foreach (String LocalizedString in value.Split(';'))
                    {
                        // Path for vertical UI language is combination of vertical path plus Language Code of current language:
                        var verticalFiles = Path.Combine(LocalizedString + "\\" + prodCultCode);

                        if (Directory.Exists(verticalFiles))
                        {
                            installedFiles = Directory.GetFiles(verticalFiles, "*ContextualTabSelectorRules.xaml", SearchOption.TopDirectoryOnly);
                            if (installedFiles != null && installedFiles.Length > 0)
                                xamlFilePaths.AddRange(installedFiles);
                        }
                    }
                }
            }
            // For US English the files can be under the main directory level:
            installedFiles = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*ContextualTabSelectorRules.xaml", SearchOption.TopDirectoryOnly);
            if (installedFiles != null && installedFiles.Length > 0)
                xamlFilePaths.AddRange(installedFiles);
            // The list order is the language folder, then the vertical folders, then the base
            // directory.
            return xamlFilePaths;

        }

        private static void GenerateRule(StringBuilder code, String id, int index)
        {
            // Doubled braces are literal braces for AppendFormat. A rule is skipped when all its
            // tabs are already selected; otherwise its method runs and, if true, all its tabs are
            // added, even ones already present. An exception skips only that rule.
            code.AppendFormat(@"
            rule = m_rules[{1}];
            try {{
                if (!ContainsAll(selectedTabs,rule.Tabs) && {0}()) 
                    selectedTabs.AddRange(rule.Tabs);
            }}
            catch (System.Exception) {{
                // eat exception, skip this tab, and move on
            }}", id, index);
        }
        private static void GenerateInitializer(StringBuilder code, Rule rule, bool last)
        {
            // Emits arguments in the order of Rule's five-argument constructor, e.g. new
            // Rule("A","Name",true,"T",3), with a trailing comma except on the last entry. Values
            // are placed inside the quotes as they are.
            code.AppendFormat("new Rule(\"{0}\",\"{1}\",{2},\"{3}\",{4}){5}\n",
                rule.Uid,
                rule.DisplayName,
                rule.Activate ? "true" : "false",
                rule.Theme,
                (int)rule.Trigger,
                last? "" : ",");
        }
        private static Rule[] Consolidate(List<TabSelectorRules> selectors)
        {
            // Sorts the caller's list in place by ascending Ordering, so a later overwrite by Uid
            // lets the higher Ordering win. Equal Ordering values get no fixed order from this
            // sort.
            selectors.Sort((x, y) =>
            {
                return x.Ordering.CompareTo(y.Ordering);
            });
            Dictionary<String, Rule> rules = new Dictionary<string, Rule>();
            for (int i = 0; i < selectors.Count; ++i)
            {
                foreach (var rule in selectors[i].Rules)
                {
                    rules[rule.Uid] = rule;
                }
            }
            Rule[] ruleArray = new Rule[rules.Count];
            // The array follows the dictionary's enumeration order, which is the order the
            // generated code uses.
            rules.Values.CopyTo(ruleArray, 0);
            return ruleArray;
        }

        private static void Compile(List<TabSelectorRules> selectors, String assemblyPath)
        {
            StringBuilder sb = new StringBuilder();
            // Let's build out the big statement
            for (int i = 0; i < selectors.Count; ++i)
            {
                foreach (var reference in selectors[i].References)
                {
                    // Using directives are written first, since C# requires them before the
                    // namespace; repeated namespaces are emitted as they come.
                    if (!String.IsNullOrEmpty(reference.Namespace))
                    {
                        sb.AppendFormat("using {0};\n", reference.Namespace);
                    }
                }
            }
            sb.Append(@"
[assembly:Autodesk.AutoCAD.Runtime.CommandClass(null)]
[assembly:Autodesk.AutoCAD.Runtime.ExtensionApplication(null)]
namespace Autodesk.AutoCAD.Ribbon 
{
    public class TabEvaluator : ITabEvaluator
    {
        Autodesk.AutoCAD.Windows.Data.Selection Selection 
        { 
            get 
            { 
                return Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection;
            }
        }
        Autodesk.AutoCAD.Windows.Data.CommandStack ActiveCommands 
        {
            get 
            {
                return Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.ActiveCommands;
            }
        }
        Autodesk.AutoCAD.Windows.Data.ILookup<Autodesk.AutoCAD.Windows.Data.SystemVariable> SystemVariables 
        { 
            get 
            {
                return Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables;
            }
        }
        Rule[] m_rules;
        public System.Collections.Generic.IEnumerable<Rule> Rules
        {
            get
            {
                return m_rules;
            }
        }
        bool ContainsAll(System.Collections.Generic.ICollection<string> selectedTabs, System.Collections.Generic.List<string> tabs)
        {
            for (int i=0;i<tabs.Count;i++)
                if (!selectedTabs.Contains(tabs[i]))
                    return false;
            return true;
        }
");
            // Consolidate everyone, with the "last one wins" scheme.
            var ruleArray = Consolidate(selectors);
            StringBuilder eval = new StringBuilder();
            StringBuilder initializer = new StringBuilder();
            for (int ii = 0; ii < ruleArray.Length; ++ii)
            {
                var rule = ruleArray[ii];
                var id = rule.Uid;
                // The Uid becomes a method name and Content its return expression. So a Uid must
                // be a valid identifier, and Content must compile as a bool inside the class,
                // where Selection, ActiveCommands and SystemVariables are in scope.
                sb.AppendFormat(@"
        bool {0}()
        {{
            return {1};
        }}"
                , id, rule.Content);
                GenerateRule(eval, id, ii);
                // Both fragments use the same index ii, so m_rules[ii] in Evaluate is the rule
                // whose method is called there.
                GenerateInitializer(initializer, rule, ii == ruleArray.Length-1);
            }

            // The eval fragments run in array order inside Evaluate, and the constructor fills
            // m_rules from the initializer fragments.
            sb.AppendFormat(@"
        public System.Collections.Generic.ICollection<string> Evaluate(Rule.TriggerCondition trigger) 
        {{
            System.Collections.Generic.List<string> selectedTabs = new System.Collections.Generic.List<string>();
            Rule rule;
            {0}
            return selectedTabs;
        }}
        public TabEvaluator() 
        {{
            m_rules = new Rule[]
            {{
            {1}
            }};
        }}
    }}
}}
", eval.ToString(), initializer.ToString());
            CodeDomProvider provider = new CSharpCodeProvider();
            CompilerParameters options = new CompilerParameters();
            options.ReferencedAssemblies.Add(typeof(System.ComponentModel.PropertyDescriptor).Assembly.Location);
            options.ReferencedAssemblies.Add(typeof(DependencyObject).Assembly.Location);
            options.ReferencedAssemblies.Add(Assembly.GetExecutingAssembly().Location);
            options.ReferencedAssemblies.Add(typeof(Autodesk.AutoCAD.ApplicationServices.Core.Application).Assembly.Location);
            options.ReferencedAssemblies.Add(typeof(Autodesk.AutoCAD.ApplicationServices.Application).Assembly.Location);
            options.ReferencedAssemblies.Add(typeof(Autodesk.AutoCAD.DatabaseServices.DBObject).Assembly.Location);
            for (int i = 0; i < selectors.Count; ++i)
            {
                foreach (var assemblyReference in selectors[i].References)
                {
                    if (!String.IsNullOrEmpty(assemblyReference.Assembly))
                    {
                        // Referenced assemblies are loaded by name only to find their file
                        // location for the compiler.
                        options.ReferencedAssemblies.Add(Assembly.Load(assemblyReference.Assembly).Location);
                    }
                }
            }
            options.GenerateExecutable = false;
            options.GenerateInMemory = false;
            options.IncludeDebugInformation = false;
            // The DLL is written to disk at the path Load reads right after this returns.
            options.OutputAssembly = assemblyPath;
            var results = provider.CompileAssemblyFromSource(options, new string[] { sb.ToString() });
            if (results.Errors.HasErrors)
            {
                var err = new StringBuilder();
                err.Append("Error Compiling Expression: ");
                foreach (CompilerError ee in results.Errors)
                {
                    err.AppendFormat("{0}\n", ee.ErrorText);
                }
                // Collects every compiler error text into one exception; Load does not catch it.
                throw new System.Exception("Error Compiling Expression: " + err.ToString());
            }
        }
    }
}

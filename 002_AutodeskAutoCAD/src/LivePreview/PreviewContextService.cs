/*
 * Builds, caches and loads a compiled assembly that answers live-preview rule and control lookups.
 * On first access, ContextProvider calls LoadContext, which finds every *LivePreviewContext.xaml
 * file in the application's base directory. When the DLL under the roamable root folder is missing
 * or older than any of those files, LoadContext loads each file as a LivePreviewContext, merges
 * their rules and controls, and compiles generated C# source for a PreviewRuleProvider class into
 * that DLL. The DLL is then loaded, and a new instance is registered with LivePreviewUtil. Each
 * rule becomes a bool property whose getter is the rule's own C# expression.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Text;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
namespace Autodesk.AutoCAD.LivePreview
{
    class PreviewContextService
    {
        /// <summary>
        /// Set once the first load attempt ends, even by an exception. A failed load is therefore
        /// not retried, and later reads return whatever provider is registered, possibly null.
        /// </summary>
        static bool mbLoaded = false;
        public static Internal.IPreviewContextProvider ContextProvider
        {
            get
            {
                // A provider registered before this getter runs skips the load entirely.
                if (Internal.LivePreviewUtil.PreviewContextProvider == null && !mbLoaded)
                {
                    try
                    {
                        Internal.LivePreviewUtil.SetPreviewContextProvider(LoadContext());
                    }
                    finally
                    {
                        mbLoaded = true;
                    }
                }
                return Internal.LivePreviewUtil.PreviewContextProvider;
            }

        }
        static Internal.IPreviewContextProvider LoadContext()
        {
            //Load context configurations
            string[] files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*LivePreviewContext.xaml", System.IO.SearchOption.TopDirectoryOnly);

            // we need to recompile the selectors when at least one configuration is newer than the assembly
            string assemblyPath = System.IO.Path.Combine((string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ROAMABLEROOTPREFIX"), "AcLivePreviewContext.dll");
            // Both times start at DateTime's default, with the config time one minute later. So
            // when there is no DLL, or reading its time fails, the comparison below forces a
            // rebuild even when no XAML files exist.
            DateTime existingAssemblyLastModifTime = new DateTime();
            DateTime latestConfigLastModifTime = existingAssemblyLastModifTime.AddMinutes(1);

            if (System.IO.File.Exists(assemblyPath))
            {
                try
                {
                    existingAssemblyLastModifTime = System.IO.File.GetLastWriteTimeUtc(assemblyPath);
                    // Finds the newest write time among the configuration files; any error while
                    // reading times is swallowed, leaving whatever values were reached.
                    for (int i = 0; i < files.Length; i++)
                    {
                        DateTime t = System.IO.File.GetLastWriteTimeUtc(files[i]);
                        if (latestConfigLastModifTime < t)
                            latestConfigLastModifTime = t;
                    }
                }
                catch
                { }
            }

            // Example: if the DLL was written at time T and one XAML was saved five minutes after
            // T, the source is regenerated; if every XAML predates the DLL, the existing DLL is
            // reused.
            if (existingAssemblyLastModifTime < latestConfigLastModifTime)
            {
                List<LivePreviewContext> ActiveSelectors = new List<LivePreviewContext>(files.Length);
                for (int i = 0; i < files.Length; i++)
                {
                    // Opened read-only with FileShare.ReadWrite, so a file another process holds
                    // open for writing can still be read. Each file's root must be a
                    // LivePreviewContext, or the cast throws.
                    using (FileStream stm = System.IO.File.Open(files[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        LivePreviewContext selector = (LivePreviewContext)XamlReader.Load(stm);
                        ActiveSelectors.Add(selector);
                    }
                }
                Compile(ActiveSelectors,assemblyPath);
            }
            {
                // Loading from the bytes read into memory leaves the DLL file not held by the
                // load, so a later rebuild can overwrite it. CreateInstance returns null if the
                // type name isn't found.
                System.Reflection.Assembly rules = System.Reflection.Assembly.Load(System.IO.File.ReadAllBytes(assemblyPath));
                return (Internal.IPreviewContextProvider)rules.CreateInstance("Autodesk.AutoCAD.LivePreview.PreviewRuleProvider");
            }
        }
        static void Consolidate(List<LivePreviewContext> selectors, out LivePreviewRule[] rules, out LivePreviewControl[] controls)
        {
            // Later entries overwrite earlier ones with the same Name, so after this ascending
            // sort the rule or control from the highest Ordering wins; List.Sort is unstable, so
            // ties have no guaranteed order.
            selectors.Sort((x, y) => x.Ordering.CompareTo(y.Ordering));
            Dictionary<string, LivePreviewRule> ruleDict = new Dictionary<string, LivePreviewRule>();
            Dictionary<string, LivePreviewControl> controlDict = new Dictionary<string, LivePreviewControl>();
            for (int i = 0; i < selectors.Count; i++)
            {
                foreach (LivePreviewRule rule in selectors[i].Rules)
                    ruleDict[rule.Name] = rule;
                foreach (LivePreviewControl control in selectors[i].Controls)
                    controlDict[control.Name] = control;
            }
            // Each array holds one entry per distinct name, so its length is the number of unique
            // names, not the total across files.
            rules = new LivePreviewRule[ruleDict.Count];
            controls = new LivePreviewControl[controlDict.Count];
            ruleDict.Values.CopyTo(rules, 0);
            controlDict.Values.CopyTo(controls, 0);
        }
        static void Compile(List<LivePreviewContext> selectors, string assemblyPath)
        {
            StringBuilder code = new StringBuilder();
            // Every non-empty namespace from every context's references becomes a using directive
            // at the top of the generated source.
            for (int i = 0; i < selectors.Count; i++)
            {
                foreach (AssemblyReference reference in selectors[i].References)
                {
                    if (!string.IsNullOrEmpty(reference.Namespace))
                        code.AppendFormat("using {0};\n", reference.Namespace);
                }
            }
            // Fixed part of the generated class. The proxy reads a bool property found by name.
            // GetPreviewRule creates and caches a proxy on first request, using a case-insensitive
            // property search, and returns null when no property matches. GetPreviewControl looks
            // names up in the table filled by the constructor. Selection, ActiveCommands,
            // SystemVariables and SurfaceRules let rule expressions use those short names.
            code.Append(
    @"
[assembly:Autodesk.AutoCAD.Runtime.CommandClass(null)]
[assembly:Autodesk.AutoCAD.Runtime.ExtensionApplication(null)]
namespace Autodesk.AutoCAD.LivePreview 
{
    class NamedPreviewableControls : System.Collections.Generic.Dictionary<string, LivePreviewControl>
    {
    }
    class LivePreviewProxy : Autodesk.AutoCAD.Internal.ILivePreviewRule
    {
        public LivePreviewProxy(System.ComponentModel.PropertyDescriptor prop, object component)
        {
            mProperty = prop;
            mComponent = component;
            System.Diagnostics.Debug.Assert(mProperty != null && mComponent != null);
            System.Diagnostics.Debug.Assert(mProperty.PropertyType == typeof(bool));
        }
        public bool IsPreviewAble
        {
            get
            {
                return (bool)mProperty.GetValue(mComponent);
            }
        }
        System.ComponentModel.PropertyDescriptor mProperty;
        object mComponent;
    };
    public class PreviewRuleProvider : Autodesk.AutoCAD.Internal.IPreviewContextProvider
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
        Autodesk.AutoCAD.Ribbon.SurfaceRules SurfaceRules 
        { 
            get 
            {
                return Autodesk.AutoCAD.Ribbon.SurfaceRules.Instance;
            }
        }
        System.Collections.Generic.Dictionary<string, Autodesk.AutoCAD.Internal.ILivePreviewRule> Rules
        {
            get
            {
                if (mRules == null)
                    mRules = new System.Collections.Generic.Dictionary<string, Autodesk.AutoCAD.Internal.ILivePreviewRule>();
                return mRules;
            }
        }
        Autodesk.AutoCAD.Internal.ILivePreviewRule CreateRule(string ruleName)
        {
            if (m_properties == null)
                m_properties = System.ComponentModel.TypeDescriptor.GetProperties(this);

            System.ComponentModel.PropertyDescriptor prop = m_properties.Find(ruleName, true);
            if (prop != null)
            {
                Autodesk.AutoCAD.Internal.ILivePreviewRule rule = new LivePreviewProxy(prop, this);
                Rules.Add(ruleName, rule);
                return rule;
            }
            return null;
        }

        public Autodesk.AutoCAD.Internal.ILivePreviewRule GetPreviewRule(string name)
        {
            Autodesk.AutoCAD.Internal.ILivePreviewRule rule = null;

            if (!Rules.TryGetValue(name, out rule))
                rule = CreateRule(name);
            
            return rule;
        }

        public Autodesk.AutoCAD.Internal.ILivePreviewControl GetPreviewControl(string name)
        {
            LivePreviewControl control;
            if (mPreviewableControls.TryGetValue(name, out control))
                return control;
            else
                return null;
        }

        NamedPreviewableControls mPreviewableControls;
        System.ComponentModel.PropertyDescriptorCollection m_properties = null;
        System.Collections.Generic.Dictionary<string, Autodesk.AutoCAD.Internal.ILivePreviewRule> mRules;
"
);
            LivePreviewRule[] rules;
            LivePreviewControl[] controls;
            Consolidate(selectors, out rules, out controls);
            StringBuilder initializers = new StringBuilder();
            // Rule properties are appended straight to the class body after the fixed part, while
            // control registrations go into a separate builder that becomes the constructor body
            // below.
            GenerateProperties(code, rules);
            GenerateInitializer(initializers, controls);
            // Doubled braces come out as literal braces in AppendFormat, and {0} inserts the
            // control initializers.
            code.AppendFormat(
    @"
        public PreviewRuleProvider() 
        {{
            mPreviewableControls = new NamedPreviewableControls();
            {0}
        }}", initializers);
            // Plain Append, so both braces are written as-is, closing the PreviewRuleProvider
            // class and then the namespace opened in the fixed part.
            code.Append("}}");

            CodeDomProvider cdp = new CSharpCodeProvider();
            CompilerParameters cp = new CompilerParameters();
            // References the assemblies that hold the framework and AutoCAD types the generated
            // code names, plus the executing assembly.
            cp.ReferencedAssemblies.Add(typeof(PropertyDescriptor).Assembly.Location);
            cp.ReferencedAssemblies.Add(typeof(DependencyObject).Assembly.Location);
            cp.ReferencedAssemblies.Add(System.Reflection.Assembly.GetExecutingAssembly().Location);
            cp.ReferencedAssemblies.Add(typeof(Autodesk.AutoCAD.ApplicationServices.Core.Application).Assembly.Location);
            cp.ReferencedAssemblies.Add(typeof(Autodesk.AutoCAD.ApplicationServices.Application).Assembly.Location);
            cp.ReferencedAssemblies.Add(typeof(Autodesk.AutoCAD.DatabaseServices.DBObject).Assembly.Location);
            for (int i = 0; i < selectors.Count; i++)
            {
                foreach (AssemblyReference reference in selectors[i].References)
                {
                    // Assembly names from the contexts are loaded by name only to find their file
                    // location, and a name that can't be resolved throws here.
                    if (!String.IsNullOrEmpty(reference.Assembly))
                        cp.ReferencedAssemblies.Add(System.Reflection.Assembly.Load(reference.Assembly).Location);
                }
            }
            cp.GenerateExecutable = false;
            cp.GenerateInMemory = false;
            cp.IncludeDebugInformation = false;
            // Output goes straight to the path LoadContext loads from next.
            cp.OutputAssembly = assemblyPath;

            CompilerResults cr = cdp.CompileAssemblyFromSource(cp, code.ToString());
            // Any compiler error aborts with an exception listing every error text, one per line,
            // so LoadContext never reaches its load step.
            if (cr.Errors.HasErrors)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Error Compiling Expression: ");
                foreach (CompilerError ce in cr.Errors)
                {
                    sb.AppendFormat("{0}\n", ce.ErrorText);
                }
                throw new System.Exception("Error Compiling Expression: " + sb.ToString());
            }
        }
        static void GenerateInitializer(StringBuilder initializers, LivePreviewControl[] controls)
        {
            for (int i = 0; i < controls.Length; i++)
            {
                LivePreviewControl ctrl = controls[i];
                // Each field is pasted into the source as text: Name twice, as the table key and
                // as the first argument; ControlType as a PreviewControlType member name; Rule
                // inside a string literal; and PreviewDelay as a number.
                initializers.AppendFormat("mPreviewableControls.Add(\"{0}\",new LivePreviewControl(\"{1}\", Autodesk.AutoCAD.Internal.PreviewControlType.{2}, \"{3}\", {4}));\n"
                    , ctrl.Name, ctrl.Name, ctrl.ControlType, ctrl.Rule, ctrl.PreviewDelay);
            }
        }
        static void GenerateProperties(StringBuilder code, LivePreviewRule[] rules)
        {
            for (int i = 0; i < rules.Length; i++)
            {
                LivePreviewRule rule = rules[i];
                string pName = rule.Name;
                // Example: a rule named Ready with content SystemVariables != null becomes public
                // bool Ready { get { return SystemVariables != null; } }. So Content must be a C#
                // boolean expression valid inside the generated class.
                code.AppendFormat(
                     @"
                    public bool {0}
                    {{
                        get
                        {{
                            return {1};
                        }}
                    }}"
                    , pName, rule.Content);
            }
        }
    }
}

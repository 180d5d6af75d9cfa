using System.Runtime.CompilerServices;
#if WPF_THEMES
using System.Windows;
#endif

// The tests reach the assembly's internal classes (the project sets no generated assembly attributes).
[assembly: InternalsVisibleTo("Tests")]

#if WPF_THEMES
// Left out of the build here: Mono reads none of the assembly's attributes, nor makes its ResourceManagers, with this WPF one among them.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
#endif

using System.Runtime.CompilerServices;

// the tests reach the manager's internal classes
[assembly: InternalsVisibleTo("Tests")]

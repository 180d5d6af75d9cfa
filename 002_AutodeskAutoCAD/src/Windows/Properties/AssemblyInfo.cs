using System.Runtime.CompilerServices;

// The tests reach the assembly's internal classes (the project sets no generated assembly attributes).
[assembly: InternalsVisibleTo("Tests")]

using System.Runtime.CompilerServices;

// The tests reach the internal classes of the framework (the database's tables, columns and codecs).
[assembly: InternalsVisibleTo("Program.Tests")]

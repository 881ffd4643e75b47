using System.Runtime.CompilerServices;

// The tests drive Program's command-line handling and console run mode.
[assembly: InternalsVisibleTo("SOLRETOR.Tests")]

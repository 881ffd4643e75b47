using System.Runtime.CompilerServices;

// The tests run the work after the licence check through Program.Run.
[assembly: InternalsVisibleTo("SOLRETOR.Tests")]

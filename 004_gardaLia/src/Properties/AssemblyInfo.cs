using System.Runtime.CompilerServices;

// The tests drive LoginHelpers (internal) as the start does.
[assembly: InternalsVisibleTo("gardaLia.Tests")]

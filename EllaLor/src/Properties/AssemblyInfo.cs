using System.Runtime.CompilerServices;

// The tests read the audit row parsing, which is internal to the service.
[assembly: InternalsVisibleTo("Tests")]

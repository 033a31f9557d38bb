using System.Runtime.CompilerServices;

// the tests drive Controller and FrmMain as FormApplication joins them
[assembly: InternalsVisibleTo("Tests")]

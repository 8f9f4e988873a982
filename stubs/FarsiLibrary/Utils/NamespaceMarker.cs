// Stand-in for the FarsiLibrary library, written from what the project's callers use.
namespace FarsiLibrary.Utils
{
    // The form names this namespace in a using line only; one type makes the namespace exist.
    internal static class NamespaceMarker
    {
    }
}

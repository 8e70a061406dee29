// Replacement for the Crosstales File Browser asset's ExtensionFilter (Crosstales.FB): a named group of
// file extensions offered by a file dialog.
namespace Crosstales.FB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }
}

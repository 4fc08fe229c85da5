// Stand-in for the Smart Localization plugin (namespace SmartLocalization). UIGameBottom.cs imports it
// but calls nothing from it, so this holds only the namespace.
namespace SmartLocalization
{
    static class Namespace
    {
    }
}

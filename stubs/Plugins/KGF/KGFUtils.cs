// Stand-in for KGF (Kolmich Game Framework): the project only imports its namespaces.
namespace KGFUtils
{
	internal static class KGFNamespace {}
}

namespace KGFUtils.Settings
{
	internal static class KGFSettingsNamespace {}
}
